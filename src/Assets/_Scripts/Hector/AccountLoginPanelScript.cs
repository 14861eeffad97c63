/*
 * Collects an email and password in a localized dialog panel and passes them to a caller-supplied
 * callback once both pass validation. InitPanel stores the title and description keys, the
 * password-check flag and the callback, and locks the email field when the account model already
 * holds an email. Pressing yes plays the click sound, fires the inherited yes delegate, then
 * validates; a failed check raises an alert panel and stops before the callback.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class AccountLoginPanelScript : PanelScript
{
	public tk2dUITextInput emailInputField;
	public TMPro.TextMeshPro emailLabel;
	public GameObject emailEdit;
	public tk2dUITextInput passwordInputField;
	public TMPro.TextMeshPro passwordLabel;
	public GameObject passwordEdit;

	public SubmitDelegate submitDelegate;

	/// <summary>
	/// Stay empty until InitPanel sets them, so localization before then looks up empty keys.
	/// </summary>
	private string titleKey = string.Empty;
	private string descKey = string.Empty;

	private bool validatePassword = true;

	/// <summary>
	/// Start applies the stored keys, so InitPanel should run before it or be followed by another
	/// UpdateLanguage call.
	/// </summary>
	void Start()
	{
		UpdateLanguage(LocalizationModel.currentLanguage);
	}

	public override void UpdateLanguage(Language language)
	{
		base.UpdateLanguage(language);

		Singleton<LocalizationModel>.instance.SetFontAndText(title, language, titleKey);
		Singleton<LocalizationModel>.instance.SetFontAndText(description, language, descKey);
		Singleton<LocalizationModel>.instance.SetFontAndText(emailLabel, language, "EMAIL");
		Singleton<LocalizationModel>.instance.SetFontAndText(passwordLabel, language, "PASSWORD");
		Singleton<LocalizationModel>.instance.SetFontAndText(yesButtonText, language, "SUBMIT");
		Singleton<LocalizationModel>.instance.SetFontAndText(noButtonText, language, "CANCEL");
	}

	public void InitPanel(string titleKey, string descKey, bool validatePassword, SubmitDelegate submitDelegate)
	{
		this.titleKey = titleKey;
		this.descKey = descKey;
		this.validatePassword = validatePassword;
		this.submitDelegate = submitDelegate;

		// A known account email is shown read-only and its edit control is hidden.
		if (!string.IsNullOrEmpty(Singleton<AccountModel>.instance.email))
		{
			emailInputField.Text = Singleton<AccountModel>.instance.email;
			emailInputField.enabled = false;
			emailEdit.SetActive(false);
		}
	}

	protected override void YesButtonHandler()
	{
		if (playClickSound)
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
		}

		// The inherited yes delegate runs before validation, so it fires even when Submit then
		// rejects the input.
		if (yesButtonDelegate != null)
		{
			yesButtonDelegate(this);
		}

		Submit();
	}

	public delegate void SubmitDelegate(PanelScript panelScript, string email, string password);

	private void Submit()
	{
		string email = emailInputField.Text;
		string password = passwordInputField.Text;
		if (!ValidateEmail(email)) { return; }
		if (!ValidatePassword(password)) { return; }

		if (submitDelegate != null)
		{
			submitDelegate(this, email, password);
		}
	}

	protected bool ValidatePassword(string checkString)
	{
		// The checks run in order and stop at the first failure, so "a!" reports ALPHANUMERIC_ONLY
		// rather than too short.
		if (!validatePassword) { return true; }

		// \W rejects anything outside letters, digits and underscore, so "abc_12" passes here
		// while "abc 12" fails on the space.
		if (Regex.IsMatch(checkString, @"[\W]"))
		{
			Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "ALPHANUMERIC_ONLY");
			return false;
		}

		// Accepted lengths are 6 to 16 characters inclusive.
		if (checkString.Length < 6)
		{
			Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "PASSWORD_TOO_SHORT");
			return false;
		}

		if (checkString.Length > 16)
		{
			Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "PASSWORD_TOO_LONG");
			return false;
		}

		return true;
	}

	protected bool ValidateEmail(string checkString)
	{
		bool isEmail = Regex.IsMatch(checkString, @"^([\w-\.]+)@((\[[0-9]{1,3}" +
				@"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");

		if (!isEmail)
		{
			Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "INVALID_EMAIL");
		}

		return isEmail;
	}
}
