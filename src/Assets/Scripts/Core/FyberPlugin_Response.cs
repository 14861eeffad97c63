

/// <summary>
/// Payer tiers with explicit values from 0 to 2.
/// </summary>
public enum PayerStatus
{
	Cheap = 0,
	Payer = 1,
	Whale = 2
}
