/// <summary>
/// Quick-time event availability: locked, cooling down or active.
/// </summary>
public enum QTEState
{
    Locked,
    CoolDown,
    Active
}
