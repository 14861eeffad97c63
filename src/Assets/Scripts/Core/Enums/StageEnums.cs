public enum BackgroundType
{
    None,
    EnchantedForest,
    FalloutLand,
    FlamingCavern,
    BushidoValley,
    ArcaneFields,
    MechFactory
}

public enum CharacterType
{
    SwordMaster
}
