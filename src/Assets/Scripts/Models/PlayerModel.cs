using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PlayerModel : Singleton<PlayerModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave
{
    #region Delegates
    public Action<double> GoldChangedDelegate;
    public Action<int> DiamondChangedDelegate;
    public Action<double> RelicChangedDelegate;
    public Action<int> LevelChangedDelegate;
    public Action<int> SkillPointChangedDelegate;
    public Action<double> TapDamageChangedDelegate;
    public Action<double> ManaChangedDelegate;
    public Action<double> ManaCapChangedDelegate;
    public Action<double> ManaRegenChangedDelegate;
    public Action ManaPotionAvailableDelegate;
    #endregion

    #region Currencies
    private ObscuredDouble _gold = 0;
    private ObscuredDouble _relics = 0;
    private ObscuredInt _skillPoints = 0;
    private ObscuredDouble _titanPoints = 0;

    public double gold { get { return _gold; } }
    public double relics { get { return _relics; } }
    public int skillPoints { get { return _skillPoints; } }
    public double titanPoints { get { return _titanPoints; } }

    public ObscuredInt diamondReceivedServer = 0;
    public ObscuredInt diamondSpentServer = 0;
    public ObscuredInt diamondReceivedLocal = 0;
    public ObscuredInt diamondSpentLocal = 0;
    public ObscuredInt diamondReceivedAchievement = 0;
    public ObscuredInt diamondReceivedFairy = 0;
    public ObscuredInt diamondMaxFairy = 0;

    public int Diamonds
    {
        get { return diamondReceivedServer + diamondReceivedLocal + diamondReceivedAchievement + diamondReceivedFairy - diamondSpentServer - diamondSpentLocal; }
    }

    public ObscuredInt skillPointsSpentServer = 0;
    private ObscuredInt skillPointsStageCollected = 0;
    #endregion

    #region Hero
    private ObscuredInt _level = 1;
    public int level { get { return _level; } }

    public double currentDamage { get; private set; }
    public float critChance { get; private set; }
    public double critMinMult { get; private set; }
    public double critMaxMult { get; private set; }

    private int maxStageReached = 1;
    #endregion

    #region Mana
    private ObscuredFloat _currentMana = 0;
    public float currentMana { get { return _currentMana; } }
    public float currentManaCap { get; private set; }
    /// <summary>Mana regenerated per second</summary>
    public float currentManaRegen { get; private set; }

    private ObscuredInt manaPotionReceivedServer = 0;
    private ObscuredInt manaPotionReceivedLocal = 0;
    public ObscuredInt manaPotionSpent = 0;
    private DateTime lastFreeManaPotionTime = DateTime.MinValue;
    private bool isManaPotionLocalAvailable = false;
    #endregion

    #region Stats and flags
    public double goldSincePrestige = 0;
    public double goldLostToPrestige = 0;
    public double dpsLostToPrestige = 0;

    public bool hasUnlockedBackgroundLocking = false;
    public bool hasRatedGame = false;
    public string holidayBundleEmail = string.Empty;
    public List<string> reportedPlayers = new List<string>();

    public DateTime lastViewedDialogue = DateTime.MinValue;
    public int shopDialogueCurrentIndex = 0;
    public bool shopDialogueTournamentWin = false;
    public bool shopDialogueClanBossDefeat = false;

    public bool isNewDay { get; private set; }
    private DateTime lastPlayedDate = DateTime.MinValue;
    #endregion

    private Dictionary<EquipmentCategory, Dictionary<string, PlayerLayout>> playerLayouts;

    #region MonoBehaviour
    private void Awake()
    {
        Singleton<GameController>.instance.BonusModelLoadedDelegate += BonusModelLoadedHandler;
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
        Singleton<GameController>.instance.GameResumeDelegate += GameResumeHandler;
        Singleton<BonusModel>.instance.bonusUpdatedDelegate += BonusUpdatedHandler;
        Singleton<PrestigeModel>.instance.prestigeDelegate += PrestigeHandler;
        Singleton<StageLogicController>.instance.StageChangedDelegate += StageChangedHandler;
        Singleton<HelperModel>.instance.AllHelperDPSChangedDelegate += RefreshDamage;
        Singleton<ActiveSkillModel>.instance.skillStatusChangedDelegate += SkillStatusChangedHandler;
        Singleton<ActiveSkillModel>.instance.skillLevelChangedDelegate += SkillLevelChangedHandler;
    }

    private void OnDestroy()
    {
        Singleton<GameController>.instance.BonusModelLoadedDelegate -= BonusModelLoadedHandler;
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
        Singleton<GameController>.instance.GameResumeDelegate -= GameResumeHandler;
        Singleton<BonusModel>.instance.bonusUpdatedDelegate -= BonusUpdatedHandler;
        Singleton<PrestigeModel>.instance.prestigeDelegate -= PrestigeHandler;
        Singleton<StageLogicController>.instance.StageChangedDelegate -= StageChangedHandler;
        Singleton<HelperModel>.instance.AllHelperDPSChangedDelegate -= RefreshDamage;
        Singleton<ActiveSkillModel>.instance.skillStatusChangedDelegate -= SkillStatusChangedHandler;
        Singleton<ActiveSkillModel>.instance.skillLevelChangedDelegate -= SkillLevelChangedHandler;
    }

    private void Update()
    {
        if (!GameController.isGameLoaded)
        {
            return;
        }

        if (currentMana < currentManaCap && currentManaRegen > 0)
        {
            AddMana(currentManaRegen * Time.deltaTime);
        }

        if (ServerVarsModel.canGetFreeManaPotion && !isManaPotionLocalAvailable
            && (GHTime.currentTimeUTC - lastFreeManaPotionTime).TotalSeconds >= ServerVarsModel.manaPotionTime)
        {
            isManaPotionLocalAvailable = true;
            if (ManaPotionAvailableDelegate != null)
            {
                ManaPotionAvailableDelegate();
            }
        }
    }
    #endregion

    #region Handlers
    private void BonusModelLoadedHandler()
    {
        RefreshDamage();
        RefreshMana();
    }

    private void GameLoadedHandler()
    {
        DateTime today = GHTime.currentTimeUTC.Date;
        isNewDay = lastPlayedDate.Date != today;
        lastPlayedDate = today;

        RefreshDamage();
        RefreshMana();
    }

    private void GameResumeHandler(float iTimeElapsed)
    {
        AddMana(currentManaRegen * iTimeElapsed);
    }

    private void BonusUpdatedHandler(BonusType iBonusType, double iAmount)
    {
        switch (iBonusType)
        {
            case BonusType.TapDamage:
            case BonusType.AllDamage:
            case BonusType.TapDamageFromHelpers:
            case BonusType.CritChance:
            case BonusType.CritDamage:
            case BonusType.CriticalDamageMult:
                RefreshDamage();
                break;
            case BonusType.ManaPoolCap:
            case BonusType.ManaRegen:
                RefreshMana();
                break;
        }
    }

    private void SkillStatusChangedHandler(ActiveSkillID iSkillID, SkillStatus iStatus)
    {
        if (iSkillID == ActiveSkillID.TapBoost || iSkillID == ActiveSkillID.CritBoost)
        {
            RefreshDamage();
        }
    }

    private void SkillLevelChangedHandler(ActiveSkillID iSkillID, int iLevel)
    {
        RefreshMana();
    }

    private void PrestigeHandler()
    {
        _level = 1;
        _gold = 0;

        // No level or gold events here: the active skills are gone until the game loads again right after the
        // prestige (ActiveSkillModel), and the views that would ask for them refresh on that load.
        RefreshDamage();
    }

    private void StageChangedHandler(StageType iStageType)
    {
        UpdateMaxStageReached();
    }

    /// <summary>
    /// The main stage (not a tournament's) counts toward the highest stage reached.
    /// </summary>
    private void UpdateMaxStageReached()
    {
        StageLogicController stageLogicController = Singleton<StageLogicController>.instance;
        if (stageLogicController.currentStageLogic != null && stageLogicController.currentStageType == StageType.Main
            && stageLogicController.currentStage > maxStageReached)
        {
            maxStageReached = stageLogicController.currentStage;
        }
    }
    #endregion

    #region Gold
    public void AddGold(double iAmount)
    {
        if (!Singleton<ExceptionHandlerScript>.instance.ValidateNumber("AddGold", iAmount))
        {
            return;
        }

        _gold = Math.Min(gold + iAmount, ServerVarsModel.maxGold);
        goldSincePrestige += iAmount;

        Singleton<AchievementModel>.instance.AddProgress(AchievementType.CollectGold, iAmount);

        if (GoldChangedDelegate != null)
        {
            GoldChangedDelegate(gold);
        }
    }

    public bool SpendGold(double iCost, bool iNotify = true)
    {
        if (iCost < 0 || gold < iCost)
        {
            return false;
        }

        _gold = gold - iCost;

        if (iNotify && GoldChangedDelegate != null)
        {
            GoldChangedDelegate(gold);
        }

        return true;
    }
    #endregion

    #region Hero level and damage
    /// <summary>
    /// Gold needed to raise the hero iLevels levels from the current level: each level costs playerUpgradeCostGrowth times the one before.
    /// </summary>
    public double GetUpgradeCost(int iLevels)
    {
        return GetUpgradeCost(level, iLevels);
    }

    public double GetUpgradeCost(int iStartLevel, int iLevels)
    {
        double growth = ServerVarsModel.playerUpgradeCostGrowth;
        double cost = ServerVarsModel.playerUpgradeCostBase * Math.Pow(growth, iStartLevel) * (Math.Pow(growth, iLevels) - 1) / (growth - 1);

        return Math.Ceiling(cost);
    }

    public int GetMaxNumUpgrades()
    {
        return GetMaxNumUpgrades(gold);
    }

    public int GetMaxNumUpgrades(double iGold)
    {
        double growth = ServerVarsModel.playerUpgradeCostGrowth;
        double afford = Math.Log(iGold * (growth - 1) / (ServerVarsModel.playerUpgradeCostBase * Math.Pow(growth, level)) + 1) / Math.Log(growth);

        return Math.Max(0, (int)afford);
    }

    /// <summary>
    /// Levels the hero up iLevels times if the gold is there.
    /// </summary>
    public bool UpgradePlayer(int iLevels)
    {
        if (iLevels <= 0 || !SpendGold(GetUpgradeCost(iLevels)))
        {
            return false;
        }

        _level = level + iLevels;

        RefreshDamage();

        if (LevelChangedDelegate != null)
        {
            LevelChangedDelegate(level);
        }

        return true;
    }

    public int NextLevelImprovement()
    {
        return (level / ServerVarsModel.playerAutoImprovementLevel + 1) * ServerVarsModel.playerAutoImprovementLevel;
    }

    public int NextImprovementAmount()
    {
        return ServerVarsModel.playerAutoImprovementAmount;
    }

    public float GetPercentageTilNextImprovement()
    {
        return (float)(level % ServerVarsModel.playerAutoImprovementLevel) / ServerVarsModel.playerAutoImprovementLevel;
    }

    /// <summary>
    /// Damage of one tap from the hero's level alone: grows with the level and is multiplied at every improvement level.
    /// </summary>
    public double GetBaseDamage(int iLevel)
    {
        int improvements = iLevel / ServerVarsModel.playerAutoImprovementLevel;
        return iLevel * ServerVarsModel.playerDamageMult * Math.Pow(ServerVarsModel.playerAutoImprovementAmount, improvements);
    }

    public void RefreshDamage()
    {
        BonusModel bonusModel = Singleton<BonusModel>.instance;
        ActiveSkillModel skillModel = Singleton<ActiveSkillModel>.instance;

        double damage = GetBaseDamage(level) + Singleton<HelperModel>.instance.GetAllHelperDPS() * bonusModel.GetBonus(BonusType.TapDamageFromHelpers);
        damage *= bonusModel.GetBonus(BonusType.TapDamage) * bonusModel.GetBonus(BonusType.AllDamage);
        if (skillModel.IsSkillActive(ActiveSkillID.TapBoost))
        {
            damage *= skillModel.GetCurrentSkillAmount(ActiveSkillID.TapBoost);
        }

        double chance = ServerVarsModel.playerCritChance + bonusModel.GetBonus(BonusType.CritChance);
        if (skillModel.IsSkillActive(ActiveSkillID.CritBoost))
        {
            chance += skillModel.GetCurrentSkillAmount(ActiveSkillID.CritBoost);
        }
        critChance = (float)Math.Min(chance, ServerVarsModel.maxCritChance);

        double critMult = bonusModel.GetBonus(BonusType.CritDamage) * bonusModel.GetBonus(BonusType.CriticalDamageMult);
        critMinMult = ServerVarsModel.playerCritMinMult * critMult;
        critMaxMult = ServerVarsModel.playerCritMaxMult * critMult;

        currentDamage = damage;

        if (TapDamageChangedDelegate != null)
        {
            TapDamageChangedDelegate(currentDamage);
        }
    }

    /// <summary>
    /// The damage of one tap, rolling a critical hit with critChance; a critical multiplies it between critMinMult and critMaxMult.
    /// </summary>
    public double GetPlayerDamage(out bool isCrit)
    {
        isCrit = UnityEngine.Random.value < critChance;
        if (isCrit)
        {
            return currentDamage * UnityEngine.Random.Range((float)critMinMult, (float)critMaxMult);
        }

        return currentDamage;
    }

    public double GetPlayerDamageWithAverageCrit()
    {
        return currentDamage * (1 + critChance * ((critMinMult + critMaxMult) / 2 - 1));
    }

    public int GetMaxStageReached()
    {
        UpdateMaxStageReached();
        return maxStageReached;
    }

    public int GetPrestigeCount()
    {
        return Singleton<PrestigeModel>.instance.GetPrestigeCount();
    }

    /// <summary>
    /// Layout of each part of an equipment set in the hero's texture, from the PlayerLayoutInfo table.
    /// </summary>
    public Dictionary<string, PlayerLayout> GetPlayerLayout(EquipmentCategory iCategory)
    {
        if (playerLayouts == null)
        {
            playerLayouts = new Dictionary<EquipmentCategory, Dictionary<string, PlayerLayout>>();
            InfoDoc infoDoc = InfoDocs.GetInfoDoc("PlayerLayoutInfo");
            for (int row = 0; infoDoc != null && row < infoDoc.GetRowCount(); row++)
            {
                EquipmentCategory category;
                string partName;
                float x, y;
                bool rotated;
                if (!infoDoc.TryGetCell<EquipmentCategory>(row, "Category", out category) || !infoDoc.TryGetCell<string>(row, "Name", out partName))
                {
                    continue;
                }
                infoDoc.TryGetCell<float>(row, "X", out x);
                infoDoc.TryGetCell<float>(row, "Y", out y);
                infoDoc.TryGetCell<bool>(row, "Rotated", out rotated);

                if (!playerLayouts.ContainsKey(category))
                {
                    playerLayouts[category] = new Dictionary<string, PlayerLayout>();
                }
                playerLayouts[category][partName] = new PlayerLayout(new Vector2(x, y), rotated);
            }
        }

        Dictionary<string, PlayerLayout> layout;
        if (!playerLayouts.TryGetValue(iCategory, out layout))
        {
            layout = new Dictionary<string, PlayerLayout>();
        }

        return layout;
    }
    #endregion

    #region Diamonds
    public void AddDiamonds(int iAmount, DiamondTransactionType iTransactionType)
    {
        if (!Singleton<ExceptionHandlerScript>.instance.ValidateNumber("AddDiamonds", iAmount))
        {
            return;
        }

        switch (iTransactionType)
        {
            case DiamondTransactionType.Server:
                diamondReceivedServer += iAmount;
                break;
            case DiamondTransactionType.Achievement:
                diamondReceivedAchievement += iAmount;
                break;
            case DiamondTransactionType.Fairy:
                diamondReceivedFairy += iAmount;
                break;
            default:
                diamondReceivedLocal += iAmount;
                break;
        }

        if (DiamondChangedDelegate != null)
        {
            DiamondChangedDelegate(Diamonds);
        }
    }

    /// <summary>
    /// The diamonds fly from iStartPos (a position on the HUD) to the diamond counter and are added when they arrive.
    /// </summary>
    public void AddDiamondsWithAnimation(int iAmount, DiamondTransactionType iTransactionType, Vector3 iStartPos = default(Vector3))
    {
        if (iAmount <= 0)
        {
            return;
        }

        DiamondsQueue.FlyInHUD(iAmount, iStartPos, iTransactionType, Math.Min(iAmount, 20));
    }

    public bool SpendDiamonds(int iCost, DiamondTransactionType iTransactionType)
    {
        if (iCost < 0 || Diamonds < iCost)
        {
            return false;
        }

        if (iTransactionType == DiamondTransactionType.Server)
        {
            diamondSpentServer += iCost;
        }
        else
        {
            diamondSpentLocal += iCost;
        }

        if (DiamondChangedDelegate != null)
        {
            DiamondChangedDelegate(Diamonds);
        }

        return true;
    }

    /// <summary>
    /// True when the diamonds are there; otherwise shows the panel to buy the missing ones.
    /// </summary>
    public bool CheckEnoughDiamondsShowPanel(int iCost, PurchaseType iPurchaseType, string iItemName = "")
    {
        if (Diamonds >= iCost)
        {
            return true;
        }

        Singleton<PanelModel>.instance.CreateFundingPanel(iCost - Diamonds, iPurchaseType, iItemName);
        return false;
    }

    public bool CheckEnoughDiamondsThenSpend(int iCost, DiamondTransactionType iTransactionType, PurchaseType iPurchaseType, string iItemName = "", bool iSkipLog = false)
    {
        if (!CheckEnoughDiamondsShowPanel(iCost, iPurchaseType, iItemName) || !SpendDiamonds(iCost, iTransactionType))
        {
            return false;
        }

        if (!iSkipLog)
        {
            Singleton<AnalyticsModel>.instance.LogPurchaseItem(iPurchaseType, iItemName, ResourceType.Diamond, iCost, 1);
        }

        return true;
    }

    /// <summary>
    /// Gives back diamonds spent on a server purchase that the server refused.
    /// </summary>
    public void RefundDiamondSpentServer(int iAmount)
    {
        diamondSpentServer = Math.Max(0, diamondSpentServer - iAmount);

        if (DiamondChangedDelegate != null)
        {
            DiamondChangedDelegate(Diamonds);
        }
    }

    /// <summary>
    /// Takes the server's diamond counts from its answer; with iIncludeLocal the server's copy of the local counts too.
    /// </summary>
    public void SyncDiamondsToServer(ServerResponse iResponse, bool iIncludeLocal)
    {
        SyncDiamonds(iResponse.GetData(), iIncludeLocal);
    }

    public void SyncDiamonds(Dictionary<string, object> iData, bool iIncludeLocal)
    {
        if (iData == null)
        {
            return;
        }

        diamondReceivedServer = GHTool.GetValueOrDefault<int>("diamond_received_server", iData, diamondReceivedServer);
        diamondSpentServer = GHTool.GetValueOrDefault<int>("diamond_spent_server", iData, diamondSpentServer);
        diamondReceivedFairy = GHTool.GetValueOrDefault<int>("diamond_received_fairy", iData, diamondReceivedFairy);
        diamondMaxFairy = GHTool.GetValueOrDefault<int>("diamond_max_fairy", iData, diamondMaxFairy);

        if (iIncludeLocal)
        {
            diamondReceivedLocal = GHTool.GetValueOrDefault<int>("diamond_received_local", iData, diamondReceivedLocal);
            diamondReceivedAchievement = GHTool.GetValueOrDefault<int>("diamond_received_achievement", iData, diamondReceivedAchievement);
            diamondSpentLocal = GHTool.GetValueOrDefault<int>("diamond_spent_local", iData, diamondSpentLocal);
        }

        if (DiamondChangedDelegate != null)
        {
            DiamondChangedDelegate(Diamonds);
        }
    }
    #endregion

    #region Relics, skill points, titan points
    public void AddRelics(double iAmount)
    {
        if (!Singleton<ExceptionHandlerScript>.instance.ValidateNumber("AddRelics", iAmount))
        {
            return;
        }

        _relics = relics + iAmount;
        Singleton<AchievementModel>.instance.AddProgress(AchievementType.CollectRelics, iAmount);

        if (RelicChangedDelegate != null)
        {
            RelicChangedDelegate(relics);
        }
    }

    public bool SpendRelics(double iCost)
    {
        if (iCost < 0 || Math.Floor(relics) < Math.Ceiling(iCost))
        {
            return false;
        }

        _relics = relics - Math.Ceiling(iCost);

        if (RelicChangedDelegate != null)
        {
            RelicChangedDelegate(relics);
        }

        return true;
    }

    /// <summary>
    /// Takes the relic count from a server answer ("relics"); with iAddToAchievement the relics gained count toward the relic achievement.
    /// </summary>
    public void SyncRelics(Dictionary<string, object> iData, bool iAddToAchievement)
    {
        if (iData == null || !iData.ContainsKey("relics"))
        {
            return;
        }

        double serverRelics = GHTool.GetValueOrDefault<double>("relics", iData, relics);
        if (iAddToAchievement && serverRelics > relics)
        {
            Singleton<AchievementModel>.instance.AddProgress(AchievementType.CollectRelics, serverRelics - relics);
        }
        _relics = serverRelics;

        if (RelicChangedDelegate != null)
        {
            RelicChangedDelegate(relics);
        }
    }

    public void AddSkillPoints(int iAmount)
    {
        _skillPoints = skillPoints + iAmount;

        if (SkillPointChangedDelegate != null)
        {
            SkillPointChangedDelegate(skillPoints);
        }
    }

    public bool SpendSkillPoints(int iCost)
    {
        if (iCost < 0 || skillPoints < iCost)
        {
            return false;
        }

        _skillPoints = skillPoints - iCost;

        if (SkillPointChangedDelegate != null)
        {
            SkillPointChangedDelegate(skillPoints);
        }

        return true;
    }

    public void SyncSkillPoints(Dictionary<string, object> iData)
    {
        if (iData == null || (!iData.ContainsKey("skill_points_received") && !iData.ContainsKey("skill_points_spent")))
        {
            return;
        }

        int received = GHTool.GetValueOrDefault<int>("skill_points_received", iData, skillPoints + skillPointsSpentServer);
        skillPointsSpentServer = GHTool.GetValueOrDefault<int>("skill_points_spent", iData, skillPointsSpentServer);
        skillPointsStageCollected = GHTool.GetValueOrDefault<int>("skill_points_stage_collected", iData, skillPointsStageCollected);
        _skillPoints = received - skillPointsSpentServer;

        if (SkillPointChangedDelegate != null)
        {
            SkillPointChangedDelegate(skillPoints);
        }
    }

    /// <summary>
    /// Skill points earned by the highest stage reached (one at skillPointsStageMin, then one every skillPointsStageDelta stages) and not collected yet.
    /// </summary>
    public int GetUncollectedSkillPoints()
    {
        UpdateMaxStageReached();
        int earned = 0;
        if (maxStageReached >= ServerVarsModel.skillPointsStageMin)
        {
            earned = (maxStageReached - ServerVarsModel.skillPointsStageMin) / ServerVarsModel.skillPointsStageDelta + 1;
        }

        return Math.Max(0, earned - skillPointsStageCollected);
    }

    public void CollectSkillPoints(Action iOnSuccess, Action<string> iOnFail)
    {
        ServerAPI.CollectSkillPoint(maxStageReached, (ServerResponse result) =>
        {
            if (result.IsSuccess)
            {
                skillPointsStageCollected = skillPointsStageCollected + 1;
                if (result.ContainsKey("skill_points_received"))
                {
                    SyncSkillPoints(result.GetData());
                }
                else
                {
                    AddSkillPoints(1);
                }

                if (iOnSuccess != null)
                {
                    iOnSuccess();
                }
            }
            else if (iOnFail != null)
            {
                iOnFail(result.ErrorCode);
            }
        });
    }

    public void AddTitanPoints(double iAmount)
    {
        _titanPoints = titanPoints + iAmount;
    }
    #endregion

    #region Mana
    public void RefreshMana()
    {
        float manaCap = Singleton<ActiveSkillModel>.instance.GetSkillManaCapAmount() + (float)Singleton<BonusModel>.instance.GetBonus(BonusType.ManaPoolCap);
        float manaRegen = (ServerVarsModel.manaRegenBaseInMinutes + (float)Singleton<BonusModel>.instance.GetBonus(BonusType.ManaRegen)) / 60f;

        if (manaCap != currentManaCap)
        {
            currentManaCap = manaCap;
            if (currentMana > currentManaCap)
            {
                _currentMana = currentManaCap;
            }
            if (ManaCapChangedDelegate != null)
            {
                ManaCapChangedDelegate(currentManaCap);
            }
        }

        if (manaRegen != currentManaRegen)
        {
            currentManaRegen = manaRegen;
            if (ManaRegenChangedDelegate != null)
            {
                ManaRegenChangedDelegate(currentManaRegen);
            }
        }
    }

    public void AddMana(float iAmount)
    {
        if (iAmount <= 0)
        {
            return;
        }

        _currentMana = Mathf.Min(currentMana + iAmount, currentManaCap);

        if (ManaChangedDelegate != null)
        {
            ManaChangedDelegate(currentMana);
        }
    }

    public bool CheckEnoughMana(float iCost)
    {
        return currentMana >= iCost;
    }

    public bool UseMana(float iCost)
    {
        if (!CheckEnoughMana(iCost))
        {
            return false;
        }

        _currentMana = currentMana - iCost;

        if (ManaChangedDelegate != null)
        {
            ManaChangedDelegate(currentMana);
        }

        return true;
    }

    public void RefillMana()
    {
        _currentMana = currentManaCap;

        if (ManaChangedDelegate != null)
        {
            ManaChangedDelegate(currentMana);
        }
    }

    public int GetNumManaPotionsAvailable()
    {
        return manaPotionReceivedServer + manaPotionReceivedLocal - manaPotionSpent;
    }

    public void AddServerManaPotion(int iAmount)
    {
        manaPotionReceivedServer += iAmount;
    }

    /// <summary>
    /// Collects the free potion that comes every manaPotionTime seconds.
    /// </summary>
    public void CollectManaPotionLocal()
    {
        if (!isManaPotionLocalAvailable)
        {
            return;
        }

        isManaPotionLocalAvailable = false;
        lastFreeManaPotionTime = GHTime.currentTimeUTC;
        manaPotionReceivedLocal += 1;

        if (Singleton<PerkModel>.instance.PerkCreditsChangedDelegate != null)
        {
            Singleton<PerkModel>.instance.PerkCreditsChangedDelegate(PerkID.ManaPotion, GetNumManaPotionsAvailable());
        }
    }

    public bool SpendManaPotion(int iAmount = 1)
    {
        if (GetNumManaPotionsAvailable() < iAmount)
        {
            return false;
        }

        manaPotionSpent += iAmount;
        return true;
    }
    #endregion

    #region ISavable
    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict["gold"] = gold;
        saveDict["relics"] = relics;
        saveDict["level"] = level;
        saveDict["skillPoints"] = skillPoints;
        saveDict["skillPointsSpentServer"] = (int)skillPointsSpentServer;
        saveDict["skillPointsStageCollected"] = (int)skillPointsStageCollected;
        saveDict["titanPoints"] = titanPoints;
        saveDict["diamondReceivedServer"] = (int)diamondReceivedServer;
        saveDict["diamondSpentServer"] = (int)diamondSpentServer;
        saveDict["diamondReceivedLocal"] = (int)diamondReceivedLocal;
        saveDict["diamondSpentLocal"] = (int)diamondSpentLocal;
        saveDict["diamondReceivedAchievement"] = (int)diamondReceivedAchievement;
        saveDict["diamondReceivedFairy"] = (int)diamondReceivedFairy;
        saveDict["diamondMaxFairy"] = (int)diamondMaxFairy;
        saveDict["currentMana"] = currentMana;
        saveDict["manaPotionReceivedServer"] = (int)manaPotionReceivedServer;
        saveDict["manaPotionReceivedLocal"] = (int)manaPotionReceivedLocal;
        saveDict["manaPotionSpent"] = (int)manaPotionSpent;
        saveDict["lastFreeManaPotionTime"] = lastFreeManaPotionTime;
        saveDict["maxStageReached"] = maxStageReached;
        saveDict["goldSincePrestige"] = goldSincePrestige;
        saveDict["goldLostToPrestige"] = goldLostToPrestige;
        saveDict["dpsLostToPrestige"] = dpsLostToPrestige;
        saveDict["hasUnlockedBackgroundLocking"] = hasUnlockedBackgroundLocking;
        saveDict["hasRatedGame"] = hasRatedGame;
        saveDict["holidayBundleEmail"] = holidayBundleEmail;
        saveDict["reportedPlayers"] = reportedPlayers;
        saveDict["lastViewedDialogue"] = lastViewedDialogue;
        saveDict["shopDialogueCurrentIndex"] = shopDialogueCurrentIndex;
        saveDict["shopDialogueTournamentWin"] = shopDialogueTournamentWin;
        saveDict["shopDialogueClanBossDefeat"] = shopDialogueClanBossDefeat;
        saveDict["lastPlayedDate"] = lastPlayedDate;
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        _gold = saveDict.GetValueOrDefault("gold", 0d);
        _relics = saveDict.GetValueOrDefault("relics", 0d);
        _level = saveDict.GetValueOrDefault("level", 1);
        _skillPoints = saveDict.GetValueOrDefault("skillPoints", 0);
        skillPointsSpentServer = saveDict.GetValueOrDefault("skillPointsSpentServer", 0);
        skillPointsStageCollected = saveDict.GetValueOrDefault("skillPointsStageCollected", 0);
        _titanPoints = saveDict.GetValueOrDefault("titanPoints", 0d);
        diamondReceivedServer = saveDict.GetValueOrDefault("diamondReceivedServer", 0);
        diamondSpentServer = saveDict.GetValueOrDefault("diamondSpentServer", 0);
        diamondReceivedLocal = saveDict.GetValueOrDefault("diamondReceivedLocal", 0);
        diamondSpentLocal = saveDict.GetValueOrDefault("diamondSpentLocal", 0);
        diamondReceivedAchievement = saveDict.GetValueOrDefault("diamondReceivedAchievement", 0);
        diamondReceivedFairy = saveDict.GetValueOrDefault("diamondReceivedFairy", 0);
        diamondMaxFairy = saveDict.GetValueOrDefault("diamondMaxFairy", 0);
        _currentMana = saveDict.GetValueOrDefault("currentMana", 0f);
        manaPotionReceivedServer = saveDict.GetValueOrDefault("manaPotionReceivedServer", 0);
        manaPotionReceivedLocal = saveDict.GetValueOrDefault("manaPotionReceivedLocal", 0);
        manaPotionSpent = saveDict.GetValueOrDefault("manaPotionSpent", 0);
        lastFreeManaPotionTime = saveDict.GetValueOrDefault("lastFreeManaPotionTime", DateTime.MinValue);
        maxStageReached = saveDict.GetValueOrDefault("maxStageReached", 1);
        goldSincePrestige = saveDict.GetValueOrDefault("goldSincePrestige", 0d);
        goldLostToPrestige = saveDict.GetValueOrDefault("goldLostToPrestige", 0d);
        dpsLostToPrestige = saveDict.GetValueOrDefault("dpsLostToPrestige", 0d);
        hasUnlockedBackgroundLocking = saveDict.GetValueOrDefault("hasUnlockedBackgroundLocking", false);
        hasRatedGame = saveDict.GetValueOrDefault("hasRatedGame", false);
        holidayBundleEmail = saveDict.GetValueOrDefault("holidayBundleEmail", string.Empty);
        reportedPlayers = saveDict.GetValueOrDefault("reportedPlayers", new List<string>());
        lastViewedDialogue = saveDict.GetValueOrDefault("lastViewedDialogue", DateTime.MinValue);
        shopDialogueCurrentIndex = saveDict.GetValueOrDefault("shopDialogueCurrentIndex", 0);
        shopDialogueTournamentWin = saveDict.GetValueOrDefault("shopDialogueTournamentWin", false);
        shopDialogueClanBossDefeat = saveDict.GetValueOrDefault("shopDialogueClanBossDefeat", false);
        lastPlayedDate = saveDict.GetValueOrDefault("lastPlayedDate", DateTime.MinValue);
        isManaPotionLocalAvailable = false;
    }
    #endregion

    #region IServerSave
    public void SaveToServer(Dictionary<string, object> saveDict)
    {
        saveDict["level"] = level;
        saveDict["titanPoints"] = titanPoints;
        saveDict["maxStageReached"] = maxStageReached;
        saveDict["goldLostToPrestige"] = goldLostToPrestige;
        saveDict["dpsLostToPrestige"] = dpsLostToPrestige;
    }

    public void LoadFromServer(Dictionary<string, object> saveDict)
    {
        _level = GHTool.GetValueOrDefault<int>("level", saveDict, level);
        _titanPoints = GHTool.GetValueOrDefault<double>("titanPoints", saveDict, titanPoints);
        maxStageReached = Math.Max(maxStageReached, GHTool.GetValueOrDefault<int>("maxStageReached", saveDict, maxStageReached));
        maxStageReached = Math.Max(maxStageReached, GHTool.GetValueOrDefault<int>("max_stage", saveDict, maxStageReached));
        goldLostToPrestige = GHTool.GetValueOrDefault<double>("goldLostToPrestige", saveDict, goldLostToPrestige);
        dpsLostToPrestige = GHTool.GetValueOrDefault<double>("dpsLostToPrestige", saveDict, dpsLostToPrestige);

        SyncToServer(saveDict);
    }

    public void SyncToServer(Dictionary<string, object> saveDict)
    {
        SyncDiamonds(saveDict, false);
        SyncRelics(saveDict, false);
        SyncSkillPoints(saveDict);
    }
    #endregion
}
