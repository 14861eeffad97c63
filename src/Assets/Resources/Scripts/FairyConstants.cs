public enum FairyAnimations
{
    FlyForward,
    ForwardToBackward,
    FlyBackward,
    BackwardToForward,
    Exit,
    FlyForward_Big,
    ForwardToBackward_Big,
    FlyBackward_Big,
    BackwardToForward_Big,
    Exit_Big
}

public enum FairyReward
{
    None,
    ActiveSkillBurstDamage,
    ActiveSkillCritBoost,
    ActiveSkillHelperBoost,
    ActiveSkillTapBoost,
    ActiveSkillShadowClone,
    ActiveSkillHandMidas,
    DropCoins,
    VideoAdsCoins,
    VideoAdsDiamonds,
    VideoAdsManaRefill,
    FatFairyPerkMakeItRain,
    FatFairyPerkClanMakeItRain,
    FatFairyPerkDoom,
    FatFairyPerkPowerOfSwipe,
    FatFairyPerkDoubleDamage,
    MakeItRainFairy
}

public enum FairyState
{
    Hovering,
    DroppingChest,
    ChestOnGround,
    FlyingAway,
    FlownAway
}
