/*
 * Drives the player tab: it shows tap damage and gold, keeps the achievement and skill-tree badges
 * in step with the models, and runs a slide-out bar that chooses how many upgrades a purchase
 * buys. Awake registers the instance and subscribes handlers to game, player, achievement, avatar,
 * options and localization events, and OnDestroy removes every one of those subscriptions. The
 * tab's total for the menu bar is kept in playerTabNewCount, so MenuBar receives only differences.
 * The bar's show, hide and timer coroutines are started by name and share isMultiplierShowing and
 * isMultiplierMoving.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class PlayerTabScript : Singleton<PlayerTabScript> {

    public TextMeshPro playerTabHeader, coinText;
    public GameObject multiplierBar;
    public Vector3 multiplierBarShowPosition, multiplierBarHidePosition;
    /// <summary>
    /// This is how many seconds the bar stays out after ShowMultiplierBar starts before the timer
    /// coroutine hides it.
    /// </summary>
    public float timeToMoveMultiplierBar, multiplierBarCooldown = 5f;

    /// <summary>
    /// isMultiplierShowing is set only after the bar has fully slid out and cleared only after it
    /// has fully slid back. isMultiplierMoving is set while a show or hide coroutine runs, and
    /// pressMultiplierButton is blocked while it is set.
    /// </summary>
    private bool isMultiplierShowing, isMultiplierMoving;

    public tk2dUIItem x1Button, x10Button, x100Button, maxButton, multiplierButton;
    public tk2dSprite x1ButtonSprite, x10ButtonSprite, x100ButtonSprite, maxButtonSprite;
    public TextMeshPro x1ButtonText, x10ButtonText, x100ButtonText, maxButtonText;
    public TextMeshPro mulitplierText;

    public tk2dUIItem accountButton, skillTreeButton, achievementsButton, announcementButton;

    public CircleCountScript achievementsCount;

    public GameObject newSkillTreeIcon;

    public SwordMasterListItemScript playerListItem;

    /// <summary>
    /// This is the achievement-plus-new-avatar count already reported to MenuBar for Tab.TabPlayer.
    /// CalculateTabAdjustment sends only the change from this value and then stores the new total.
    /// </summary>
    private int playerTabNewCount;

    private void Awake() {
        InstanceController.RegisterInstance(this);

        Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChanged;

        // The bar starts at its hidden position, which matches isMultiplierShowing starting false.
        multiplierBar.transform.localPosition = multiplierBarHidePosition;

        Singleton<GameController>.instance.GameLoadedDelegate += SetMultiplierBar;
        // The parameterless SetTabHeaderText overload is the one bound here, and it reads the
        // current damage from PlayerModel.
        Singleton<GameController>.instance.GameLoadedDelegate += SetTabHeaderText;
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;

        x1Button.OnClick += pressX1Button;
        x10Button.OnClick += pressX10Button;
        x100Button.OnClick += pressX100Button;
        maxButton.OnClick += pressMaxButton;
        multiplierButton.OnClick += pressMultiplierButton;
        
        Singleton<PlayerModel>.instance.TapDamageChangedDelegate += SetTabHeaderText;

        accountButton.OnClick += AccountButtonClick;
        skillTreeButton.OnClick += SkillTreeButtonClick;
        achievementsButton.OnClick += AchievementsButtonClick;
        announcementButton.OnClick += AnnouncementButtonClick;

        Singleton<AchievementModel>.instance.UpdatedAchievementDelegate += AchievementUpdatedHandler;
        Singleton<AchievementModel>.instance.UpdatedDailyAchievementDelegate += DailyAchievementUpdatedHandler;
        
        Singleton<AvatarModel>.instance.AvatarModelLoadedDelegate += AvatarModelLoadedhandler;
        Singleton<AvatarModel>.instance.AvatarUnlockedDelegate += AvatarUnlockedHandler;
        Singleton<AvatarModel>.instance.AvatarsSeenDelegate += AvatarsSeenHandler;

        Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate += SetMultiplierBar;

        Singleton<PlayerModel>.instance.GoldChangedDelegate += GoldChangedHandler;
        Singleton<PlayerModel>.instance.SkillPointChangedDelegate += SkillPointsChanged;
    }

    private void Start() {
        // This is called from Start, after Awake, so fonts and localized texts are applied once in
        // the current language.
        LanguageChanged(LocalizationModel.currentLanguage);
    }

    private void OnDestroy() {
        Singleton<GameController>.instance.GameLoadedDelegate -= SetMultiplierBar;
        Singleton<GameController>.instance.GameLoadedDelegate -= SetTabHeaderText;
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;

        x1Button.OnClick -= pressX1Button;
        x10Button.OnClick -= pressX10Button;
        x100Button.OnClick -= pressX100Button;
        maxButton.OnClick -= pressMaxButton;
        multiplierButton.OnClick -= pressMultiplierButton;

        Singleton<PlayerModel>.instance.TapDamageChangedDelegate -= SetTabHeaderText;

        accountButton.OnClick -= AccountButtonClick;
        skillTreeButton.OnClick -= SkillTreeButtonClick;
        achievementsButton.OnClick -= AchievementsButtonClick;
        announcementButton.OnClick -= AnnouncementButtonClick;

        Singleton<AchievementModel>.instance.UpdatedAchievementDelegate -= AchievementUpdatedHandler;
        Singleton<AchievementModel>.instance.UpdatedDailyAchievementDelegate -= DailyAchievementUpdatedHandler;

        Singleton<AvatarModel>.instance.AvatarModelLoadedDelegate -= AvatarModelLoadedhandler;
        Singleton<AvatarModel>.instance.AvatarUnlockedDelegate -= AvatarUnlockedHandler;
        Singleton<AvatarModel>.instance.AvatarsSeenDelegate -= AvatarsSeenHandler;

        Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate -= SetMultiplierBar;

        Singleton<PlayerModel>.instance.GoldChangedDelegate -= GoldChangedHandler;
        Singleton<PlayerModel>.instance.SkillPointChangedDelegate -= SkillPointsChanged;

        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChanged;
    }

    /// <summary>
    /// The amount only gates the check; affordability is tested against PlayerModel.skillPoints.
    /// The loop walks every TalentID name, converts it back to the enum and stops at the first
    /// talent whose current unlock cost is below the points held. The icon and one notification are
    /// added only if the icon is not already active, so repeated point changes do not stack the
    /// count; nothing is hidden here when points drop.
    /// </summary>
    void SkillPointsChanged(int amount) {
        var talents = System.Enum.GetNames(typeof(TalentID));

        if (amount > 0) {
            var shouldShow = false;

            for (int i = 0; i < talents.Length; i++) {
                var talentID = GHTool.GetEnum<TalentID>(talents[i]);
                var skillCost = Singleton<SkillTreeModel>.instance.GetCurrentUnlockCost(talentID);
                shouldShow = Singleton<PlayerModel>.instance.skillPoints > skillCost;

                if (shouldShow) {
                    break;
                }
            }

            if (shouldShow && !newSkillTreeIcon.activeInHierarchy) {
                newSkillTreeIcon.SetActive(true);
                Singleton<MenuBar>.instance.IncreaseNotificationCount(Tab.TabPlayer);
            }
        }
    }

    private void GoldChangedHandler(double goldAmount) {
        // Gold is floored before shortening so the fraction is dropped, for example 1234.9 becomes
        // 1234. The leading tag is a TextMeshPro inline sprite from the textSprites asset.
        coinText.text = "<sprite=\"textSprites\" index=9> " + GHTool.ShowDoubleInShortString(System.Math.Floor(goldAmount));
    }

    private void AccountButtonClick() {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        Singleton<AccountModel>.instance.ShowAccountPanel();
    }

    private void AchievementsButtonClick() {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        Singleton<AchievementModel>.instance.CreateAchievementPanel();
    }

    private void AnnouncementButtonClick() {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        Singleton<AnnouncementModel>.instance.CreateAnnouncementPanel();
    }

    /// <summary>
    /// Daily achievement updates trigger the same recount as regular achievement updates.
    /// </summary>
    private void DailyAchievementUpdatedHandler() {
        AchievementUpdatedHandler(AchievementType.BossKill);
    }

    /// <summary>
    /// Brings the achievement badge to the model's collectable count by applying the difference.
    /// For example, a badge of 2 with 5 collectable calls Increase(3), and a badge of 4 with 1
    /// collectable calls Decrease(3). The badge is hidden at zero or below, and then the tab total
    /// is recomputed.
    /// </summary>
    private void AchievementUpdatedHandler(AchievementType type) {
        var collectableAchievements = Singleton<AchievementModel>.instance.GetCollectableCount();
        var currentCount = achievementsCount.CurrentCount;
        var difference = collectableAchievements - currentCount;

        if (difference > 0) {
            achievementsCount.Increase(difference);
        } else if (difference < 0) {
            achievementsCount.Decrease(Mathf.Abs(difference));
        }

        if (achievementsCount.CurrentCount <= 0) {
            achievementsCount.gameObject.SetActive(false);
        } else {
            achievementsCount.gameObject.SetActive(true);
        }

        CalculateTabAdjustment();
    }

    private void AvatarModelLoadedhandler() {
        CalculateTabAdjustment();
    }

    private void AvatarUnlockedHandler(AvatarID unlockedAvatarID) {
        CalculateTabAdjustment();
    }

    private void AvatarsSeenHandler(int numberOfAvatarsSeen) {
        // Lowering the stored total first counts the seen avatars as already removed. For example,
        // with playerTabNewCount 5 and 2 seen, it becomes 3. If the models now report 3, the
        // difference is 0 and MenuBar is left unchanged here.
        playerTabNewCount -= numberOfAvatarsSeen;
        CalculateTabAdjustment();
    }

    /// <summary>
    /// The outstanding total is collectable achievements plus new avatars, and only its change goes
    /// to MenuBar. For example, 3 collectable and 2 new avatars with playerTabNewCount 1 gives a
    /// difference of 4, so MenuBar rises by 4 and playerTabNewCount becomes 5.
    /// </summary>
    private void CalculateTabAdjustment() {
        var newCount = Singleton<AchievementModel>.instance.GetCollectableCount() + Singleton<AvatarModel>.instance.GetNumberOfNewAvatars();
        var difference = newCount - playerTabNewCount;

        if (difference > 0) {
            Singleton<MenuBar>.instance.IncreaseNotificationCount(Tab.TabPlayer, difference);
        } else if (difference < 0) {
            Singleton<MenuBar>.instance.DecreaseNotificationCount(Tab.TabPlayer, Mathf.Abs(difference));
        }

        playerTabNewCount += difference;
    }

    private void SkillTreeButtonClick() {
        // The count is decreased only if the icon was showing, which mirrors the single increase
        // in SkillPointsChanged and keeps the menu bar count balanced.
        if (newSkillTreeIcon.activeInHierarchy) {
            Singleton<MenuBar>.instance.DecreaseNotificationCount(Tab.TabPlayer);
        }

        newSkillTreeIcon.SetActive(false);

        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        Singleton<PanelModel>.instance.CreateSkillTreePanel(0, null);
    }

    private void GameLoadedHandler() {
        // Fills the coin text from the gold value once the game has loaded.
        GoldChangedHandler(Singleton<PlayerModel>.instance.gold);
    }

    /// <summary>
    /// TapDamageChangedDelegate passes the new damage here. The label after the number is greyed by
    /// a rich-text color tag.
    /// </summary>
    private void SetTabHeaderText(double tapDamage) {
        playerTabHeader.text = GHTool.ShowDoubleInShortString(tapDamage) + " <color=#9E9E9E>" + LocalizationModel.GetLocalizedString("TAP_DAMAGE") + "</color>";
    }

    private void SetTabHeaderText() {
        SetTabHeaderText(Singleton<PlayerModel>.instance.currentDamage);
    }

    /// <summary>
    /// Reapplies the stored upgrade amount on load, or when OptionsController reports a change, so
    /// the tints and label match it.
    /// </summary>
    private void SetMultiplierBar() {
        pressNumUpgradesButton(Singleton<OptionsController>.instance.upgradeAmount);
    }

    /// <summary>
    /// Shared by the four amount buttons and SetMultiplierBar. Every sprite is reset to the darker
    /// tint (27,42,46), and then the chosen amount's sprite gets the lighter tint (93,114,118)
    /// along with a matching BUY label. The choice is stored in OptionsController, and an open bar
    /// starts hiding afterwards.
    /// </summary>
    private void pressNumUpgradesButton(UpgradeAmount amt) {
        x1ButtonSprite.color = new Color(27f / 255f, 42f / 255f, 46f / 255f);
        x10ButtonSprite.color = new Color(27f / 255f, 42f / 255f, 46f / 255f);
        x100ButtonSprite.color = new Color(27f / 255f, 42f / 255f, 46f / 255f);
        maxButtonSprite.color = new Color(27f / 255f, 42f / 255f, 46f / 255f);

        switch(amt) {
            case UpgradeAmount.Upgrade1:
                x1ButtonSprite.color = new Color(93f / 255f, 114f / 255f, 118f / 255f);
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x1";
                break;
            case UpgradeAmount.Upgrade10:
                x10ButtonSprite.color = new Color(93f / 255f, 114f / 255f, 118f / 255f);
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x10";
                break;
            case UpgradeAmount.Upgrade100:
                x100ButtonSprite.color = new Color(93f / 255f, 114f / 255f, 118f / 255f);
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x100";
                break;
            case UpgradeAmount.UpgradeMax:
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " " + LocalizationModel.GetLocalizedString("MAX");
                maxButtonSprite.color = new Color(93f / 255f, 114f / 255f, 118f / 255f);
                break;
        }

        Singleton<OptionsController>.instance.SetNumUpgrades(amt);

        if (isMultiplierShowing) {
            StartCoroutine("HideMultiplierBar");
        }
    }

    /// <summary>
    /// Reapplies fonts to every text on the tab and rebuilds the localized strings. The multiplier
    /// label switch mirrors pressNumUpgradesButton but leaves the tints and the stored amount
    /// alone.
    /// </summary>
    void LanguageChanged(Language lang) {
        Singleton<LocalizationModel>.instance.SetFont(playerTabHeader);
        Singleton<LocalizationModel>.instance.SetFont(maxButtonText);
        Singleton<LocalizationModel>.instance.SetFont(coinText);
        Singleton<LocalizationModel>.instance.SetFont(x1ButtonText);
        Singleton<LocalizationModel>.instance.SetFont(x10ButtonText);
        Singleton<LocalizationModel>.instance.SetFont(x100ButtonText);
        Singleton<LocalizationModel>.instance.SetFont(mulitplierText);

        maxButtonText.text = LocalizationModel.GetLocalizedString("MAX");
        
        playerTabHeader.text = GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.currentDamage) + " <color=#9E9E9E>" + LocalizationModel.GetLocalizedString("TAP_DAMAGE") + "</color>";
        
        switch (Singleton<OptionsController>.instance.upgradeAmount) {
            case UpgradeAmount.Upgrade1:
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x1";
                break;
            case UpgradeAmount.Upgrade10:
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x10";
                break;
            case UpgradeAmount.Upgrade100:
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x100";
                break;
            case UpgradeAmount.UpgradeMax:
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " " + LocalizationModel.GetLocalizedString("MAX");
                break;
        }
    }

    /// <summary>
    /// Presses are ignored while a slide is running, so show and hide animations do not overlap;
    /// otherwise the button toggles the bar.
    /// </summary>
    public void pressMultiplierButton() {
        if (isMultiplierMoving) {
            return;
        }

        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);

        if (isMultiplierShowing) {
            StartCoroutine("HideMultiplierBar");
        } else {
            StartCoroutine("ShowMultiplierBar");
        }
    }

    /// <summary>
    /// Counts down multiplierBarCooldown seconds by frame time and then hides the bar. It is
    /// started by name so that HideMultiplierBar can stop it by the same name when the bar closes
    /// earlier.
    /// </summary>
    private IEnumerator MultiplierBarCooldown() {
        float timeLeft = multiplierBarCooldown;

        while (timeLeft > 0) {
            timeLeft -= Time.deltaTime;
            yield return null;
        }

        StartCoroutine("HideMultiplierBar");
    }

    private IEnumerator ShowMultiplierBar() {
        // The timer starts before the slide, so its countdown includes the slide-out time.
        StartCoroutine("MultiplierBarCooldown");

        isMultiplierMoving = true;

        if (!isMultiplierShowing) {
            float frac = 0;

            while (frac < 1) {
                // Each frame adds its share of timeToMoveMultiplierBar. For example, 0.25 s at
                // 0.0167 s frames adds about 0.067 per frame and finishes in about 15 frames.
                // Vector3.Lerp clamps frac, so an overshoot past 1 still lands on the end point,
                // and a zero time gives an infinite step that finishes in one frame.
                frac += Time.deltaTime / timeToMoveMultiplierBar;

                multiplierBar.transform.localPosition = Vector3.Lerp(multiplierBarHidePosition, multiplierBarShowPosition, frac);
                yield return null;
            }

            yield return null;

            // After one more frame, the exact shown position is set before the bar is marked as
            // shown.
            multiplierBar.transform.localPosition = multiplierBarShowPosition;

            isMultiplierShowing = true;
        }

        isMultiplierMoving = false;

        yield return null;
    }

    private IEnumerator HideMultiplierBar() {
        // Stopping the timer first keeps it from starting a second hide after this one.
        StopCoroutine("MultiplierBarCooldown");

        isMultiplierMoving = true;

        if (isMultiplierShowing) {
            float frac = 0;

            while (frac < 1) {
                // Uses the same frame-time stepping as ShowMultiplierBar, moving from the shown
                // position toward the hidden one.
                frac += Time.deltaTime / timeToMoveMultiplierBar;
                
                multiplierBar.transform.localPosition = Vector3.Lerp(multiplierBarShowPosition, multiplierBarHidePosition, frac);
                yield return null;
            }

            yield return null;

            multiplierBar.transform.localPosition = multiplierBarHidePosition;

            isMultiplierShowing = false;
        }

        isMultiplierMoving = false;

        yield return null;
    }

    /// <summary>
    /// Resets the position and both flags at once, with no animation.
    /// </summary>
    private void InstantHideMultiplierBar() {
        multiplierBar.transform.localPosition = multiplierBarHidePosition;

        isMultiplierMoving = false;
        isMultiplierShowing = false;
    }

    /// <summary>
    /// Disabling the component resets the bar to hidden and clears both flags, so a slide cut off
    /// midway cannot leave isMultiplierMoving set and block the toggle.
    /// </summary>
    private void OnDisable() {
        InstantHideMultiplierBar();
    }

    /// <summary>
    /// The amount buttons act only while isMultiplierShowing is set, so taps on a hidden or
    /// still-opening bar do nothing.
    /// </summary>
    public void pressX1Button() {
        if (isMultiplierShowing) {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
            pressNumUpgradesButton(UpgradeAmount.Upgrade1);
        }
    }

    public void pressX10Button() {
        if (isMultiplierShowing) {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
            pressNumUpgradesButton(UpgradeAmount.Upgrade10);
        }
    }

    public void pressX100Button() {
        if (isMultiplierShowing) {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
            pressNumUpgradesButton(UpgradeAmount.Upgrade100);
        }
    }

    public void pressMaxButton() {
        if (isMultiplierShowing) {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
            pressNumUpgradesButton(UpgradeAmount.UpgradeMax);
        }
    }
}
