/*
 * Holds the game's tunable settings as static fields, each with a built-in default, and overwrites
 * them from one store-specific column of the "ServerVarsInfo" info doc when Awake runs. Loading
 * first copies every row's key and the chosen column's text into allServerVars. A long run of
 * TryGetValue calls then converts each string to its field's type, and a missing key or a failed
 * conversion keeps the default. Because the fields are static, every reader sees whatever the last
 * load wrote, and anything read before the load sees the initializers. After loading, the app
 * version is checked against minVersion and an update panel that cannot be closed is raised when
 * the app is older. CheckStartMessage shows a startup message panel at most once per instance.
 */
using System.Collections.Generic;
using System;

public class ServerVarsModel : Singleton<ServerVarsModel>
{
    /// <summary>
    /// Maps a row key to the raw string from the selected platform column. TryGetValue reads only
    /// from here, so a key absent from the doc leaves its field at the initializer value. Each load
    /// replaces this with a fresh dictionary. Lookups use the default comparer, so keys are
    /// case-sensitive and must match the sheet exactly.
    /// </summary>
    Dictionary<string, string> allServerVars = new Dictionary<string, string>();
    public static string serverVarsVersion = "default";
    public static string inReviewVersion  = String.Empty;
    public static string testString = "default";
    /// <summary>
    /// Compared with the app version through System.Version after loading, so it must parse as a
    /// Version with at least major and minor parts, such as "1.0.4". A value that does not parse
    /// makes CheckVersions swallow the error and report success, so no update panel appears.
    /// </summary>
    public static string minVersion = "1.0.4";
    public static string wipeVersion = "1.0.0";
    public static bool needToWipeBeta = true;
    public static int minutesToSyncServerTime = 10;
    public static int secondsToRejectTimeSync = 10;
    public static int minuteToResyncPlayer = 15;
    /// <summary>
    /// The sheet text for this value is parsed as a double with invariant culture. Exponent
    /// notation such as "1e260" is accepted, and the decimal separator must be a dot whatever the
    /// device locale.
    /// </summary>
    public static double maxGold = 1e260;
    public static bool needToCrashForBadGold = true;
    public static float chestersonChance = 0.01f;
    public static float manaMonsterChance = 0.005f;
    public static float goldx10Chance = 0.005f;
    public static float chanceForManaSteal = .005f;
    public static float manaRegenBaseInMinutes = 2.0f;
    public static float interstitialChance = 0.02f;
    public static int monsterCountBase = 10;
    public static int monsterCountInc = 4;
    public static int maxMonsterCount = 30;
    public static int maxStage = 3500;
    public static int inactiveGoldButtonCount = 1;
    public static int inactiveGoldButtonVideoCount = 50;
    public static int inactiveGoldMinSyncDays = 3;
    public static int inactiveGoldMonsterCap = 30000;
    public static float monsterScaleFactorIPad = 1.1f;
    public static float monsterBossScaleFactor = 1.1f;
    public static float monsterBossScaleFactorIpad = 1.0f;
    public static int maxSplashSkillCount = 3;
    public static bool petMidasUseBaseGold = true;
    public static bool midasUseBaseGold = false;
    public static double midasMultiplierNormal = 1;
    public static double midasMultiplierChesterson = 30;
    public static double midasMultiplierBoss = 500;
    public static string adjustIAPToken = "YOUR_ADJUST_IAP_TOKEN";
    public static int maxDateOffset = 1;
    public static int tapsPerSecond = 20;
    public static float tapCoolDown = 0.01f;
    public static double tapDamageCap = 3.0;
    public static double tapDamageCapLevel = 500;
    public static float playerUpgradeCostBase = 5.0f;
    public static float playerUpgradeCostGrowth = 1.062f;
    public static float playerCritChance = .002f;
    public static float playerSuperCritChance = .002f;
    public static float maxCritChance = 0.5f;
    public static float playerCritMinMult = 3.0f;    
    public static float playerCritMaxMult = 20.0f;
    public static int playerAutoImprovementLevel = 25;
    public static int playerAutoImprovementAmount = 2;
    public static bool canGetFreeManaPotion = false;
    public static float manaPotionTime = 28800.0f;
    public static float multiMonsterBaseChance = 0.01f;
    public static int skillPointsStageMin = 51;
    public static int skillPointsStageDelta = 500;
    public static int skillPointsPrestigeMin = 50;
    public static int skillPointsPrestigeDelta = 50;
    public static int manaCapInitial = 0;
    public static int manaCapPerSkill = 35;
    public static float swipeAttackSpeed = 3.0f;
    public static float critSkillLightningAmount =  .05f;
    public static double midasSkillCoinMult = 0.5f;
    public static float helperSkillFireChance = 0.05f;
    public static float killAnimationTime = 0.3f;
    public static float offlineKillAnimationTime = 0.3f;
    public static double activeSkillCostMult = 12.0;
    public static int prestigeLevelReq = 600;
    public static int petDamageIncLevel1 = 40;
    public static int petDamageIncLevel2 = 80;
    public static double maxShadowCloneAniPerSec = 4;
    public static double petCageHPMultiplier = 15;
    public static int minutesToAutoSave = 5;
    public static bool doAdsAdjust2 = true;
    public static string TeapotErrorCode = "418";
    public static string gameUpdatedErrorCode = "422";
    public static string maintenanceErrorCode = "503";
    public static bool logFacebookIAP = true;
    public static int noMoreRateGameAfterStage = 401;
    public static float clanMakeItRainPercent = 0.2f;
    public static bool needToShowStartMessage = false;
    public static bool startMessageCanClose = false;
    public static string startMessageHeaderLink = String.Empty;
    public static string startMessageId = String.Empty;
    public static string startMessageButtonLink = String.Empty;
    public static bool nullRefNeedsToCrashGame = true;
    public static bool sendSaveFileOnCrash = true;
    public static int localDiamondRewardBase = 50;
    public static int localDiamondRewardInc = 5;
    public static int petTapAmount = 20;
    public static int petAutoAttackLevel = 500;
    public static int petAutoAttackInactiveLevel = 100;
    public static double bossQTEFinalBlowMultiplier = 10;
    public static double maxPetSpeedBoost = 10;
    public static float petAutoAttackDuration = 3.0f;
    public static int minBossQTEAmount = 2;
    public static int maxBossQTEAmount = 5;
    public static int hoursToCollectEgg = 4;
    public static int petPassiveLevelGap = 5;
    public static float petPassiveLevelIncrement = .01f;
    public static int maximumSalvageCost = 5000;
    public static float artifactUpgradeServerTime = 2.0f;
    public static int maxLockableSlots = 10;
    public static int maxEquipmentSlots = 40;
    public static int equipmentStageMin = 56;
    public static int equipmentStageDelta = 20;
    public static int transmorphStageRequirement = 2000;
    public static int equipmentRareToCommonModifier = 3;
    public static int equipmentLegendaryToCommonModifier = 10;
    /// <summary>
    /// Both lists stay null until a doc is found, because they are assigned only inside the load
    /// branch, from comma-separated strings with built-in fallbacks. The private setters keep other
    /// code from replacing them.
    /// </summary>
    public static List<int> iapRewards {get; private set;}
    public static List<int> merchStages {get; private set;}
    public static int minFarmingStage = 200;
    public static int clanDungoenPlayTime = 30;
    public static int clanDungoenBetweenFreePlayTime = 60;
    public static float clanDungoenHeroTaps = 3f;
    public static int dailyAchievementMinStage = 120;
    public static float fairyFatChance = 0.05f;
    public static float fairyAdChance = 0.2f;
    public static float fairyAdChanceFirstTime = 0.4f;
    public static int fairyAdFirstSessionExpireTimeMin = 40;
    public static int fairyCoinChestersonCount = 2;
    public static int fairyVideoDiamondCount = 5;
    public static int twitterFollowDiamonds = 25;
    public static int facebookLikeDiamonds = 25;
    public static int fairyStartStage = 10;
    public static int videoFairyStartStage = 50;
    public static int fatFairyRewardTime = 1440;
    public static float adsManaRefillChance = 0.07f;
    public static float adsDiamondsChance = 0.31f;
    public static float adsHandMidasChance = 0.31f;
    public static float adsManaRefillPercentRequired = 0.7f;
    public static float fairyDropCoinsChance = 0.50f;
    public static int makeItRainChestersonCount = 200;
    public static int clanMakeItRainChestersonCount = 300;
    public static int makeItRainFairyCount = 15;
    public static int clanMakeItRainChestCount = 4;
    public static int numberOfClanCratesOnStage = 3;
    public static int goldenEggDiamondCost = 500;
    public static int currentDialogueIndex = 0;
    public static int currentDialogueCap = 100;
    public static bool shopCurrentlyActive = true;
    public static int shopDaysTilNextDialogue = 2;
    public static int promptStage = 100;
    public static int promptTimes = 3;
    public static int createClanCost = 200;
    public static int clanMaxMessageStorage = 100;
    public static float clanShipDmgMult = 0.2f;
    public static int clanShipAttackRate = 10;
    public static int clanMaxMembers = 50;
    public static double clanMemberListCacheExpiryTimeInSeconds = 60.0;
    public static double clanLeaderboardCacheExpiryTimeInSeconds = 60.0;
    public static double clanInfoMyClanCacheExpiryTimeInSeconds = 3600.0;
    public static float clanChatClosedMinSecondsBetweenChecking = 5f;
    public static float clanChatClosedMaxSecondsBetweenChecking = 300f;
    public static float clanChatClosedFallOffMultiplier  = 2f;
    public static float clanChatOpenMinSecondsBetweenChecking = 5f;
    public static float clanChatOpenMaxSecondsBetweenChecking = 20f;
    public static float clanChatOpenFallOffMultiplier  = 2f;
    public static float helperUpgradeBase = 1.082f;
    public static float helperInefficiency = 0.023f;
    public static float dMGScaleDown = 0.1f;
    public static float helperInefficiencySlowDown = 34;
    public static float initialPlayerCostOffset = 3.0f;
    public static float tapCostSlowDownLevel = 25f;
    public static int helperEvolveLevel1 = 999;
    public static int helperEvolveLevel2 = 1999;
    public static float helperQTEDuration = 15.0f;
    public static float evolveCostMultiplier = 1000f;
    public static float passiveSkillCostMultiplier = 10f;
    public static float playerDamageMult = 1f;
    public static float skillCostMultiplier = 3f;
    public static float relicFromStageBaseline = 75f;
    public static float relicFromStageDivider = 14f;
    public static float relicFromStagePower = 1.75f;
    public static float relicFromStageMult = 1f;
    public static float relicFromHelperLevel = 1000f;
    public static float relicBossDropChance = 0.3f;
    public static float artifactSalvageLogBase = 8.0f;
    public static float artifactSalvagePowerBase = 3.2f;
    public static float artifactCostBase = 1.31f;
    public static int minimumSalvageCost = 43;
    public static float artifactSalvageCostBaseScale = 10f;
    public static float monsterHPBase1 = 1.39f;
    public static float monsterHPBase2 = 1.13f;
    public static float monsterHPMultiplier = 17.5f;
    public static float monsterGoldMultiplier = 0.008f;
    public static float monsterGoldSlope = 0.0002f;
    public static float treasureGold = 10f;
    /// <summary>
    /// The default is 24 * 60 * 60 = 86400 seconds. A sheet value replaces the whole product, so it
    /// must be given in seconds too.
    /// </summary>
    public static float offlineCapInSeconds = 24 * 60 * 60f;
    public static float treasureBoxChance = 0.02f;
    public static float monsterHPLevelOff = 115f;
    public static float bossGoldMultiplier = 2f;
    public static float noMoreMonsterGoldSlope = 150f;
    public static float maxBossGoldMultiplier = 3f;
    public static float bossGoldMultiplierSlope = 0.2f;
    /// <summary>
    /// This array default goes through the same generic conversion as the scalar fields. If that
    /// conversion throws for the sheet text, the error is logged and these five values remain.
    /// </summary>
    public static float[] themeMultiplierSequence = new float[] {
        2f, 3f, 4f, 5f, 8f, 
    };
    public static float bossHPModBase = 1.1f;
    public static float skillResetMultiplier = 20f;
    public static float manaMonsterPercentage = 0.5f;
    public static float maxMemoryAmount = 0.5f;
    public static float clanBonusBase = 1.1f;
    public static float clanBonusBaseNerf = 1.05f;
    public static float clanMemoryBase = 0.001f;
    public static float clanMemoryBaseNerf = 0.0005f;
    public static float clanQuestStageNerf = 200f;
    public static int startingGoldMonsterCount = 20;
    public static float maxhelperAttackSpeedPerSec = 6f;
    public static double doomMultiplier = 100f;
    public static double minScientific = 1e15;
    public static double tournamentBonusHelper = 2.0;
    public static double tournamentBonusMeleeHelper = 3.0;
    public static double tournamentBonusRangeHelper = 3.0;
    public static double tournamentBonusSpellHelper = 3.0;
    public static double tournamentBonusTapDamage = 2.0;
    public static double tournamentBonusManaRegen = 1.0;
    public static double tournamentBonusManaPool = 50.0;
    public static double tournamentBonusDoubleFairy = 0.4;
    public static double tournamentBonusCritChance = 0.1;
    public static int tournamentOfflineStageCap = 15;
    public static int tournamentForceUpdateScore = 10;
    public static double tournamentUpdateCooldown = 180.0;
    public static int unlockStageClan = 25;
    public static int unlockStageDailyRewards = 40;
    public static int unlockStageShop = 70;
    public static int maxHelperFormulaInt = 34;
    public static bool zendeskSaveUploading = true;
    public static string supportPageLink = "http://www.studio.example/support";
    /// <summary>
    /// The default is 5.0 * 60.0 = 300 seconds. It is a double, so a sheet value may carry a
    /// fraction.
    /// </summary>
    public static double playerProfileCacheExpiryTimeInSeconds = 5.0 * 60.0;
    public static string tt1PromoEndDate = "2016-01-15"; // YYYY-MM-DD
    public static string holidayBundleEndDate = "2016-01-15"; // YYYY-MM-DD
    public static bool holidayBundleExpired = false;
    public static double ValentineGoal1 = 4000000;
    public static double ValentineGoal2 = 8000000;
    public static double ValentineGoal3 = 12000000;
    public static float tapsPerSecondLimit = 20f;
    /// <summary>
    /// Computed once at type initialisation from tapsPerSecondLimit: 20 × 60 × 60 × 12 = 864000
    /// taps. Neither value is read from the doc, and a later change to tapsPerSecondLimit does not
    /// recompute this.
    /// </summary>
    public static float antiCheatMaxTapCount = tapsPerSecondLimit * 60f * 60f * 12f;
    public static int unlockBackgroundLockStage = 2000;
    public static float backgroundLockDuration = 120f;
    public static int dailyRewardChestTokenCost = 15;

