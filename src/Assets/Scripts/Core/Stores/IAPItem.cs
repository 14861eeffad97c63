/// <summary>
/// In-app purchase products: six diamond packs and two specials.
/// </summary>
public enum IAPItem
{
    diamonds1,
    diamonds2,
    diamonds3,
    diamonds4,
    diamonds5,
    diamonds6,
    special1,
    special2
}
