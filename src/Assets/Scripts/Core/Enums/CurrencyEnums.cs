public enum DroppedItemType
{
    coin,
    diamond,
    relic,
    equipment
}

public enum DiamondSourceType
{
    Unknown,
    Achievement,
    DailyReward,
    Fairy,
    SellEquipment,
    Tournament
}

public enum DiamondTransactionType
{
    Local,
    Server,
    Achievement,
    Fairy
}