    /// <summary>
    /// This is an instance flag, not a static one, so CheckStartMessage shows the startup panel at
    /// most once for the lifetime of this object.
    /// </summary>
    bool startUpMessageShown = false;

    void Awake()
    {
        // Loading runs as soon as this component wakes. Code that reads the static fields before
        // this point gets the compiled defaults, not the sheet values.
        LoadServerVarsFromInfoDoc();
    }

    void LoadServerVarsFromInfoDoc()
    {
        // A null doc skips all parsing. Every field keeps its default and iapRewards and
        // merchStages stay null, but the version check at the end still runs, against the default
        // minVersion.
        InfoDoc infoDoc = InfoDocs.GetInfoDoc("ServerVarsInfo");

        if (infoDoc != null)
        {
            int rows = infoDoc.GetRowCount();

            // The column is chosen in this order: the Amazon store flag wins first, then any
            // runtime that is not IPhonePlayer reads "Google", and only iPhone builds read "iOS".
            // For example, a non-Amazon Android build or the Unity editor both read the "Google"
            // column.
            string whichColumn = "iOS";
            if (GameModel.isAmazonAppStore)
            {
                whichColumn = "Amazon";
            }
            else if (UnityEngine.Application.platform != UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                whichColumn = "Google";
            }

            // Starting from a new dictionary means a second load cannot leave keys from an earlier
            // doc behind.
            allServerVars = new Dictionary<string, string>();

            string key = string.Empty;
            string value = string.Empty;

            // The key and value locals are reused across rows, and each iteration overwrites them
            // through the out parameters before they are stored.
            for (int i = 0; i < rows; i++)
            {
                infoDoc.TryGetCell<string>(i, "ServerVarsKey", out key);
                infoDoc.TryGetCell<string>(i, whichColumn, out value);
                // This uses the indexer rather than Add, so a key repeated in the sheet does not
                // throw: the last row with that key wins.
                allServerVars[key] = value;
            }

            // The order of these calls does not matter, because each one only reads the finished
            // dictionary and writes its own field. The key string is the contract with the sheet,
            // and renaming a field does not change which row it reads.
            TryGetValue(out serverVarsVersion, "serverVarsVersion", serverVarsVersion);
            TryGetValue(out inReviewVersion, "inReviewVersion", inReviewVersion);

            TryGetValue(out testString, "testString", testString);
            TryGetValue(out minVersion, "minVersion", minVersion);
            // Boolean rows go through Boolean.Parse via ChangeType. "True", "false" and other
            // casings of those words work, but "1", "0" or "yes" throw, and the field keeps its
            // default.
            TryGetValue(out needToWipeBeta, "needToWipeBeta", needToWipeBeta);
            TryGetValue(out wipeVersion, "wipeVersion", wipeVersion);
            TryGetValue(out minutesToSyncServerTime, "minutesToSyncServerTime", minutesToSyncServerTime);
            TryGetValue(out secondsToRejectTimeSync, "secondsToRejectTimeSync", secondsToRejectTimeSync);
            TryGetValue(out minuteToResyncPlayer, "minuteToResyncPlayer", minuteToResyncPlayer);
            TryGetValue(out maxGold, "maxGold", maxGold);
            TryGetValue(out needToCrashForBadGold, "needToCrashForBadGold", needToCrashForBadGold);
            TryGetValue(out chestersonChance, "chestersonChance", chestersonChance);
            TryGetValue(out manaMonsterChance, "manaMonsterChance", manaMonsterChance);
            TryGetValue(out goldx10Chance, "goldx10Chance", goldx10Chance);
            TryGetValue(out chanceForManaSteal, "chanceForManaSteal", chanceForManaSteal);
            // This field is read from the sheet key "manaRegenBase", not from a key matching its
            // own name. Renaming either side breaks the link silently and the default stays in
            // use.
            TryGetValue(out manaRegenBaseInMinutes, "manaRegenBase", manaRegenBaseInMinutes);
            TryGetValue(out interstitialChance, "interstitialChance", interstitialChance);
            
            TryGetValue(out monsterCountBase, "monsterCountBase", monsterCountBase);
            TryGetValue(out monsterCountInc, "monsterCountInc", monsterCountInc);
            TryGetValue(out maxMonsterCount, "maxMonsterCount", maxMonsterCount);
            // Integer rows must hold whole numbers. For example, "3500" converts, but "3500.0" or
            // "3,500" throws inside ChangeType and leaves the default.
            TryGetValue(out maxStage, "maxStage", maxStage);
            TryGetValue(out inactiveGoldButtonCount, "inactiveGoldButtonCount", inactiveGoldButtonCount);
            TryGetValue(out inactiveGoldButtonVideoCount, "inactiveGoldButtonVideoCount", inactiveGoldButtonVideoCount);
            TryGetValue(out inactiveGoldMinSyncDays, "inactiveGoldMinSyncDays", inactiveGoldMinSyncDays);
            TryGetValue(out inactiveGoldMonsterCap, "inactiveGoldMonsterCap", inactiveGoldMonsterCap);


            TryGetValue(out monsterScaleFactorIPad, "monsterScaleFactorIPad", monsterScaleFactorIPad);
            TryGetValue(out monsterBossScaleFactor, "monsterBossScaleFactor", monsterBossScaleFactor);
            TryGetValue(out monsterBossScaleFactorIpad, "monsterBossScaleFactorIpad", monsterBossScaleFactorIpad);
            TryGetValue(out maxSplashSkillCount, "maxSplashSkillCount", maxSplashSkillCount);
            TryGetValue(out petMidasUseBaseGold, "petMidasUseBaseGold", petMidasUseBaseGold);
            TryGetValue(out midasUseBaseGold, "midasUseBaseGold", midasUseBaseGold);
            TryGetValue(out midasMultiplierNormal, "midasMultiplierNormal", midasMultiplierNormal);
            TryGetValue(out midasMultiplierChesterson, "midasMultiplierChesterson", midasMultiplierChesterson);    
            TryGetValue(out midasMultiplierBoss, "midasMultiplierBoss", midasMultiplierBoss);  
            TryGetValue(out adjustIAPToken, "adjustIAPToken", adjustIAPToken);
            
            TryGetValue(out maxhelperAttackSpeedPerSec, "maxhelperAttackSpeedPerSec", maxhelperAttackSpeedPerSec);
            TryGetValue(out doomMultiplier, "doomMultiplier", doomMultiplier);

            TryGetValue(out minScientific, "minScientific", minScientific);
            TryGetValue(out tapsPerSecond, "tapsPerSecond", tapsPerSecond);
            TryGetValue(out tapCoolDown, "tapCoolDown", tapCoolDown);
            TryGetValue(out tapDamageCap, "tapDamageCap", tapDamageCap);
            TryGetValue(out tapDamageCapLevel, "tapDamageCapLevel", tapDamageCapLevel);
            TryGetValue(out playerUpgradeCostBase, "playerUpgradeCostBase", playerUpgradeCostBase);
            TryGetValue(out playerUpgradeCostGrowth, "playerUpgradeCostGrowth", playerUpgradeCostGrowth);
            TryGetValue(out playerCritChance, "playerCritChance", playerCritChance);
            TryGetValue(out playerSuperCritChance, "playerSuperCritChance", playerSuperCritChance);
            TryGetValue(out maxCritChance, "maxCritChance", maxCritChance);
            TryGetValue(out playerCritMinMult, "playerCritMinMult", playerCritMinMult);
            TryGetValue(out playerCritMaxMult, "playerCritMaxMult", playerCritMaxMult);
            TryGetValue(out canGetFreeManaPotion, "canGetFreeManaPotion", canGetFreeManaPotion);
            TryGetValue(out manaPotionTime, "manaPotionTime", manaPotionTime);
            TryGetValue(out multiMonsterBaseChance, "multiMonsterBaseChance", multiMonsterBaseChance);
            TryGetValue(out skillPointsStageMin, "skillPointsStageMin", skillPointsStageMin);
            TryGetValue(out skillPointsStageDelta, "skillPointsStageDelta", skillPointsStageDelta);
            TryGetValue(out skillPointsPrestigeMin, "skillPointsPrestigeMin", skillPointsPrestigeMin);
            TryGetValue(out skillPointsPrestigeDelta, "skillPointsPrestigeDelta", skillPointsPrestigeDelta);
            TryGetValue(out manaCapInitial, "manaCapInitial", manaCapInitial);
            // This field is read from the key "activeSkillBaseManaLevel", so the sheet row with
            // that name controls it.
            TryGetValue(out manaCapPerSkill, "activeSkillBaseManaLevel", manaCapPerSkill);
            TryGetValue(out swipeAttackSpeed, "swipeAttackSpeed", swipeAttackSpeed);
            TryGetValue(out critSkillLightningAmount, "critSkillLightningAmount", critSkillLightningAmount);
            TryGetValue(out midasSkillCoinMult, "midasSkillCoinMult", midasSkillCoinMult);
            TryGetValue(out helperSkillFireChance, "helperSkillFireChance", helperSkillFireChance);
            TryGetValue(out killAnimationTime, "killAnimationTime", killAnimationTime);
            TryGetValue(out offlineKillAnimationTime, "offlineKillAnimationTime", offlineKillAnimationTime);

            TryGetValue(out helperUpgradeBase, "helperUpgradeBase", helperUpgradeBase);
            TryGetValue(out activeSkillCostMult, "activeSkillCostMult", activeSkillCostMult);
            TryGetValue(out prestigeLevelReq, "prestigeLevelReq", prestigeLevelReq);
            TryGetValue(out petDamageIncLevel1, "petDamageIncLevel1", petDamageIncLevel1);
            TryGetValue(out petDamageIncLevel2, "petDamageIncLevel2", petDamageIncLevel2);
            TryGetValue(out maxShadowCloneAniPerSec, "maxShadowCloneAniPerSec", maxShadowCloneAniPerSec);
            TryGetValue(out petCageHPMultiplier, "petCageHPMultiplier", petCageHPMultiplier);
            TryGetValue(out minutesToAutoSave, "minutesToAutoSave", minutesToAutoSave);
            TryGetValue(out doAdsAdjust2, "doAdsAdjust2", doAdsAdjust2);
            TryGetValue(out maxDateOffset, "maxDateOffset", maxDateOffset);
            // Both promo end dates are kept as plain strings. Nothing here parses them as dates,
            // so a malformed value is stored unchanged.
            TryGetValue(out tt1PromoEndDate, "tt1PromoEndDate", tt1PromoEndDate);
            TryGetValue(out holidayBundleEndDate, "holidayBundleEndDate", holidayBundleEndDate);
            TryGetValue(out holidayBundleExpired, "holidayBundleExpired", holidayBundleExpired);
            TryGetValue(out TeapotErrorCode, "TeapotErrorCode", TeapotErrorCode);
            TryGetValue(out gameUpdatedErrorCode, "gameUpdatedErrorCode", gameUpdatedErrorCode);
            TryGetValue(out maintenanceErrorCode, "maintenanceErrorCode", maintenanceErrorCode);
            TryGetValue(out logFacebookIAP, "logFacebookIAP", logFacebookIAP);
            TryGetValue(out noMoreRateGameAfterStage, "noMoreRateGameAfterStage", noMoreRateGameAfterStage);

            TryGetValue(out needToShowStartMessage, "needToShowStartMessage", needToShowStartMessage);
            TryGetValue(out startMessageCanClose, "startMessageCanClose", startMessageCanClose);
            TryGetValue(out startMessageButtonLink, "startMessageButtonLink", startMessageButtonLink);
            TryGetValue(out startMessageHeaderLink, "startMessageHeaderLink", startMessageHeaderLink);
            TryGetValue(out startMessageId, "startMessageId", startMessageId);

            TryGetValue(out nullRefNeedsToCrashGame, "nullRefNeedsToCrashGame", nullRefNeedsToCrashGame);
            TryGetValue(out sendSaveFileOnCrash, "sendSaveFileOnCrash", sendSaveFileOnCrash);

            // The built-in list is used when the sheet has no such key. A string-to-string
            // conversion cannot fail, so whatever text the sheet holds, even an empty cell, goes
            // to the list parser as is.
            string iapRewardsString = "180,500,1200,3100,6500,14000,14000,6000";
            // The key must be spelled exactly "iapAmountListSTring", with the capital T, because
            // the dictionary lookup is case-sensitive.
            TryGetValue(out iapRewardsString, "iapAmountListSTring", iapRewardsString);
            iapRewards = GHTool.ParseStringToListInt(iapRewardsString);

            // This built-in stage list follows the same pattern as the list above: the sheet text
            // replaces it wholesale, then it is parsed into merchStages.
            string merchListString = "80,420,900";
            TryGetValue(out merchListString, "merchListString", merchListString);
            merchStages = GHTool.ParseStringToListInt(merchListString);

            TryGetValue(out localDiamondRewardBase, "localDiamondRewardBase", localDiamondRewardBase);
            TryGetValue(out localDiamondRewardInc, "localDiamondRewardInc", localDiamondRewardInc);

            TryGetValue(out petTapAmount, "petTapAmount", petTapAmount);            
            TryGetValue(out petAutoAttackLevel, "petAutoAttackLevel", petAutoAttackLevel);            
            TryGetValue(out petAutoAttackInactiveLevel, "petAutoAttackInactiveLevel", petAutoAttackInactiveLevel);            
            TryGetValue(out bossQTEFinalBlowMultiplier, "bossQTEFinalBlowMultiplier", bossQTEFinalBlowMultiplier);            
            TryGetValue(out maxPetSpeedBoost, "maxPetSpeedBoost", maxPetSpeedBoost);            
            TryGetValue(out petAutoAttackDuration, "petAutoAttackDuration", petAutoAttackDuration);           

            TryGetValue(out minBossQTEAmount, "minBossQTEAmount", minBossQTEAmount);
            TryGetValue(out maxBossQTEAmount, "maxBossQTEAmount", maxBossQTEAmount);

            TryGetValue(out hoursToCollectEgg, "hoursToCollectEgg", hoursToCollectEgg);
            TryGetValue(out petPassiveLevelGap, "petPassiveLevelGap", petPassiveLevelGap);
            TryGetValue(out petPassiveLevelIncrement, "petPassiveLevelIncrement", petPassiveLevelIncrement);

            TryGetValue(out maximumSalvageCost, "maximumSalvageCost", maximumSalvageCost);
            TryGetValue(out artifactUpgradeServerTime, "artifactUpgradeServerTime", artifactUpgradeServerTime);
            TryGetValue(out maxLockableSlots, "maxLockableSlots", maxLockableSlots);
            // The two equipment fields read the keys "equipmentStartCollectionStage" and
            // "equipmentCollectionInterval", not their own names.
            TryGetValue(out equipmentStageMin, "equipmentStartCollectionStage", equipmentStageMin);
            TryGetValue(out equipmentStageDelta, "equipmentCollectionInterval", equipmentStageDelta);
            TryGetValue(out transmorphStageRequirement, "transmorphStageRequirement", transmorphStageRequirement);
            TryGetValue(out equipmentRareToCommonModifier, "equipmentRareToCommonModifier", equipmentRareToCommonModifier);
            TryGetValue(out equipmentLegendaryToCommonModifier, "equipmentLegendaryToCommonModifier", equipmentLegendaryToCommonModifier);

            TryGetValue(out minFarmingStage, "minFarmingStage", minFarmingStage);
            TryGetValue(out clanDungoenPlayTime, "clanDungoenPlayTime", clanDungoenPlayTime);
            TryGetValue(out clanDungoenBetweenFreePlayTime, "clanDungoenBetweenFreePlayTime", clanDungoenBetweenFreePlayTime);

            TryGetValue(out dailyAchievementMinStage, "dailyAchievementMinStage", dailyAchievementMinStage);

            TryGetValue(out fairyFatChance, "fairyFatChance", fairyFatChance);
            TryGetValue(out fairyAdChance, "fairyAdChance", fairyAdChance);
            // This field is read from the key "fairyCoinChestCount".
            TryGetValue(out fairyCoinChestersonCount, "fairyCoinChestCount", fairyCoinChestersonCount);
            TryGetValue(out fairyVideoDiamondCount, "fairyVideoDiamondCount", fairyVideoDiamondCount);
            TryGetValue(out twitterFollowDiamonds, "twitterFollowDiamonds", twitterFollowDiamonds);
            TryGetValue(out facebookLikeDiamonds, "facebookLikeDiamonds", facebookLikeDiamonds);

            // This field is read from the key "fairyShowStage".
            TryGetValue(out fairyStartStage, "fairyShowStage", fairyStartStage);
            TryGetValue(out videoFairyStartStage, "videoFairyStartStage", videoFairyStartStage);
            TryGetValue(out fatFairyRewardTime, "fatFairyRewardTime", fatFairyRewardTime);

            TryGetValue(out adsManaRefillChance, "adsManaRefillChance", adsManaRefillChance);
            TryGetValue(out adsDiamondsChance, "adsDiamondsChance", adsDiamondsChance);
            TryGetValue(out adsHandMidasChance, "adsHandMidasChance", adsHandMidasChance);
            TryGetValue(out fairyDropCoinsChance, "fairyDropCoinsChance", fairyDropCoinsChance);
            TryGetValue(out makeItRainChestersonCount, "makeItRainChestersonCount", makeItRainChestersonCount);
            TryGetValue(out clanMakeItRainChestersonCount, "clanMakeItRainChestersonCount", clanMakeItRainChestersonCount);

            TryGetValue(out makeItRainFairyCount, "makeItRainFairyCount", makeItRainFairyCount);
            TryGetValue(out clanMakeItRainChestCount, "clanMakeItRainChestCount", clanMakeItRainChestCount);
            TryGetValue(out numberOfClanCratesOnStage, "numberOfClanCratesOnStage", numberOfClanCratesOnStage);
            TryGetValue(out promptStage, "promptStage", promptStage);
            TryGetValue(out promptTimes, "promptTimes", promptTimes);
            TryGetValue(out goldenEggDiamondCost, "goldenEggDiamondCost", goldenEggDiamondCost);


            TryGetValue(out currentDialogueIndex, "currentDialogueIndex", currentDialogueIndex);
            TryGetValue(out currentDialogueCap, "currentDialogueCap", currentDialogueCap);
            TryGetValue(out shopCurrentlyActive, "shopCurrentlyActive", shopCurrentlyActive);

            TryGetValue(out clanShipDmgMult, "clanShipDmgMult", clanShipDmgMult);
            TryGetValue(out clanShipAttackRate, "clanShipAttackRate", clanShipAttackRate);
            TryGetValue(out clanMaxMembers, "clanMaxMembers", clanMaxMembers);

            // The three cache expiries are doubles in seconds. The sheet may hold fractional
            // values such as "30.5".
            TryGetValue(out clanMemberListCacheExpiryTimeInSeconds, "clanMemberListCacheExpiryTimeInSeconds", clanMemberListCacheExpiryTimeInSeconds);
            TryGetValue(out clanLeaderboardCacheExpiryTimeInSeconds, "clanLeaderboardCacheExpiryTimeInSeconds", clanLeaderboardCacheExpiryTimeInSeconds);
            TryGetValue(out clanInfoMyClanCacheExpiryTimeInSeconds, "clanInfoMyClanCacheExpiryTimeInSeconds", clanInfoMyClanCacheExpiryTimeInSeconds);

            // The closed-chat and open-chat groups each load a minimum, a maximum and a fall-off
            // multiplier under their own keys. Loading them does not check that the minimum stays
            // below the maximum.
            TryGetValue(out clanChatClosedMinSecondsBetweenChecking, "clanChatClosedMinSecondsBetweenChecking", clanChatClosedMinSecondsBetweenChecking);
            TryGetValue(out clanChatClosedMaxSecondsBetweenChecking, "clanChatClosedMaxSecondsBetweenChecking", clanChatClosedMaxSecondsBetweenChecking);
            TryGetValue(out clanChatClosedFallOffMultiplier, "clanChatClosedFallOffMultiplier", clanChatClosedFallOffMultiplier);

            TryGetValue(out clanChatOpenMinSecondsBetweenChecking, "clanChatOpenMinSecondsBetweenChecking", clanChatOpenMinSecondsBetweenChecking);
            TryGetValue(out clanChatOpenMaxSecondsBetweenChecking, "clanChatOpenMaxSecondsBetweenChecking", clanChatOpenMaxSecondsBetweenChecking);
            TryGetValue(out clanChatOpenFallOffMultiplier, "clanChatOpenFallOffMultiplier", clanChatOpenFallOffMultiplier);

            TryGetValue(out createClanCost, "createClanCost", createClanCost);

            // modifier vars
            TryGetValue(out helperUpgradeBase, "helperUpgradeBase", helperUpgradeBase);
            TryGetValue(out helperInefficiency, "helperInefficiency", helperInefficiency);
            TryGetValue(out dMGScaleDown, "dMGScaleDown", dMGScaleDown);
            TryGetValue(out helperInefficiencySlowDown, "helperInefficiencySlowDown", helperInefficiencySlowDown);
            TryGetValue(out initialPlayerCostOffset, "initialPlayerCostOffset", initialPlayerCostOffset);
            TryGetValue(out tapCostSlowDownLevel, "tapCostSlowDownLevel", tapCostSlowDownLevel);
            TryGetValue(out helperEvolveLevel1, "helperEvolveLevel1", helperEvolveLevel1);
            TryGetValue(out helperEvolveLevel2, "helperEvolveLevel2", helperEvolveLevel2);
            TryGetValue(out evolveCostMultiplier, "evolveCostMultiplier", evolveCostMultiplier);
            TryGetValue(out passiveSkillCostMultiplier, "passiveSkillCostMultiplier", passiveSkillCostMultiplier);
            TryGetValue(out playerDamageMult, "playerDamageMult", playerDamageMult);
            TryGetValue(out skillCostMultiplier, "skillCostMultiplier", skillCostMultiplier);

            TryGetValue(out relicFromStageBaseline, "relicFromStageBaseline", relicFromStageBaseline);
            TryGetValue(out relicFromStageDivider, "relicFromStageDivider", relicFromStageDivider);
            TryGetValue(out relicFromStagePower, "relicFromStagePower", relicFromStagePower);
            TryGetValue(out relicFromStageMult, "relicFromStageMult", relicFromStageMult);
            TryGetValue(out relicFromHelperLevel, "relicFromHelperLevel", relicFromHelperLevel);
            TryGetValue(out relicBossDropChance, "relicBossDropChance", relicBossDropChance);

            TryGetValue(out artifactSalvageLogBase, "artifactSalvageLogBase", artifactSalvageLogBase);
            TryGetValue(out artifactSalvagePowerBase, "artifactSalvagePowerBase", artifactSalvagePowerBase);
            TryGetValue(out artifactCostBase, "artifactCostBase", artifactCostBase);
            TryGetValue(out minimumSalvageCost, "minimumSalvageCost", minimumSalvageCost);
            TryGetValue(out artifactSalvageCostBaseScale, "artifactSalvageCostBaseScale", artifactSalvageCostBaseScale);

            TryGetValue(out monsterHPBase1, "monsterHPBase1", monsterHPBase1);
            TryGetValue(out monsterHPBase2, "monsterHPBase2", monsterHPBase2);
            TryGetValue(out monsterHPMultiplier, "monsterHPMultiplier", monsterHPMultiplier);
            TryGetValue(out monsterGoldMultiplier, "monsterGoldMultiplier", monsterGoldMultiplier);
            TryGetValue(out monsterGoldSlope, "monsterGoldSlope", monsterGoldSlope);

            TryGetValue(out treasureGold, "treasureGold", treasureGold);
            TryGetValue(out offlineCapInSeconds, "offlineCapInSeconds", offlineCapInSeconds);
            TryGetValue(out treasureBoxChance, "treasureBoxChance", treasureBoxChance);
            TryGetValue(out monsterHPLevelOff, "monsterHPLevelOff", monsterHPLevelOff);
            TryGetValue(out bossGoldMultiplier, "bossGoldMultiplier", bossGoldMultiplier);
            TryGetValue(out noMoreMonsterGoldSlope, "noMoreMonsterGoldSlope", noMoreMonsterGoldSlope);

            TryGetValue(out maxBossGoldMultiplier, "maxBossGoldMultiplier", maxBossGoldMultiplier);
            TryGetValue(out bossGoldMultiplierSlope, "bossGoldMultiplierSlope", bossGoldMultiplierSlope);
            // The target type here is float[], so the sheet text is passed to ChangeType like any
            // scalar. A thrown conversion is caught by TryGetValue, logged, and the default array
            // stays.
            TryGetValue(out themeMultiplierSequence, "themeMultiplierSequence", themeMultiplierSequence);
            TryGetValue(out bossHPModBase, "bossHPModBase", bossHPModBase);
            TryGetValue(out skillResetMultiplier, "skillResetMultiplier", skillResetMultiplier);
            TryGetValue(out manaMonsterPercentage, "manaMonsterPercentage", manaMonsterPercentage);
            TryGetValue(out maxMemoryAmount, "maxMemoryAmount", maxMemoryAmount);

            TryGetValue(out clanBonusBase, "clanBonusBase", clanBonusBase);      
            TryGetValue(out clanMemoryBase, "clanMemoryBase", clanMemoryBase);         
            TryGetValue(out clanBonusBaseNerf, "clanBonusBaseNerf", clanBonusBaseNerf);
            TryGetValue(out clanMemoryBaseNerf, "clanMemoryBaseNerf", clanMemoryBaseNerf);
            TryGetValue(out clanQuestStageNerf, "clanQuestStageNerf", clanQuestStageNerf);         

            TryGetValue(out startingGoldMonsterCount, "startingGoldMonsterCount", startingGoldMonsterCount);

            TryGetValue(out tournamentBonusHelper, "tournamentBonusHelper", tournamentBonusHelper);
            TryGetValue(out tournamentBonusMeleeHelper, "tournamentBonusMeleeHelper", tournamentBonusMeleeHelper);
            TryGetValue(out tournamentBonusRangeHelper, "tournamentBonusRangeHelper", tournamentBonusRangeHelper);
            TryGetValue(out tournamentBonusSpellHelper, "tournamentBonusSpellHelper", tournamentBonusSpellHelper);
            TryGetValue(out tournamentBonusTapDamage, "tournamentBonusTapDamage", tournamentBonusTapDamage);
            TryGetValue(out tournamentBonusManaRegen, "tournamentBonusManaRegen", tournamentBonusManaRegen);
            TryGetValue(out tournamentBonusManaPool, "tournamentBonusManaPool", tournamentBonusManaPool);
            TryGetValue(out tournamentBonusDoubleFairy, "tournamentBonusDoubleFairy", tournamentBonusDoubleFairy);
            TryGetValue(out tournamentBonusCritChance, "tournamentBonusCritChance", tournamentBonusCritChance);
            TryGetValue(out tournamentOfflineStageCap, "tournamentOfflineStageCap", tournamentOfflineStageCap);
            TryGetValue(out tournamentForceUpdateScore, "tournamentForceUpdateScore", tournamentForceUpdateScore);
            TryGetValue(out tournamentUpdateCooldown, "tournamentUpdateCooldown", tournamentUpdateCooldown);

            TryGetValue(out unlockStageClan, "unlockStageClan", unlockStageClan);
            TryGetValue(out unlockStageDailyRewards, "unlockStageDailyRewards", unlockStageDailyRewards);
            TryGetValue(out unlockStageShop, "unlockStageShop", unlockStageShop);

            TryGetValue(out maxHelperFormulaInt, "maxHelperFormulaInt", maxHelperFormulaInt);

            TryGetValue(out zendeskSaveUploading, "zendeskSaveUploading", zendeskSaveUploading);
            TryGetValue(out supportPageLink, "supportPageLink", supportPageLink);

            TryGetValue(out playerProfileCacheExpiryTimeInSeconds, "playerProfileCacheExpiryTimeInSeconds", playerProfileCacheExpiryTimeInSeconds);

            TryGetValue(out ValentineGoal1, "ValentineGoal1", ValentineGoal1);
            TryGetValue(out ValentineGoal2, "ValentineGoal2", ValentineGoal2);
            TryGetValue(out ValentineGoal3, "ValentineGoal3", ValentineGoal3);

            TryGetValue(out dailyRewardChestTokenCost, "dailyRewardChestTokenCost", dailyRewardChestTokenCost);

            TryGetValue(out unlockBackgroundLockStage, "unlockBackgroundLockStage", unlockBackgroundLockStage);
            TryGetValue(out backgroundLockDuration, "backgroundLockDuration", backgroundLockDuration);
        }

        // This check runs whether or not the doc loaded. With no doc it compares against the
        // compiled default minVersion, so an old build can still be stopped without a sheet.
        if (!CheckVersions(GameModel.appVersion, minVersion))
        {
            return; // no need to check anymore 
        }
    }

