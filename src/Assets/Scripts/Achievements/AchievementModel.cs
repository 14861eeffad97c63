/*
 * Holds every achievement's tiers and progress plus the single daily achievement, loads both from
 * info tables, and saves them. AchievementInfo compares one cumulative progress value against the
 * current tier's requirement; reaching it makes the status ToBeCollected, and collecting pays that
 * tier's diamonds and moves on to the next tier or to Completed. DailyAchievementInfo holds a
 * daily type's base requirement and reward, scaled by the player's furthest stage when a daily is
 * drawn. AchievementModel routes progress calls to the infos, draws a new daily once its expiry
 * passes on game load or resume, and tells list rows about changes through its two delegates.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class AchievementInfo {

    public AchievementType type { get; private set; }
    public List<ObscuredDouble> requirement { get; private set; }
    public List<ObscuredInt> diamondReward { get; private set; }

    /// <summary>
    /// Index of the tier being worked on; it equals requirement.Count once every tier is collected.
    /// </summary>
    public ObscuredInt tier { get; private set; }
    /// <summary>
    /// Never reset between tiers, so each tier's requirement is a threshold on the same running
    /// total.
    /// </summary>
    public ObscuredDouble progress { get; private set; }
    public AchievementStatus status { get; private set; }

    public AchievementInfo(AchievementType type, List<ObscuredDouble> requirement, List<ObscuredInt> diamondReward) {
        this.type = type;
        this.requirement = requirement;
        this.diamondReward = diamondReward;
        tier = 0;
        progress = 0;
        status = AchievementStatus.InProgress;
    }

    /// <summary>
    /// Ignored while the status is None; otherwise the amount is added and the status rechecked.
    /// </summary>
    public void AddProgress(double progress) {
        if(status == AchievementStatus.None) {
            if(GameModel.isTestMode) {
                GHDebug.Log("Achievement " + type + ": not currently in progress, progress not updated");
            }
            return;
        }
        this.progress += progress;
        UpdateAchievement();
    }

    public void SetProgress(double progress, bool forceToSet = false) {
        if(status == AchievementStatus.None) {
            if(GameModel.isTestMode) {
                GHDebug.Log("Achievement " + type + ": not currently in progress, progress not updated");
            }
            return;
        }

        // A forced set replaces the value even when lower, as when loading a save or the server's
        // count; a plain set only raises it, so 40 then 30 keeps 40.
        if(forceToSet) {
            this.progress = progress;
            UpdateAchievement();
            return;
        }

        if(progress > this.progress) {
            this.progress = progress;
        }

        UpdateAchievement();
    }

    public void UpdateAchievement() {
        // Only InProgress is promoted, so ToBeCollected and Completed stay as they are however
        // high progress gets.
        if(status == AchievementStatus.InProgress && progress >= GetCurrentTierRequirement()) {
            SetStatus(AchievementStatus.ToBeCollected);
        }

        // Listeners are told only once the game has loaded, so data loaded before that changes
        // without redraws.
        if(Singleton<AchievementModel>.instance.UpdatedAchievementDelegate != null && GameController.isGameLoaded) {
            Singleton<AchievementModel>.instance.UpdatedAchievementDelegate(type);
        }
    }

    public int CollectAchievement() {
        int diamondAmt = 0;

        if(status == AchievementStatus.ToBeCollected) {

            diamondAmt = GetCurrentTierDiamondReward();

            if (GameModel.isTestMode) {
                GHDebug.Log("Achievement " + type + " collected, reward " + diamondAmt);
            }

            // A tier equal to the tier count after the increment means all were collected. With
            // requirements 10 and 50 and progress 60, collecting tier 0 gives tier 1 and
            // InProgress, and UpdateAchievement at once makes it ToBeCollected again because 60
            // reaches 50.
            tier++;

            if(tier >= requirement.Count) {
                SetStatus(AchievementStatus.Completed);
                UpdateAchievement();
            }
            else {
                SetStatus(AchievementStatus.InProgress);
                UpdateAchievement();
            }
            
        }
        else {
            if(GameModel.isTestMode) {
                GHDebug.Log("Achievement " + type + " not currently to be collected, do not collect");
            }
        }

        return diamondAmt;
    }

    public double GetCurrentTierRequirement() {
        // Clamps the tier into the list: past the end gives the last requirement, 0 or below gives
        // the first. The parser gives every info at least one requirement, so the list is never
        // empty.
        if(tier >= requirement.Count) {
            return requirement[requirement.Count - 1];
        }
        else if (tier <= 0) {
            return requirement[0];
        }
        return requirement[tier];
    }

    public int GetCurrentTierDiamondReward() {
        // Out-of-range tiers pay 0 instead of indexing outside the list.
        if(tier >= diamondReward.Count) {
            return 0;
        }
        else if (tier < 0) {
            return 0;
        }
        return diamondReward[tier];
    }


    public void SetStatus(AchievementStatus status) {
        this.status = status;
    }

    public void SetTier(int tier) {
        this.tier = tier;
    }

    public double GetProgress() {
        double req = GetCurrentTierRequirement();
        // Caps the running total at the current requirement, e.g. 75 against 50 gives 50.
        if (progress <= req) {
            return progress;
        }
        else {
            return req;
        }
    }

    public string GetProgressString() {
        double req = GetCurrentTierRequirement();
        double progress = GetProgress();
        return progress + "/" + req;
    }

    public int GetDiamondsCollected() {
        int result = 0;
        // Sums the rewards of the tiers below the current one: at tier 2 that is diamondReward[0]
        // plus diamondReward[1].
        for(int i=0; i < tier; i++) {
            result += diamondReward[i];
        }

        return result;
    }

    public override string ToString() {
        return type.GetEnumString() + " " + GetProgressString() + " (status:" + status.GetEnumString() + ", progress: " + progress + ", tier: " + tier + ")";
    }

}

public class DailyAchievementInfo {
    /// <summary>
    /// The table value; GetRequirment scales from it on every call, so repeated calls do not
    /// compound.
    /// </summary>
    private ObscuredInt originalRequirement;
    public DailyAchievementType achievementType { get; private set; }
    public DailyRewardType rewardType { get; private set; }
    public ObscuredInt rewardAmount { get; private set; }
    public ObscuredInt requirement { get; private set; }
    

    public DailyAchievementInfo(DailyAchievementType iAchievementType,
                                ObscuredInt iRequirement,
                                DailyRewardType iRewardType,
                                ObscuredInt iRewardAmount) {
        achievementType = iAchievementType;
        originalRequirement = iRequirement;
        requirement = iRequirement;
        rewardType = iRewardType;
        rewardAmount = iRewardAmount;
    }

    public ObscuredInt GetRequirment() {
        ObscuredInt tempReqirement = originalRequirement;
        
        // The furthest stage reached, but at least dailyAchievementMinStage; it is a float, so the
        // divisions below keep their fractions.
        float stage = System.Math.Max(Singleton<PlayerModel>.instance.GetMaxStageReached(), ServerVarsModel.dailyAchievementMinStage);
        if(achievementType == DailyAchievementType.ActiveSkill) {
            // ActiveSkill grows by stage/500 and the three types below by stage/100, the result
            // truncated to int: a base of 10 at stage 250 gives 15 here and 35 for the others. Any
            // other type keeps the table value.
            tempReqirement = (int)((int)originalRequirement * (1 + stage / 500));
        }
        if (achievementType == DailyAchievementType.CriticalStrike) {
            tempReqirement = (int)((int)originalRequirement * (1 + stage / 100));
        }
        if (achievementType == DailyAchievementType.KillTitanBoss) {
            tempReqirement = (int)((int)originalRequirement * (1 + stage / 100));
        }
        if (achievementType == DailyAchievementType.KillChesterson) {
            tempReqirement = (int)((int)originalRequirement * (1 + stage / 100));
        }

        return tempReqirement;
        
    }

}

/// <summary>
/// Achievements (tiers of requirements, each tier paying diamonds) and the daily achievement (a new one each day).
/// Read from the AchievementInfo table (a row per tier: AchievementType, Requirement, DiamondReward)
/// and the DailyAchievementInfo table (DailyAchievementType, Requirement, RewardType, RewardAmount).
/// </summary>
public class AchievementModel : Singleton<AchievementModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave {

    public System.Action<AchievementType> UpdatedAchievementDelegate;
    public System.Action UpdatedDailyAchievementDelegate;

    private Dictionary<AchievementType, AchievementInfo> allAchievementInfos = new Dictionary<AchievementType, AchievementInfo>();
    private Dictionary<DailyAchievementType, DailyAchievementInfo> allDailyAchievementInfos = new Dictionary<DailyAchievementType, DailyAchievementInfo>();

    public DailyAchievementType currentDailyAchievement { get; private set; }
    public double currentDailyAchievementProgress { get; private set; }
    public double currentDailyAchievementTotal { get; private set; }
    public System.DateTime dailyAchievmentExpireTime { get; private set; }
    public bool dailyAchievementCollected { get; private set; }
    public int dailyAchievementCollectedCount { get; private set; }
    public bool newDailyAchievement { get; private set; }

    public bool facebookLike = false;
    public bool twitterFollow = false;

    private void Awake() {
        ParseAchievementInfos();
        ParseDailyAchievementInfos();

        // Both events lead to CheckDailyAchievement, so a new daily can be drawn on load and on
        // returning to the game.
        Singleton<GameController>.instance.GameLoadedDelegate += CheckDailyAchievement;
        Singleton<GameController>.instance.GameResumeDelegate += GameResumeHandler;
    }

    private void OnDestroy() {
        Singleton<GameController>.instance.GameLoadedDelegate -= CheckDailyAchievement;
        Singleton<GameController>.instance.GameResumeDelegate -= GameResumeHandler;
    }

    private void ParseAchievementInfos() {
        Dictionary<AchievementType, List<ObscuredDouble>> requirements = new Dictionary<AchievementType, List<ObscuredDouble>>();
        Dictionary<AchievementType, List<ObscuredInt>> rewards = new Dictionary<AchievementType, List<ObscuredInt>>();

        InfoDoc infoDoc = InfoDocs.GetInfoDoc("AchievementInfo");
        for (int row = 0; infoDoc != null && row < infoDoc.GetRowCount(); row++) {
            AchievementType type;
            double requirement;
            int reward;
            // Rows without a readable type or requirement are skipped; the reward is read without
            // checking whether it succeeded.
            if (!infoDoc.TryGetCell<AchievementType>(row, "AchievementType", out type) || !infoDoc.TryGetCell<double>(row, "Requirement", out requirement)) {
                continue;
            }
            infoDoc.TryGetCell<int>(row, "DiamondReward", out reward);

            if (!requirements.ContainsKey(type)) {
                requirements[type] = new List<ObscuredDouble>();
                rewards[type] = new List<ObscuredInt>();
            }
            // Each row appends one tier, so the row order in the table is the tier order.
            requirements[type].Add(requirement);
            rewards[type].Add(reward);
        }

        // Every enum value gets an info, so the dictionary lookups in this class find any defined
        // type.
        foreach (AchievementType type in System.Enum.GetValues(typeof(AchievementType))) {
            if (requirements.ContainsKey(type)) {
                allAchievementInfos[type] = new AchievementInfo(type, requirements[type], rewards[type]);
            }
            else {
                // no tiers in the table: the progress is still counted (the stats show it), it never completes
                GHDebug.LogError("AchievementInfo has no tier for " + type);
                allAchievementInfos[type] = new AchievementInfo(type, new List<ObscuredDouble>() { double.MaxValue }, new List<ObscuredInt>() { 0 });
            }
        }
    }

    private void ParseDailyAchievementInfos() {
        InfoDoc infoDoc = InfoDocs.GetInfoDoc("DailyAchievementInfo");
        for (int row = 0; infoDoc != null && row < infoDoc.GetRowCount(); row++) {
            DailyAchievementType type;
            int requirement;
            DailyRewardType rewardType;
            int rewardAmount;
            if (!infoDoc.TryGetCell<DailyAchievementType>(row, "DailyAchievementType", out type) || !infoDoc.TryGetCell<int>(row, "Requirement", out requirement)) {
                continue;
            }
            infoDoc.TryGetCell<DailyRewardType>(row, "RewardType", out rewardType);
            infoDoc.TryGetCell<int>(row, "RewardAmount", out rewardAmount);

            // A later row for the same type replaces an earlier one.
            allDailyAchievementInfos[type] = new DailyAchievementInfo(type, requirement, rewardType, rewardAmount);
        }
    }

    #region Achievements
    public AchievementInfo GetAchievmentInfo(AchievementType iType) {
        return allAchievementInfos[iType];
    }

    public void AddProgress(AchievementType iType, double iProgress = 1) {
        allAchievementInfos[iType].AddProgress(iProgress);
    }

    public void SetProgress(AchievementType iType, double iProgress, bool iForceToSet = false) {
        allAchievementInfos[iType].SetProgress(iProgress, iForceToSet);
    }

    /// <summary>
    /// Collects the current tier of the achievement; returns the diamonds it pays (the caller adds them).
    /// </summary>
    public int CollectAchievement(AchievementType iType) {
        return allAchievementInfos[iType].CollectAchievement();
    }

    public int GetCollectableCount() {
        int count = 0;
        foreach (AchievementInfo info in allAchievementInfos.Values) {
            if (info.status == AchievementStatus.ToBeCollected) {
                count++;
            }
        }

        // The daily adds one when it is full and not yet collected; the Count check keeps it out
        // when no daily table was loaded.
        if (!dailyAchievementCollected && allDailyAchievementInfos.Count > 0 && currentDailyAchievementProgress >= currentDailyAchievementTotal) {
            count++;
        }

        return count;
    }

    public PanelScript CreateAchievementPanel() {
        // The daily row comes first, then one row per achievement; each row's InitListItem
        // subscribes it to this model's delegates.
        GameObject panelObject = Singleton<PanelModel>.instance.CreatePanel((GameObject)Resources.Load("Prefabs/AchievementPanelPrefab"), default(Vector2), "ACHIEVEMENTS");
        PanelScript panelScript = panelObject.GetComponent<PanelScript>();

        if (allDailyAchievementInfos.Count > 0) {
            GameObject dailyItem = Instantiate((GameObject)Resources.Load("Prefabs/AchievementDailyListItem"), panelObject.transform.position, Quaternion.identity, panelObject.transform);
            dailyItem.GetComponent<AchievementDailyListItem>().InitListItem();
        }

        foreach (AchievementType type in allAchievementInfos.Keys) {
            GameObject item = Instantiate((GameObject)Resources.Load("Prefabs/AchievementListItem"), panelObject.transform.position, Quaternion.identity, panelObject.transform);
            item.GetComponent<AchievementListItem>().InitListItem(type);
        }

        return panelScript;
    }
    #endregion

    #region Daily achievement
    private void GameResumeHandler(float iTimeElapsed) {
        CheckDailyAchievement();
    }

    private void CheckDailyAchievement() {
        // On a fresh save the expiry loads as DateTime.MinValue, so the first check draws a daily.
        if (allDailyAchievementInfos.Count > 0 && GHTime.currentTimeUTC >= dailyAchievmentExpireTime) {
            PickNewDailyAchievement();
        }
    }

    /// <summary>
    /// Draws the day's achievement (another one than the last), to be done before the next midnight UTC.
    /// </summary>
    private void PickNewDailyAchievement() {
        List<DailyAchievementType> types = new List<DailyAchievementType>(allDailyAchievementInfos.Keys);
        // With more than one type, the current daily is left out of the draw so the same one never
        // comes twice in a row.
        if (types.Count > 1) {
            types.Remove(currentDailyAchievement);
        }

        currentDailyAchievement = types[UnityEngine.Random.Range(0, types.Count)];
        currentDailyAchievementProgress = 0;
        // The total is fixed here from the stage at draw time; later stage gains do not change it.
        currentDailyAchievementTotal = allDailyAchievementInfos[currentDailyAchievement].GetRequirment();
        // Expires at the next midnight UTC: a draw at 15:30 expires at 00:00 of the following day.
        dailyAchievmentExpireTime = GHTime.currentTimeUTC.Date.AddDays(1);
        dailyAchievementCollected = false;
        newDailyAchievement = true;

        if (UpdatedDailyAchievementDelegate != null && GameController.isGameLoaded) {
            UpdatedDailyAchievementDelegate();
        }
    }

    public void SetNewDailyAchievement(bool iIsNew) {
        newDailyAchievement = iIsNew;
    }

    public void AddToDailyAchievement(DailyAchievementType iType, int iAmount) {
        // Progress only counts for today's type, before collecting, and until the total is
        // reached.
        if (iType != currentDailyAchievement || dailyAchievementCollected || allDailyAchievementInfos.Count == 0
            || currentDailyAchievementProgress >= currentDailyAchievementTotal) {
            return;
        }

        // Capped at the total: 8 plus 5 against 10 gives 10, which is what the daily row's
        // equality check for a full daily relies on.
        currentDailyAchievementProgress = System.Math.Min(currentDailyAchievementProgress + iAmount, currentDailyAchievementTotal);

        if (UpdatedDailyAchievementDelegate != null && GameController.isGameLoaded) {
            UpdatedDailyAchievementDelegate();
        }
    }

    public int GetDailyRewardAmount() {
        if (!allDailyAchievementInfos.ContainsKey(currentDailyAchievement)) {
            return 0;
        }
        return allDailyAchievementInfos[currentDailyAchievement].rewardAmount;
    }

    /// <summary>
    /// Marks the day's achievement as collected after the server answered; the next one comes at iNextTime when given.
    /// </summary>
    public void CollectDailyAchievement(System.DateTime iNextTime, bool iRewarded) {
        dailyAchievementCollected = true;
        // A default time from the server leaves the midnight expiry in place.
        if (iNextTime != default(System.DateTime)) {
            dailyAchievmentExpireTime = iNextTime;
        }
        if (iRewarded) {
            // Counted only when the server paid out; an already-collected answer still marks the
            // daily collected.
            dailyAchievementCollectedCount++;
        }

        // Unlike the other notifications here, this one is not held back until the game is loaded.
        if (UpdatedDailyAchievementDelegate != null) {
            UpdatedDailyAchievementDelegate();
        }
    }
    #endregion

    #region ISavable
    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict) {
        Dictionary<string, object> achievements = new Dictionary<string, object>();
        foreach (AchievementInfo info in allAchievementInfos.Values) {
            Dictionary<string, object> infoDict = new Dictionary<string, object>();
            // Obscured values are stored as plain numbers, keyed by the type's name.
            infoDict["progress"] = (double)info.progress;
            infoDict["tier"] = (int)info.tier;
            infoDict["status"] = (int)info.status;
            achievements[info.type.ToString()] = infoDict;
        }
        saveDict["achievements"] = achievements;

        saveDict["currentDailyAchievement"] = (int)currentDailyAchievement;
        saveDict["currentDailyAchievementProgress"] = currentDailyAchievementProgress;
        saveDict["currentDailyAchievementTotal"] = currentDailyAchievementTotal;
        saveDict["dailyAchievmentExpireTime"] = dailyAchievmentExpireTime;
        saveDict["dailyAchievementCollected"] = dailyAchievementCollected;
        saveDict["dailyAchievementCollectedCount"] = dailyAchievementCollectedCount;
        saveDict["newDailyAchievement"] = newDailyAchievement;
        saveDict["facebookLike"] = facebookLike;
        saveDict["twitterFollow"] = twitterFollow;
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict) {
        Dictionary<string, object> achievements = saveDict.GetValueOrEmpty<Dictionary<string, object>>("achievements");
        foreach (AchievementInfo info in allAchievementInfos.Values) {
            Dictionary<string, object> infoDict = GHTool.GetValueOrEmpty<Dictionary<string, object>>(info.type.ToString(), achievements);
            // Tier and status are set before progress so the forced SetProgress sees the saved
            // status: a saved None leaves progress as it was, and a saved InProgress with enough
            // progress turns into ToBeCollected. A type missing from the save starts at tier 0,
            // InProgress, with progress 0.
            info.SetTier(GHTool.GetValueOrDefault<int>("tier", infoDict, 0));
            info.SetStatus((AchievementStatus)GHTool.GetValueOrDefault<int>("status", infoDict, (int)AchievementStatus.InProgress));
            info.SetProgress(GHTool.GetValueOrDefault<double>("progress", infoDict, 0), true);
        }

        currentDailyAchievement = (DailyAchievementType)saveDict.GetValueOrDefault("currentDailyAchievement", 0);
        currentDailyAchievementProgress = saveDict.GetValueOrDefault("currentDailyAchievementProgress", 0d);
        currentDailyAchievementTotal = saveDict.GetValueOrDefault("currentDailyAchievementTotal", 0d);
        // A missing expiry loads as MinValue, so the next check draws a new daily.
        dailyAchievmentExpireTime = saveDict.GetValueOrDefault("dailyAchievmentExpireTime", System.DateTime.MinValue);
        dailyAchievementCollected = saveDict.GetValueOrDefault("dailyAchievementCollected", false);
        dailyAchievementCollectedCount = saveDict.GetValueOrDefault("dailyAchievementCollectedCount", 0);
        newDailyAchievement = saveDict.GetValueOrDefault("newDailyAchievement", false);
        facebookLike = saveDict.GetValueOrDefault("facebookLike", false);
        twitterFollow = saveDict.GetValueOrDefault("twitterFollow", false);
    }
    #endregion

    #region IServerSave
    public void SaveToServer(Dictionary<string, object> saveDict) {
    }

    // The server counts the prestiges (AccountModel's sync downloads the progress when the counts differ):
    // a downloaded or imported account takes the server's count.
    public void LoadFromServer(Dictionary<string, object> saveDict) {
        if (saveDict.ContainsKey("prestige_count")) {
            // Forced, so the server's count replaces the local progress even when it is lower.
            GetAchievmentInfo(AchievementType.PrestigeCount).SetProgress(GHTool.GetValueOrDefault<int>("prestige_count", saveDict, 0), true);
        }
    }

    public void SyncToServer(Dictionary<string, object> saveDict) {
    }
    #endregion
}
