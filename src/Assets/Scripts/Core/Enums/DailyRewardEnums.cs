public enum DailyRewardPrizeType
{
    DIAMONDS,
    EQUIPMENT,
    MONSTER_GOLD,
    EGG,
    PERK,
    HELPER_WEAPON,
    MAKE_IT_RAIN,
    SKILL_POINT,
    CHEST_TOKEN
}

public enum DailyRewardState
{
    COLLECTED_TODAY,
    CAN_COLLECT_TODAY,
    MISSED_COLLECT_RESET,
    ERROR
}
