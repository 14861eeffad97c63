/// <summary>
/// Monster categories, numbered from zero with Normal first.
/// </summary>
public enum MonsterClass
{
    Normal,
    Boss,
    DungeonBoss,
    Chesterson,
    ManaMonster,
    Tutorial
}
