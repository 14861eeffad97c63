/// <summary>
/// Purchase reasons, with Unknown last, and perk identifiers, with None as zero.
/// </summary>
public enum PurchaseType
{
    SalvageArtifact,
    ClanDungeonRetry,
    ClanCreate,
    Perk,
    SkillTreeReset,
    Bank,
    BearShop,
    Unknown
}

public enum PerkID
{
    None,
    MakeItRain,
    ManaPotion,
    Doom,
    ClanMakeItRain,
    PowerOfSwipe,
    DoubleDamage
}
