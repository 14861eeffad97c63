/*
 * Reads the active skill table once at startup into per-skill parsed records, then builds fresh
 * runtime skill state from those records each time a save is loaded, with saved per-skill values
 * laid over the defaults. Skills that are Active or OnCooldown are kept in a separate list. A
 * repeating half-second timer and the resume handler walk that list, moving each skill from Active
 * to OnCooldown and then to Ready or Locked, and raise status events on each change. Query methods
 * take the per-level lists and turn them into effect amounts, gold costs and mana costs, scaled by
 * bonuses. The needed order of calls is Awake (parse), LoadFromSaveDict (init and load),
 * SaveFileLoadedHandler (fill the active list), then GameLoadedHandler (start the timer).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ActiveSkillModel : Singleton<ActiveSkillModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    /// <summary>
    /// Raised on activation, expiry, end of cooldown, first unlock and cooldown reset, and on
    /// prestige with OnCooldown for each active skill that is dropped.
    /// </summary>
    public Action<ActiveSkillID, SkillStatus> skillStatusChangedDelegate;
    public Action<ActiveSkillID, int> skillLevelChangedDelegate;

    /// <summary>
    /// Static data per skill from the info doc. It is filled once in Awake, and neither loading nor
    /// prestige rebuilds it.
    /// </summary>
    private Dictionary<ActiveSkillID, SkillParsedInfo> allSkillParsedInfos;

    /// <summary>
    /// Runtime state per skill. InitAllSkills rebuilds it on every load, and prestige removes
    /// entries from it.
    /// </summary>
    private Dictionary<ActiveSkillID, ActiveSkillInfo> allSkillInfos;
    /// <summary>
    /// Skills whose timers are running. ActivateSkill adds to it, and the end of a cooldown or
    /// ResetSkillCooldown removes from it.
    /// </summary>
    private List<ActiveSkillInfo> activatedSkills;

    /// <summary>
    /// Time.time at the previous repeating tick, so each tick measures real seconds passed.
    /// </summary>
    private float lastUpdateTime;
    private float updateTime = 0.5f;
    /// <summary>
    /// Seconds of Double Damage active time that overlapped the time away, set on resume.
    /// </summary>
    private float bankedDoubleDamageTime;

    //number of skills with level > 0.
    public int numSkillsUnlocked;

    /// <summary>
    /// Parsing happens here so that the parsed table exists before a save load calls InitAllSkills.
    /// </summary>
    void Awake()
    {
        Singleton<GameController>.instance.SaveFileLoadedDelegate += SaveFileLoadedHandler;
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
        Singleton<GameController>.instance.GameResumeDelegate += GameResumeHandler;
        Singleton<PrestigeModel>.instance.prestigeDelegate += PrestigeHandler;
        ParseAllSkillInfos();
    }

    void OnDestroy()
    {
        Singleton<GameController>.instance.SaveFileLoadedDelegate -= SaveFileLoadedHandler;
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
        Singleton<GameController>.instance.GameResumeDelegate -= GameResumeHandler;
        Singleton<PrestigeModel>.instance.prestigeDelegate -= PrestigeHandler;
    }

    /// <summary>
    /// Rows with no readable ActiveSkillID are skipped. List columns are slash-separated, so
    /// "10/20/30" becomes [10, 20, 30]. A missing list column leaves that list null, and a
    /// malformed number makes double.Parse throw.
    /// </summary>
    void ParseAllSkillInfos()
    {
        allSkillParsedInfos = new Dictionary<ActiveSkillID, SkillParsedInfo>(GHComparers.ActiveSkillIDComparer);
        InfoDoc doc = InfoDocs.GetInfoDoc("ActiveSkillInfo");

        for (int i = 0; i < doc.GetRowCount(); ++i)
        {
            ActiveSkillID skillID = ActiveSkillID.None;
            if (!doc.TryGetCell<ActiveSkillID>(i, "ActiveSkillID", out skillID)) continue;

            SkillParsedInfo skillInfo = new SkillParsedInfo();
            skillInfo.ID = skillID;

            string strTemp;

            if (doc.TryGetCell<string>(i, "Amount", out strTemp))
            {
                // For example, "5/7.5/10" splits into three entries, one for each level.
                string[] amounts = strTemp.Split(new char[] { '/' });
                skillInfo.amounts = new List<double>(amounts.Length);
                for (int j = 0; j < amounts.Length; ++j)
                {
                    // The invariant culture makes '.' the decimal point whatever the device locale
                    // is.
                    skillInfo.amounts.Add(double.Parse(amounts[j], CultureInfo.InvariantCulture));
                }
            }

            if (doc.TryGetCell<string>(i, "Cost", out strTemp))
            {
                string[] costs = strTemp.Split(new char[] { '/' });
                skillInfo.costs = new List<double>(costs.Length);
                for (int j = 0; j < costs.Length; ++j)
                {
                    skillInfo.costs.Add(double.Parse(costs[j], CultureInfo.InvariantCulture));
                }
            }

            if (doc.TryGetCell<string>(i, "AmountFairy", out strTemp))
            {
                string[] amounts = strTemp.Split(new char[] { '/' });
                skillInfo.amountsFairy = new List<double>(amounts.Length);
                for (int j = 0; j < amounts.Length; ++j)
                {
                    skillInfo.amountsFairy.Add(double.Parse(amounts[j], CultureInfo.InvariantCulture));
                }
            }

            float duration = 0f;
            // The lookup result is stored whether or not the row has this cell.
            doc.TryGetCell<float>(i, "Duration", out duration);
            skillInfo.SetDurationFromInfoDoc(duration);

            float fduration = 0f;
            doc.TryGetCell<float>(i, "DurationFairy", out fduration);
            skillInfo.SetFairyDurationFromInfoDoc(fduration);

            float cooldown = 0;
            doc.TryGetCell<float>(i, "Cooldown", out cooldown);
            skillInfo.cooldown = cooldown;
            // The out parameter writes straight into the record's field.
            doc.TryGetCell<int>(i, "UnlockLevel", out skillInfo.unlockLevel);
            doc.TryGetCell<int>(i, "DiamondCost", out skillInfo.diamondCost);
            if (doc.TryGetCell<string>(i, "ManaCost", out strTemp))
            {
                string[] costs = strTemp.Split(new char[] { '/' });
                skillInfo.manaCosts = new List<double>(costs.Length);
                for (int j = 0; j < costs.Length; ++j)
                {
                    skillInfo.manaCosts.Add(double.Parse(costs[j], CultureInfo.InvariantCulture));
                }
            }
            doc.TryGetCell<bool>(i, "RunWhileInactive", out skillInfo.runWhileInactive);
            // Assigning through the indexer means a later row with the same ID replaces the
            // earlier one.
            allSkillParsedInfos[skillID] = skillInfo;
        }
    }

    /// <summary>
    /// Resets activatedSkills to empty, so SaveFileLoadedHandler must run afterwards to track the
    /// skills that were saved as running.
    /// </summary>
    private void InitAllSkills()
    {
        activatedSkills = new List<ActiveSkillInfo>();
        allSkillInfos = new Dictionary<ActiveSkillID, ActiveSkillInfo>(GHComparers.ActiveSkillIDComparer);

        foreach (SkillParsedInfo skillInfo in allSkillParsedInfos.Values)
        {
            ActiveSkillInfo skill = new ActiveSkillInfo();
            skill.ID = skillInfo.ID;
            // A skill with unlockLevel 0 starts Ready; one with unlockLevel 5 starts Locked until
            // it is upgraded.
            skill.status = skillInfo.unlockLevel <= 0 ? SkillStatus.Ready : SkillStatus.Locked;
            skill.cooldown = skillInfo.cooldown;
            skill.runWhileInactive = skillInfo.runWhileInactive;
            skill.unlockLevel = skillInfo.unlockLevel;
            allSkillInfos[skillInfo.ID] = skill;
        }
    }

    /// <summary>
    /// Each skill's own save dictionary is stored under "allActiveSkills", keyed by skill ID.
    /// </summary>
    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        Dictionary<ActiveSkillID, Dictionary<string, object>> allActiveSkills = new Dictionary<ActiveSkillID, Dictionary<string, object>>(GHComparers.ActiveSkillIDComparer);
        foreach (ActiveSkillInfo skillInfo in allSkillInfos.Values)
        {
            allActiveSkills[skillInfo.ID] = skillInfo.GetSaveDict();
        }
        saveDict["allActiveSkills"] = allActiveSkills;
    }

    /// <summary>
    /// Defaults are built first and saved entries then overwrite them. A saved ID with no parsed
    /// row is ignored, and a skill missing from the save keeps its defaults.
    /// </summary>
    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        //init all skill
        InitAllSkills();

        //load saved data
        if (saveDict.ContainsKey("allActiveSkills"))
        {
            // The ContainsKey check above makes sure the key exists, so the null default only
            // covers a stored value of another type.
            Dictionary<ActiveSkillID, Dictionary<string, object>> allSaveActiveSkills = saveDict.GetValueOrDefault<Dictionary<ActiveSkillID, Dictionary<string, object>>>("allActiveSkills", null);
            foreach (ActiveSkillID skillID in allSaveActiveSkills.Keys)
            {
                if (allSkillInfos.ContainsKey(skillID))
                {
                    ActiveSkillInfo skillInfo = allSkillInfos[skillID];
                    skillInfo.LoadSaveDict(allSaveActiveSkills[skillID]);
                }
            }
        }
    }

    /// <summary>
    /// Must follow LoadFromSaveDict. Without it, skills loaded as Active or OnCooldown would never
    /// be ticked.
    /// </summary>
    void SaveFileLoadedHandler()
    {
        foreach (ActiveSkillInfo skillInfo in allSkillInfos.Values)
        {
            if (skillInfo.status == SkillStatus.Active
                || skillInfo.status == SkillStatus.OnCooldown)
            {
                activatedSkills.Add(skillInfo);
            }
        }

        RefreshNumSkillsUnlocked();
    }

    /// <summary>
    /// CancelInvoke stops a second repeating timer from starting if this runs again. Resetting
    /// lastUpdateTime keeps time from before the load out of the first tick.
    /// </summary>
    void GameLoadedHandler()
    {
        lastUpdateTime = Time.time;
        CancelInvoke("RunSkillTimer");
        InvokeRepeating("RunSkillTimer", 0, updateTime);
    }

    /// <summary>
    /// Banked time is the smaller of the remaining active time and the time away. For example, 20 s
    /// left after 50 s away banks 20, and 8 s away banks 8. Active timers then drain only for
    /// runWhileInactive skills, but cooldowns always drain.
    /// </summary>
    void GameResumeHandler(float elapsedTime)
    {
        // make Double Damage 1:1 based on how long user has played before re-open game
        ActiveSkillInfo doubleDamage = GetSkillInfo(ActiveSkillID.DoubleDamage);
        if (doubleDamage.status == SkillStatus.Active) bankedDoubleDamageTime = Mathf.Min(doubleDamage.activeTimer, elapsedTime);
        else bankedDoubleDamageTime = 0;
        RunSkillTimer(elapsedTime, true);
    }

    /// <summary>
    /// Drops runtime state for every skill except the two excluded below. Until the next load
    /// rebuilds them, lookups for the removed IDs find nothing.
    /// </summary>
    void PrestigeHandler()
    {
        HashSet<ActiveSkillID> allSkillsIDs = new HashSet<ActiveSkillID>();
        // The enum values may include IDs with no runtime entry; the ContainsKey check skips
        // those.
        ActiveSkillID[] IDs = (ActiveSkillID[])Enum.GetValues(typeof(ActiveSkillID));

        for (int i = 0; i < IDs.Length; ++i) allSkillsIDs.Add(IDs[i]);

        // Remove PowerOfSwipe and DoubleDamage from reset
        allSkillsIDs.Remove(ActiveSkillID.PowerOfSwipe);
        allSkillsIDs.Remove(ActiveSkillID.DoubleDamage);

        foreach (ActiveSkillID ID in allSkillsIDs)
        {
            if (allSkillInfos.ContainsKey(ID))
            {
                ActiveSkillInfo skillInfo = allSkillInfos[ID];
                if (skillInfo.status == SkillStatus.Active && skillStatusChangedDelegate != null)
                {
                    skillStatusChangedDelegate(ID, SkillStatus.OnCooldown);
                }
                allSkillInfos.Remove(ID);
            }
        }
    }

    /// <summary>
    /// A live tick: real seconds since the previous tick, counted as active play.
    /// </summary>
    public void RunSkillTimer()
    {
        float timePassed = Time.time - lastUpdateTime;
        lastUpdateTime = Time.time;
        RunSkillTimer(timePassed, false);
    }

    /// <summary>
    /// Walks backward so that RemoveAt(i) does not skip the next skill. Cooldown starts only once
    /// the active time has run out, because ActivateSkill sets cooldownTimer but only this phase
    /// drains it.
    /// </summary>
    public void RunSkillTimer(float timeElapsed, bool isInactiveTime)
    {
        for (int i = activatedSkills.Count - 1; i >= 0; --i)
        {
            ActiveSkillInfo skillInfo = activatedSkills[i];
            if (skillInfo.status == SkillStatus.Active)
            {
                // Offline time does not shorten active effects unless the skill is flagged to run
                // while inactive.
                if (!isInactiveTime || skillInfo.runWhileInactive)
                {
                    skillInfo.activeTimer -= timeElapsed;
                }

                // For example, an activeTimer of 0.3 with 0.5 s elapsed ends the effect, and the
                // 0.2 s overshoot is applied to the cooldown below in the same pass.
                if (skillInfo.activeTimer <= 0)
                {
                    //elapsedTime measures the seconds during which skill is not active
                    timeElapsed = -skillInfo.activeTimer;
                    skillInfo.activeTimer = 0;
                    skillInfo.isFairy = false;
                    skillInfo.status = SkillStatus.OnCooldown;

                    if (skillStatusChangedDelegate != null)
                    {
                        skillStatusChangedDelegate(skillInfo.ID, skillInfo.status);
                    }
                }
            }

            if (skillInfo.status == SkillStatus.OnCooldown)
            {
                skillInfo.cooldownTimer -= timeElapsed;

                if (skillInfo.cooldownTimer <= 0)
                {
                    skillInfo.cooldownTimer = 0;
                    // A skill with level 0 and unlockLevel 3 goes back to Locked, while one with
                    // unlockLevel 0 becomes Ready.
                    skillInfo.status = (skillInfo.level > 0 || skillInfo.unlockLevel == 0) ? SkillStatus.Ready : SkillStatus.Locked;

                    // Skills that are Ready or Locked stop being ticked.
                    activatedSkills.RemoveAt(i);

                    if (skillStatusChangedDelegate != null)
                    {
                        skillStatusChangedDelegate(skillInfo.ID, skillInfo.status);
                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null for an ID with no runtime state; the level and cost helpers below index
    /// directly and throw KeyNotFoundException instead.
    /// </summary>
    public ActiveSkillInfo GetSkillInfo(ActiveSkillID skillID)
    {
        if (allSkillInfos.ContainsKey(skillID))
            return allSkillInfos[skillID];
        return null;
    }

    public bool IsSkillActive(ActiveSkillID skillID)
    {
        if (allSkillInfos.ContainsKey(skillID))
            return allSkillInfos[skillID].status == SkillStatus.Active;
        return false;
    }

    public int GetSkillLevel(ActiveSkillID skillID)
    {
        return allSkillInfos[skillID].level;
    }

    public double GetCurrentSkillAmount(ActiveSkillID skillID)
    {
        return GetSkillAmount(skillID, allSkillInfos[skillID].level);
    }

    public double GetCurrentSkillCost(ActiveSkillID skillID)
    {
        return GetSkillCost(skillID, allSkillInfos[skillID].level);
    }

    /// <summary>
    /// The level is clamped to at least 1 and read at index level-1, and levels past the list use
    /// the last entry. For example, [10, 20, 30] at level 5 gives 30 × bonus. A fairy activation
    /// reads amountsFairy.
    /// </summary>
    public double GetSkillAmount(ActiveSkillID skillID, int level)
    {
        if (level < 1) level = 1;
        ActiveSkillInfo skillInfo = GetSkillInfo(skillID);
        List<double> amounts = skillInfo.isFairy ? allSkillParsedInfos[skillID].amountsFairy : allSkillParsedInfos[skillID].amounts;
        if (amounts.Count >= level)
            return amounts[level - 1] * Singleton<BonusModel>.instance.GetActiveSkillBonus(skillID);
        else
            return amounts[amounts.Count - 1] * Singleton<BonusModel>.instance.GetActiveSkillBonus(skillID);
    }

    /// <summary>
    /// Unlike amounts, this is indexed by the level itself, so level 0 reads the first entry. The
    /// entry is an exponent: with mult 10, growth 1.5 and entry 3, the cost is 10 × 3.375 = 33.75.
    /// </summary>
    public double GetSkillCost(ActiveSkillID skillID, int level)
    {
        if (level < 0) level = 0;
        List<double> costs = allSkillParsedInfos[skillID].costs;
        double standardCost = 0;
        if (costs.Count > level)
            standardCost = costs[level];
        else
            standardCost = costs[costs.Count - 1];

        return ServerVarsModel.activeSkillCostMult * Math.Pow(ServerVarsModel.playerUpgradeCostGrowth, standardCost);
    }

    /// <summary>
    /// For example, an initial cap of 50, 5 per skill and 3 unlocked skills give 65.
    /// </summary>
    public float GetSkillManaCapAmount()
    {
        float manaCap = ServerVarsModel.manaCapInitial;
        foreach (ActiveSkillInfo skillInfo in allSkillInfos.Values)
        {
            if (skillInfo.level > 0)
                manaCap += ServerVarsModel.manaCapPerSkill;
        }

        return manaCap;
    }

    public float GetCurrentManaCost(ActiveSkillID skillID)
    {
        return GetManaCost(skillID, allSkillInfos[skillID].level);
    }

    /// <summary>
    /// A skill active through a fairy costs no mana. Otherwise the per-level entry is chosen as in
    /// GetSkillAmount and reduced by that skill's mana bonus. For example, 50 - 8 gives 42; other
    /// skill IDs get no reduction.
    /// </summary>
    public float GetManaCost(ActiveSkillID skillID, int level)
    {
        float manaCost = 1;
        if (level < 1) level = 1;
        ActiveSkillInfo skillInfo = GetSkillInfo(skillID);
        if (skillInfo.isFairy)
        {
            manaCost = 0;
        }
        else
        {
            if (allSkillParsedInfos[skillID].manaCosts.Count >= level)
                manaCost = (float)allSkillParsedInfos[skillID].manaCosts[level - 1];
            else
                manaCost = (float)allSkillParsedInfos[skillID].manaCosts[allSkillParsedInfos[skillID].manaCosts.Count - 1];

            if (skillID == ActiveSkillID.BurstDamage)
                manaCost -= (float)Singleton<BonusModel>.instance.GetBonus(BonusType.BurstDamageSkillMana);
            else if (skillID == ActiveSkillID.CritBoost)
                manaCost -= (float)Singleton<BonusModel>.instance.GetBonus(BonusType.CritBoostSkillMana);
            else if (skillID == ActiveSkillID.TapBoost)
                manaCost -= (float)Singleton<BonusModel>.instance.GetBonus(BonusType.TapBoostSkillMana);
            else if (skillID == ActiveSkillID.HandOfMidas)
                manaCost -= (float)Singleton<BonusModel>.instance.GetBonus(BonusType.HandOfMidasSkillMana);
            else if (skillID == ActiveSkillID.HelperBoost)
                manaCost -= (float)Singleton<BonusModel>.instance.GetBonus(BonusType.HelperBoostSkillMana);
            else if (skillID == ActiveSkillID.ShadowClone)
                manaCost -= (float)Singleton<BonusModel>.instance.GetBonus(BonusType.ShadowCloneSkillMana);

            // Large bonuses cannot push the cost below 1; for example, 50 - 60 becomes 1.
            if (manaCost < 1) manaCost = 1;
        }

        return manaCost;
    }

    /// <summary>
    /// A fairy can fire any skill that is not already Active, Locked or OnCooldown included.
    /// Returns false and changes nothing when the conditions fail.
    /// </summary>
    public bool ActivateSkill(ActiveSkillID skillID, bool isFairy = false)
    {
        ActiveSkillInfo skillInfo = allSkillInfos[skillID];

        if (skillInfo.status == SkillStatus.Ready
            || (isFairy && (skillInfo.status != SkillStatus.Active)))
        {

            skillInfo.status = SkillStatus.Active;
            // A fairy activation keeps the current cooldown timer, so a skill that was cooling
            // down resumes its remaining cooldown afterwards instead of restarting it.
            skillInfo.cooldownTimer = isFairy ? skillInfo.cooldownTimer : skillInfo.cooldown;
            skillInfo.activeTimer = allSkillParsedInfos[skillID].GetDuration(isFairy);
            skillInfo.isFairy = isFairy;
            // Removing before adding keeps a single entry, so the skill is not ticked twice in one
            // pass.
            activatedSkills.Remove(skillInfo);
            activatedSkills.Add(skillInfo);

            Singleton<AchievementModel>.instance.AddToDailyAchievement(DailyAchievementType.ActiveSkill, 1);
            if (skillID == ActiveSkillID.BurstDamage)
            {
                Singleton<AchievementModel>.instance.AddProgress(AchievementType.JumpAttackCount, 1);
                if (isFairy)
                {
                    // Invoke finds the method by name, so renaming dropHeavenlyStrikeCoins breaks
                    // this 1.8 s delayed drop.
                    Invoke("dropHeavenlyStrikeCoins", 1.8f);
                }
            }

            if (skillID == ActiveSkillID.TapBoost)
            {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.FireSwordStart, AudioGroupEnum.SoundEffects, 1);
            }

            if (skillStatusChangedDelegate != null)
            {
                skillStatusChangedDelegate(skillInfo.ID, skillInfo.status);
            }

            return true;
        }

        return false;
    }

    void dropHeavenlyStrikeCoins()
    {
        // Drops three times the monster's base gold.
        CoinsQueue.DropInGame(Singleton<MonsterModel>.instance.GetMonsterBaseGold() * 3, 15);
    }

    /// <summary>
    /// No cost or max-level check is made here. The level event fires on every upgrade, and the
    /// first level also recounts unlocked skills and makes the skill Ready.
    /// </summary>
    public void UpgradeSkill(ActiveSkillID skillID)
    {
        ActiveSkillInfo skillInfo = allSkillInfos[skillID];

        skillInfo.level++;

        if (skillLevelChangedDelegate != null)
        {
            skillLevelChangedDelegate(skillID, skillInfo.level);
        }

        if (skillInfo.level == 1)
        {
            RefreshNumSkillsUnlocked();

            skillInfo.status = SkillStatus.Ready;

            if (skillStatusChangedDelegate != null)
            {
                skillStatusChangedDelegate(skillID, skillInfo.status);
            }
        }
    }

    /// <summary>
    /// Also recomputed after each save load, so the count matches the loaded levels.
    /// </summary>
    void RefreshNumSkillsUnlocked()
    {
        numSkillsUnlocked = 0;

        foreach (ActiveSkillInfo skillInfo in allSkillInfos.Values)
        {
            if (skillInfo.level > 0)
            {
                numSkillsUnlocked++;
            }
        }
    }

    /// <summary>
    /// The number of cost entries is the cap, so a 25-entry cost list means a maximum of 25.
    /// </summary>
    public int GetActiveSkillMaxLevel(ActiveSkillID skillID)
    {
        return allSkillParsedInfos[skillID].costs.Count;
    }

    public bool IsActiveSkillAtMaxLevel(ActiveSkillID skillID)
    {
        ActiveSkillInfo skillInfo = allSkillInfos[skillID];
        return skillInfo.level >= GetActiveSkillMaxLevel(skillID);
    }

    /// <summary>
    /// For example, TapBoost looks up ACTIVE_SKILL_NAME_TapBoost.
    /// </summary>
    public string GetSkillName(ActiveSkillID skillID)
    {
        return LocalizationModel.GetLocalizedString("ACTIVE_SKILL_NAME_" + skillID.ToString());
    }

    /// <summary>
    /// Returns an empty string when the skill has no runtime state. The description is formatted
    /// with amount, cost and non-fairy duration.
    /// </summary>
    public string GetSkillDetails(ActiveSkillID skillID)
    {
        string skillDetails = string.Empty;
        ActiveSkillInfo skillInfo = GetSkillInfo(skillID);
        if (skillInfo != null)
        {
            skillDetails = GHTool.Format(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_DESC_" + skillID.ToString()), skillInfo.amount, skillInfo.cost, skillInfo.GetDuration(false));
        }
        return skillDetails;
    }

    public SkillParsedInfo GetSkillParsedInfo(ActiveSkillID id)
    {
        SkillParsedInfo skill = null;
        if (allSkillParsedInfos != null && allSkillParsedInfos.ContainsKey(id))
        {
            skill = allSkillParsedInfos[id];
        }
        return skill;
    }

    /// <summary>
    /// Reports 0 while the skill is Active, even though a cooldown follows.
    /// </summary>
    private float GetRemainingCooldown(ActiveSkillID skillID)
    {
        ActiveSkillInfo skillInfo = GetSkillInfo(skillID);

        if (skillInfo.status == SkillStatus.OnCooldown)
            return skillInfo.cooldownTimer;

        return 0;
    }

    /// <summary>
    /// ResetSkillCooldown only changes entries and does not add or remove keys, so enumerating the
    /// keys here is allowed.
    /// </summary>
    public void ResetAllActiveSkillCooldowns()
    {
        foreach (ActiveSkillID skillID in allSkillInfos.Keys)
        {
            ResetSkillCooldown(skillID);
        }
    }

    /// <summary>
    /// Only cooldowns are cut short; an Active skill keeps running.
    /// </summary>
    public void ResetSkillCooldown(ActiveSkillID skillID)
    {
        ActiveSkillInfo skillInfo = allSkillInfos[skillID];
        if (skillInfo.status == SkillStatus.OnCooldown)
        {
            skillInfo.status = SkillStatus.Ready;
            skillInfo.cooldownTimer = 0;
            activatedSkills.Remove(skillInfo);
            if (skillStatusChangedDelegate != null)
            {
                skillStatusChangedDelegate(skillInfo.ID, skillInfo.status);
            }
        }
    }

    public float GetBankedDoubleDamageTime()
    {
        return bankedDoubleDamageTime;
    }
}

/// <summary>
/// Static definition of one skill taken from one table row, shared by every runtime instance of
/// that skill ID.
/// </summary>
public class SkillParsedInfo
{
    public ActiveSkillID ID;
    public List<double> amounts;
    public List<double> amountsFairy;
    public List<double> costs;
    public float cooldown;
    float duration;
    float durationFairy;
    public int unlockLevel;
    public int diamondCost;
    public List<double> manaCosts;
    public bool runWhileInactive;

    /// <summary>
    /// Text for logging. Each list is written as its values joined with a trailing "/".
    /// </summary>
    public override string ToString()
    {
        string content = string.Empty;
        content += " ID: " + ID;
        content += " UnlockLevel: " + unlockLevel;
        content += " Amounts: ";
        foreach (double amount in amounts)
        {
            content += amount + "/";
        }
        content += " Costs: ";
        foreach (double cost in costs)
        {
            content += cost + "/";
        }
        content += " Cooldown: " + cooldown;
        content += " Duration: " + duration;
        content += " DiamondCost: " + diamondCost;
        content += " ManaCosts: ";
        foreach (double manaCost in manaCosts)
        {
            content += manaCost + "/";
        }
        content += " RunWhileInactive: " + runWhileInactive;

        return content;
    }

    public void SetDurationFromInfoDoc(float amount)
    {
        duration = amount;
    }

    public void SetFairyDurationFromInfoDoc(float amount)
    {
        durationFairy = amount;
    }

    public void SetAmountsFromInfoDoc(List<double> _amount)
    {
        amounts = _amount;
    }

    public void SetFairyAmountsFromInfoDoc(List<double> _amount)
    {
        amountsFairy = _amount;
    }

    /// <summary>
    /// Adds bonus seconds for the five listed skills; other skills keep the default of 1. For
    /// example, a 30 s CritBoost with a 5 s bonus lasts 35 s, and a skill with no Duration cell and
    /// no listed bonus lasts 1 s.
    /// </summary>
    public float GetDuration(bool isFairy)
    {
        double extraDuration = 1; // extra seconds added to the duration

        switch (ID)
        {
            case ActiveSkillID.CritBoost:
                extraDuration = Singleton<BonusModel>.instance.GetBonus(BonusType.CritBoostSkillDuration);
                break;
            case ActiveSkillID.HandOfMidas:
                extraDuration = Singleton<BonusModel>.instance.GetBonus(BonusType.HandOfMidasSkillDuration);
                break;
            case ActiveSkillID.HelperBoost:
                extraDuration = Singleton<BonusModel>.instance.GetBonus(BonusType.HelperBoostSkillDuration);
                break;
            case ActiveSkillID.ShadowClone:
                extraDuration = Singleton<BonusModel>.instance.GetBonus(BonusType.ShadowCloneSkillDuration);
                break;
            case ActiveSkillID.TapBoost:
                extraDuration = Singleton<BonusModel>.instance.GetBonus(BonusType.TapBoostSkillDuration);
                break;
        }

        if (isFairy)
        {
            // Fairy activations use their own base duration but get the same bonus.
            return durationFairy + (float)extraDuration;
        }

        return duration + (float)extraDuration;
    }
}
