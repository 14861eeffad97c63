/// <summary>
/// Per-pet damage and bonus tuning values, which PetInfo copies and scales by level.
/// </summary>
public class ParsedPetInfo
{
    public PetID ID;

    public double damageBase;
    public double damageInc1;
    public double damageInc2;
    public double damageInc3;

    public BonusType bonusType;

    public double bonusBase;
    public double bonusInc;
}
