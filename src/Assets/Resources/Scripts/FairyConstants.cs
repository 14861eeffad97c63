/// <summary>
/// Enumerations for fairy animation clips, the rewards a fairy can carry and the stages a fairy
/// moves through. None sets values, so each member is numbered from zero in declaration order.
/// </summary>
public enum FairyAnimations
{
    FlyForward,
    ForwardToBackward,
    FlyBackward,
    BackwardToForward,
    Exit,
    Exit_Left,
    Exit_Right,
    Turn_Left_To_Right,
    Turn_Right_To_Left,
    /// <summary>
    /// The Big variants repeat the first nine members in the same order, so each sits nine above
    /// its plain form: FlyForward is 0 and FlyForward_Big is 9.
    /// </summary>
    FlyForward_Big,
    ForwardToBackward_Big,
    FlyBackward_Big,
    BackwardToForward_Big,
    Exit_Big,
    Exit_Left_Big,
    Exit_Right_Big,
    Turn_Left_To_Right_Big,
    Turn_Right_To_Left_Big,
    Fat_Fly_Away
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
