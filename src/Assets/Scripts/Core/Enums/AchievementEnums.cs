public enum AchievementType
{
    ReachStage,
    CollectGold,
    CollectRelics,
    MonsterKill,
    BossKill,
    Chesterson,
    TapCount,
    CriticalCount,
    JumpAttackCount,
    FairyCount,
    PrestigeCount,
    UnlockHeroes,
    HelperLevels,
    HelperDPS,
    Weapons,
    OwnArtifacts,
    PetLevel,
    EquipmentCollected,
    Perk,
    Manny,
    ParticipatedTournament
}

public enum AchievementStatus
{
    None,
    InProgress,
    ToBeCollected,
    Completed
}

public enum DailyAchievementType
{
    KillTitan,
    KillTitanBoss,
    KillChesterson,
    CriticalStrike,
    ActiveSkill,
    FairyReward,
    Pet,
    PetLightning,
    ClanQuest
}

public enum DailyRewardType
{
    Diamonds
}
