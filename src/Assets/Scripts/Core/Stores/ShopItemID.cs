/// <summary>
/// Chest content kinds for the shop, and shop item identifiers, where None is zero.
/// </summary>
public enum ShopChestContentType
{
    equipmentLegendary,
    skillPoints,
    petsLvl5,
    weapons,
    equipmentRare,
    petsLvl1
}

public enum ShopItemID
{
    None,
    Chests,
    HelperWeapon,
    Relics,
    Pet,
    Egg,
    Equipment,
    SkillPoint,
    HelperWeaponUpgrade,
    Perk,
    Avatar
}
