/*
 * Shows a preview of what a prestige would give (relics with any artifact bonus, the starting
 * stage and skill points) and asks for confirmation. RefreshPanel reads the current figures from
 * PrestigeModel, ArtifactModel, ClanModel and BackgroundModel and writes them into the text
 * fields. It runs once in Start and again on every language change, so the numbers are those at
 * opening or at the last language switch. The yes button opens a warning panel, and only that
 * panel's yes starts the prestige. This class calls DestroyPanel only from the success callback
 * given to Prestige.
 */
using UnityEngine;
using System;
using TMPro;

public class PrestigePanelScript : PanelScript
{
	public TextMeshPro description2;
	public TextMeshPro prestigeLabel;
	public TextMeshPro helperLevelBonusText;
	public TextMeshPro stageCountBonusText;
	public TextMeshPro totalRelicCount;
	public TextMeshPro totalRelics;
	public TextMeshPro stageCount;
	public TextMeshPro advanceStart;
	public TextMeshPro advanceStartNextUnlockText;
	public tk2dSprite stageIcon;
	
	public TextMeshPro skillPointsText;
	public TextMeshPro skillPointsLabel;
	public TextMeshPro skillPointsNextUnlockText;
	
	public tk2dUIItem infoButton;
	
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	private void Start ()
	{
		RefreshPanel();
	}
	
	public override void UpdateLanguage(Language language)
	{
		base.UpdateLanguage(language);
		RefreshPanel();		
	}
	
	private void RefreshPanel()
	{
		Language language = LocalizationModel.currentLanguage;
		
		Singleton<LocalizationModel>.instance.SetFontAndText(title, language, "PRESTIGE");
		Singleton<LocalizationModel>.instance.SetFontAndText(description, language, "PRESTIGE_DESCRIPTION");
		Singleton<LocalizationModel>.instance.SetFontAndText(description2, language, "PRESTIGE_DESCRIPTION2");
		Singleton<LocalizationModel>.instance.SetFontAndText(yesButtonText, language, "PRESTIGE");
		Singleton<LocalizationModel>.instance.SetFontAndText(prestigeLabel, language, "PRESTIGE_REWARDS");
		Singleton<LocalizationModel>.instance.SetFontAndText(totalRelics, language, "TOTAL_RELICS");
		Singleton<LocalizationModel>.instance.SetFontAndText(advanceStart, language, "ADVANCE_START");
		Singleton<LocalizationModel>.instance.SetFontAndText(skillPointsLabel, language, "SKILL_POINT");		
		
		// The helper level bonus line is blanked on every refresh rather than filled.
		helperLevelBonusText.SetText(string.Empty);
		
		double totalRelicsToReceive = Singleton<PrestigeModel>.instance.GetBonusRelicsFromStageCount();
		// Amounts under 100 are floored so the preview drops fractions, e.g. 42.7 shows as 42;
		// larger amounts go to the short-string formatter unrounded.
		if (totalRelicsToReceive < 100)
		{
			totalRelicsToReceive = Math.Floor(totalRelicsToReceive);
		}

		ArtifactInfo artifactInfo22 = Singleton<ArtifactModel>.instance.GetArtifactInfo(ArtifactID.Artifact22);
		// The bonus is the integer artifact level times effectPerLevel times the base relics,
		// rounded to a whole number. For example, level 3, 0.05 per level and 40 base relics give
		// 6, shown as "40 + (6)". The bracket is left out when the artifact is locked or the
		// rounded bonus is 0.
		if (artifactInfo22.isUnlocked && Math.Round(((int)artifactInfo22.level) * artifactInfo22.effectPerLevel * totalRelicsToReceive,0) > 0)
		{
			totalRelicCount.text = GHTool.ShowDoubleInShortString(totalRelicsToReceive) + 
				" + (" + GHTool.ShowDoubleInShortString(Math.Round(((int)artifactInfo22.level) * artifactInfo22.effectPerLevel * 
				totalRelicsToReceive,0)) + ")";
		}
		else
		{
			totalRelicCount.text =  GHTool.ShowDoubleInShortString(totalRelicsToReceive); 
		}
		
		
		int startingStage = Singleton<PrestigeModel>.instance.GetPrestigeStartingStage();
		Singleton<LocalizationModel>.instance.SetFontAndText(stageCount, language, LocalizationModel.GetLocalizedString("STAGE") + " " + startingStage);
		// With a clan, the clan's score follows the next-unlock label; without one, the
		// not-available text is shown.
		Singleton<LocalizationModel>.instance.SetFontAndText(advanceStartNextUnlockText, language, 
			Singleton<ClanModel>.instance.myClan != null ? 
			LocalizationModel.GetLocalizedString("PRESTIGE_NEXT_CLANQ_UNLOCK") + " " + Singleton<ClanModel>.instance.myClan.score : 
			LocalizationModel.GetLocalizedString("NOT_AVAILABLE"));

		// The icon is looked up for the previewed starting stage, always with the SwordMaster
		// character type.
		stageIcon.SetSprite(Singleton<BackgroundModel>.instance.GetStageIconName(startingStage, CharacterType.SwordMaster, true));
		skillPointsText.text = Singleton<PrestigeModel>.instance.GetSkillPointsFromPrestige().ToString();
		
		int nextSkillPointStage = Singleton<PrestigeModel>.instance.GetNextStageLevelForSkillPoints(); 
		Singleton<LocalizationModel>.instance.SetFontAndText(skillPointsNextUnlockText, language, LocalizationModel.GetLocalizedString("SKILLPT_NEXT_UNLOCK") + " " + nextSkillPointStage);
	}
	
	private void InfoButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
		Singleton<PanelModel>.instance.CreateAlertPanel("HELP", "PRESTIGE_HELP");
	}

	protected override void YesButtonHandler()
	{
		base.YesButtonHandler();
		// The warning panel's description is replaced after creation, so its text is set by this
		// caller rather than by the warning panel itself.
		PrestigeWarningPanelScript panel = Singleton<PanelModel>.instance.CreatePrestigeWarningPanel();
		Singleton<LocalizationModel>.instance.SetFontAndText(panel.description, LocalizationModel.currentLanguage, "PRESTIGE_WARNING");
		// Confirming on the warning panel plays the tap sound and requests the prestige; this
		// panel is destroyed only if the server reports success.
		panel.yesButtonDelegate += (PanelScript ps) => 
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
			Singleton<PrestigeModel>.instance.Prestige(() => 
			{
				DestroyPanel();
			});
		};
	}
}
