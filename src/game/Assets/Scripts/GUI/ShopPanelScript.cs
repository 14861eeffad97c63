/*
 * Drives the shop panel: it shows the diamond balance, a countdown to the shop's expiry and a
 * typed-out shopkeeper greeting, and fills the item slots from ShopModel's item list. Refresh asks
 * ShopModel to sync only when it reports that it needs to, and on success Init rebuilds the slots.
 * Either way, SetStoreAvailability then swaps between the shop content and the no-internet panel.
 * Update redraws the countdown every half second and calls Refresh once the time has run out.
 * Diamond changes arrive through a PlayerModel delegate subscribed in Awake and removed in
 * OnDestroy.
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// None marks an empty slot: Init hides any panel item whose entry has this ID.
/// </summary>
public enum ShopItemID
{
    Avatar,
    Chests,
    Egg,
    Equipment,
    HelperWeapon,
    HelperWeaponUpgrade,
    Perk,
    Pet,
    Relics,
    SkillPoint,
    None
}

public class ShopPanelScript : PanelScript
{
    [Header("General")]
    public GameObject shopContentGO;

    public tk2dUIItem shopInfoCloseButton;

    public TextMeshPro diamondText;
    public TextMeshPro timeLeftText;

    public ShopPanelItemScript[] shopPanelItems;

    public TextMeshPro shopKeeperDialogueText;

    [Header("Highlights")]
    public tk2dSprite highlightSprite;
    public tk2dSprite itemAnimationSprite;
    public ParticleSystem buyPS;

    [Header("Collections")]
    public tk2dSpriteCollectionData HUDCollection;
    public tk2dSpriteCollectionData ShopCollection;
    public tk2dSpriteCollectionData EquipmentCollection;
    public tk2dSpriteCollectionData HelperWeaponCollection;
    public tk2dSpriteCollectionData PetCollection;

    [Header("No Internet")]
    public GameObject noInternetPanelGO;
    public tk2dUIItem noInternetTryAgainButton;
    public TextMeshPro noInternetText;

    private ShopPanelItemScript currentShopItem;
    private Vector3 selectedItemPos;

    /// <summary>
    /// Starts at zero, so the first Update with visible content draws the countdown at once, then
    /// every 0.5 seconds.
    /// </summary>
    private float updateTimer;
    private bool needToSync = true;
    private bool needToRefresh = true;

    protected override void Awake()
    {
        base.Awake();
        
        // Loaded from Resources here, replacing any inspector value.
        PetCollection = Resources.Load<tk2dSpriteCollectionData>("Collections/PetImagesCollection Data/PetImagesCollection");

        Singleton<PlayerModel>.instance.DiamondChangedDelegate += DiamondChangedHandler;

        noInternetTryAgainButton.OnClick += TryAgainButtonHandler;

        UpdateLanguage(LocalizationModel.currentLanguage);

        // The content stays hidden behind the no-internet panel until Refresh decides. Init only
        // runs after a successful sync.
        SetStoreAvailability(false);
        Refresh();
    }

    private void Start()
    {
        UpdateDialogue();
    }

    protected override void OnDestroy()
    {
        Singleton<PlayerModel>.instance.DiamondChangedDelegate -= DiamondChangedHandler;

        noInternetTryAgainButton.OnClick -= TryAgainButtonHandler;

        base.OnDestroy();
    }

	public override void UpdateLanguage(Language language) {
        Singleton<LocalizationModel>.instance.SetFont(timeLeftText, language);
        Singleton<LocalizationModel>.instance.SetFont(noInternetText, language);
        Singleton<LocalizationModel>.instance.SetFont(diamondText, language);
        Singleton<LocalizationModel>.instance.SetFont(shopKeeperDialogueText, language);
    }

    protected void Update() {
		if (shopContentGO.activeInHierarchy) {
            updateTimer -= Time.deltaTime;
            if (updateTimer < 0) {
                updateTimer = 0.5f;

                TimeSpan timeLeftSpan = Singleton<ShopModel>.instance.shopExpireTime - GHTime.currentTimeUTC;

                string timeLeftValue = "<color=#fff233>" + GHTool.ShowTimeSpanHoursMinutesSeconds(timeLeftSpan) + "</color>";

                // Clamps the display so an expired shop reads 00:00:00 instead of a negative span.
                if (timeLeftSpan.TotalSeconds < 0) {
                    timeLeftValue = "<color=#fff233>00:00:00</color>";
                }

                timeLeftText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TIME_LEFT_VALUE"), "{0}", timeLeftValue);

				// This repeats on every half-second tick while the span stays non-positive and the
				// content is active.
				if(timeLeftSpan.TotalSeconds <= 0)
					Refresh();
            }
        }
    }

    public void Init()
    {
        SetTitle("SHOP_TITLE");
        SetDescription("SHOP_DESC");

        shopContentGO.SetActive(false);

        highlightSprite.gameObject.SetActive(false);

        SetStoreAvailability(true);

        // Taking the minimum keeps both collections in range. Slots past the list's end, and slots
        // whose entry is null, keep their previous state.
        int minCount = Mathf.Min(shopPanelItems.Length, Singleton<ShopModel>.instance.shopItemInfoList.Count);
        for (int i = 0; i < minCount; i++)
        {
            if (Singleton<ShopModel>.instance.shopItemInfoList[i] != null)
            {
                shopPanelItems[i].gameObject.SetActive(Singleton<ShopModel>.instance.shopItemInfoList[i].shopItemID != ShopItemID.None);
                shopPanelItems[i].InitItem(Singleton<ShopModel>.instance.shopItemInfoList[i], this);
            }
        }

        // Writes the current balance now, because the delegate only reports later changes.
        DiamondChangedHandler(Singleton<PlayerModel>.instance.Diamonds);
    }

    public void Refresh(ShopItemID itemID = ShopItemID.None)
    {
        // When no sync is needed, the existing slots are shown as they are, without running Init.
        if (Singleton<ShopModel>.instance.NeedToSync())
        {
           Singleton<ShopModel>.instance.Refresh((success) =>
           {
               if (success)
               {
                   Init();
               }
               SetStoreAvailability(success);
           });
        }
        else
        {
            SetStoreAvailability(true);
        }
    }

    public void SetStoreAvailability(bool isSuccess) {
        // Content needs both a successful sync and the server flag. With shopCurrentlyActive
        // false, the no-internet panel shows even after a successful sync.
        if (isSuccess && ServerVarsModel.shopCurrentlyActive) {
            noInternetPanelGO.SetActive(false);
            shopContentGO.SetActive(true);
        }
        else {
            noInternetPanelGO.SetActive(true);
            shopContentGO.SetActive(false);
        }
    }

    private void UpdateDialogue() {
        // Advances the greeting index at most once per shopDaysTilNextDialogue days. With 3, a
        // view on day 0 advances it on day 3 or later, and the clock restarts then.
        if (Singleton<PlayerModel>.instance.lastViewedDialogue.AddDays(ServerVarsModel.shopDaysTilNextDialogue) <= GHTime.currentTimeUTC) {
            Singleton<PlayerModel>.instance.lastViewedDialogue = GHTime.currentTimeUTC;
            Singleton<PlayerModel>.instance.shopDialogueCurrentIndex++;
        }

        string dialogueString = LocalizationModel.GetLocalizedString("SHOP_GREETING_0");
        // A tournament win has priority over a clan boss defeat, which has priority over the
        // indexed greeting. Each flag is cleared so its greeting shows once.
        if (Singleton<PlayerModel>.instance.shopDialogueTournamentWin) {
            dialogueString = LocalizationModel.GetLocalizedString("SHOP_GREETING_TOURNAMENTWIN");
            Singleton<PlayerModel>.instance.shopDialogueTournamentWin = false;
        }
        else if (Singleton<PlayerModel>.instance.shopDialogueClanBossDefeat) {
            dialogueString = LocalizationModel.GetLocalizedString("SHOP_GREETING_CLANVICTORY");
            Singleton<PlayerModel>.instance.shopDialogueClanBossDefeat = false;
        }
        else {
            dialogueString = LocalizationModel.GetLocalizedString("SHOP_GREETING_" + Singleton<PlayerModel>.instance.shopDialogueCurrentIndex);
        }

        // Hides the speech bubble's parent object when the chosen string is empty.
        shopKeeperDialogueText.transform.parent.gameObject.SetActive(dialogueString != string.Empty);

        StartCoroutine(TypeText(dialogueString));
    }

    private IEnumerator TypeText(string message) {
        shopKeeperDialogueText.text = string.Empty;

        foreach (char letter in message.ToCharArray()) {
            shopKeeperDialogueText.text += letter;
            // Spreads the message over about two seconds in total. For a 40-character message, 2 /
            // 40 gives 0.05 seconds per letter. An empty message never enters the loop, so no
            // division happens.
            yield return new WaitForSeconds(2f / (message.ToCharArray().Length));
        }
    }

    private void DiamondChangedHandler(int amount)
    {
        // Prefixes sprite index 0 from the textSprites asset to the amount.
        diamondText.text =  "<sprite=\"textSprites\" index=0>" + amount;
    }

    private void TryAgainButtonHandler()
    {
        // The blocker lasts up to 30 seconds. It is removed in the callback whether or not the
        // sync succeeded.
        int blockerID = ScreenBlocker.Add(30f, true);
        Singleton<ShopModel>.instance.Refresh((success) =>
        {
            ScreenBlocker.Remove(blockerID);
            if (success)
            {
                Init();
            }
            SetStoreAvailability(success);
        });
    }
}
