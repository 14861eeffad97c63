/*
 * Skill-tree talent data. Each talent holds a list of per-level upgrade entries, each with an
 * unlock cost and an amount, plus a prerequisite talent ID and a stage requirement.
 */
using System.Collections.Generic;

public struct Talent
{
    public List<TalentInfoItem> upgradeInfoList;
    /// <summary>
    /// Holds a TalentID; None (-1) is the only value outside the range 0 to 30.
    /// </summary>
    public TalentID requirement;
    public int stageRequirement;
}

public struct TalentInfoItem
{
    public int unlockCost;
    public double amount;
}

/// <summary>
/// Each value is set explicitly and they are contiguous from 0 to 30, so reordering members keeps
/// their numbers.
/// </summary>
public enum TalentID
{
    None = -1,
    PetQTE = 0,
    BossCountQTE = 1,
    BossDmgQTE = 2,
    PetGoldQTE = 3,
    GoblinQTE = 4,
    HelperDmgQTE = 5,
    HelperCountQTE = 6,
    Fairy = 7,
    BossTimer = 8,
    ClanQTE = 9,
    BurstSkillBoost = 10,
    CloneSkillBoost = 11,
    MPRegenBoost = 12,
    FireTapSkillBoost = 13,
    HelperDmgSkillBoost = 14,
    MPCapacityBoost = 15,
    MidasSkillBoost = 16,
    ManaStealSkillBoost = 17,
    CritSkillBoost = 18,
    ManaMonster = 19,
    MultiMonsters = 20,
    MeleeHelperDmg = 21,  
    RangedHelperDmg = 22,
    SpellHelperDmg = 23,
    OfflineGold = 24,
    AutoAdvance = 25,
    GoldRateBoost = 26,
    PetOfflineDmg = 27,
    PetDmg = 28,
    SplashDmg = 29,
    LessMonsters = 30,
}
