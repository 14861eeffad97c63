public enum ActiveSkillID
{
    None,
    BurstDamage,
    CritBoost,
    HelperBoost,
    TapBoost,
    ShadowClone,
    HandOfMidas,
    DoubleDamage,
    PowerOfSwipe
}
