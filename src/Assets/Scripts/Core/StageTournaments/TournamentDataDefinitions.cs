/// <summary>
/// Tournament rule variants and lifecycle statuses, both starting with None as zero.
/// </summary>
public enum TournamentType
{
    None,
    Standard,
    Helper,
    MeleeHelper,
    RangeHelper,
    SpellHelper,
    TapDamage,
    ManaRegen,
    ManaPool,
    DoubleFairy,
    CritChance
}

public enum TournamentStatus
{
    None,
    Available,
    Active,
    Ended,
    Retired
}