    // provides defaults if server vars not found
    void TryGetValue<T>(out T variable, string key, T defaultValue)
    {
        // Assigning the default first gives every path a defined value, whether the key is missing
        // or the conversion throws. This satisfies the out-parameter rule and leaves the caller's
        // default in place on failure.
        variable = defaultValue;
        if (allServerVars.ContainsKey(key))
        {
            try
            {
                // Enum targets need Enum.Parse because ChangeType cannot convert strings to enums.
                // Enum.Parse here is case-sensitive and accepts either a member name or a numeric
                // string.
                if (typeof(T).IsEnum)
                {
                    variable = (T)Enum.Parse(typeof(T), allServerVars[key].ToString());
                }
                else
                {
                    // Invariant culture makes the parse independent of device locale: "0.05"
                    // becomes 0.05f even where a comma is the decimal mark. String targets come
                    // back unchanged, and numeric text that does not fit the target type throws,
                    // for example "3.5" into an int.
                    variable = (T)System.Convert.ChangeType(allServerVars[key], typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                // The message carries the raw text and the target type so a bad sheet cell can be
                // traced. Whatever LogErrorInTestMode does with it, the field keeps the default
                // assigned above.
                GHTool.LogErrorInTestMode("ChangeType failed: " + ex.ToString() + ": convert " + allServerVars[key].ToString() + " to " + typeof(T).ToString());
            }
        }
    }

    public bool CheckVersions(string clientVersionString, string serverVersionString)
    {
        // Success starts true, so only a confirmed older client counts as failure. A version
        // string that cannot be parsed lets the game continue.
        bool success = true;

        try
        {
            // System.Version needs at least major.minor numeric parts. A value such as "5" or
            // "1.0.x" throws here, and the catch below ignores it.
            Version serverVersion = new Version(serverVersionString);
            Version clientVersion = new Version(clientVersionString);

            int compareValue = clientVersion.CompareTo(serverVersion);

            if (compareValue == -1)
            {
                success = false;
                // The panel is given the static minVersion field rather than serverVersionString.
                // When called from loading the two are the same value.
                CreateUpdateGamePanel(minVersion);
            }
        }
        catch (Exception)
        {

        }
        // Returning false tells the caller an update panel was raised. Nothing after the check in
        // the loader depends on the result.
        return success;
    }

    /// <summary>
    /// Builds an alert asking the player to update, with the required version highlighted and the
    /// current app version appended. Within this method the parameter hides the static minVersion
    /// field.
    /// </summary>
    public void CreateUpdateGamePanel(string minVersion)
    {
        string buttonTitle = LocalizationModel.GetLocalizedString("UPDATE");
        // The current app version is appended after localization, so it is outside the localized
        // template and is not affected by the formatting below.
        string message = LocalizationModel.GetLocalizedString("UPDATE_GAME") + " (v." + GameModel.appVersion + ")";

        // The localized template is formatted with three values: an opening colour tag, the
        // required version and the closing tag. The required version therefore renders in that
        // colour wherever the translation places it.
        message = GHTool.Format(message, "<color=#FCB938>", minVersion, "</color>");

        // The alert is created with DownloadNewVersionHandler as the button action and null for
        // the other handler.
        AlertPanelScript aps = Singleton<PanelModel>.instance.CreateAlertPanel(
            buttonTitle,
            message,
            DownloadNewVersionHandler,
            null);

        // The panel cannot be closed, so the update button is the player's only way out of it.
        aps.MakePanelNotClosable();
    }

    void DownloadNewVersionHandler(PanelScript panelScript)
    {
        // The panelScript argument is ignored. The button always leads to the rate-game page
        // through AdsModel.
        Singleton<AdsModel>.instance.ShowRateGamePage();
    }

    /// <summary>
    /// Shows the startup message only when four conditions all hold: it has not been shown by this
    /// instance, the sheet enables it, and GameModel does not report the current startMessageId as
    /// ignored.
    /// </summary>
    public void CheckStartMessage()
    {
        if (!startUpMessageShown && needToShowStartMessage && !Singleton<GameModel>.instance.StartupMessageIgnored(startMessageId))
        {
            // The flag is set before the panel is created, so the panel is not requested again
            // from this instance, even if creation fails.
            startUpMessageShown = true;
            Singleton<PanelModel>.instance.CreateStartupMessagePanel();
        }
    }

    /// <summary>
    /// Opens startMessageButtonLink when the startup message's confirm button is pressed.
    /// </summary>
    void StartMessageYesButtonAction(PanelScript panelScript)
    {
        // Requiring more than one character skips the empty default and any single-character
        // placeholder. For example, "" and "-" open nothing.
        if (startMessageButtonLink.Length > 1)
        {
            // In test mode the URL is logged before it is opened.
            if (GameModel.isTestMode) { UnityEngine.Debug.Log("Opening url:" + startMessageButtonLink); }
            UnityEngine.Application.OpenURL(startMessageButtonLink);
        }
    }
}
