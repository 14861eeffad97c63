/// <summary>
/// Helper animation phases, helper attack kinds and helper identifiers. The identifiers run from
/// zero in order.
/// </summary>
public enum HelperAnimation
{
    Idle,
    AttackStart,
    AttackEnd
}

public enum HelperType
{
    None,
    Melee,
    Spell,
    Ranged
}

public enum HelperID
{
    H01,
    H02,
    H03,
    H04,
    H05,
    H06,
    H07,
    H08,
    H09,
    H10,
    H11,
    H12,
    H13,
    H14,
    H15,
    H16,
    H17,
    H18,
    H19,
    H20,
    H21,
    H22,
    H23,
    H24,
    H25,
    H26,
    H27,
    H28,
    H29,
    H30,
    H31,
    H32,
    H33,
    H34,
    H35,
    H36,
    H37,
    /// <summary>
    /// None is -1, outside the range from H01 (0) to H37 (36).
    /// </summary>
    None = -1
}
