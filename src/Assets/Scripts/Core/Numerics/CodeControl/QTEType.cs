/// <summary>
/// Quick-time event sources, with None explicitly set to 0.
/// </summary>
public enum QTEType
{
    None = 0,
    PetAttack,
    PetGold,
    PetBoss,
    ClanShip,
    Helper,
    Goblin,
    Fairy
}
