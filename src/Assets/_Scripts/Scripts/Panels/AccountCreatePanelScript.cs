using UnityEngine;

public class AccountCreatePanelScript : PanelScript
{
	public tk2dUIItem createAccountEmailButton;
	public TMPro.TextMeshPro createAccountEmailDesc;
	public TMPro.TextMeshPro createAccountEmailReward;
	public tk2dUIItem createAccountFBButton;
	public TMPro.TextMeshPro createAccountFBDesc;
	public TMPro.TextMeshPro createAccountFBReward;
	public tk2dUIItem importProgressButton;
	public TMPro.TextMeshPro importProgressDesc;
	public TMPro.TextMeshPro importProgressDesc2;

	protected override void Awake()
	{
		base.Awake();

		createAccountEmailButton.OnClick += () =>
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
			Singleton<AccountModel>.instance.CreateAccountWithEmail(() =>
			{
				DestroyPanel();
			});
		};

		createAccountFBButton.OnClick += () =>
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
			Singleton<AccountModel>.instance.CreateAccountWithFB(() =>
			{
				DestroyPanel();
			});
		};
		
		importProgressButton.OnClick += () =>
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);

			Singleton<AccountModel>.instance.CreateImportProgressPanel(() =>
			{
				DestroyPanel();
			});
		};
	}

	void Start()
	{
		UpdateLanguage(LocalizationModel.currentLanguage);
	}

	public void ShowPromptVersion()
	{
		importProgressButton.gameObject.SetActive(false);

		var fb_pos = createAccountFBButton.gameObject.transform.localPosition;
		var email_pos = createAccountEmailButton.gameObject.transform.localPosition;

		var baseY = fb_pos.y;
		fb_pos.y = baseY + 1.45f;
		email_pos.y = baseY - 1.45f;

		createAccountFBButton.gameObject.transform.localPosition = fb_pos;
		createAccountEmailButton.gameObject.transform.localPosition = email_pos;
	}

	public override void UpdateLanguage(Language language)
	{
		base.UpdateLanguage(language);

		Singleton<LocalizationModel>.instance.SetFontAndText(title, language, "ACCOUNT_CREATE_TITLE");
		Singleton<LocalizationModel>.instance.SetFontAndText(description, language, "ACCOUNT_CREATE_DESC");
		Singleton<LocalizationModel>.instance.SetFontAndText(createAccountEmailDesc, language, "ACCOUNT_CREATE_EMAIL");
		Singleton<LocalizationModel>.instance.SetFontAndText(createAccountEmailReward, language, LocalizationModel.GetLocalizedString("REWARD") + ": 50<sprite=\"textSprites\" index=0>");
		Singleton<LocalizationModel>.instance.SetFontAndText(createAccountFBDesc, language, "ACCOUNT_CREATE_FB");
		Singleton<LocalizationModel>.instance.SetFontAndText(createAccountFBReward, language, LocalizationModel.GetLocalizedString("REWARD") + ": 100<sprite=\"textSprites\" index=0>");
		Singleton<LocalizationModel>.instance.SetFontAndText(importProgressDesc, language, "ACCOUNT_IMPORT");
		Singleton<LocalizationModel>.instance.SetFontAndText(importProgressDesc2, language, "ACCOUNT_IMPORT_DESC");

		if(language == Language.Russian)
		{
			importProgressDesc.lineSpacing = -22f;
			importProgressDesc2.lineSpacing = -22f;
		}
	}
}
