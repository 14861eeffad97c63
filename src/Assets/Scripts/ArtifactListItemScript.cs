/*
 * Draws one row of the artifact list, showing icon, name, level, bonuses and upgrade cost, and
 * upgrades the artifact by one level or by several. Start wires the buttons and subscribes to
 * relic and language changes; Init binds the ArtifactInfo that both refreshers read. Three single
 * upgrades within the reset window reveal a multi-buy button for a few seconds. Each further buy
 * extends that time, and the button hides when nothing more can be bought.
 */
using UnityEngine;
using System.Collections;

public class ArtifactListItemScript : MonoBehaviour
{
    public tk2dSprite mainIcon;

    public tk2dUIItem upgradeButton;
    public tk2dSprite upgradeButtonSprite;
    public tk2dUITweenItem upgradeButtonTweenItem;
    public TMPro.TextMeshPro upgradeText;
    public TMPro.TextMeshPro costText;
    public GameObject costIcon;

    public tk2dUIItem infoButton;

    public TMPro.TextMeshPro nameText;
    public TMPro.TextMeshPro damageText;
    public TMPro.TextMeshPro effectText;

    public TMPro.TextMeshPro levelText;
    ArtifactInfo artifactInfo;

    public tk2dSprite blinkSprite;

    [Header("Multi Buy Button")]
    public tk2dUIItem multiBuyButton;
    public TMPro.TextMeshPro multiBuyText;
    public TMPro.TextMeshPro multiBuyCostText;

    /// <summary>
    /// True while the multi-buy button is visible; while it is, single upgrades extend its timer
    /// instead of counting taps.
    /// </summary>
    bool multiBuyShowing = false;
    int currentClickCount = 0;
    /// <summary>
    /// Seconds the multi-buy button stays visible after the last buy.
    /// </summary>
    float showTime = 3.0f;
    /// <summary>
    /// Seconds after each counted tap before the tap count resets.
    /// </summary>
    float resetCountTime = 2.0f;
    /// <summary>
    /// Number of single upgrades needed to reveal the multi-buy button.
    /// </summary>
    int clickCount = 3;

    // Use this for initialization
    void Start()
    {
        upgradeButton.OnRelease += UpdateButtonHandler;
        multiBuyButton.OnRelease += MultiBuyButtonHandler;
        infoButton.OnClick += InfoButtonHandler;

        //touch events
        Singleton<PlayerModel>.instance.RelicChangedDelegate += UpdateRelicHandler;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateText;

        // Refreshes at once so the row matches the current relics and language without waiting for
        // a change event.
        UpdateRelicHandler(Singleton<PlayerModel>.instance.relics);
        UpdateText(LocalizationModel.currentLanguage);
    }

    void OnDestroy()
    {
        upgradeButton.OnRelease -= UpdateButtonHandler;
        infoButton.OnClick -= InfoButtonHandler;

        Singleton<PlayerModel>.instance.RelicChangedDelegate -= UpdateRelicHandler;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateText;
    }

    public void Init(ArtifactInfo iArtifact)
    {
        artifactInfo = iArtifact;
        mainIcon.SetSprite(iArtifact.artifactID.ToString());
        UpdateRelicHandler(Singleton<PlayerModel>.instance.relics);
        UpdateText(LocalizationModel.currentLanguage);
    }

    //button handlers
    protected void UpdateButtonHandler()
    {
        if (artifactInfo != null && ArtifactIsUpgradable())
        {
            //update model
            Singleton<ArtifactModel>.instance.UpgradeArtifact(artifactInfo.artifactID);
            //animation stuff
            this.StopCoroutine("UpgradeAnimation");
            this.StartCoroutine("UpgradeAnimation");

            if (multiBuyShowing)
            {
                CancelInvoke("HideMultiBuyButton");
                Invoke("HideMultiBuyButton", showTime);
            }
            else
            {
                // Each tap schedules its own reset and earlier ones are not cancelled, so the
                // count clears 2 s after the first tap of a burst. Example: taps at 0, 0.5 and 1.0
                // s reach 3 and show the button. Taps at 0, 1.5 and 2.5 s are cleared at 2.0 s, so
                // the third tap only makes 1.
                currentClickCount++;
                Invoke("ResetClickCount", resetCountTime);
                if (currentClickCount >= clickCount)
                {
                    ShowMultiBuyButton();
                    Invoke("HideMultiBuyButton", showTime);
                }
            }

            // Runs after every upgrade so the multi-buy label follows the new cost, or hides when
            // no levels can be bought.
            UpdateMultiBuy();
        }
    }

    void ShowMultiBuyButton()
    {
        multiBuyShowing = true;
        multiBuyButton.gameObject.SetActive(true);
        UpdateMultiBuy();
    }

    void HideMultiBuyButton()
    {
        multiBuyShowing = false;
        multiBuyButton.gameObject.SetActive(false);
    }

    void ResetClickCount()
    {
        currentClickCount = 0;
    }

    protected void InfoButtonHandler()
    {
        if (artifactInfo != null)
        {
            Singleton<PanelModel>.instance.CreateArtifactInfoPanel(artifactInfo.artifactID, null);
        }
    }

