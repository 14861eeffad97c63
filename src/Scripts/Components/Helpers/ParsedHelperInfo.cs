/// <summary>
/// Plain helper data; HelperInfo copies it, using purchaseCost[0] as cost base.
/// </summary>
public class ParsedHelperInfo
{
    public HelperID ID;
    public int unlockOrder;
    public HelperType type;
    public double[] purchaseCost = new double[3];
    public double[] dps = new double[3];
}
