/*
 * Holds the player's stage number and kill and boss progress, and switches between per-mode
 * StageLogic objects kept in a dictionary keyed by StageType. Loading the local save rebuilds
 * those objects through InitLogics before restoring fields, so a save must be loaded before
 * SetStageLogic or any method that indexes the dictionary. Once the save file is loaded, the
 * active logic is chosen from the tournament status. Later tournament status and progress events
 * switch or advance it, and prestige clears kill and boss progress. Stage-count queries and stage
 * or kill setters always go to the Main entry, whatever logic is active.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class StageLogicController : Singleton<StageLogicController>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave
{
    public System.Action<StageType> StageChangedDelegate;
    public System.Action<StageType> ThemeChangedDelegate;
    public System.Action<MonsterInfo> MonsterSpawnDelegate;
    public System.Action<MonsterInfo> MonsterDeathDelegate;
    /// <summary>
    /// This gets called at the EXACT moment the monster HP is depleted.
    /// </summary>
    public System.Action<MonsterInfo> MonsterDeathMomentDelegate;
    public System.Action<MonsterInfo> LeaveBossDelegate;
    public System.Action<double, DamageType> DamageDealtToMonsterDelegate;

    public StageLogic mainStageLogic {get; private set;}
    public StageLogic currentStageLogic {get; private set;}
    /// <summary>
    /// Throws a NullReferenceException until SetStageLogic has run once, because currentStageLogic
    /// starts out null.
    /// </summary>
    public StageType currentStageType { get { return currentStageLogic.stageType; } }
    /// <summary>
    /// Filled only by InitLogics, with one entry for each of Main, Tournament, Dungeon and
    /// ClanDungeon; the custom comparer handles the StageType keys.
    /// </summary>
    Dictionary<StageType, StageLogic> allStageLogics = new Dictionary<StageType, StageLogic>(GHComparers.StageTypeComparer);

    /// <summary>
    /// Anti-cheat obscured int, converted implicitly when compared with or passed as a plain int in
    /// this class.
    /// </summary>
    public ObscuredInt currentStage;
    public bool autoAdvance;

    public bool isBossBattle = false;

    public int enemyKillCount = 0;
    public bool bossDefeated = false;

    //=======SERVER SAVE=======
    #region ServerSave
    public void SaveToServer(Dictionary<string, object> saveDict)
    {

    }

    public void LoadFromServer(Dictionary<string, object> saveDict)
    {
        // Keeps the current stage when the server dictionary has no start_stage, then grants
        // starting gold based on the stage that results.
        this.currentStage = GHTool.GetValueOrDefault("start_stage", saveDict, (int)this.currentStage);
        AddStartingStageGold();//bonus gold OMG
    }

    public void SyncToServer(Dictionary<string, object> data)
    {

    }
    #endregion ServerSave
    //=======END SERVER SAVE=======
    #region Saving

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        // Stored as a plain int cast from the obscured value, so the save holds the real number.
        saveDict["currentStage"] = (int)currentStage;
        saveDict["autoAdvance"] = autoAdvance;
        saveDict["enemyKillCount"] = enemyKillCount;
        saveDict["bossDefeated"] = bossDefeated;
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        // Replaces every stage logic with a fresh instance before the fields are restored, so any
        // state held by earlier logic objects is dropped.
        InitLogics();
        // A save without these keys starts at stage 1, with auto advance on, no kills and no boss
        // defeated.
        currentStage = saveDict.GetValueOrDefault("currentStage", 1);
        autoAdvance = saveDict.GetValueOrDefault("autoAdvance", true);
        enemyKillCount = saveDict.GetValueOrDefault("enemyKillCount", 0);
        bossDefeated = saveDict.GetValueOrDefault("bossDefeated", false);
    }
    #endregion Saving

    void Awake()
    {
        // Each of these four subscriptions is removed again in OnDestroy.
        Singleton<GameController>.instance.SaveFileLoadedDelegate += SaveFileLoadedHandler;
        Singleton<PrestigeModel>.instance.prestigeDelegate += PrestigeHandler;
        Singleton<TournamentModel>.instance.onStatusUpdate += TournamentStatusUpdateHandler;
        Singleton<TournamentModel>.instance.onProgressReported += TournamentProgressUpdateHandler;
    }

    void OnDestroy()
    {
        Singleton<GameController>.instance.SaveFileLoadedDelegate -= SaveFileLoadedHandler;
        Singleton<PrestigeModel>.instance.prestigeDelegate -= PrestigeHandler;
        Singleton<TournamentModel>.instance.onStatusUpdate -= TournamentStatusUpdateHandler;
        Singleton<TournamentModel>.instance.onProgressReported -= TournamentProgressUpdateHandler;
    }

    void SaveFileLoadedHandler()
    {
        // An active tournament at load time takes priority over the main stage.
        if (Singleton<TournamentModel>.instance.tournamentStatus == TournamentStatus.Active)
        {
            SetStageLogic(StageType.Tournament);
        }
        else
        {
            SetStageLogic(StageType.Main);
        }
    }

    void PrestigeHandler()
    {
        // Clears kill and boss progress but leaves currentStage unchanged.
        autoAdvance = true;
        isBossBattle = false;
        bossDefeated = false;
        enemyKillCount = 0;
    }

    void TournamentStatusUpdateHandler(TournamentStatus newStatus)
    {
        // Switches only on a change in state; repeated Active updates while already in tournament
        // mode do nothing.
        if (newStatus == TournamentStatus.Active && currentStageType != StageType.Tournament)
        {
            SetStageLogic(StageType.Tournament);
        }
        else if (newStatus != TournamentStatus.Active && currentStageType == StageType.Tournament)
        {
            // Reports progress to the tournament model before it leaves tournament mode.
            Singleton<TournamentModel>.instance.UpdateProgress(false, false, null, null);
            SetStageLogic(StageType.Main);
        }
    }

    void TournamentProgressUpdateHandler(int progressReported)
    {
        // Advances once, and only when the report is ahead: at stage 7, a report of 8 advances,
        // while a report of 7 or lower is ignored.
        if (currentStageType == StageType.Tournament && progressReported > currentStage)
        {
            currentStageLogic.AdvanceStage();
            Singleton<HUD>.instance.HideReconnectButton();
        }
    }

    //For no events, no loading from server
    void InitLogics()
    {
        // Main logic is also kept in mainStageLogic for direct access.
        mainStageLogic = new StageLogic();
        allStageLogics[StageType.Main] = mainStageLogic;
        allStageLogics[StageType.Main].stageType = StageType.Main;

        allStageLogics[StageType.Tournament] = new TournamentStageLogic();
        allStageLogics[StageType.Tournament].stageType = StageType.Tournament;

        allStageLogics[StageType.Dungeon] = new DungeonStageLogic();
        allStageLogics[StageType.Dungeon].stageType = StageType.Dungeon;

        allStageLogics[StageType.ClanDungeon] = new ClanDungeonStageLogic();
        allStageLogics[StageType.ClanDungeon].stageType = StageType.ClanDungeon;
    }
    
    public StageLogic SetStageLogic(StageType stageType)
    {
        // Deactivates the old logic first so that at most one logic is active; passing the current
        // type deactivates it and activates it again.
        if(currentStageLogic != null)
        {
            currentStageLogic.Deactivate();
        }

        // Throws a KeyNotFoundException if InitLogics has not added this type yet.
        currentStageLogic = allStageLogics[stageType];
        currentStageLogic.Activate();

        return currentStageLogic;
    }

    public StageLogic GetStageLogic(StageType stageType)
    {
        // Unlike SetStageLogic, returns null instead of throwing for an unknown type.
        if(allStageLogics.ContainsKey(stageType))
        {
            return allStageLogics[stageType];
        }

        return null;
    }

    public static void CollectAll(bool prestige)
    {
        //Client simulation
        CoinsQueue.CollectAllItems();    
        // Empties the coin, diamond and relic queues in that order.
        DiamondsQueue.CollectAllItems();
        RelicsQueue.CollectAllItems();
    }

    public int GetMonsterCount()
    {
        return GetMonsterCount(currentStage);
    }

    public int GetMonsterCount(int stageNum)
    {
        return allStageLogics[StageType.Main].GetEnemyCount(stageNum);
    }

    public void SetCurrentStage(int _stageNum)
    {
        int stageNum = _stageNum;

        // Clamps upward only: with a maxStage of 5000, a request for 6000 becomes 5000, while
        // values below 1 pass through unchanged.
        if(stageNum > ServerVarsModel.maxStage)
        {//HACKERMANS GTFO BITCH
            stageNum = ServerVarsModel.maxStage;
        }

        allStageLogics[StageType.Main].SetStage(stageNum, true);
    }

    public void SetKillCount(int killCount)
    {
        allStageLogics[StageType.Main].SetKillCount(killCount);
    }

    public void AddStartingStageGold()
    {
        // Stage 1 grants nothing; at stage 10, one Normal-monster gold drop for stage 10 is
        // multiplied by startingGoldMonsterCount.
        if(currentStage > 1) 
        {//NOTE: only beyond level 1
            double goldDrop = Singleton<MonsterModel>.instance.GetMonsterGoldDrop(currentStage, MonsterClass.Normal);
            Singleton<PlayerModel>.instance.AddGold(goldDrop * ServerVarsModel.startingGoldMonsterCount);
        }
    }
}
