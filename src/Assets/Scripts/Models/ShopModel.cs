/*
 * Keeps the client's copy of the rotating shop: six item slots, three chest IDs, and a table of
 * chest contents read from the ShopDisplayInfo doc. On game load, registered players fetch the
 * list through Refresh. Refresh parses the six slots into ShopItemInfo objects, fills their
 * localized texts, announces each typed slot through ShopItemRefreshedDelegate, then fires
 * ShopNewItemsDelegate. BuyItem deducts diamonds locally before asking the server, adds them back
 * if the purchase is not confirmed, and re-parses the updated list returned with the rewards. A
 * language change re-localizes the held items in place and announces them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopModel : Singleton<ShopModel> {

	#region Constants and Readonly

	/// <summary>
	/// Number of slots ParseList reads; the server keys are suffixed 0 through 5.
	/// </summary>
	private const int NUM_SHOP_ITEMS = 6;

	#endregion

	#region Properties

    /// <summary>
    /// Expiry of the current list as sent by the server; NeedToSync compares it with the current
    /// UTC time.
    /// </summary>
    public DateTime shopExpireTime { get; private set; }
    /// <summary>
    /// Every ParseList rebuilds this with new instances in slot order, so listeners should match
    /// items by itemShopSlot rather than by reference.
    /// </summary>
    public List<ShopItemInfo> shopItemInfoList { get; private set; }
    /// <summary>
    /// Keyed by chestID and rebuilt on each game load; null before the first one.
    /// </summary>
    public Dictionary<string, ShopChestInfo> allShopChestInfo { get; private set; }

	#endregion

	#region Fields

	public bool isNewDay = false;
    /// <summary>
    /// Fired after a successful Refresh has parsed the list and stored the expiry time.
    /// </summary>
    public Action ShopNewItemsDelegate;
    /// <summary>
    /// IDs for the three chest slots, filled on each successful Refresh; the entries are null until
    /// then.
    /// </summary>
    public string[] chestIDs = new string[3];

    /// <summary>
    /// Fired for each slot whose type resolved to something other than None, both after parsing and
    /// after a language change.
    /// </summary>
    public Action<ShopItemInfo> ShopItemRefreshedDelegate;
    
    /// <summary>
    /// Last list response passed to ParseList, kept so that a call without an argument parses it
    /// again.
    /// </summary>
    private ServerResponse tempListResponse;
    private int tempItemCount;
    /// <summary>
    /// True until a Refresh succeeds and reset on every game load, which makes NeedToSync report
    /// true.
    /// </summary>
    private bool firstSync = true;

	#endregion

	#region Methods

	/// <summary>
	/// Subscribes to the game-load and language events, so the GameController and LocalizationModel
	/// instances must exist when this runs. The list is created here so that the language handler
	/// can iterate it before any sync.
	/// </summary>
	private void Awake()
	{
		GameController.instance.GameLoadedDelegate += GameLoadedHandler;
		LocalizationModel.instance.LanguageChangedDelegate += LanguageChangedHandler;
		shopItemInfoList = new List<ShopItemInfo>();
	}

	/// <summary>
	/// Runs on every game load. Clearing firstSync makes NeedToSync report true until the next
	/// successful Refresh. Only registered players fetch the list, but the chest table is loaded
	/// either way.
	/// </summary>
	private void GameLoadedHandler()
	{
        firstSync = true;

       
        if (AccountModel.instance.IsPlayerRegistered)
        {
            Refresh();
        }

        LoadShopChestInfo();

    }

    /// <summary>
    /// Recomputes texts for the held items in the new language; items whose type is None are
    /// re-localized but not announced.
    /// </summary>
    private void LanguageChangedHandler(Language language)
    {
        for(int i = 0; i < shopItemInfoList.Count; i++)
        {
            ShopItemInfo item = shopItemInfoList[i];
            UpdateShopItemInfoLocalizations(item);
            if(item.shopItemID != ShopItemID.None && ShopItemRefreshedDelegate != null)
            {
                ShopItemRefreshedDelegate(item);
            }
        }
    }

    /// <summary>
    /// Rows with no chestID cell are skipped, and other missing cells become 0. A repeated chestID
    /// overwrites the earlier row. If the doc is absent the table stays empty, so GetChestInfo
    /// returns null.
    /// </summary>
    private void LoadShopChestInfo()
    {
        allShopChestInfo = new Dictionary<string, ShopChestInfo>();
        InfoDoc doc = InfoDocs.GetInfoDoc("ShopDisplayInfo");
        if(doc != null)
        {
            for (int i = 0; i < doc.GetRowCount(); i++)
            {
                string chestID;
                if (!doc.TryGetCell(i, "chestID", out chestID))
                {
                    continue;
                }

                ShopChestInfo item = new ShopChestInfo(string.Empty, chestID, doc.TryGetCellOrDefault(i, "chestType", 0),
                    doc.TryGetCellOrDefault(i, "cost", 0), doc.TryGetCellOrDefault(i, "totalItems", 0),
                    doc.TryGetCellOrDefault(i, "equipmentLegendary", 0), doc.TryGetCellOrDefault(i, "skillPoints", 0),
                    doc.TryGetCellOrDefault(i, "petsLvl5", 0), doc.TryGetCellOrDefault(i, "weapons", 0),
                    doc.TryGetCellOrDefault(i, "equipmentRare", 0), doc.TryGetCellOrDefault(i, "petsLvl1", 0));

                allShopChestInfo[chestID] = item;
            }
        }
    }

    /// <summary>
    /// Returns false only when three things hold: a sync has succeeded since the last game load,
    /// the expiry time is still ahead, and the list is non-empty. For example, after a Refresh with
    /// expiry 12:00, a call at 11:00 returns false and a call at 12:00 returns true.
    /// </summary>
    public bool NeedToSync()
    {
        if (!firstSync && GHTime.currentTimeUTC < shopExpireTime && shopItemInfoList.Count > 0)
        {
            GHDebug.LogError("Don't Sync yet. Current TIme:" + GHTime.currentTimeUTC + "   expireTime:"+ shopExpireTime);
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Requests the list from the server. On success the chest IDs, the six slots and the expiry
    /// time are stored before ShopNewItemsDelegate fires; on failure the held state is left as it
    /// was. The optional callback receives the success flag in both cases.
    /// </summary>
    public void Refresh(System.Action<bool> callBack = null)
    {
        ServerAPI.ShopGetList(delegate (ServerResponse result) {
            if (result.IsSuccess)
            {
                firstSync = false;
                ServerResponse serverResponseList = result.GetServerResponse("list");

                // Missing chest keys fall back to these IDs, so all three chest slots hold a name
                // after a successful sync.
                chestIDs[0] = serverResponseList.GetValueOrDefault("chest_id_1", "Bronze1");
                chestIDs[1] = serverResponseList.GetValueOrDefault("chest_id_2", "Silver1");
                chestIDs[2] = serverResponseList.GetValueOrDefault("chest_id_3", "Gold1");

                ParseList(serverResponseList);
                shopExpireTime = serverResponseList.GetValueOrDefault("shop_expire_time", GHTime.currentTime);
                if (ShopNewItemsDelegate != null)
                {
                    ShopNewItemsDelegate();
                }
            }

            if(callBack != null)
            {
                callBack(result.IsSuccess);
            }
      
        },null);
    }

    /// <summary>
    /// Passing null parses the cached list again, and with no cached list nothing changes.
    /// Otherwise the held list is replaced by six fresh items. Slot i is read from the keys item:i,
    /// item_level:i, shop_cost:i, shop_count_left:i and item_type:i, and missing values become
    /// empty text or 0.
    /// </summary>
    private void ParseList(ServerResponse responseList = null)
    {
        if (responseList != null)
        {
            tempListResponse = responseList;
        }

        if (tempListResponse == null)
            return;

        // clear old shop items
        this.shopItemInfoList.Clear();
        
        // get info for each item
        for (var i = 0; i < NUM_SHOP_ITEMS; i++)
        {
            var NewShopItem = new ShopItemInfo();

            NewShopItem.itemServerName = tempListResponse.GetValueOrDefault("item:" + i.ToString(), string.Empty);
            NewShopItem.level = tempListResponse.GetValueOrDefault("item_level:" + i.ToString(), 0d);

            NewShopItem.cost = tempListResponse.GetValueOrDefault("shop_cost:" + i.ToString(), 0);

            NewShopItem.itemsLeft = tempListResponse.GetValueOrDefault("shop_count_left:" + i.ToString(), 0);

            NewShopItem.itemShopSlot = i;

            // An unrecognized type string yields None, which leaves the texts empty and suppresses
            // the refresh notification below.
            NewShopItem.shopItemID = ConvertServerToShopItem(tempListResponse.GetString("item_type:" + i.ToString(), string.Empty));

            UpdateShopItemInfoLocalizations(NewShopItem);

            shopItemInfoList.Add(NewShopItem);

            // Subscribers hear about each item as soon as it is added, before the later slots are
            // parsed.
            if(NewShopItem.shopItemID != ShopItemID.None && ShopItemRefreshedDelegate != null)
            {
                ShopItemRefreshedDelegate(NewShopItem);
            }
        }
    }

    /// <summary>
    /// Fills name, stats, description and icon ID according to the item's type. Chests, eggs,
    /// weapons, perks, avatars and unknown types keep their empty texts. For equipment and pets,
    /// itemServerName must parse as the matching enum.
    /// </summary>
    void UpdateShopItemInfoLocalizations(ShopItemInfo newShopItem)
    {
        switch (newShopItem.shopItemID)
        {
            case ShopItemID.Chests:
                {
                    //handle by chest panel
                }
                break;
            case ShopItemID.Egg:
                {
                    // handled by egg panel
                }
                break;
            case ShopItemID.Equipment:
                {
                    EquipmentID equipmentID = GHTool.GetEnum<EquipmentID>(newShopItem.itemServerName);
                    var equipmentInfo = Singleton<EquipmentModel>.instance.GetEquipmentInfo(equipmentID);
                    string rarity = string.Empty;
                    // Rarity 1 adds a space, 2 a blue RARE tag and 3 a yellow LEGENDARY tag; any
                    // other value adds nothing.
                    switch (equipmentInfo.rarity)
                    {
                        case 1:
                            rarity = " ";
                            break;
                        case 2:
                            rarity = " (<#5f8eed>" + LocalizationModel.GetLocalizedString("RARE") + "</color>)";
                            break;
                        case 3:
                            rarity = " (<#f9d224>" + LocalizationModel.GetLocalizedString("LEGENDARY") + "</color>)";
                            break;
                    }


                    newShopItem.itemNameText = LocalizationModel.GetLocalizedString(equipmentInfo.equipmentID.ToString()) + rarity;

                    // The item level is truncated to an int for the bonus lookup, so a level of
                    // 3.7 uses 3.
                    newShopItem.itemStatsText = Singleton<BonusModel>.instance.GetBonusDisplayString(equipmentInfo.GetBonusAmount(false, (int)newShopItem.level), equipmentInfo.bonusType);
                    newShopItem.itemDescText = LocalizationModel.GetLocalizedString("SHOP_DESC_EQUIPMENT_" + equipmentInfo.category);
                    newShopItem.itemIconStringID = equipmentID + "";
                }
                break;
            case ShopItemID.HelperWeapon:
                {
                }
                break;
            case ShopItemID.HelperWeaponUpgrade:
                {
                    newShopItem.itemNameText = LocalizationModel.GetLocalizedString("PREMIUM_WEAPON_UPGRADE");
                    newShopItem.itemStatsText = LocalizationModel.GetLocalizedString("SHOP_STATS_WEAPON_UPGRADE");
                    newShopItem.itemDescText = LocalizationModel.GetLocalizedString("SHOP_DESC_WEAPON_UPGRADE");
                    newShopItem.itemIconStringID = "helperWeaponUpgradeIconTab";
                }
                break;
            case ShopItemID.Perk:
                {
                }
                break;
            case ShopItemID.Pet:
                {
                    PetID petID = GHTool.GetEnum<PetID>(newShopItem.itemServerName);
                    var itemInfo = Singleton<PetModel>.instance.GetPetInfo(petID);
                    var currentPetLevel = Singleton<PetModel>.instance.GetPetInfo(petID).level;

                    newShopItem.itemNameText = LocalizationModel.GetLocalizedString("PET_NAME_" + petID);

                    // Shows the pet's current level and the next one, e.g. Level 4 then Level 5,
                    // with the arrow sprite between them.
                    newShopItem.itemStatsText = LocalizationModel.GetLocalizedString("LEVEL").Replace("{0}", currentPetLevel.ToString()) + "<sprite=\"textSprites\" index=17>" + LocalizationModel.GetLocalizedString("LEVEL").Replace("{0}", (currentPetLevel + 1).ToString());

                    // Each stat pair uses the pet's level plus the offered level, then one above
                    // that: a pet at level 4 with an item level of 2 compares damage at 6 and 7.
                    string activebonusStat1 = Singleton<BonusModel>.instance.GetBonusDisplayString(itemInfo.GetActiveDamage(itemInfo.level + (int)newShopItem.level), BonusType.PetDamage);
                    string endActiveBonusStat1 = Singleton<BonusModel>.instance.GetBonusDisplayString(itemInfo.GetActiveDamage(itemInfo.level + (int)newShopItem.level + 1), BonusType.PetDamage);

                    string passiveBonusStat1 = Singleton<BonusModel>.instance.GetBonusDisplayString(itemInfo.GetActiveBonus(itemInfo.level + (int)newShopItem.level), itemInfo.bonusType);
                    string endPassiveBonusStat1 = Singleton<BonusModel>.instance.GetBonusDisplayString(itemInfo.GetActiveBonus(itemInfo.level + (int)newShopItem.level + 1), itemInfo.bonusType);

                    newShopItem.itemDescText = activebonusStat1 + "<sprite=\"textSprites\" index=17>" + endActiveBonusStat1 + "\n"
                    + passiveBonusStat1 + "<sprite=\"textSprites\" index=17>" + endPassiveBonusStat1;


                    newShopItem.itemIconStringID = GHTool.GetEnumString(petID);
                }
                break;
            case ShopItemID.Relics:
                {
                    newShopItem.itemNameText = LocalizationModel.GetLocalizedString("RELICS");
                    // For relics and skill points the level holds the amount granted, shown in
                    // short form after a plus sign.
                    newShopItem.itemStatsText = "+" + GHTool.ShowDoubleInShortString(newShopItem.level) + " " + LocalizationModel.GetLocalizedString("RELICS");
                    newShopItem.itemDescText = LocalizationModel.GetLocalizedString("SHOP_DESC_RELICS");
                    newShopItem.itemIconStringID = "ShopRelic";
                }
                break;
            case ShopItemID.SkillPoint:
                {
                    newShopItem.itemNameText = LocalizationModel.GetLocalizedString("SKILL_POINT");
                    newShopItem.itemStatsText = "+" + GHTool.ShowDoubleInShortString(newShopItem.level) + " " + LocalizationModel.GetLocalizedString("SKILL_POINT");
                    newShopItem.itemDescText = LocalizationModel.GetLocalizedString("SHOP_DESC_SKILL_POINTS");
                    newShopItem.itemIconStringID = "ShopSkillPoint";
                }
                break;
				case ShopItemID.Avatar:
				{
					
				}
				break;
            default:
                {

                }
                break;
        }

    }

    /// <summary>
    /// Diamonds are checked and deducted before the request. If that check fails nothing else
    /// happens and neither callback runs. The screen blocker stays up until the server answers.
    /// </summary>
    public void BuyItem(string serverNameItemID, int diamondCost, Action<System.Action> callbackBeforeReward = null, Action<bool> callBack = null)
    {
        bool canSpend = Singleton<PlayerModel>.instance.CheckEnoughDiamondsThenSpend(diamondCost, DiamondTransactionType.Server, PurchaseType.BearShop, serverNameItemID, true);
        if (canSpend)
        {
            var blockID = ScreenBlocker.Add();

            List<int> equipmentToDelete = Singleton<EquipmentModel>.instance.GetRemoveAbleList(10);
            ServerAPI.ShopPurchaseItem(serverNameItemID, diamondCost, equipmentToDelete, delegate (ServerResponse result) {
                ScreenBlocker.Remove(blockID);

                // A purchase counts only when the call succeeds and did_purchase is true; in every
                // other case the deducted diamonds are added back.
                if (result.IsSuccess && result.GetValueOrDefault("did_purchase", false))
                {
                    // The caller receives an action that applies the rewards and decides when to
                    // run it, so an animation can play first; without a caller action the rewards
                    // are applied at once.
                    if(callbackBeforeReward != null)
                    {
                        callbackBeforeReward(delegate() {
                            ProcessRewards(result);
                        });
                    }
                    else
                    {
                        ProcessRewards(result);
                    }
                    
                }
                else
                {
                    //refund
                    Singleton<PlayerModel>.instance.AddDiamonds(diamondCost, DiamondTransactionType.Server);
                    HandlerBuyFail(result);
                }

                if (callBack != null)
                {
                    // Reports the same success test. When the reward action is deferred, this can
                    // run before the rewards are applied.
                    callBack(result.IsSuccess && result.GetValueOrDefault("did_purchase", false));
                }
            }, null);
        }
    }


    /// <summary>
    /// Hands the response to RewardModel, then reloads the slots from the list in that response so
    /// the counts left reflect the purchase.
    /// </summary>
    public void ProcessRewards(ServerResponse response)
    {
        Singleton<RewardModel>.instance.ProcessRewards(response);
        var serverResponseList = response.GetServerResponse("list");
        ParseList(serverResponseList);
    }

    /// <summary>
    /// Maps server type strings to slot types; the three crate strings all map to Chests.
    /// </summary>
    private ShopItemID ConvertServerToShopItem(string val)
    {
        if (val == "pet") {
			return ShopItemID.Pet;
        }
        else if (val == "relics") {
			return ShopItemID.Relics;
        }
		else if (val == "equipment") {
			return ShopItemID.Equipment;
        }
		else if (val == "weapon") {
			return ShopItemID.HelperWeapon;
        }
		else if (val == "premium_weapon") {
			return ShopItemID.HelperWeaponUpgrade;
        }
		else if (val == "item") {
			return ShopItemID.Perk;
        }
		else if (val == "skill_point") {
			return ShopItemID.SkillPoint;
        }
		else if (val == "crate1") {
			return ShopItemID.Chests;
        }
		else if (val == "crate2") {
			return ShopItemID.Chests;
        }
		else if (val == "crate3") {
			return ShopItemID.Chests;
        }
		else if (val == "avatar") {
			return ShopItemID.Avatar;
        }
		else {
			return ShopItemID.None;
        }
    }

    private PerkID ConvertServerToPerkID(string val)
    {
        if (val == "make_it_rain")
        {
            return PerkID.MakeItRain;
        } 
        else if(val == "make_it_rain_clan")
        {
            return PerkID.ClanMakeItRain;
        }
        else if (val == "doom")
        {
            return PerkID.Doom;
        }
        else if (val == "mana_potion")
        {
            return PerkID.ManaPotion;
        }
        else if (val == "power_of_swiping")
        {
            return PerkID.PowerOfSwipe;
        }
        else if(val == "double_damage")
        {
            return PerkID.DoubleDamage;
        }
		else
        {
            return PerkID.None;
        }

    }

    private void HandlerBuyFail(ServerResponse response)
    {
        if (!response.IsSuccess)
        {
            return;
        }

        if(!response.GetValueOrDefault("did_purchase", false))
        {
        }
    }

    /// <summary>
    /// index must be 0 to 2. Returns null when the ID at that index is not in the chest table.
    /// </summary>
    public ShopChestInfo GetChestInfo(int index)
    {
        ShopChestInfo shopChestInfo = null;
        if (allShopChestInfo.ContainsKey(chestIDs[index]))
        {
            shopChestInfo = allShopChestInfo[chestIDs[index]];
        }
        return shopChestInfo;
    }


    #endregion
}
