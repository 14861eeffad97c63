/// <summary>
/// Skill point animation phases, with None as zero.
/// </summary>
public enum SkillPointAnimations
{
    None,
    Rise,
    Apex,
    Fall,
    Idle
}
