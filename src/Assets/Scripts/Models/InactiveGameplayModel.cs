using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the helpers (and the pet, with its talent) earn while the game is away: gold, kills and, with the Auto Advance talent, stages.
/// The gold waits behind the HUD's inactive gold button until it is collected.
/// </summary>
public class InactiveGameplayModel : Singleton<InactiveGameplayModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public double inactiveGold { get; private set; }

    private void Awake()
    {
        Singleton<GameController>.instance.GameResumeDelegate += GameResumeHandler;
    }

    private void OnDestroy()
    {
        Singleton<GameController>.instance.GameResumeDelegate -= GameResumeHandler;
    }

    /// <summary>
    /// Also raised when the game has loaded, with the time since the last save.
    /// </summary>
    private void GameResumeHandler(float iTimeElapsed)
    {
        // the clock was turned back: no inactive gold until the penalty time has passed
        if (GHTime.GetPenaltyTime() > TimeSpan.Zero)
        {
            Singleton<HUD>.instance.ShowCheaterGoldButton(true);
            return;
        }

        if (Singleton<StageLogicController>.instance.currentStageType != StageType.Main)
        {
            return;
        }

        Dictionary<string, object> progress = CalculateStageAdvance(iTimeElapsed);

        int stagesAdvanced = (int)progress["stagesAdvanced"];
        if (stagesAdvanced > 0)
        {
            Singleton<StageLogicController>.instance.SetCurrentStage((int)progress["endStage"]);
        }

        inactiveGold += (double)progress["goldAccumulated"];
        if (inactiveGold > 0)
        {
            Singleton<HUD>.instance.ShowInactiveGoldButton(true);
        }
    }

    /// <summary>
    /// Damage per second dealt while away.
    /// </summary>
    public double GetInactiveDPS()
    {
        return Singleton<HelperModel>.instance.GetAllHelperDPS()
               + Singleton<PetModel>.instance.GetPetOfflineDPS() * Singleton<BonusModel>.instance.GetBonus(BonusType.PetOfflineDamage);
    }

    /// <summary>
    /// Plays iSeconds (up to offlineCapInSeconds) of fighting on the main stage with the inactive DPS.
    /// A stage is passed when its monsters and boss die in time and the Auto Advance talent allows more stages.
    /// Returns goldAccumulated, monstersKilled, stagesAdvanced, startStage and endStage.
    /// </summary>
    public Dictionary<string, object> CalculateStageAdvance(double iSeconds)
    {
        MonsterModel monsterModel = Singleton<MonsterModel>.instance;
        StageLogic stageLogic = Singleton<StageLogicController>.instance.mainStageLogic;

        double seconds = Math.Min(iSeconds, ServerVarsModel.offlineCapInSeconds);
        double dps = GetInactiveDPS();
        int startStage = Singleton<StageLogicController>.instance.currentStage;
        int stage = startStage;
        int maxAdvance = (int)Singleton<BonusModel>.instance.GetBonus(BonusType.InactiveAdvance);
        double bossTime = 30 + Singleton<BonusModel>.instance.GetBonus(BonusType.BossTimer);

        int stagesAdvanced = 0;
        int monstersKilled = 0;
        double gold = 0;

        while (dps > 0 && seconds > 0 && monstersKilled < ServerVarsModel.inactiveGoldMonsterCap)
        {
            double killTime = Math.Max(monsterModel.GetMonsterHP(stage, MonsterClass.Normal) / dps, ServerVarsModel.offlineKillAnimationTime);
            double bossKillTime = monsterModel.GetMonsterHP(stage, MonsterClass.Boss) / dps;
            int enemyCount = stageLogic.GetEnemyCount(stage);
            double stageTime = enemyCount * killTime + bossKillTime;

            if (stagesAdvanced < maxAdvance && stage < ServerVarsModel.maxStage && bossKillTime <= bossTime && seconds >= stageTime)
            {
                seconds -= stageTime;
                monstersKilled += enemyCount + 1;
                gold += enemyCount * monsterModel.GetInactiveMonsterGoldDrop(stage) + monsterModel.GetMonsterGoldDrop(stage, MonsterClass.Boss);
                stage++;
                stagesAdvanced++;
            }
            else
            {
                int kills = (int)Math.Min(seconds / killTime, ServerVarsModel.inactiveGoldMonsterCap - monstersKilled);
                monstersKilled += kills;
                gold += kills * monsterModel.GetInactiveMonsterGoldDrop(stage);
                seconds = 0;
            }
        }

        gold *= Singleton<BonusModel>.instance.GetBonus(BonusType.InactiveGold);

        Dictionary<string, object> result = new Dictionary<string, object>();
        result["goldAccumulated"] = gold;
        result["monstersKilled"] = monstersKilled;
        result["stagesAdvanced"] = stagesAdvanced;
        result["startStage"] = startStage;
        result["endStage"] = stage;
        return result;
    }

    /// <summary>
    /// The waiting gold flies from the inactive gold button to the gold counter.
    /// </summary>
    public void CollectInactiveGold()
    {
        if (inactiveGold <= 0)
        {
            return;
        }

        double gold = inactiveGold;
        inactiveGold = 0;

        CoinsQueue.FlyInGame(gold, Singleton<HUD>.instance.inactiveGoldButton.transform.position, 20);
        Singleton<HUD>.instance.ShowInactiveGoldButton(false);
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict["inactiveGold"] = inactiveGold;
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        inactiveGold = saveDict.GetValueOrDefault("inactiveGold", 0d);
    }
}
