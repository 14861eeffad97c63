/*
 * Fills the fairy video-offer panel for one video reward: localized title, description and button
 * texts, an icon, and a background sprite loaded from Resources by a name built from the reward.
 * The yes and no handlers raise or lower the ads watch-video count, and each handler removes
 * itself after its first call.
 */
using UnityEngine;
using TMPro;

public class FairyPanelScript : PanelScript
{
    public SpriteRenderer videoRewardBackground;
    public tk2dSprite videoRewardIcon;

    public TextMeshPro videoRewardTitleText;
    public TextMeshPro videoRewardText;

    FairyReward fairyReward;

    public void InitFairyPanelScript (FairyReward videoReward)
    {
        Singleton<LocalizationModel>.instance.SetFont(videoRewardTitleText);
        Singleton<LocalizationModel>.instance.SetFont(videoRewardText);

        fairyReward = videoReward;

        string rewardName = GHTool.GetEnumString(videoReward);

        SetTitle(string.Empty);
        SetDescription(LocalizationModel.GetLocalizedString("FAIRY_VIDEO_DESCRIPTION"));
        SetNoButtonText(LocalizationModel.GetLocalizedString("NO_THANKS") + "!");

        // Whale payers see a collect label and send no video-shown analytics event; everyone else
        // is offered a video.
        if (Singleton<IAPModel>.instance.payerStatus == PayerStatus.Whale)
        {
            SetYesButtonText(LocalizationModel.GetLocalizedString("COLLECT"));
        }
        else
        {
            SetYesButtonText(LocalizationModel.GetLocalizedString("WATCH_VIDEO"));
            Singleton<AnalyticsModel>.instance.LogFairyVideoShown(videoReward);
        }

        // Each handler unsubscribes itself when it fires, so one subscription is counted only
        // once.
        yesButtonDelegate += LogVideoAccepted;
        noButtonDelegate  += LogVideoRejected;


        string rewardString = string.Empty;
        string descString = string.Empty;
        string iconName = string.Empty;

        float iconSize = 1.0f;

        // Reward types other than the four handled here leave the title, description and icon name
        // empty.
        if (videoReward == FairyReward.ActiveSkillHandMidas)
        {
            // The Hand of Midas offer shows the skill's duration in seconds.
            float time = Singleton<ActiveSkillModel>.instance.GetSkillParsedInfo(ActiveSkillID.HandOfMidas).GetDuration(true);
            rewardString = LocalizationModel.GetLocalizedString("ACTIVE_SKILL_NAME_HandOfMidas");
            descString = LocalizationModel.GetLocalizedString("DURATION") + ": " + GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("NUMBER_OF_SECONDS"), "{0}", time + "");
            iconName = "ActiveSkillHandMidas";
            iconSize = 1.0f;
        }       
        else if (videoReward == FairyReward.VideoAdsCoins)
        {
            double amount = Singleton<FairyController>.instance.GetFairyAdsGoldAmount();
            rewardString = LocalizationModel.GetLocalizedString("GOLD_POT");
            // The gold figure comes from GetFairyAdsGoldAmount and is written into the
            // make-it-rain perk description template.
            descString = LocalizationModel.GetLocalizedString("AMOUNT") + ": " + GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("PERK_DESC_MakeItRain"), "{0}", GHTool.ShowDoubleInShortString(amount, true));
            iconName = "coinIcon";
            iconSize = 1.2f;
        }
        else if (videoReward == FairyReward.VideoAdsDiamonds)
        {
            rewardString = LocalizationModel.GetLocalizedString("DIAMONDS");
            descString = LocalizationModel.GetLocalizedString("AMOUNT") + ": " + GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("FAIRY_REWARD_VideoAdsDiamonds"), "{0}", GHTool.ShowDoubleInShortString(ServerVarsModel.fairyVideoDiamondCount, true));
            iconName = "diamond";
            iconSize = 1.0f;
        }
        else if (videoReward == FairyReward.VideoAdsManaRefill)
        {
            rewardString = LocalizationModel.GetLocalizedString("MANA_REFILL_TITLE");
            descString = LocalizationModel.GetLocalizedString("FAIRY_MANA_REFILL");
            iconName = "manaPotionIcon";
            iconSize = 1.0f;
        }


        videoRewardTitleText.text = rewardString;
        videoRewardText.text = descString;
        videoRewardIcon.SetSprite(iconName);

        videoRewardIcon.scale = new Vector3(iconSize, iconSize, 1);


        Sprite sprite;

        // Hand of Midas uses a fixed background name; other rewards use fairyVideoPanelBG_ plus
        // the reward's enum string, so each one needs a matching sprite under Resources.
        if (videoReward == FairyReward.ActiveSkillHandMidas)
        {
            sprite = Resources.Load<Sprite>("Sprites/FairyPanel/fairyVideoPanelBG_VideoAdsHandOfMidas");
        }
        else
        {
            sprite = Resources.Load<Sprite>("Sprites/FairyPanel/fairyVideoPanelBG_" + rewardName);
        }
        
        videoRewardBackground.sprite = sprite;

    }

    void LogVideoAccepted (PanelScript panelScript)
    {
        yesButtonDelegate -= LogVideoAccepted;
        Singleton<AdsModel>.instance.IncrementWatchVideoCount();
    }
    
    void LogVideoRejected (PanelScript panelScript)
    {
        noButtonDelegate -= LogVideoRejected;
        Singleton<AdsModel>.instance.DecrementWatchVideoCount();
    }
    
}
