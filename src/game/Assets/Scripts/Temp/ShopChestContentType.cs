public enum ShopChestContentType
{
    equipmentLegendary,
    skillPoints,
    petsLvl5,
    weapons,
    equipmentRare,
    petsLvl1
}
