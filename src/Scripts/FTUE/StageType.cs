/// <summary>
/// Stage categories, with None as zero.
/// </summary>
public enum StageType
{
    None,
    Main,
    Tournament,
    Dungeon,
    ClanDungeon,
}
