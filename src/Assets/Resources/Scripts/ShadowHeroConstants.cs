/// <summary>
/// Phases of the shadow hero's entrance, attack loop and exit animations.
/// </summary>
public enum ShadowHeroAnimations
{
    EnterRise,
    EnterFall,
    EnterLand,
    AttackLoop,
    ExitStart,
    ExitRise,
}
