public enum ChestAnimations
{
    NormalFall,
    NormalOpen,
    SpecialFall,
    SpecialOpen
}

public enum DungeonMonsterAnimations
{
    Idle,
    Hit1,
    Hit2,
    Hit3,
    Death
}
