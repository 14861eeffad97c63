/// <summary>
/// Monster placement slots: Main, then near and far sides.
/// </summary>
public enum MonsterPosition
{
    Main,
    Left,
    Right,
    LeftFar,
    RightFar
}
