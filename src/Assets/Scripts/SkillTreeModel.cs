/*
 * Tracks the player's skill-tree talents: a static per-level table of unlock costs and amounts
 * read from the "SkillTreeInfo" document, the current level of each talent, and a map from talent
 * to the bonus type and key it feeds into BonusModel. Awake seeds every level at zero, fills that
 * map, runs Init once to load the table, and hooks the game-loaded event to fetch levels from the
 * server. Levels arrive either from the local save dictionary or from the server. Either path ends
 * in ApplyAllBonuses, which pushes the amounts of talents above level zero into BonusModel and
 * raises SkillTreeSkillChangedDelegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class SkillTreeModel : Singleton<SkillTreeModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave
{
    /// <summary>
    /// Serves as the highest level index, so each talent's table holds MAX_TALENTS + 1 entries
    /// (columns 0 to 20). It is also the cap tested by GetSkillCapped and the flat part of
    /// GetCurrentResetCost.
    /// </summary>
    public const int MAX_TALENTS = 20;

    public GameObject skillTreePS;

    /// <summary>
    /// Init is called from Awake and again on every save-file load; this flag lets only the first
    /// call read the table.
    /// </summary>
    private bool isInit;

    /// <summary>
    /// Raised at the end of ApplyBonus for any talent that has both table data and a level, even at
    /// level zero when no bonus was changed.
    /// </summary>
    public Action<TalentID> SkillTreeSkillChangedDelegate;

    /// <summary>
    /// Static table data per talent, filled only by LoadInfo. A missing key makes the getters below
    /// log an error and return a fallback.
    /// </summary>
    public Dictionary<TalentID, Talent> idToSkillDict = new Dictionary<TalentID, Talent>(GHComparers.TalentIDComparer);

    /// <summary>
    /// Current level per talent, used as an index into that talent's upgradeInfoList, so it must
    /// stay within 0 to MAX_TALENTS. LoadFromSaveDict replaces the whole dictionary.
    /// </summary>
    public Dictionary<TalentID, int> idToLevelDict = new Dictionary<TalentID, int>(GHComparers.TalentIDComparer);

    /// <summary>
    /// Pairs each talent with the bonus type and the string key under which BonusModel keeps its
    /// bonus. Talents missing here still raise the change event but modify no bonus.
    /// </summary>
    private Dictionary<TalentID, Tuple<BonusType, string>> talentToBonusIdDict =
        new Dictionary<TalentID, Tuple<BonusType, string>>();

    public SkillTreeModel()
    {
    }

    private void Awake()
    {
        // Each name is parsed back to its enum value; None is left out, so GetTalentLevel falls
        // back to 0 for it.
        var enums = Enum.GetNames(typeof(TalentID));
        for (var i = 0; i < enums.Length; i++)
        {
            var talentId = (TalentID) Enum.Parse(typeof(TalentID), enums[i]);
            if (talentId != TalentID.None)
                idToLevelDict.Add(talentId, 0);
        }

        talentToBonusIdDict.Add(TalentID.AutoAdvance,
            new Tuple<BonusType, string>(BonusType.InactiveAdvance, "skilltree_AutoAdvance"));
        talentToBonusIdDict.Add(TalentID.BossCountQTE,
            new Tuple<BonusType, string>(BonusType.PetBossCount, "skilltree_BossCountQTEs"));
        talentToBonusIdDict.Add(TalentID.BossDmgQTE,
            new Tuple<BonusType, string>(BonusType.PetBossDamage, "skilltree_BossDmgQTE"));
        talentToBonusIdDict.Add(TalentID.BossTimer,
            new Tuple<BonusType, string>(BonusType.BossTimer, "skilltree_BossTimer"));
        talentToBonusIdDict.Add(TalentID.ClanQTE,
            new Tuple<BonusType, string>(BonusType.ClanQTEDamage, "skilltree_ClanQTE"));
        talentToBonusIdDict.Add(TalentID.Fairy,
            new Tuple<BonusType, string>(BonusType.DoubleFairyChance, "skilltree_Fairy"));
        talentToBonusIdDict.Add(TalentID.GoblinQTE,
            new Tuple<BonusType, string>(BonusType.GoblinQTE, "skilltree_GoblinQTE"));
        talentToBonusIdDict.Add(TalentID.GoldRateBoost,
            new Tuple<BonusType, string>(BonusType.GoldAll, "skilltree_GoldRateBoost"));
        talentToBonusIdDict.Add(TalentID.LessMonsters,
            new Tuple<BonusType, string>(BonusType.MonsterCountPerStage, "skilltree_LessMonsters"));
        talentToBonusIdDict.Add(TalentID.ManaMonster,
            new Tuple<BonusType, string>(BonusType.ManaMonsterMana, "skilltree_ManaMonster"));
        talentToBonusIdDict.Add(TalentID.ManaStealSkillBoost,
            new Tuple<BonusType, string>(BonusType.ManaTapRegen, "skilltree_ManaStealSkillBoost"));
        talentToBonusIdDict.Add(TalentID.MeleeHelperDmg,
            new Tuple<BonusType, string>(BonusType.MeleeHelperDamage, "skilltree_MeleeHelperDmg"));
        talentToBonusIdDict.Add(TalentID.MPCapacityBoost,
            new Tuple<BonusType, string>(BonusType.ManaPoolCap, "skilltree_MPCapacityBoost"));
        talentToBonusIdDict.Add(TalentID.MPRegenBoost,
            new Tuple<BonusType, string>(BonusType.ManaRegen, "skilltree_MPRegenBoost"));
        talentToBonusIdDict.Add(TalentID.OfflineGold,
            new Tuple<BonusType, string>(BonusType.InactiveGold, "skilltree_OfflineGold"));
        talentToBonusIdDict.Add(TalentID.PetDmg,
            new Tuple<BonusType, string>(BonusType.PetDamageMult, "skilltree_PetDmg"));
        talentToBonusIdDict.Add(TalentID.PetGoldQTE,
            new Tuple<BonusType, string>(BonusType.PetQTEGold, "skilltree_PetGoldQTE"));
        talentToBonusIdDict.Add(TalentID.PetOfflineDmg,
            new Tuple<BonusType, string>(BonusType.PetOfflineDamage, "skilltree_PetOfflineDmg"));
        talentToBonusIdDict.Add(TalentID.RangedHelperDmg,
            new Tuple<BonusType, string>(BonusType.RangedHelperDamage, "skilltree_RangedHelperDmg"));
        talentToBonusIdDict.Add(TalentID.SpellHelperDmg,
            new Tuple<BonusType, string>(BonusType.SpellHelperDamage, "skilltree_SpellHelperDmg"));
        talentToBonusIdDict.Add(TalentID.SplashDmg,
            new Tuple<BonusType, string>(BonusType.SplashDamage, "skilltree_SplashDmg"));
        // None is listed so ResetSkills, which walks every enum name, also removes any bonus under
        // this key; ApplyAllBonuses skips None.
        talentToBonusIdDict.Add(TalentID.None, new Tuple<BonusType, string>(BonusType.None, "skill_tree_none"));

        // Init runs now and again after each save-file load, but its flag means the table is read
        // only once.
        Singleton<GameController>.instance.SaveFileLoadedDelegate += Init;
        Init();
        Singleton<GameController>.instance.GameLoadedDelegate += SyncSkillTree;
    }

    public void Init()
    {
        if (!isInit)
        {
            isInit = true;
            LoadInfo();
        }
    }

    public void SyncSkillTree()
    {
        // The response data goes straight to LoadFromServer; the second argument is null, so this
        // call passes no handler of its own for a failed request.
        ServerAPI.ListSkillTree(response => { LoadFromServer(response.GetData()); }, null);
    }

    private void LoadInfo()
    {
        // Each row describes one talent: "Attributes" holds the TalentID, and C0 to C20 and A0 to
        // A20 hold the unlock cost and amount for each level index. "Req" and "StageReq" hold the
        // requirements.
        var infoDoc = InfoDocs.GetInfoDoc("SkillTreeInfo");
        if (infoDoc != null)
        {
            TalentID item;
            for (var i = 0; i < infoDoc.GetRowCount(); i++)
            {
                infoDoc.TryGetCell(i, "Attributes", out item, true);
                var upgradeInfoList = new List<TalentInfoItem>();
                for (var j = 0; j <= MAX_TALENTS; j++)
                {
                    TalentInfoItem item2;
                    // A cost of -1 marks a level with no cost cell. For example, "150" parses to
                    // 150 and "-" or null gives -1. Text that fails int.TryParse leaves 0.
                    item2.unlockCost = -1;
                    item2.amount = 0.0;
                    var str = "-";
                    // The out parameter overwrites the "-" initial value, so the checks below see
                    // only what the cell lookup wrote.
                    infoDoc.TryGetCell(i, "C" + j, out str, true);
                    if (str == null || str == "-")
                        item2.unlockCost = -1;
                    else
                        int.TryParse(str, out item2.unlockCost);
                    infoDoc.TryGetCell(i, "A" + j, out str, true);
                    if (str == null || str == string.Empty)
                        item2.amount = 0.0;
                    else
                        double.TryParse(str, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out item2.amount);
                    upgradeInfoList.Add(item2);
                }

                var talent = default(Talent);
                infoDoc.TryGetCell(i, "Req", out talent.requirement, true);
                infoDoc.TryGetCell(i, "StageReq", out talent.stageRequirement, true);
                talent.upgradeInfoList = upgradeInfoList;
                // For a duplicated id, only the first row is kept; rows for None are dropped.
                if (item != TalentID.None && !idToSkillDict.ContainsKey(item))
                    idToSkillDict.Add(item, talent);
            }
        }
    }

    public int GetTalentLevel(TalentID id)
    {
        if (idToLevelDict.ContainsKey(id))
            return idToLevelDict[id];
        return 0;
    }

    /// <summary>
    /// The order matters. SetTalentLevel first sets the level to 0 and raises the change event, and
    /// ApplyBonus adds nothing at level 0. RemoveBonus then clears what an earlier level had added
    /// under the talent's key.
    /// </summary>
    public void ResetSkills()
    {
        var enums = Enum.GetNames(typeof(TalentID));
        for (var i = 0; i < enums.Length; i++)
        {
            var talentId = (TalentID) Enum.Parse(typeof(TalentID), enums[i]);
            SetTalentLevel(talentId, 0);
            if (talentToBonusIdDict.ContainsKey(talentId))
                Singleton<BonusModel>.instance.RemoveBonus(talentToBonusIdDict[talentId].second, true);
        }
    }

    /// <summary>
    /// The indexer adds the key if it is absent, so ResetSkills also puts a zero entry for None
    /// into the level dictionary.
    /// </summary>
    private void SetTalentLevel(TalentID talent, int level)
    {
        idToLevelDict[talent] = level;
        ApplyBonus(talent);
    }

    public void ApplyAllBonuses()
    {
        var enums = Enum.GetNames(typeof(TalentID));
        for (var i = 0; i < enums.Length; i++)
        {
            var talentId = (TalentID) Enum.Parse(typeof(TalentID), enums[i]);

            if (talentId != TalentID.None)
                ApplyBonus(talentId);
        }
    }

    /// <summary>
    /// Requires both table data and a level. At level 0 it neither adds nor removes a bonus, so
    /// removal is left to ResetSkills. Example: GoldRateBoost at level 3 sends the A3 amount as
    /// BonusType.GoldAll under "skilltree_GoldRateBoost"; an amount of 0 or less sends nothing.
    /// </summary>
    public void ApplyBonus(TalentID skillID)
    {
        if (!idToSkillDict.ContainsKey(skillID) || !idToLevelDict.ContainsKey(skillID))
            return;

        if (GetTalentLevel(skillID) > 0 && talentToBonusIdDict.ContainsKey(skillID))
        {
            var talent = idToSkillDict[skillID];
            var upgradeInfo = talent.upgradeInfoList[idToLevelDict[skillID]];
            if (upgradeInfo.amount > 0.0)
                Singleton<BonusModel>.instance.ModifyBonus(talentToBonusIdDict[skillID].first, upgradeInfo.amount,
                    talentToBonusIdDict[skillID].second, true);

            // Only the two mana cases do anything beyond the ModifyBonus call above; they tell
            // PlayerModel the amount for the current level.
            switch (skillID)
            {
                case TalentID.AutoAdvance:
                    break;
                case TalentID.BossCountQTE:
                    break;
                case TalentID.BossDmgQTE:
                    break;
                case TalentID.BossTimer:
                    break;
                case TalentID.BurstSkillBoost:
                    break;
                case TalentID.ClanQTE:
                    break;
                case TalentID.CloneSkillBoost:
                    break;
                case TalentID.CritSkillBoost:
                    break;
                case TalentID.Fairy:
                    break;
                case TalentID.FireTapSkillBoost:
                    break;
                case TalentID.GoblinQTE:
                    break;
                case TalentID.PetGoldQTE:
                    break;
                case TalentID.GoldRateBoost:
                    break;
                case TalentID.HelperCountQTE:
                    break;
                case TalentID.HelperDmgQTE:
                    break;
                case TalentID.HelperDmgSkillBoost:
                    break;
                case TalentID.LessMonsters:
                    break;
                case TalentID.ManaMonster:
                    break;
                case TalentID.ManaStealSkillBoost:
                    break;
                case TalentID.MeleeHelperDmg:
                    break;
                case TalentID.MidasSkillBoost:
                    break;
                case TalentID.MPCapacityBoost:
                    if (Singleton<PlayerModel>.instance.ManaCapChangedDelegate != null)
                        Singleton<PlayerModel>.instance.ManaCapChangedDelegate(upgradeInfo.amount);

                    break;
                case TalentID.MPRegenBoost:
                    if (Singleton<PlayerModel>.instance.ManaRegenChangedDelegate != null)
                        Singleton<PlayerModel>.instance.ManaRegenChangedDelegate(upgradeInfo.amount);

                    break;
                case TalentID.MultiMonsters:
                    break;
                case TalentID.OfflineGold:
                    break;
                case TalentID.PetOfflineDmg:
                    break;
                case TalentID.SplashDmg:
                    break;
                case TalentID.PetQTE:
                    break;
                case TalentID.RangedHelperDmg:
                    break;
                case TalentID.SpellHelperDmg:
                    break;
            }
        }

        if (SkillTreeSkillChangedDelegate != null)
            SkillTreeSkillChangedDelegate(skillID);
    }

    /// <summary>
    /// The level is not range-checked, so a value outside 0 to MAX_TALENTS throws from the list
    /// indexer. An unknown id logs an error and returns 0.
    /// </summary>
    public double GetTalentAmount(TalentID talentID, int level)
    {
        if (idToSkillDict.ContainsKey(talentID))
        {
            var talentInfoItem = idToSkillDict[talentID].upgradeInfoList[level];
            return talentInfoItem.amount;
        }

        GHDebug.LogError(talentID + " this id was not found.");
        return 0.0;
    }

    public double GetCurrentTalentAmount(TalentID talentID)
    {
        if (idToSkillDict.ContainsKey(talentID))
        {
            // Uses the current level as the index, so a level-0 talent returns its A0 amount.
            var talentInfoItem = idToSkillDict[talentID].upgradeInfoList[idToLevelDict[talentID]];
            return talentInfoItem.amount;
        }

        GHDebug.LogError(talentID + " this id was not found.");
        return 0.0;
    }

    /// <summary>
    /// Returns column C at the current level index, which is -1 where the cell was "-" or null. An
    /// unknown id returns 99999.
    /// </summary>
    public double GetCurrentUnlockCost(TalentID talentID)
    {
        if (idToSkillDict.ContainsKey(talentID))
        {
            var talentInfoItem = idToSkillDict[talentID].upgradeInfoList[idToLevelDict[talentID]];
            return talentInfoItem.unlockCost;
        }

        GHDebug.LogError(talentID + " this id was not found.");
        return 99999.0;
    }

    /// <summary>
    /// An unknown id counts as capped, so it reads the same as a talent at MAX_TALENTS.
    /// </summary>
    public bool GetSkillCapped(TalentID talentID)
    {
        if (idToSkillDict.ContainsKey(talentID))
            return idToLevelDict[talentID] >= MAX_TALENTS;

        GHDebug.LogError(talentID + " this id was not found.");
        return true;
    }

    public bool GetStageReqMet(TalentID talentID)
    {
        if (idToSkillDict.ContainsKey(talentID))
        {
            // Compares the talent's StageReq against the progress of the ReachStage achievement.
            // An unknown id counts as met.
            var stageRequirement = Singleton<SkillTreeModel>.instance.idToSkillDict[talentID].stageRequirement;
            var achievmentInfo =
                Singleton<AchievementModel>.instance.GetAchievmentInfo(AchievementType.ReachStage);
            return achievmentInfo.progress >= stageRequirement;
        }

        GHDebug.LogError(talentID + " this id was not found.");
        return true;
    }

    public int GetCurrentResetCost()
    {
        // The cast binds before the multiplication. Example: 3 points spent gives 3 * 5 + 20 = 35.
        return (int) Singleton<PlayerModel>.instance.skillPointsSpentServer * 5 + MAX_TALENTS;
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        // Only levels are saved; the cost and amount table is always rebuilt from the info
        // document.
        saveDict.Add("idToLevelDict", idToLevelDict);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        // Keeps the current dictionary when the key is absent. Bonuses are then reapplied without
        // ResetSkills clearing old ones first.
        idToLevelDict = saveDict.GetValueOrDefault("idToLevelDict", idToLevelDict);

        ApplyAllBonuses();
    }

    public void SaveToServer(Dictionary<string, object> saveDict)
    {
    }

    /// <summary>
    /// Skill points sync even when the response has no "player_skills". ResetSkills runs before the
    /// levels are copied, so any talent missing from the list ends at level 0 with its bonus
    /// removed. An exception part-way through is only logged, and levels may by then already be
    /// reset.
    /// </summary>
    public void LoadFromServer(Dictionary<string, object> result)
    {
        try
        {
            Singleton<PlayerModel>.instance.SyncSkillPoints(result);
            if (!result.ContainsKey("player_skills")) return;
            ResetSkills();
            var valueOrEmpty = GHTool.GetValueOrEmpty<List<object>>("player_skills", result);
            for (var i = 0; i < valueOrEmpty.Count; i++)
            {
                var dictionary = (Dictionary<string, object>)valueOrEmpty[i];
                var talentId = GHTool.GetEnum<TalentID>((string)dictionary["skill_id"]);
                if (idToLevelDict.ContainsKey(talentId))
                    idToLevelDict[talentId] = GHTool.GetValueOrDefault("level", dictionary, idToLevelDict[talentId]);
                else
                    GHDebug.LogError("Cannot find " + talentId + " in dict while syncing");
            }

            GHDebug.LogError("Syncing skill tree");
            ApplyAllBonuses();
        }
        catch (Exception ex)
        {
            GHDebug.LogError(ex.StackTrace);
        }
    }

    /// <summary>
    /// Needs both skill-point keys. It compares PlayerModel.skillPoints before and after the sync
    /// and fetches the whole tree again only when the value changed.
    /// </summary>
    public void SyncToServer(Dictionary<string, object> result)
    {
        if (!result.ContainsKey("skill_points_received") || !result.ContainsKey("skill_points_spent"))
            return;
        var skillPoints = Singleton<PlayerModel>.instance.skillPoints;
        Singleton<PlayerModel>.instance.SyncSkillPoints(result);
        var skillPoints2 = Singleton<PlayerModel>.instance.skillPoints;
        if (skillPoints == skillPoints2)
            return;
        ServerAPI.ListSkillTree(response => { LoadFromServer(response.GetData()); }, null);
    }
}
