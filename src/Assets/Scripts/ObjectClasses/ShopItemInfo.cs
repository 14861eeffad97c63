/// <summary>
/// Holds one shop slot's data: server name, type, slot index, level, cost and count left, plus the
/// display texts and icon ID that ShopModel fills in. The defaults mark an unfilled slot: slot and
/// level -1, empty texts and a high cost. Init sets every field except the icon ID.
/// </summary>
public class ShopItemInfo
{
    public ShopItemID shopItemID;

    public int itemShopSlot = -1;
    public string itemServerName = string.Empty;
    public string itemIconStringID = string.Empty;
    public string itemNameText = string.Empty;
    public string itemStatsText = string.Empty;
    public string itemDescText = string.Empty;

    public double level = -1;
    public int cost = 99999; //high number to start

    public int itemsLeft = -1;

    public void Init(int slotNumber, ShopItemID shopItemType, string itemServerName, string itemName, string statsText, 
        string descText, double level, int cost, int itemsLeft)
    {
        shopItemID = shopItemType;
        itemShopSlot = slotNumber;
        this.itemServerName = itemServerName;
        this.itemNameText = itemName;
        this.itemStatsText = statsText;
        this.itemDescText = descText;
        this.level = level;
        this.cost = cost;
        this.itemsLeft = itemsLeft;
    }

    public override string ToString()
    {
        return string.Format("[{0}: {1},{2}]", shopItemID, cost, itemsLeft);
    }
}
