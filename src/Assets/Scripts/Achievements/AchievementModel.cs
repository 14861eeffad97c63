using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class AchievementInfo {

    public AchievementType type { get; private set; }
    public List<ObscuredDouble> requirement { get; private set; }
    public List<ObscuredInt> diamondReward { get; private set; }

    public ObscuredInt tier { get; private set; }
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
        if(status == AchievementStatus.InProgress && progress >= GetCurrentTierRequirement()) {
            SetStatus(AchievementStatus.ToBeCollected);
        }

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
        if(tier >= requirement.Count) {
            return requirement[requirement.Count - 1];
        }
        else if (tier <= 0) {
            return requirement[0];
        }
        return requirement[tier];
    }

    public int GetCurrentTierDiamondReward() {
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
        string result = string.Empty + progress + "/" + req;
        return result;
    }

    public int GetDiamondsCollected() {
        int result = 0;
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
        
        float stage = System.Math.Max(Singleton<PlayerModel>.instance.GetMaxStageReached(), ServerVarsModel.dailyAchievementMinStage);
        if(achievementType == DailyAchievementType.ActiveSkill) {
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
