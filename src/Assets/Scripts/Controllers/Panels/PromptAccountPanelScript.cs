/*
 * Panel that invites the player to an account, listing three reward lines. Its yes button opens
 * AccountModel's account panel and then destroys this panel. Start fills all text by calling
 * UpdateLanguage with the current language.
 */
using UnityEngine;
using TMPro;

public class PromptAccountPanelScript : PanelScript
{
	public TextMeshPro rewardText1;
	public TextMeshPro rewardText2;
	public TextMeshPro rewardText3;
	
	protected override void YesButtonHandler()
	{
		// The tap sound plays only when the inherited playClickSound flag is set.
		if (playClickSound)
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
		
		// The account panel is requested before this panel is destroyed.
		Singleton<AccountModel>.instance.ShowAccountPanel(true);
		DestroyPanel();
	}
	
	private void Start ()
	{
		UpdateLanguage(LocalizationModel.currentLanguage);
	}

	/// <summary>
	/// Does not call base.UpdateLanguage. Each field gets its font first and then its text from a
	/// localization key; the yes button reads OKAY.
	/// </summary>
	public override void UpdateLanguage (Language language)
	{
		Singleton<LocalizationModel>.instance.SetFont(title);
		Singleton<LocalizationModel>.instance.SetFont(description);

		Singleton<LocalizationModel>.instance.SetFont(rewardText1);
		Singleton<LocalizationModel>.instance.SetFont(rewardText2);
		Singleton<LocalizationModel>.instance.SetFont(rewardText3);

		title.text = LocalizationModel.GetLocalizedString("PROMPT_ACCOUNT_TITLE");
		description.text = LocalizationModel.GetLocalizedString("PROMPT_ACCOUNT_DESC");
		
		rewardText1.text = LocalizationModel.GetLocalizedString("PROMPT_ACCOUNT_REWARD1");
		rewardText2.text = LocalizationModel.GetLocalizedString("PROMPT_ACCOUNT_REWARD2");
		rewardText3.text = LocalizationModel.GetLocalizedString("PROMPT_ACCOUNT_REWARD3");
		
		yesButtonText.text = LocalizationModel.GetLocalizedString("OKAY");
	}
}
