/*
 * Collects an email address twice for a holiday bundle claim and posts it to the server. The Yes
 * handler calls Submit, which trims and lowercases both entries, alerts on a malformed first
 * address, and alerts on a mismatch. Otherwise it blocks the screen, sends the address, and on
 * reply unblocks and takes one of three branches. The panel is made not closable in Start and
 * destroys itself on success or a 409 error; other failures leave it open for another try.
 */
using System.Text.RegularExpressions;

public class BundleEmailPanelScript : PanelScript {
	
	public tk2dUITextInput emailInputField;
	public TMPro.TextMeshPro emailLabel;
	
	public tk2dUITextInput email2InputField;
	public TMPro.TextMeshPro email2Label;
	
	private void Start() {
		UpdateLanguage(LocalizationModel.currentLanguage);
		
		MakePanelNotClosable();
		
		// Prefills only the first field with the stored account email, so the user still has to
		// retype it in the second field.
		if(!string.IsNullOrEmpty(Singleton<AccountModel>.instance.email))
			emailInputField.Text = Singleton<AccountModel>.instance.email;
	}

	public override void UpdateLanguage(Language language) {
		base.UpdateLanguage(language);
		
		Singleton<LocalizationModel>.instance.SetFontAndText(title, "BUNDLE_PANEL_TITLE");
		Singleton<LocalizationModel>.instance.SetFontAndText(description, "BUNDLE_PANEL_EMAIL_DESC");
		Singleton<LocalizationModel>.instance.SetFontAndText(emailLabel, "EMAIL");
		Singleton<LocalizationModel>.instance.SetFontAndText(email2Label, "RETYPE_EMAIL");
		Singleton<LocalizationModel>.instance.SetFontAndText(yesButtonText, "CLAIM");
	}

	protected override void YesButtonHandler() {
		base.YesButtonHandler();
		Submit();
	}
	
	private void Submit() {
		string email1 = emailInputField.Text.Trim().ToLower();
		string email2 = email2InputField.Text.Trim().ToLower();

		if(! ValidateEmail(email1) ) { 
			return;
		}

		// Only the first address is pattern-checked; the second must match it after trimming and
		// lowercasing, so case or surrounding spaces never cause a mismatch.
		if (email1 != email2) {
			Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "EMAIL_NOT_MATCH");
		}else {
			int blockerID = ScreenBlocker.Add();
			
			ServerAPI.RecordHolidayBundleEmail(email1, (response) => {
				ScreenBlocker.Remove(blockerID);
				
				if (response.IsSuccess) {						
					DestroyPanel();
					Singleton<PlayerModel>.instance.holidayBundleEmail = email1;
					string alertDescription = GHTool.Format(LocalizationModel.GetLocalizedString("BUNDLE_REWARD_INSTRUCTIONS_WITH_ACC"), "<#AAF4F7>" + email1 + "</color>");
					PanelScript panel = Singleton<PanelModel>.instance.CreateAlertPanel("BUNDLE_PANEL_TITLE", alertDescription);
					panel.bigCloseButtonNeedToDestroyPanel = false;
				}else if (response.ErrorCode.Contains("409")) {
					DestroyPanel();
					Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "BUNDLE_PURCHASE_NOT_FOUND");				
				}else {
					Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "RETRY_VERIFICATION");
				}
			});
		}
	}
	
	protected bool ValidateEmail(string checkString) {
		bool b = Regex.IsMatch(checkString, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$");
		if (!b) { 
			Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "INVALID_EMAIL");
		}
		return (b);
	}
}
