public enum EquipmentCategory
{
    None = -1,
    Weapon,
    Hat,
    Suit,
    Aura,
    Slash
}

public enum EquipmentAction
{
    Init,
    Add,
    Equip,
    Feed,
    Lock
}

public enum EquipmentDropAnimations
{
    Rise,
    Fall,
    Idle
}
