/*
 * Confirmation panel shown before a prestige that repeats the reward summary: relics with the
 * artifact bonus, the starting stage and skill points, next to yes and cancel buttons.
 * RefreshPanel fills it in Start and again on every language change. What the yes button does is
 * attached by whoever creates the panel through yesButtonDelegate.
 */
using UnityEngine;
using System;
using TMPro;

public class PrestigeWarningPanelScript : PanelScript
{
	public TextMeshPro prestigeLabel;
	public TextMeshPro totalRelicCount;
	public TextMeshPro totalRelics;
	public TextMeshPro stageCount;
	public TextMeshPro advanceStart;
	public tk2dSprite stageIcon;
	
	public TextMeshPro skillPointsText;
	public TextMeshPro skillPointsLabel;
	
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
		Singleton<LocalizationModel>.instance.SetFontAndText(yesButtonText, language, "PRESTIGE");
		Singleton<LocalizationModel>.instance.SetFontAndText(noButtonText, language, "CANCEL");
		Singleton<LocalizationModel>.instance.SetFontAndText(prestigeLabel, language, "PRESTIGE_REWARDS");
		Singleton<LocalizationModel>.instance.SetFontAndText(totalRelics, language, "TOTAL_RELICS");
		Singleton<LocalizationModel>.instance.SetFontAndText(advanceStart, language, "ADVANCE_START");
		Singleton<LocalizationModel>.instance.SetFontAndText(skillPointsLabel, language, "SKILL_POINT");
		// Unlike the preview panel, the relic amount here is not floored when under 100.
		double totalRelicsToReceive = Singleton<PrestigeModel>.instance.GetBonusRelicsFromStageCount();

		ArtifactInfo artifactInfo22 = Singleton<ArtifactModel>.instance.GetArtifactInfo(ArtifactID.Artifact22);
		// Same bonus formula as the preview panel: integer level times effectPerLevel times base
		// relics, rounded, and shown in brackets only when above 0.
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
		stageIcon.SetSprite(Singleton<BackgroundModel>.instance.GetStageIconName(startingStage, CharacterType.SwordMaster, true));
		// Clamped at zero so a negative result from GetSkillPointsFromPrestige shows as 0.
		skillPointsText.text = Mathf.Clamp(Singleton<PrestigeModel>.instance.GetSkillPointsFromPrestige(),0, int.MaxValue).ToString();
	}
}
