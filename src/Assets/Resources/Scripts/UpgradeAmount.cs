/// <summary>
/// Each value equals its level count, except UpgradeMax, which is -1.
/// </summary>
public enum UpgradeAmount
{
    Upgrade1 = 1,
    Upgrade10 = 10,
    Upgrade100 = 100,
    UpgradeMax = -1
}
