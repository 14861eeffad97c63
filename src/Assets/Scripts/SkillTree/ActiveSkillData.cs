/// <summary>
/// Active skill statuses, from locked through cooldown.
/// </summary>
public enum SkillStatus
{
    Locked,
    Ready,
    Active,
    OnCooldown
}
