/*
 * List entry for a Facebook or Twitter perk. On Start it removes itself if the achievement model
 * already records the like or follow; otherwise it subscribes to its button and to language
 * changes. Each language change refreshes the font, the description with the diamond amount, and
 * the URL. A click while the account is synced opens the URL and grants the reward two seconds
 * later through RewardSoon, which also sets the achievement flag, logs analytics, notifies and
 * removes the item.
 */
using UnityEngine;

public class SocialMediaPerkListItem : MonoBehaviour
{
    public SocialMediaEnum perk;
    /// <summary>
    /// Set only in LanguageChanged, which Start calls once, so it holds a value before any click
    /// can reach OnButtonClick.
    /// </summary>
    private string url;

    public tk2dUIItem button;
    public TMPro.TextMeshPro description;

    void Start()
    {
        // Destroy takes effect at the end of the frame, so the subscriptions below still run and
        // OnDestroy removes them again.
        if(perk == SocialMediaEnum.FACEBOOK)
        {
            if( Singleton<AchievementModel>.instance.facebookLike )
                RemoveFromList();
        }
        else if (perk == SocialMediaEnum.TWITTER)
        {
            if (Singleton<AchievementModel>.instance.twitterFollow)
                RemoveFromList();
        }
        
        button.OnClick += OnButtonClick;

        Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChanged; 
        // Called once directly so the text is filled without waiting for a language change event.
        LanguageChanged(LocalizationModel.currentLanguage); 
    }

    /// <summary>
    /// Unsubscribing keeps the singleton's delegate from calling back into a destroyed item.
    /// </summary>
    void OnDestroy()
    {
        button.OnClick -= OnButtonClick;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChanged; 
    }

    void LanguageChanged(Language l)
    {
        Singleton<LocalizationModel>.instance.SetFont(description); 

        if(perk == SocialMediaEnum.FACEBOOK)
        {
            url = "https://facebook.example/game";
            description.text = GHTool.Format(LocalizationModel.GetLocalizedString("FACEBOOK_PERK_DESC"), ServerVarsModel.facebookLikeDiamonds);
        }
        else if(perk == SocialMediaEnum.TWITTER)
        {
            url = "https://twitter.example/studio";
            description.text = GHTool.Format(LocalizationModel.GetLocalizedString("TWITTER_PERK_DESC"), ServerVarsModel.twitterFollowDiamonds);
        }
    }

    private void OnButtonClick()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);

        if (Singleton<AccountModel>.instance.IsSyncedToServer())
        {
            // Invoke finds RewardSoon by name, so renaming that method breaks this call without a
            // compile error.
            Invoke("RewardSoon", 2f);
            Application.OpenURL(url);
            return; 
        }
        
        Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("SERVER_ERROR"), LocalizationModel.GetLocalizedString("INTERNET_REQUIRED"));
    }

    void RewardSoon()
    {
        // For any perk other than these two, no reward is given, an empty notification is shown
        // and the item is still removed.
        string displayText = string.Empty;

        if(perk == SocialMediaEnum.FACEBOOK)
        {
            Singleton<PlayerModel>.instance.AddDiamondsWithAnimation(ServerVarsModel.facebookLikeDiamonds, DiamondTransactionType.Achievement);
            // The text starts with an inline TextMeshPro sprite tag, followed by the localized
            // reward string formatted with the diamond amount.
            displayText = GHTool.Format("<sprite=\"textSprites\" index=0> " + LocalizationModel.GetLocalizedString("DIAMOND_REWARD"), ServerVarsModel.facebookLikeDiamonds);
            Singleton<AchievementModel>.instance.facebookLike = true;
            Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, ServerVarsModel.facebookLikeDiamonds, GHTool.GetEnumString(DiamondSourceType.Achievement), "Facebook");
        }
        else if(perk == SocialMediaEnum.TWITTER)
        {
            Singleton<PlayerModel>.instance.AddDiamondsWithAnimation(ServerVarsModel.twitterFollowDiamonds, DiamondTransactionType.Achievement);
            displayText = GHTool.Format("<sprite=\"textSprites\" index=0> " + LocalizationModel.GetLocalizedString("DIAMOND_REWARD"), ServerVarsModel.twitterFollowDiamonds);
            Singleton<AchievementModel>.instance.twitterFollow = true;
            Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, ServerVarsModel.twitterFollowDiamonds, GHTool.GetEnumString(DiamondSourceType.Achievement), "Twitter");
        }
        
        Singleton<NotificationModel>.instance.ShowNotification(displayText, 5f);
        RemoveFromList(); 
    }

    void RemoveFromList()
    {
        Destroy(this.gameObject); 
    }
}
