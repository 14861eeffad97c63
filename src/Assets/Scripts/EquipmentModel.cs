/*
 * Keeps the player's equipment state: a catalog of every droppable item read from the
 * "EquipmentInfo" info doc in Awake, the backpack of owned items, the unlocked looks, the last
 * stage already counted for drops and a list of extra drop stages. Local saves go through
 * SaveToSaveDict and LoadFromSaveDict. LoadFromServer rebuilds the backpack from the server's list
 * and carries over equipped and locked state from the previous backpack. SyncToServer compares
 * server totals with local ones and requests fresh lists when they differ, counting open requests
 * in equipmentSyncing. Equipped items push bonuses into BonusModel under one source string per
 * category, and listeners hear about changes through the public Action fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class EquipmentModel : Singleton<EquipmentModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave {

    /// <summary>
    /// Raised by ApplyEquipmentBonus with the item's uniqueID and the item, both when a bonus is
    /// applied and when it is removed.
    /// </summary>
    public System.Action<int, EquipmentInfo> EquipmentModifierChangedDelegate;
    /// <summary>
    /// Raised only through CallUpdateNewIcons.
    /// </summary>
    public System.Action<EquipmentCategory> UpdateNewIcons;
    /// <summary>
    /// Raised with Init and a null item after the game loads and after LoadFromServer, and with Add
    /// for tournament equipment.
    /// </summary>
    public System.Action<EquipmentAction, EquipmentInfo> UpdatedBackpack;
    /// <summary>
    /// Raised by UpdateEquippedEquipmentLook after the equipped item's look has been changed.
    /// </summary>
    public System.Action<EquipmentCategory, EquipmentID> UpdatedLook;

    /// <summary>
    /// Catalog of every item definition, filled once by ParseEquipmentInfo; the first row for an ID
    /// wins.
    /// </summary>
    Dictionary<EquipmentID, EquipmentInfo> allEquipmentInfo;
    /// <summary>
    /// Unlocked look IDs. Every path that fills it leaves out the five category defaults and None,
    /// so a fresh player has an empty list.
    /// </summary>
    List<EquipmentID> allLookIDs;
    /// <summary>
    /// Owned items; each item's uniqueID doubles as its slot ID in saves, server data and removal
    /// calls.
    /// </summary>
    List<EquipmentInfo> backpackEquipment;
    /// <summary>
    /// Stages that grant a drop beyond the regular interval. GetUncollectedEquipments stops at the
    /// first entry above the current stage, so the list must be in ascending order.
    /// </summary>
    List<int> extraEquipmentDrops;
    /// <summary>
    /// Highest stage whose regular drop has already been counted; GetUncollectedEquipments counts
    /// only drop stages above it.
    /// </summary>
    public int lastMaxStage;
    public int numLooks;
    /// <summary>
    /// Number of EquipmentList requests sent by SyncToServer that have not answered yet.
    /// </summary>
    int equipmentSyncing = 0;

    void Awake()
    {
        // These singletons must already exist when this Awake runs, because their delegates are
        // subscribed to here.
        Singleton<PrestigeModel>.instance.prestigeDelegate += PrestigeHandler;
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
        Singleton<GameController>.instance.BonusModelLoadedDelegate += BonusModelLoadedHandler;
        Singleton<BonusModel>.instance.bonusUpdatedDelegate += BonusUpdatedHandler;
        allEquipmentInfo = new Dictionary<EquipmentID, EquipmentInfo>(GHComparers.EquipmentIDComparer);
        allLookIDs = new List<EquipmentID>();
        backpackEquipment = new List<EquipmentInfo>();
        extraEquipmentDrops = new List<int>();

        // Must run after allEquipmentInfo is created, since parsing writes into it.
        ParseEquipmentInfo();
    }

    public bool IsEquipmentSyncing() {
        return equipmentSyncing != 0;
    }

    void BonusUpdatedHandler(BonusType bonusType, double amount) {
        // Only the five equipment boost types set the flag; every other bonus type is ignored.
        System.Boolean flag = false;
        if (bonusType == BonusType.ArmorBoost) {
            flag = true;
        }
        else if (bonusType == BonusType.AuraBoost) {
            flag = true;
        }
        else if (bonusType == BonusType.HelmetBoost) {
            flag = true;
        }
        else if (bonusType == BonusType.SlashBoost) {
            flag = true;
        }
        else if (bonusType == BonusType.SwordBoost) {
            flag = true;
        }

        // Lets each equipped item recompute its bonus when one of the boosts changes.
        if (flag)
            RefreshAllEquipmentBonuses();
    }

    void GameLoadedHandler() {
        // Counts items still flagged new and adds that count to the equipment tab badge.
        List<EquipmentInfo> equipList = GetBackpackEquipment();
        int newCount = 0;
        for(int i = 0; i < equipList.Count; i++) {
            if(equipList[i].isNew) {
                newCount++;
            }
        }
        Singleton<MenuBar>.instance.IncreaseNotificationCount(Tab.TabEquipment, newCount);

        if (UpdatedBackpack != null)
            UpdatedBackpack(EquipmentAction.Init, null);

        // Snapshot taken at load; no other line in this class updates numLooks.
        numLooks = allLookIDs.Count;
    }

    void BonusModelLoadedHandler() {
        RefreshAllEquipmentBonuses();
    }

    void RefreshAllEquipmentBonuses() {
        // Only equipped items are refreshed.
        for (int i = 0; i < backpackEquipment.Count; i++) {
            EquipmentInfo equipmentInfo = backpackEquipment[i];
            if (equipmentInfo.equipped ) {
                equipmentInfo.RefreshEquipmentBonus();

            } 
        }
    }

    void PrestigeHandler() {
    }

    /// <summary>
    /// Builds the catalog from the info doc; if the doc is missing, the catalog stays empty.
    /// </summary>
    void ParseEquipmentInfo() {
        InfoDoc doc = InfoDocs.GetInfoDoc("EquipmentInfo");
        if(doc != null) {
            //for each stats
            for (int rowIndex = 0; rowIndex < doc.GetRowCount(); rowIndex++) {
                //get and process each piece of data
                EquipmentCategory equipmentCategory = EquipmentCategory.None;
                // A row is skipped whole as soon as any of its six cells is missing or fails to
                // parse.
                if (!doc.TryGetCell<EquipmentCategory>(rowIndex, "EquipmentCategory", out equipmentCategory))
                    continue;

                EquipmentID equipmentID = EquipmentID.None;
                if (!doc.TryGetCell<EquipmentID>(rowIndex, "EquipmentID", out equipmentID))
                    continue;

                BonusType bonusType = BonusType.None;
                if (!doc.TryGetCell<BonusType>(rowIndex, "BonusType", out bonusType))
                    continue;

                float attributeBaseAmount = 0;
                if (!doc.TryGetCell<float>(rowIndex, "AttributeBaseAmount", out attributeBaseAmount))
                    continue;

                float attributeBaseInc = 0;
                if (!doc.TryGetCell<float>(rowIndex, "AttributeBaseInc", out attributeBaseInc))
                    continue;

                int rarity = 1;
                if (!doc.TryGetCell<int>(rowIndex, "Rarity", out rarity))
                    continue;

                // Clamps rarity to at least 1, so a sheet value of 0 or -2 is stored as 1.
                if (rarity < 1)
                    rarity = 1;

                EquipmentInfo equipInfo = new EquipmentInfo(equipmentCategory, equipmentID, bonusType, attributeBaseAmount, attributeBaseInc, rarity);
                // On a duplicate ID the earlier row is kept and an error is logged.
                if (allEquipmentInfo.ContainsKey(equipmentID)) {
                    Debug.LogError("Duplicate Equipment Info: " + equipmentID);
                }
                else
                    allEquipmentInfo.Add(equipmentID, equipInfo);
            }
        }
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict) {
        // Keys each item by its uniqueID as text, so two items sharing a uniqueID would leave only
        // the last one in the save.
        Dictionary<string, Dictionary<string, object>> equipmentData = new Dictionary<string, Dictionary<string, object>>();
        for (int i = 0; i < backpackEquipment.Count; i++) {
            equipmentData[backpackEquipment[i].uniqueID.ToString()] = backpackEquipment[i].GetSaveDict();
        }
        saveDict["allEquipment"] = equipmentData;

        // Copying the looks into a HashSet drops any repeated IDs.
        HashSet<EquipmentID> lookData = new HashSet<EquipmentID>();
        foreach (EquipmentID ei in allLookIDs)
        {
            lookData.Add(ei);
        }
        saveDict["allLookIDs"] = lookData;
        saveDict["lastMaxStage"] = lastMaxStage;
        saveDict["extraEquipmentDrops"] = extraEquipmentDrops;
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict) {
        // Clears the backpack, looks and extra drops first, so the load replaces state instead of
        // merging into it.
        ClearAll();
        //load equipment data
        if (saveDict.ContainsKey("allEquipment")) {
            // Assumes the value stored under the key is not null; a null value would fail in the
            // foreach.
            Dictionary<string, Dictionary<string, object>> equipmentData = saveDict.GetValueOrDefault<Dictionary<string, Dictionary<string, object>>>("allEquipment", null);
            foreach (KeyValuePair<string, Dictionary<string, object>> data in equipmentData) {
                EquipmentInfo equipmentInfo = new EquipmentInfo();
                // Items whose saved data LoadSaveDict rejects are dropped from the backpack.
                if (equipmentInfo.LoadSaveDict(data.Value)) {
                    AddToBackpack(equipmentInfo);
                    // Items saved as equipped get Equip called after they are added to the
                    // backpack.
                    if (equipmentInfo.equipped)
                        equipmentInfo.Equip();
                }
            }
        }

        if (saveDict.ContainsKey("allLookIDs"))
        {
            HashSet<EquipmentID> lookData = saveDict.GetValueOrDefault<HashSet<EquipmentID>>("allLookIDs", null);
            foreach (EquipmentID savedLook in lookData)
            {
                // Default looks and None are filtered out, just as AddToLookList does.
                if (savedLook != EquipmentID.AuraDefault && savedLook != EquipmentID.HatDefault && savedLook != EquipmentID.SlashDefault &&
                    savedLook != EquipmentID.SuitDefault && savedLook != EquipmentID.WeaponDefault && savedLook != EquipmentID.None)
                {
                    allLookIDs.Add(savedLook);
                }
            }
        }

        // Falls back to 0 when no stage was saved.
        lastMaxStage = saveDict.GetValueOrDefault("lastMaxStage", 0);
        // Falls back to the list that ClearAll just emptied.
        extraEquipmentDrops = saveDict.GetValueOrDefault("extraEquipmentDrops", extraEquipmentDrops);
    }

    public void CallUpdateNewIcons(EquipmentCategory equipmentCategory) {
        if (UpdateNewIcons != null)
            UpdateNewIcons(equipmentCategory);
    }

    #region ServerSave
    /// <summary>
    /// Sends only the equipped items, as equipmentID text mapped to uniqueID, together with the
    /// look list.
    /// </summary>
    public void SaveToServer(Dictionary<string, object> saveDict) {
        List<EquipmentInfo> equipped = GetEquippedInfos();
        Dictionary<string, object> equippedSave = new Dictionary<string, object>();
        for (int i = 0; i < equipped.Count; i++) {
            equippedSave.Add(equipped[i].equipmentID.ToString(), equipped[i].uniqueID);
        }
        saveDict["savedEquipped"] = equippedSave;
        saveDict["allLookIDs"] = allLookIDs;
    }

    public void LoadFromServer(Dictionary<string, object> saveDict) {
        // The whole load runs inside one try block, so an exception logs its stack trace and skips
        // every later step, leaving any changes made so far in place.
        try {
            if (saveDict.ContainsKey("allLookIDs")) {
                // Looks are replaced only when the server sends them.
                allLookIDs.Clear();
                List<object> lookList = GHTool.GetValueOrEmpty<List<object>>("allLookIDs", saveDict);
                for (int i = 0; i < lookList.Count; i++) {
                    EquipmentID lookID = GHTool.GetEnum<EquipmentID>(lookList[i].ToString());
                        if (lookID != EquipmentID.AuraDefault && lookID != EquipmentID.HatDefault && lookID != EquipmentID.SlashDefault &&
                            lookID != EquipmentID.SuitDefault && lookID != EquipmentID.WeaponDefault && lookID != EquipmentID.None) {
                        allLookIDs.Add(lookID);
                    }
                }
            }

            // Server's record of what was equipped. Each entry is built only to be matched by ID
            // and slot, with level 0.
            List<EquipmentInfo> savedEquipped = new List<EquipmentInfo>();
            if (saveDict.ContainsKey("savedEquipped")) {
                Dictionary<string, object> equippedList = GHTool.GetValueOrDefault("savedEquipped", saveDict, (Dictionary<string, object>)null);
                for (int i = 0; i < equippedList.Count; i++) {
                    EquipmentID equipmentID = GHTool.GetEnum<EquipmentID>(equippedList.ElementAt(i).Key);
                    int slot = Convert.ToInt32(equippedList.ElementAt(i).Value);
                    EquipmentInfo equipInfo = new EquipmentInfo(equipmentID, slot, 0, equipmentID);
                    savedEquipped.Add(equipInfo);
                }
            }

            // When the server sends a full list, the backpack is rebuilt from it.
            if (saveDict.ContainsKey("equipment_list")) {
                // A non-empty local backpack's equipped items take priority over the server's
                // savedEquipped record.
                if (backpackEquipment.Count > 0) {
                    savedEquipped.Clear();
                    savedEquipped = GetEquippedInfos();
                }
                // Locked items are captured before the backpack is cleared, so their locks can be
                // restored on matching server items.
                List<EquipmentInfo> locked = GetLockedInfos();
                backpackEquipment.Clear();

                // Removes every category's bonus before the rebuild; Equip calls below add bonuses
                // back for the items that get equipped.
                RemoveAllEquipmentBonus();
                List<object> serverList = GHTool.GetValueOrEmpty<List<object>>("equipment_list", saveDict);
                for (int i = 0; i < serverList.Count; i++) {
                    Dictionary<string, object> equipList = serverList[i] as Dictionary<string, object>;
                    if(equipList != null) {
                        // A missing equipment_id becomes EquipmentID.Bad, and a missing level or
                        // slot becomes 0.
                        EquipmentID equipmentID = GHTool.GetValueOrDefault("equipment_id", equipList, EquipmentID.Bad);
                        int level = GHTool.GetValueOrDefault("level", equipList, 0);
                        int slot = GHTool.GetValueOrDefault("slot", equipList, 0);
                        EquipmentInfo equipInfo = new EquipmentInfo(equipmentID, slot, level, equipmentID);
                        // Items that came from the server are never counted as new.
                        equipInfo.MarkAsSeen();
                        int equippedIndex = -1;
                        for (int j = 0; j < savedEquipped.Count; j++) {
                            // Matches on ID and slot. The matched entry is then removed, so each
                            // saved entry equips at most one item.
                            if (savedEquipped[j].equipmentID == equipmentID && savedEquipped[j].uniqueID == slot) {
                                equipInfo.Equip();
                                equippedIndex = j;
                                break;
                            }
                        }
                            
                        if (equippedIndex != -1) {
                            savedEquipped.RemoveAt(equippedIndex);
                        }

                        for (int j = 0; j < locked.Count; j++) {
                            // Locks are matched on ID and level, not on slot. Each locked entry is
                            // used once; for example, two locked level-5 items of one ID lock the
                            // first two matching server items.
                            if (locked[j].equipmentID == equipmentID && locked[j].level == level) {
                                equipInfo.ToggleLock();
                                locked.RemoveAt(j);
                                break;
                            }
                        }
                            
                        AddToBackpack(equipInfo);
                        AddToLookList(equipmentID);
                    }
                }

                // Saved equipped entries that matched no server item fall back to equipping the
                // highest-level item of their category.
                for (int i = 0; i < savedEquipped.Count; i++) {
                    EquipHighestLevel(savedEquipped[i].category);
                }
            }
            if (saveDict.ContainsKey("max_equipment_stage")) {
                lastMaxStage = GHTool.GetValueOrDefault("max_equipment_stage", saveDict, lastMaxStage);
            }

            if (saveDict.ContainsKey("equipment_drop_stage_list")) {
                List<object> list = saveDict["equipment_drop_stage_list"] as List<object>;
                // Sorted ascending, which the early break in GetUncollectedEquipments needs.
                extraEquipmentDrops = GHTool.ConvertToIntList(list).OrderBy(v => v).ToList();
            }

            if (UpdatedBackpack != null)
                UpdatedBackpack(EquipmentAction.Init, null);
        }
        catch(Exception ex) {
            Debug.LogError(ex.StackTrace);
        }
    }

    /// <summary>
    /// Compares server totals with local state and fetches or adopts the server's data where they
    /// differ.
    /// </summary>
    public void SyncToServer(Dictionary<string, object> data) {
        if(data.ContainsKey("equipment_sync_sum")) {
            int sum = GHTool.GetValueOrDefault("equipment_sync_sum", data, 0);
            // A differing level sum triggers a full EquipmentList fetch. The counter rises before
            // the request and falls in the callback whether or not it succeeds, and only a
            // successful reply is loaded.
            if (sum != GetEquipmentLevelSum()) {
                    equipmentSyncing++;
                    ServerAPI.EquipmentList((ServerResponse result) => {
                        equipmentSyncing--;
                        if (result.IsSuccess) {
                            LoadFromServer(result.GetData());
                        }
                    }, null);
            }
        }

        if(data.ContainsKey("player_look_count")) {
            int count = GHTool.GetValueOrDefault("player_look_count", data, 0);
            // A differing look count fetches the server's look list and replaces the local one,
            // filtering out the defaults.
            if(count != Singleton<EquipmentModel>.instance.allLookIDs.Count) {
                ServerAPI.EquipmentLookList((ServerResponse result) => {
                    if(result.IsSuccess && result.ContainsKey("equipment_look_list")) {
                        List<object> lookList = result.GetList("equipment_look_list");
                        allLookIDs.Clear();
                        for (int i = 0; i < lookList.Count; i++) {
                            EquipmentID lookID = GHTool.GetEnum<EquipmentID>(lookList[i].ToString());
                            if (lookID != EquipmentID.AuraDefault && lookID != EquipmentID.HatDefault && lookID != EquipmentID.SlashDefault &&
                                lookID != EquipmentID.SuitDefault && lookID != EquipmentID.WeaponDefault && lookID != EquipmentID.None) {
                                allLookIDs.Add(lookID);
                            }
                        }
                    }
                }, null);
            }
        }

        if(data.ContainsKey("max_equipment_stage")) {
            int maxStage = GHTool.GetValueOrDefault("max_equipment_stage", data, 0);
            // The server's max stage is taken as-is, whether it is higher or lower.
            if(maxStage != lastMaxStage) {
                lastMaxStage = maxStage;
            }
        }

        if (data.ContainsKey("total_equipment_collected")) {
            double progress = Singleton<AchievementModel>.instance.GetAchievmentInfo(AchievementType.EquipmentCollected).GetProgress();
            int totalCollected = GHTool.GetValueOrDefault("total_equipment_collected", data, 0);
            // The achievement is compared and set using the integer part of its progress.
            if ((int)progress != totalCollected) {
                Singleton<AchievementModel>.instance.SetProgress(AchievementType.EquipmentCollected, totalCollected);
            }
        }
    }
    #endregion

    /// <summary>
    /// Counts drops earned but not yet collected. Regular drops fall at equipmentStageMin plus
    /// multiples of equipmentStageDelta. For example, with min 10, delta 5, lastMaxStage 14 and a
    /// reached stage of 27, tempStage moves past 14 to 15, then stages 15, 20 and 25 are counted,
    /// giving 3. Extra drops at or below the current stage are added on top.
    /// </summary>
    public int GetUncollectedEquipments() {        
        int maxStageReached = Singleton<PlayerModel>.instance.GetMaxStageReached();
        int currentStage = (int)Singleton<StageLogicController>.instance.currentStage;
        // Handle the case where the player is on a boss stage, which means the current max stage hasn't been saved yet
        // due to the fact that the stage can be lost, which would save as the max stage, making this incorrectly conclude that
        // the player has beaten this stage.
        if (Singleton<StageLogicController>.instance.bossDefeated) {
            // After a boss is beaten, the next stage is treated as reached even though the max
            // stage has not been saved yet.
            currentStage = Singleton<StageLogicController>.instance.mainStageLogic.GetNextStage();
        }
        if (maxStageReached < currentStage)
            maxStageReached = currentStage;

        // Below the first drop stage nothing can be owed.
        if (maxStageReached < ServerVarsModel.equipmentStageMin)
            return 0;

        // Raises lastMaxStage on the field itself: with min 10 and a stored 0 it becomes 9, so
        // stage 10 counts as a drop.
        if (lastMaxStage < ServerVarsModel.equipmentStageMin)
            lastMaxStage = ServerVarsModel.equipmentStageMin - 1;

        int result = 0;
        int stageDelta = ServerVarsModel.equipmentStageDelta;
        int tempStage = ServerVarsModel.equipmentStageMin;
        
        while (tempStage <= lastMaxStage) {
            tempStage = tempStage + stageDelta;
        }
        
        while (maxStageReached >= tempStage) {
            result++;
            tempStage = tempStage + stageDelta;
        }

        for (int i = 0; i < extraEquipmentDrops.Count; i++) {
            // Relies on ascending order and stops at the first extra stage beyond the current one.
            if (extraEquipmentDrops[i] <= currentStage)
                result++;
            else
                    break;
        }
        return result;
    }

    /// <summary>
    /// On the furthest stage reached, the stage is a drop boss when its distance above
    /// equipmentStageMin - 1 is a multiple of the delta. With min 10 and delta 5, stage 14 gives 5
    /// and returns true, while stage 15 gives 6 and returns false. On any other stage, it returns
    /// true only when the following stage is an extra drop.
    /// </summary>
    public bool IsEquipmentDropBoss() {
        int maxStageReached = Singleton<PlayerModel>.instance.GetMaxStageReached();
        int currentStage = (int)Singleton<StageLogicController>.instance.currentStage;
        if (currentStage == maxStageReached) {
            int topStage = currentStage - (ServerVarsModel.equipmentStageMin - 1);

            // Stages below equipmentStageMin - 1 give a negative value and never drop; stage min -
            // 1 itself gives 0 and returns true.
            if (topStage < 0)
                return false;
            else {
                return topStage % ServerVarsModel.equipmentStageDelta == 0;
            }
        }
        else if (Singleton<EquipmentModel>.instance.extraEquipmentDrops.Contains(currentStage + 1)) {
            return true;
        }

        return false;
    }

    public List<int> GetEquippedSlots() {
        List<int> result = new List<int>();
        // Casts 0 through 4 to EquipmentCategory and collects the uniqueID of whatever is equipped
        // in each.
        for (int i = 0; i <= 4; i++) {
            EquipmentInfo info = GetEquippedInfo((EquipmentCategory)i);
            if (info != null)
                result.Add(info.uniqueID);
        }

        return result;
    }

    /** Get all the equipment in the backpack */
    public List<EquipmentInfo> GetBackpackEquipment() {
        // Returns the live list rather than a copy. GetRemoveAbleList replaces the field with a
        // new sorted list, so a reference taken earlier goes stale after that call.
        return backpackEquipment;
    }

    /** Get the slot ids of the equipment to be removed */
    public List<int> GetRemoveAbleList(int numToAdd) {
        // Permanently reorders the backpack by level times rarity modifier, weakest first. If the
        // rare modifier were 3, a level-4 rare would score 12 and sort after a level-10 common
        // scoring 10.
        backpackEquipment = backpackEquipment.OrderBy(o => o.level * RarityModifier(o.rarity)).ToList();
        List<int> removeSlots = new List<int>();
        // For example, with 2 free slots and 5 items to add, 3 slots are needed. Locked and
        // equipped items are skipped, so fewer IDs come back when there are not enough candidates.
        // Nothing is removed here; only slot IDs are returned.
        int toRemove = numToAdd - GetRoomLeftInBackpack();
        if (toRemove > 0) {
            for (int i = 0; removeSlots.Count < toRemove && i < backpackEquipment.Count; i++) {
                if (!backpackEquipment[i].locked && !backpackEquipment[i].equipped) {
                    removeSlots.Add(backpackEquipment[i].uniqueID);
                }
            }
        }

        return removeSlots;
    }

    /// <summary>
    /// Rarity 2 and 3 use server-set modifiers; any other rarity weighs 1.
    /// </summary>
    int RarityModifier(int rarity) {
        if (rarity == 2)
            return ServerVarsModel.equipmentRareToCommonModifier;
        else if (rarity == 3)
            return ServerVarsModel.equipmentLegendaryToCommonModifier;
        else
            return 1;
    }

    /** Get the amount of equipment that can dropped */
    public int GetAllEquipmentCount() {
        return allEquipmentInfo.Count;
    }

    /** Get the amount of equipment in the backpack */
    public int GetBackpackCount() {
        return backpackEquipment.Count;
    }

    /** Get the number of equipment that equipped */
    public int GetNumOfEquipped() {
        int numEquipped = 0;
        for (int i = 0; i < backpackEquipment.Count; i++) {
            if (backpackEquipment[i].equipped) {
                numEquipped++;
            }
        }

        return numEquipped;
    }

    /** Get the number of equipment that not equipped */
    public int GetNumOfNotEquipped() {
        return backpackEquipment.Count - GetNumOfEquipped();
    }

    /** Get the number of the equipment that locked */
    public int GetNumOfLocked() {
        int numOfLock = 0;
        for (int i = 0; i < backpackEquipment.Count; i++) {
            if (backpackEquipment[i].locked)
                numOfLock++;
        }

        return numOfLock;
    }

    /** Get the left space in the backpack */
    public int GetRoomLeftInBackpack() {
        // Goes negative if the backpack holds more items than the server maximum.
        return ServerVarsModel.maxEquipmentSlots - backpackEquipment.Count;
    }

    /** Get the index of the currently equipped equipment of a category.
     *  if the equipped equipment can't be find, then return -1;
     */
    public int GetEquippedBackpackIndex(EquipmentCategory iCategory) {
        for (int i = 0; i < backpackEquipment.Count; i++) {
            // The first equipped item of the category wins.
            if (backpackEquipment[i].category == iCategory && backpackEquipment[i].equipped) {
                return i;
            }
        }
        return -1;
    }

    /** Get the backpack index by using id */
    public int GetBackpackIndex(int iUniqueID) {
        int index = -1;
        int i = 0;
        while (index == -1 && i < backpackEquipment.Count) {
            if (backpackEquipment[i].uniqueID == iUniqueID) {
                index = i;
            }
            else {
                i++;
            }
        }

        return index;
    }

    /** This is currently being used to determine if the current backpack is synced with server.
     *  It's possible that the current data might go out of sync in the future, but some other data
     *  might cover it and result in the same Sum. Make sure ServerVars includes all the possible factors.
     */
    public int GetEquipmentLevelSum() {
        int equipmentLevelSum = 0;
        for (int i = 0; i < backpackEquipment.Count; i++) {
            // Items at level 0 or below add nothing to the sum.
            if (backpackEquipment[i].level > 0) {
                equipmentLevelSum += backpackEquipment[i].level;
            }
        }
        return equipmentLevelSum;
    }

    /**Get EquipmentInfo from all equipment by using equipmentID. */
    public EquipmentInfo GetEquipmentInfo(EquipmentID iEquipmentID) {
        // An unknown ID logs an error and returns null.
        if (allEquipmentInfo.ContainsKey(iEquipmentID))
            return allEquipmentInfo[iEquipmentID];

        Debug.LogError("Could not find " + iEquipmentID + " in allEquipmentInfo");
        return null;
    }

    /** Get Equipment from backpack by using the index in the backpackArray. */
    public EquipmentInfo GetBackpackInfo(int iBackpackIndex) {
        if (iBackpackIndex < 0 || iBackpackIndex >= backpackEquipment.Count)
            return null;

        return backpackEquipment[iBackpackIndex];
    }

    public EquipmentInfo GetEquippedInfo(EquipmentCategory iCategory) {
        // An index of -1 fails the bounds check in GetBackpackInfo, so this returns null when
        // nothing is equipped in the category.
        return GetBackpackInfo(GetEquippedBackpackIndex(iCategory));
    }

    /** Update the bonus by using the info and boolean. */
    public void ApplyEquipmentBonus(EquipmentInfo _info, bool _equip) {
        // One source string per category, so each category holds at most one equipment bonus.
        // Removal goes by source alone, regardless of bonus type.
        string source = "Equipment." + _info.category;

        if (_equip) {
            Singleton<BonusModel>.instance.ModifyBonus(_info.bonusType, _info.GetBonusAmount(), source);
        }
        else {
            Singleton<BonusModel>.instance.RemoveBonus(source);
        }

        if (EquipmentModifierChangedDelegate != null) {
            EquipmentModifierChangedDelegate(_info.uniqueID, _info);
        }

    }



    /** Get the number of new equipment in the backpack */
    public int NumOfNewEquipment() {
        int numOfNew = 0;
        for (int i = 0; i < backpackEquipment.Count; i++) {
            if (backpackEquipment[i].isNew) {
                numOfNew++;
            }
        }
        return numOfNew;
    }

    /** Test if there is new equipment in a certain category. */
    public bool IsNewEquipmentIn(EquipmentCategory iCatagory) {
        bool value = false;
        int i = 0;
        while (!value && i < backpackEquipment.Count) {
            if (backpackEquipment[i].isNew && backpackEquipment[i].category == iCatagory) {
                value = true;
            }
            i++;
        }

        return value;
    }

    public void RemoveAllEquipmentBonus() {
        // Uses the same source strings that ApplyEquipmentBonus builds, one for each of the five
        // categories.
        string equipmentSource = "Equipment." + EquipmentCategory.Aura;
        Singleton<BonusModel>.instance.RemoveBonus(equipmentSource);
        equipmentSource = "Equipment." + EquipmentCategory.Hat;
        Singleton<BonusModel>.instance.RemoveBonus(equipmentSource);
        equipmentSource = "Equipment." + EquipmentCategory.Slash;
        Singleton<BonusModel>.instance.RemoveBonus(equipmentSource);
        equipmentSource = "Equipment." + EquipmentCategory.Suit;
        Singleton<BonusModel>.instance.RemoveBonus(equipmentSource);
        equipmentSource = "Equipment." + EquipmentCategory.Weapon;
        Singleton<BonusModel>.instance.RemoveBonus(equipmentSource);
    }

    /** Get a Dictionary contains the current equipped equipment's looks. */
    public Dictionary<EquipmentCategory, EquipmentID> GetEquippedLooks() {

        Dictionary<EquipmentCategory, EquipmentID> equippedLook = new Dictionary<EquipmentCategory, EquipmentID>();
        EquipmentInfo aura = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Aura));
        EquipmentInfo hat = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Hat));
        EquipmentInfo slash = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Slash));
        EquipmentInfo suit = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Suit));
        EquipmentInfo weapon = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Weapon));

        // Empty categories report that category's default look.
        equippedLook.Add(EquipmentCategory.Aura, (aura == null) ? EquipmentID.AuraDefault : aura.lookID);
        equippedLook.Add(EquipmentCategory.Hat, (hat == null) ? EquipmentID.HatDefault : hat.lookID);
        equippedLook.Add(EquipmentCategory.Slash, (slash == null) ? EquipmentID.SlashDefault : slash.lookID);
        equippedLook.Add(EquipmentCategory.Suit, (suit == null) ? EquipmentID.SuitDefault : suit.lookID);
        equippedLook.Add(EquipmentCategory.Weapon, (weapon == null) ? EquipmentID.WeaponDefault : weapon.lookID);

        return equippedLook;
    }

    /** Get all equipped EquipmentInfo in a List. it can contain up to 5 EquipmentInfo.*/
    public List<EquipmentInfo> GetEquippedInfos() {
        List<EquipmentInfo> result = new List<EquipmentInfo>();

        EquipmentInfo aura = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Aura));
        if (aura != null)
            result.Add(aura);

        EquipmentInfo hat = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Hat));
        if (hat != null)
            result.Add(hat);

        EquipmentInfo slash = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Slash));
        if (slash != null)
            result.Add(slash);

        EquipmentInfo suit = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Suit));
        if (suit != null)
            result.Add(suit);

        EquipmentInfo weapon = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Weapon));
        if (weapon != null)
            result.Add(weapon);

        return result;
    }

    /**Get all locked EquipmentInfo in a List. */
    public List<EquipmentInfo> GetLockedInfos() {
        List<EquipmentInfo> lockedEquipment = new List<EquipmentInfo>();
        for(int i = 0; i < backpackEquipment.Count; i++) {
            if (backpackEquipment[i].locked)
                lockedEquipment.Add(backpackEquipment[i]);
        }

        return lockedEquipment;
    }

    /** Remove all the lootIDs and the backpack. */
    public void ClearAll() {
        // The catalog, lastMaxStage and any applied bonuses are left untouched.
        backpackEquipment.Clear();
        allLookIDs.Clear();
        extraEquipmentDrops.Clear();
    }

    /** Add new loot to the backpack. */
    public void AddToBackpack(EquipmentInfo iEquipment) {
        backpackEquipment.Add(iEquipment);
    }

    /** Remove one equipment from the backpack. */
    public void RemoveFromBackpackIndex(int iIndex) {
        // Out-of-range indexes, including -1 from a failed lookup, are ignored.
        if (iIndex < GetBackpackCount() && iIndex >= 0) {
            backpackEquipment.RemoveAt(iIndex);
        }
    }

    public void RemoveFromBackpack(int slotID) {
        // An unknown slot ID maps to -1 and removes nothing.
        RemoveFromBackpackIndex(GetBackpackIndex(slotID));
    }

    public void RemoveFromBackpack(List<int> iSlots) {
        for (int i = 0; i < iSlots.Count; i++)
            RemoveFromBackpack(iSlots[i]);
    }

    /** Reverse the order of the backpack List. */
    public void ReverseBackpack() {
        backpackEquipment.Reverse();
    }


    /** Equip the highest level equipment in a category. It ensures there is only one equipment on each slot. */
    public void EquipHighestLevel(EquipmentCategory iCategory) {
        // Unequips every item in the category while searching for the highest level, then equips
        // that one. Ties go to the earliest item because the comparison is strict, and an empty
        // category ends with nothing equipped.
        int highestEquipmentIndex = -1,
            highestLevel = -1;
        for (int i = 0; i < backpackEquipment.Count; i++) {
            if (backpackEquipment[i].category == iCategory) {
                if (backpackEquipment[i].level > highestLevel) {
                    highestEquipmentIndex = i;
                    highestLevel = backpackEquipment[i].level;
                }
                if (backpackEquipment[i].equipped) {
                    backpackEquipment[i].Equip(false);
                }
            }
        }

        if (highestEquipmentIndex != -1) {
            backpackEquipment[highestEquipmentIndex].Equip();
        }
    }

    /** Add one equipment to the loot ids list. it is the source of the possible preview the looks. */
    public void AddToLookList(EquipmentID iEquipmentID) {
        // Skips IDs already present as well as the five defaults and None.
        if (!allLookIDs.Contains(iEquipmentID)) {
            if (iEquipmentID != EquipmentID.AuraDefault && iEquipmentID != EquipmentID.HatDefault && iEquipmentID != EquipmentID.SlashDefault &&
                    iEquipmentID != EquipmentID.SuitDefault && iEquipmentID != EquipmentID.WeaponDefault && iEquipmentID != EquipmentID.None) {
                allLookIDs.Add(iEquipmentID);
            }
        }
    }

    /** get all equipmentID contains in the allLookIDs that have the same category.*/
    public List<EquipmentID> GetAllLooksIn(EquipmentCategory iCategory) {
        List<EquipmentID> looks = new List<EquipmentID>();
        foreach (EquipmentID look in allLookIDs) {
            // Indexes the catalog directly, so a look ID with no catalog entry throws
            // KeyNotFoundException.
            if (allEquipmentInfo[look].category == iCategory) {
                looks.Add(look);
            }
        }

        return looks;
    }

    /** Update the currently equipped equipment's lookID and call UpdatedLook to inform the shopwindow. */
    public void UpdateEquippedEquipmentLook(EquipmentCategory iCategory, EquipmentID iNewLook) {
        // Expects an item to be equipped in the category, since GetEquippedInfo returns null
        // otherwise.
        Singleton<EquipmentModel>.instance.GetEquippedInfo(iCategory).SetLook(iNewLook);
        if (UpdatedLook != null)
            UpdatedLook(iCategory, iNewLook);
    }

    public void AddTournamentEquipment(EquipmentID iEquipment, int iLevel, int iSlot) {
        // Uses the slot as uniqueID and the item's own ID as its look. It counts one toward the
        // collected achievement and is added without checking room in the backpack.
        EquipmentInfo tournamentEquipment = new EquipmentInfo(iEquipment, iSlot, iLevel, iEquipment);
        Singleton<AchievementModel>.instance.AddProgress(AchievementType.EquipmentCollected, 1);
        AddToBackpack(tournamentEquipment);
        AddToLookList(iEquipment);
        if (UpdatedBackpack != null)
            UpdatedBackpack(EquipmentAction.Add, tournamentEquipment);
    }

	public void PrintOutSlotNumbers()
	{
		foreach( EquipmentInfo info in backpackEquipment)
		{
            UnityEngine.Debug.LogError("Name: " + info.equipmentID + " Slot: " + info.uniqueID);
        }
	}

    public void SetExtraEquipments(List<int> equipments) {
        // Stores the caller's list itself, which GetUncollectedEquipments expects in ascending
        // order.
        extraEquipmentDrops = equipments;
    }
}
