/// <summary>
/// Price currencies, and platform slots where None is -1 and All is 6.
/// </summary>
public enum ResourceType
{
    Gold,
    Diamond,
    USD
}

public enum PlatformPosition
{
    None = -1,
    BottomLeft = 0,
    TopLeft = 1,
    BottomRight = 2,
    MiddleBottomRight = 3,
    MiddleTopRight = 4,
    TopRight = 5,
    All = 6
}
