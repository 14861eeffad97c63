/// <summary>
/// Pet animation clips, pet identifiers and the pet's current interaction mode.
/// </summary>
public enum PetAnimations
{
    None,
    Idle,
    Blank,
    Attack,
    TeleportOut,
    TeleportIn,
    FinalBurst,
    FinalBurstAttack,
    FinalBurstEnd,
    FillOrb_Start,
    FillOrb_Loop,
    FillOrb_Complete,
    FillOrb_CompleteStart
}

public enum PetID
{
    None,
    Pet1,
    Pet2,
    Pet3,
    Pet4,
    Pet5,
    Pet6,
    Pet7,
    Pet8,
    Pet9,
    Pet10,
    Pet11,
    Pet12,
    Pet13,
    Pet14,
    Pet15,
    Pet16,
    /// <summary>
    /// Default and Darkness come after Pet16, so they take the values 17 and 18.
    /// </summary>
    Default,
    Darkness
}

public enum PetState
{
    Idle,
    MashQTE,
    BossQTE
}
