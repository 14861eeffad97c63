/*
 * Keeps the artifact tab's scrolling list and its discover banner in step with the artifact and
 * player models. Awake subscribes to tab switches, relic changes, game load and artifact unlock,
 * upgrade and salvage events. GameLoadedHandler builds the rows once from the unlocked artifacts,
 * and later events add, re-initialise or destroy single rows keyed by ArtifactID.
 * UpdateDiscoverBanner picks one of three banner states and refreshes fonts and the total damage
 * line. The upgrade, salvage and tab handlers read scrollListItems, which stays null until
 * GameLoadedHandler has run InitListItems.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ArtifactListScript : Singleton<ArtifactListScript>
{
    public Transform scrollListParent;
    public GameObject listItemPrefab;

    public TMPro.TextMeshPro relicHeaderText;
    public TMPro.TextMeshPro allDamageText;
    public GameObject preArtifactContent;
    public tk2dSlicedSprite scrollBG;
    public GameObject discoverBanner;
    public TMPro.TextMeshPro discoverTilteText;
    public TMPro.TextMeshPro discoverDescText;
    public TMPro.TextMeshPro discoverButtonText;
    public TMPro.TextMeshPro discoverButtonCostText;
    public tk2dSprite discoverButtonSprite;
    public tk2dUITweenItem discoverButtonTweenItem;
    public GameObject noItemBanner;

    public GameObject buyArtifactListItem;
    public tk2dUIItem buyButton;

    ArtifactModel aMod;
    /// <summary>
    /// One row per unlocked artifact, keyed by its id. It is created in InitListItems with the
    /// GHComparers comparer.
    /// </summary>
    Dictionary<ArtifactID, ArtifactListItemScript> scrollListItems;

    protected void Awake()
    {
        // Model events are subscribed here in Awake. Language changes and the buy button are wired
        // later, in Start.
        InstanceController.RegisterInstance(this);

        aMod = ArtifactModel.instance;

        MenuBar.instance.tabSwitchedDelegate += SwitchedTabHandler;
        PlayerModel.instance.RelicChangedDelegate += UpdateRelicHandler;
        GameController.instance.GameLoadedDelegate += GameLoadedHandler;

        aMod.artifactUnlockedDelegate += UnlockArtifactHandler;
        aMod.artifactUpgradeDelegate += UpgradeArtifactHandler;
        aMod.artifactSalvagedDelegate += SalvageArtifactHandler;
    }

    protected void Start()
    {
        // The Language argument passed by this event is not used for fonts, since
        // UpdateDiscoverBanner reads LocalizationModel.currentLanguage itself.
        LocalizationModel.instance.LanguageChangedDelegate += UpdateDiscoverBanner;
        buyButton.OnClick += BuyButtonHandler;
    }

    void OnDestroy()
    {
        // Only the buy button handler is removed here. The model subscriptions made in Awake stay
        // attached.
        buyButton.OnClick -= BuyButtonHandler;
    }

    void GameLoadedHandler()
    {
        UpdateRelicHandler(PlayerModel.instance.relics);
        UpdateDiscoverBanner(Language.English);

        // This guard builds the rows only on the first load. Rebuilding would call Dictionary.Add
        // with ids already present, and that throws.
        if (scrollListItems == null)
        {
            InitListItems();
        }
    }

    protected void InitListItems()
    {
        scrollListItems = new Dictionary<ArtifactID, ArtifactListItemScript>(GHComparers.ArtifactIDComparer);

        List<ArtifactInfo> unlockedInfos = aMod.GetAllUnlockedArtifactInfos();

        if (unlockedInfos.Count > 0)
        {
            for (int i = 0; i < unlockedInfos.Count; i++)
            {
                GameObject go = Instantiate(listItemPrefab, scrollListParent.position, Quaternion.identity);
                go.transform.SetParent(scrollListParent);
                ArtifactListItemScript itemScript = go.GetComponent<ArtifactListItemScript>();
                itemScript.Init(unlockedInfos[i]);
                scrollListItems.Add(unlockedInfos[i].artifactID, itemScript);
                // The total is recomputed after each row is added. The final text is the same as
                // computing it once after the loop.
                UpdateAllDamageText();
            }
        }
        else
        {
            // With no unlocked artifacts, the damage line is left blank instead of showing a 0%
            // bonus.
            allDamageText.text = string.Empty;
        }
    }

    protected void BuyButtonHandler()
    {
        // Relics are floored and the cost is ceiled before comparing. For example, 9.7 relics
        // becomes 9 and a 9.2 cost becomes 10, so the panel does not open. This is the same rule
        // that grays the button in UpdateDiscoverBanner.
        if (System.Math.Floor(PlayerModel.instance.relics) >= System.Math.Ceiling(aMod.nextArtifactCost))
        {
            PanelModel.instance.CreateConfirmDiscoverArtifactPanel(null);
        }
    }

    protected bool ShouldShowPreArtifactScrolllist()
    {
        // The pre-artifact content shows only when nothing is unlocked and relics are exactly
        // zero.
        return aMod.unlockedArtifactCount == 0 && PlayerModel.instance.relics == 0;
    }

    protected void AddArtifactListItem(ArtifactInfo iUnlocked)
    {
        GameObject go = Instantiate(listItemPrefab, scrollListParent.position, Quaternion.identity);
        go.transform.SetParent(scrollListParent);
        ArtifactListItemScript itemScript = go.GetComponent<ArtifactListItemScript>();
        itemScript.Init(iUnlocked);
        // The row is added without a duplicate check, so Add throws if this id already has a row.
        scrollListItems.Add(iUnlocked.artifactID, itemScript);

        UpdateDiscoverBanner(Language.English);
        UpdateAllDamageText();
    }

    public void UnlockArtifactHandler(ArtifactInfo iUnlocked)
    {
        string artifactName = GHTool.GetEnumString(iUnlocked.artifactID);
        // The row is not added right away. It is added in the callback passed to the queued reward
        // animation, so it appears only when that callback runs.
        RewardAnimationController.instance.QueueMultiRewardAnimation(RewardAnimationType.Artifact, LocalizationModel.GetLocalizedString("ARTIFACT_NAME_" + artifactName), artifactName, delegate
        {
            AddArtifactListItem(iUnlocked);
        }, 2);
    }

    public void UpgradeArtifactHandler(ArtifactInfo iUpgraded)
    {
        // An upgrade for an artifact without a row changes no row, but the damage total is still
        // refreshed.
        if (scrollListItems.ContainsKey(iUpgraded.artifactID))
        {
            scrollListItems[iUpgraded.artifactID].Init(iUpgraded);
        }

        UpdateAllDamageText();
    }

    public void SalvageArtifactHandler(ArtifactInfo iSalvaged)
    {
        ArtifactID id = iSalvaged.artifactID;
        if (scrollListItems.ContainsKey(id))
        {
            // The row's GameObject is destroyed and its key removed together, so the dictionary
            // never holds a destroyed row.
            Destroy(scrollListItems[id].gameObject);
            scrollListItems.Remove(id);
        }

        UpdateDiscoverBanner(Language.English);
        UpdateAllDamageText();
    }

    public void UpdateRelicHandler(double iRelic)
    {
        // The relic count is floored before formatting, matching the floor used in the
        // affordability checks.
        relicHeaderText.text = "<sprite=\"textSprites\" index=3> " + GHTool.ShowDoubleInShortString(System.Math.Floor(iRelic), true);
        UpdateDiscoverBanner(Language.English);
    }

    public void UpdateDiscoverBanner(Language iLanguage = Language.English)
    {
        // Case one: no artifacts and no relics, so only the pre-artifact content is shown.
        if (ShouldShowPreArtifactScrolllist())
        {
            discoverBanner.SetActive(false);
            noItemBanner.SetActive(false);
            preArtifactContent.SetActive(true);
        }
        else if (aMod.GetAvailableArtifactCount() == 0)
        {
            // Case two: nothing is left to discover. The title shows the collected count and the
            // buy button is hidden. The discover banner's active state is left as it was.
            discoverTilteText.text = aMod.unlockedArtifactCount.ToString() + " " + LocalizationModel.GetLocalizedString("ARTIFACTS_COLLECTED");
            discoverDescText.text = LocalizationModel.GetLocalizedString("ARTIFACTS_ALL_COLLECTED_DESC");
            buyButton.gameObject.SetActive(false);
            noItemBanner.SetActive(false);
            preArtifactContent.SetActive(false);
        }
        else
        {
            // Case three: more artifacts can be discovered, so the banner and buy button are
            // shown.
            discoverBanner.SetActive(true);
            buyButton.gameObject.SetActive(true);

            if (aMod.unlockedArtifactCount == 0)
            {
                noItemBanner.SetActive(true);
            }
            else
            {
                noItemBanner.SetActive(false);
            }

            preArtifactContent.SetActive(false);

            if (aMod.unlockedArtifactCount == 0)
            {
                discoverTilteText.text = LocalizationModel.GetLocalizedString("ARTIFACTS");
            }
            else
            {
                discoverTilteText.text = aMod.unlockedArtifactCount.ToString() + " " + LocalizationModel.GetLocalizedString("ARTIFACTS_COLLECTED");
            }

            discoverDescText.text = LocalizationModel.GetLocalizedString("ARTIFACTS_DESC");

            discoverButtonText.text = LocalizationModel.GetLocalizedString("DISCOVER");
            discoverButtonCostText.text = GHTool.ShowDoubleInShortString(System.Math.Ceiling(aMod.nextArtifactCost), true);

            // When the ceiled cost can't be afforded, the button turns gray and its tween is
            // disabled.
            if (System.Math.Floor(PlayerModel.instance.relics) < System.Math.Ceiling(aMod.nextArtifactCost))
            {
                discoverButtonSprite.SetSprite("grayButtonBig");
                discoverButtonTweenItem.enabled = false;
            }
            else
            {
                discoverButtonSprite.SetSprite("buttonTealBig");
                discoverButtonTweenItem.enabled = true;
            }
        }

        // Fonts are applied after every branch, using the current language rather than the
        // parameter.
        Language language = LocalizationModel.currentLanguage;
        LocalizationModel.instance.SetFont(discoverTilteText, language);
        LocalizationModel.instance.SetFont(discoverDescText, language);
        LocalizationModel.instance.SetFont(discoverButtonText, language);
        LocalizationModel.instance.SetFont(discoverButtonCostText, language);
        LocalizationModel.instance.SetFont(relicHeaderText, language);
        UpdateAllDamageText();
    }

    protected void SwitchedTabHandler(Tab tab)
    {
        if (tab == Tab.TabArtifact)
        {
            if (ShouldShowPreArtifactScrolllist())
            {
                // The scroll background is recoloured only in the empty pre-artifact state.
                scrollBG.color = new Color(0.23529412f, 0.22745098f, 0.3254902f, 1f);
            }
            else
            {
                foreach (ArtifactListItemScript itemScript in scrollListItems.Values)
                {
                    // Each row gets the current relic total whenever the artifact tab opens.
                    itemScript.UpdateRelicHandler(PlayerModel.instance.relics);
                }
            }
        }
    }

    void UpdateAllDamageText()
    {
        LocalizationModel.instance.SetFont(allDamageText, LocalizationModel.currentLanguage);
        // The summed artifact damage is a fraction shown as a percent. For example, 0.35 × 100
        // gives "35%", followed by the grey localized bonus label.
        allDamageText.text = GHTool.ShowDoubleInShortString(ArtifactModel.instance.GetAllArtifactDamage() * 100, true) + "% <color=#9E9E9E>" + LocalizationModel.GetLocalizedString("BONUS_ArtifactDamage") + "</color>";
    }
}
