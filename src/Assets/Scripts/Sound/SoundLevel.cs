/// <summary>
/// Volume levels in rising order, from Mute (0) to High (3).
/// </summary>
public enum SoundLevel
{
    Mute,
    Low,
    Medium,
    High
}
