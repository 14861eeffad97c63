/*
 * Shown while an account's email is being verified: it starts a player sync at once and again on
 * each Retry, closing itself and reopening the account panel when the sync leaves the status
 * Created, and otherwise offering Retry again. The new-email button clears the status and email
 * and goes back to the account panel instead.
 */
using UnityEngine;

public class AccountVerifyPanelScript : PanelScript
{
	public TMPro.TextMeshPro emailText;
	public tk2dUIItem retryButton;
	public TMPro.TextMeshPro retryButtonText;
	public TMPro.TextMeshPro newEmailDesc;
	public tk2dUIItem newEmailButton;
	public TMPro.TextMeshPro newEmailButtonText;
	public GameObject loadingIcon;
	
	protected override void Awake()
	{
		base.Awake();
		
		retryButton.OnClick += delegate()
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
			Validate();
		};
		
		newEmailButton.OnClick += delegate()
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
			// Status and email are cleared before the account panel opens, so it starts without
			// the old address.
			Singleton<AccountModel>.instance.SetAccountStatus(AccountStatus.None);
			Singleton<AccountModel>.instance.SetEmail(string.Empty);
			Singleton<AccountModel>.instance.ShowAccountPanel(false);
			DestroyPanel();
		};
		
		Validate();
	}
	
	void Start()
	{
		UpdateLanguage(LocalizationModel.currentLanguage);
	}
	
	public override void UpdateLanguage(Language language)
	{
		base.UpdateLanguage(language);
		Singleton<LocalizationModel>.instance.SetFontAndText(title, language, "VERIFY_EMAIL");
		Singleton<LocalizationModel>.instance.SetFontAndText(description, language, LocalizationModel.GetLocalizedString("VERIFYING") + ":");
		// A null email shows as empty text.
		emailText.text = Singleton<AccountModel>.instance.email ?? string.Empty;
		Singleton<LocalizationModel>.instance.SetFontAndText(retryButtonText, language, "RETRY_VERIFICATION");
		Singleton<LocalizationModel>.instance.SetFontAndText(newEmailDesc, language, "NEW_EMAIL_DESC");
		Singleton<LocalizationModel>.instance.SetFontAndText(newEmailButtonText, language, "NEW_EMAIL");
	}
	
	private void Validate()
	{
		// Retry stays hidden behind the loading icon until the sync answers, so this panel cannot
		// start a second request meanwhile.
		EnableRetry(false);
		
		Singleton<AccountModel>.instance.SyncPlayer(true, delegate(ServerResponse result)
		{
			if (Singleton<AccountModel>.instance.accountStatus == AccountStatus.Created)
			{
				DestroyPanel();
				Singleton<AccountModel>.instance.ShowAccountPanel(false);
			}
			else
			{
				EnableRetry(true);
			}
		});
	}
	
	private void EnableRetry(bool isEnabled)
	{
		retryButton.gameObject.SetActive(isEnabled);
		loadingIcon.SetActive(!isEnabled);
	}
}
