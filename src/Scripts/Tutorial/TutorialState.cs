/*
 * Tutorial progress statuses and tutorial identifiers, both with None as zero.
 */
using UnityEngine;

public enum TutorialStatus {
    None,
    Incomplete,
    Active,
    Completed
}

public enum TutorialID
{
    None,
    PlayerTab,
    HelperTab,
    PetTab,
    ActiveSkill,
    BossBattle,
    SkillPoint,
    Clan,
    Shop,
    InactiveGold,
    ArtifactTab,
    Transmorph
}
