/// <summary>
/// Prize tiers, with None as zero and Type1 to Type3.
/// </summary>
public enum PrizeType
{
    None,
    Type1,
    Type2,
    Type3
}