    public void UpdateRelicHandler(double iRelic)
    {
        if (artifactInfo != null)
        {
            // A gold button with its tween means an upgrade is possible now; gray with no tween
            // means it is not.
            if (ArtifactIsUpgradable())
            {
                upgradeButtonSprite.SetSprite("goldButtonBig");
                upgradeButtonTweenItem.enabled = true;
            }
            else
            {
                upgradeButtonSprite.SetSprite("grayButtonBig");
                upgradeButtonTweenItem.enabled = false;
            }
        }
    }

    bool ArtifactIsUpgradable()
    {
        // Relics are floored and the cost ceiled, matching the displayed cost. A cost of 10.2
        // needs 11 relics, and 10.9 relics counts as 10.
        return !artifactInfo.isMaxed && (System.Math.Floor(Singleton<PlayerModel>.instance.relics) >= System.Math.Ceiling(artifactInfo.upgradeCost));
    }

    protected void UpdateText(Language language)
    {
        Singleton<LocalizationModel>.instance.SetFont(nameText, language);
        Singleton<LocalizationModel>.instance.SetFont(effectText, language);
        Singleton<LocalizationModel>.instance.SetFont(damageText, language);
        Singleton<LocalizationModel>.instance.SetFont(levelText, language);
        Singleton<LocalizationModel>.instance.SetFont(upgradeText, language);
        Singleton<LocalizationModel>.instance.SetFont(costText, language);

        nameText.text = LocalizationModel.GetLocalizedString("ARTIFACT_NAME_" + GHTool.GetEnumString(artifactInfo.artifactID));
        damageText.text = Singleton<BonusModel>.instance.GetBonusDisplayString(artifactInfo.totalDamageBonus, BonusType.ArtifactDamage, null);
        if (artifactInfo.bonusType != BonusType.None)
        {
            effectText.text = Singleton<BonusModel>.instance.GetBonusDisplayString(artifactInfo.totalEffectBonus, artifactInfo.bonusType, null);
        }
        else
        {
            effectText.text = string.Empty;
        }

        levelText.text = GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "<#52B8F0>" + artifactInfo.level + "</color>");

        if (artifactInfo.isMaxed)
        {
            upgradeText.text = LocalizationModel.GetLocalizedString("MAX");
            costText.text = string.Empty;
            costIcon.SetActive(false);
        }
        else
        {
            upgradeText.text = LocalizationModel.GetLocalizedString("UPGRADE");
            // The cost is ceiled here as in ArtifactIsUpgradable, so the shown number is exactly
            // what the check requires.
            costText.text = GHTool.ShowDoubleInShortString(System.Math.Ceiling(artifactInfo.upgradeCost), true);
            costIcon.SetActive(true);
        }
    }

    //animation stuff
    IEnumerator UpgradeAnimation()
    {
        Color whiteWithAlpha = new Color(1f, 1f, 1f, 0.7f);
        Color whiteNoAlpha = new Color(1f, 1f, 1f, 0f);
        blinkSprite.color = whiteWithAlpha;
        // The flash holds at 0.7 alpha for one frame before the fade begins.
        yield return new WaitForEndOfFrame();

        float colorFadeTime = 0.5f;
        float timer = 0;
        // Fades linearly to transparent over 0.5 s, then sets clear so the end state is exact
        // whatever the last frame's timer was.
        while (timer < colorFadeTime)
        {
            blinkSprite.color = Color.Lerp(whiteWithAlpha, whiteNoAlpha, timer / colorFadeTime);
            yield return null;
            timer += Time.deltaTime;
        }
        blinkSprite.color = Color.clear;
    }

    bool ArtifactIsMultiUpgradable()
    {
        return !artifactInfo.isMaxed && (System.Math.Floor(Singleton<PlayerModel>.instance.relics) >= System.Math.Ceiling(artifactInfo.GetMultiUpgradeCost()));
    }

    protected void MultiBuyButtonHandler()
    {
        if (artifactInfo != null && ArtifactIsMultiUpgradable())
        {
            //update model
            Singleton<ArtifactModel>.instance.MultiUpgradeArtifact(artifactInfo.artifactID);
            //animation stuff
            this.StopCoroutine("UpgradeAnimation");
            this.StartCoroutine("UpgradeAnimation");

            UpdateMultiBuy();

            // Each multi-buy restarts the hide timer, so the button stays up while the player
            // keeps buying.
            CancelInvoke("HideMultiBuyButton");
            Invoke("HideMultiBuyButton", showTime);
        }
    }

    void UpdateMultiBuy()
    {
        int maxBuy = artifactInfo.GetMaxMultiUpgrade();
        double maxCost = System.Math.Ceiling(artifactInfo.GetMultiUpgradeCost());
        // When no levels can be bought the button hides; otherwise it shows "x" with the level
        // count and the ceiled total cost.
        if (maxBuy <= 0)
        {
            HideMultiBuyButton();
        }
        else
        {
            multiBuyText.text = "x" + maxBuy;
            multiBuyCostText.text = GHTool.ShowDoubleInShortString(maxCost, true);
        }
    }
}
