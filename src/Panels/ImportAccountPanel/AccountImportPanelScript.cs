using UnityEngine;
using System;

public class AccountImportPanelScript : PanelScript
{
	public tk2dUIItem emailButton;
	public TMPro.TextMeshPro emailButtonText;
	public tk2dUIItem facebookButton;
	public TMPro.TextMeshPro facebookButtonText;

	protected System.Action successHandler;
	protected System.Action failHandler;

	protected override void Awake()
	{
		base.Awake();

		emailButton.OnClick += () =>
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
			Singleton<PanelModel>.instance.CreateAlertPanel("ACCOUNT_IMPORT", "LOGIN_WARNING", (PanelScript panelScript) =>
			{
				Singleton<AccountModel>.instance.ImportProgressUsingEmail(() =>
				{
					DestroyPanel();
					if (successHandler != null)
					{
						successHandler();
					}
				}, failHandler);
			});
		};

		facebookButton.OnClick += () =>
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
			Singleton<PanelModel>.instance.CreateAlertPanel("ACCOUNT_IMPORT", "LOGIN_WARNING", (PanelScript panelScript) =>
			{
				Singleton<AccountModel>.instance.ImportProgressUsingFacebook(() =>
				{
					DestroyPanel();
					if (successHandler != null)
					{
						successHandler();
					}
				}, failHandler);
			});
		};
	}

	void Start()
	{
		UpdateLanguage(LocalizationModel.currentLanguage);
	}

	public override void UpdateLanguage(Language language)
	{
		base.UpdateLanguage(language);

		Singleton<LocalizationModel>.instance.SetFontAndText(title, language, "ACCOUNT_IMPORT");
		Singleton<LocalizationModel>.instance.SetFontAndText(description, language, "ACCOUNT_IMPORT_DESC");
		Singleton<LocalizationModel>.instance.SetFontAndText(emailButtonText, language, "ACCOUNT_IMPORT_EMAIL");
		Singleton<LocalizationModel>.instance.SetFontAndText(facebookButtonText, language, "ACCOUNT_IMPORT_FACEBOOK");
		Singleton<LocalizationModel>.instance.SetFontAndText(noButtonText, language, "CANCEL");
	}

	public void InitPanel(System.Action successHandler, System.Action failHandler)
	{
		this.successHandler = successHandler;
		this.failHandler = failHandler;
	}
}
