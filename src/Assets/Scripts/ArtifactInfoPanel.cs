/*
 * Shows one artifact's details: name, level, description, current damage and effect bonus,
 * next-level values while not maxed, and a salvage section with the relic return and the cost.
 * Initialize must be called before the salvage button is used, because the handler reads the
 * stored artifactID. Salvaging asks for confirmation, and once the model reports the salvage done
 * the panel closes.
 */
using UnityEngine;
using System.Text;

public class ArtifactInfoPanel : PanelScript
{
    public tk2dSprite mainImage;

    public TMPro.TextMeshPro artifactNameText;
    public TMPro.TextMeshPro artifactLevelText;
    public TMPro.TextMeshPro artifactDescText;

    public TMPro.TextMeshPro currentArtifactDamageText;
    public TMPro.TextMeshPro currentEffectBonusText;

    public TMPro.TextMeshPro nextLevelText;
    public TMPro.TextMeshPro nextArtifactDamageText;
    public TMPro.TextMeshPro nextEffectBonusText;

    public TMPro.TextMeshPro salvageTitleText;
    public TMPro.TextMeshPro salvageDescText;
    public TMPro.TextMeshPro salvageButtonText;
    public TMPro.TextMeshPro salvageButtonCostText;
    public tk2dUIItem salvageButton;

    ArtifactID artifactID;

    public virtual void Initialize(ArtifactID iArtifact)
    {
        salvageButton.OnClick += SalvageButtonHandler;

        // Fonts are set for the current language before any text is assigned.
        Language lang = LocalizationModel.currentLanguage;
        Singleton<LocalizationModel>.instance.SetFont(artifactNameText, lang);
        Singleton<LocalizationModel>.instance.SetFont(artifactLevelText, lang);
        Singleton<LocalizationModel>.instance.SetFont(artifactDescText, lang);

        Singleton<LocalizationModel>.instance.SetFont(currentArtifactDamageText, lang);
        Singleton<LocalizationModel>.instance.SetFont(currentEffectBonusText, lang);

        Singleton<LocalizationModel>.instance.SetFont(nextLevelText, lang);
        Singleton<LocalizationModel>.instance.SetFont(nextArtifactDamageText, lang);
        Singleton<LocalizationModel>.instance.SetFont(nextEffectBonusText, lang);

        Singleton<LocalizationModel>.instance.SetFont(salvageTitleText, lang);
        Singleton<LocalizationModel>.instance.SetFont(salvageDescText, lang);
        Singleton<LocalizationModel>.instance.SetFont(salvageButtonText, lang);
        Singleton<LocalizationModel>.instance.SetFont(salvageButtonCostText, lang);

        title.text = LocalizationModel.GetLocalizedString("ARTIFACT_TITLE");


        // Stored for the salvage handler, which runs after Initialize returns.
        artifactID = iArtifact;

        ArtifactInfo artifactInfo = Singleton<ArtifactModel>.instance.GetArtifactInfo(iArtifact);

        mainImage.SetSprite(GHTool.GetEnumString(artifactID));


        artifactNameText.text = LocalizationModel.GetLocalizedString("ARTIFACT_NAME_" + GHTool.GetEnumString(artifactInfo.artifactID));
        // The level number is coloured with a rich-text tag before it goes into the localized
        // format.
        artifactLevelText.text = GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "<#52B8F0>" + artifactInfo.level + "</color>");
        artifactDescText.text = LocalizationModel.GetLocalizedString("ARTIFACT_DESC_" + GHTool.GetEnumString(artifactInfo.artifactID));

        currentArtifactDamageText.text = Singleton<BonusModel>.instance.GetBonusDisplayString(artifactInfo.totalDamageBonus, BonusType.ArtifactDamage, null);
        // Artifacts with no effect bonus type show only the damage line.
        if (artifactInfo.bonusType != BonusType.None)
        {
            currentEffectBonusText.text = Singleton<BonusModel>.instance.GetBonusDisplayString(artifactInfo.totalEffectBonus, artifactInfo.bonusType, null);
        }
        else
        {
            currentEffectBonusText.text = string.Empty;
        }

