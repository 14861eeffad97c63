using UnityEngine;
using System;

public class AccountDetailsPanelScript : PanelScript
{
	public TMPro.TextMeshPro displayNameLabel;
	public tk2dUITextInput displayNameInputField;
	public TMPro.TextMeshPro emailLabel;
	public TMPro.TextMeshPro emailText;
	public TMPro.TextMeshPro passwordLabel;
	public tk2dUIItem passwordButton;
	public tk2dUIItem storyButton;
	public tk2dUIItem saveButton;
	public tk2dUIItem fbButton;
	public TMPro.TextMeshPro fbButtonText;

	public GameObject emailGO, passwordGO;

	protected override void Awake()
	{
		base.Awake();

		saveButton.OnClick += () =>
			{
				if (displayNameInputField.Text.Trim().Length > 0 && displayNameInputField.Text.Length >= 2 && displayNameInputField.Text.Length <= 16)
				{
					Singleton<AccountModel>.instance.ChangeDisplayName(displayNameInputField.Text);
					displayNameInputField.Text = Singleton<AccountModel>.instance.displayName;
					DestroyPanel();
				}
				else
				{
					Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", GHTool.Format(LocalizationModel.GetLocalizedString("NAME_INPUT_ERROR"), 2, 16));
				}
			};
		passwordButton.OnClick += () =>
			{
				Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
				Singleton<AccountModel>.instance.ChangePassword();
			};
		fbButton.enabled = !Singleton<AccountModel>.instance.isLinkedToFacebook || GameModel.isTestMode;
		fbButton.OnClick += () =>
			{
				Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);

				if (Singleton<AccountModel>.instance.isLinkedToFacebook)
				{
					Singleton<PanelModel>.instance.CreateConfirmationPanel(string.Empty, "Reset Account?", (panelScript) =>
					{
						Singleton<AccountModel>.instance.ResetAccount(() =>
						{
							DestroyPanel();
							Singleton<PanelModel>.instance.CreateAlertPanel(string.Empty, "account reset");
						});
					});
				}
				else
				{
					Singleton<AccountModel>.instance.LinkFacebook(() =>
					{
						DestroyPanel();
						Singleton<AccountModel>.instance.ShowAccountPanel(false);
					});
				}
			};

		storyButton.OnClick += () =>
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
			Singleton<PanelModel>.instance.CreateAlertPanel("STORY", "TT2_STORY");
		};
	}

	void Start()
	{
		UpdateLanguage(LocalizationModel.currentLanguage);

		displayNameInputField.Text = Singleton<AccountModel>.instance.displayName;
		emailText.text = Singleton<AccountModel>.instance.email;

		if(Singleton<AccountModel>.instance.isLinkedToFacebook)
		{
			emailGO.SetActive(false);
			passwordGO.SetActive(false);

			Vector3 vec = fbButton.transform.localPosition;
			vec.y = -2.5f;
			fbButton.transform.localPosition = vec;
		}
	}

	public override void UpdateLanguage(Language language)
	{
		base.UpdateLanguage(language);

		Singleton<LocalizationModel>.instance.SetFontAndText(title, language, "ACCOUNT");
		Singleton<LocalizationModel>.instance.SetFontAndText(description, language, "STORY_SNIPPET");
		Singleton<LocalizationModel>.instance.SetFontAndText(displayNameLabel, language, "DISPLAY_NAME");
		Singleton<LocalizationModel>.instance.SetFontAndText(emailLabel, language, "EMAIL");
		Singleton<LocalizationModel>.instance.SetFontAndText(passwordLabel, language, "PASSWORD");
		Singleton<LocalizationModel>.instance.SetFontAndText(yesButtonText, language, "OKAY");

		if(Singleton<AccountModel>.instance.isLinkedToFacebook)
			Singleton<LocalizationModel>.instance.SetFontAndText(fbButtonText, language, "FACEBOOK_LINKED");
		else
			Singleton<LocalizationModel>.instance.SetFontAndText(fbButtonText, language, GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("FACEBOOK_UNLINKED"), "{0}", "50<sprite=\"textSprites\" index=0>"));
	}
}
