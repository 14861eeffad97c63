/// <summary>
/// Background music tracks, with MainMusic as zero.
/// </summary>
public enum MusicEnum
{
    MainMusic,
    ClanDungeonMusic,
}