        //if not maxed, show next level
        if (!artifactInfo.isMaxed)
        {
            nextLevelText.text = LocalizationModel.GetLocalizedString("ACTIVE_SKILL_PANEL_NEXT_LEVEL");
            nextArtifactDamageText.text = Singleton<BonusModel>.instance.GetBonusDisplayString(artifactInfo.nextDamageBonus, BonusType.ArtifactDamage, null);
            if (artifactInfo.bonusType != BonusType.None)
            {
                nextEffectBonusText.text = Singleton<BonusModel>.instance.GetBonusDisplayString(artifactInfo.nextBonus, artifactInfo.bonusType, null);
            }
            else
            {
                nextEffectBonusText.text = string.Empty;
            }
        }
        else
        {
            nextLevelText.text = string.Empty;
            nextArtifactDamageText.text = string.Empty;
            nextEffectBonusText.text = string.Empty;
        }

        salvageTitleText.text = LocalizationModel.GetLocalizedString("SALVAGE");
        // Builds the relic part of the salvage text: a white abbreviated amount, the localized
        // word, then an inline text sprite.
        StringBuilder relSb = new StringBuilder();
        relSb.Append("<#FFFFFF>");
        relSb.Append(GHTool.ShowDoubleInShortString(Singleton<ArtifactModel>.instance.GetSalvageAmount(iArtifact),true));
        relSb.Append(" ");
        relSb.Append(LocalizationModel.GetLocalizedString("RELICS"));
        relSb.Append("</color>");
        relSb.Append("<sprite=\"textSprites\" index=3>");
        salvageDescText.text = GHTool.Format(LocalizationModel.GetLocalizedString("SALVAGE_DESC"),relSb.ToString());
        salvageButtonText.text = LocalizationModel.GetLocalizedString("SALVAGE");
        // The salvage cost is shown as a plain integer, unlike the abbreviated relic amount.
        salvageButtonCostText.text = Singleton<ArtifactModel>.instance.GetSalvageCost(iArtifact).ToString();
    }

    public void SalvageButtonHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
        // Cost and relic amount are read again at click time, so the confirmation shows current
        // values.
        int skillCost = Singleton<ArtifactModel>.instance.GetSalvageCost(artifactID);

        StringBuilder noticeSb = new StringBuilder();
        noticeSb.Append("<#FFA030>");
        noticeSb.Append(GHTool.ShowDoubleInShortString(Singleton<ArtifactModel>.instance.GetSalvageAmount(artifactID), true));
        noticeSb.Append(" ");
        noticeSb.Append(LocalizationModel.GetLocalizedString("RELICS"));
        noticeSb.Append("</color>");
        noticeSb.Append("<sprite=\"textSprites\" index=3>");

        // The format gets three arguments: the cost followed by an inline sprite, the artifact's
        // localized name, and the orange relic amount.
        string message = GHTool.Format(LocalizationModel.GetLocalizedString("SALVAGE_CONFIRMATION_MESSAGE"), skillCost + "<sprite=\"textSprites\" index=0>", LocalizationModel.GetLocalizedString("ARTIFACT_NAME_" + GHTool.GetEnumString(artifactID)), noticeSb.ToString());

        // The lambda given to the confirmation panel starts the salvage; the panel closes only
        // from the model's completion callback.
        Singleton<PanelModel>.instance.CreateSmallConfirmationPanel(LocalizationModel.GetLocalizedString("SALVAGE"), message, (PanelScript panelScript) =>
        {
            Singleton<ArtifactModel>.instance.SalvageArtifact(artifactID, () =>
            {
                BigCloseButtonHandler();
            });
        });
    }
}
