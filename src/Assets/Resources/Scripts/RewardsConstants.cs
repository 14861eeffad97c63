/// <summary>
/// Reward kinds used for reward animations, and reward identifiers for granting rewards; the two
/// lists differ in members and order.
/// </summary>
public enum RewardAnimationType
{
    None,
    Artifact,
    HelperWeapon,
    Equipment,
    Pet,
    Diamond,
    Gold,
    SkillPoint,
    Perk,
    Relic,
    Avatar,
    TitanPoint
}

public enum RewardID
{
    None,
    Avatar,
    MonsterGold,
    Pet,
    Relics,
    Equipment,
    HelperWeapon,
    Perk,
    SkillPoint,
    ChestToken,
    EquipmentSalvageDiamonds,
    Diamonds,
    TitanPoints
}
