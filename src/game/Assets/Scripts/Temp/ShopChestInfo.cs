/*
 * Holds one chest's shop data and a summary of its notable contents. The constructor adds a
 * content type and its count to two parallel lists only when that count is positive. Index i in
 * both lists therefore describes the same entry, in the fixed order of the checks below.
 */
using System.Collections.Generic;

public class ShopChestInfo {
	public string itemID;
    public string chestID;
    public int chestType;
    public int cost;
    public int totalItems;
    /// <summary>
    /// Zero or negative counts are left out. For example, legendary 1, skill points 0 and rare 3
    /// give types [equipmentLegendary, equipmentRare] and counts [1, 3].
    /// </summary>
    public List<ShopChestContentType> topChestContentTypes = new List<ShopChestContentType>();
    public List<int> topChestContentCounts = new List<int>();

    public ShopChestInfo(string _itemID, string _chestID, int _chestType, int _cost, int _totalItems,
                         int _equipmentLegendary, int _skillPoints, int _petsLvl5, int _weapons, int _equipmentRare, int _petsLvl1)
    {
        itemID = _itemID;
        chestID = _chestID;
        chestType = _chestType;
        cost = _cost;
		totalItems = _totalItems;

        if (_equipmentLegendary > 0) {
            topChestContentTypes.Add(ShopChestContentType.equipmentLegendary);
            topChestContentCounts.Add(_equipmentLegendary);
        }

        if (_skillPoints > 0) {
            topChestContentTypes.Add(ShopChestContentType.skillPoints);
            topChestContentCounts.Add(_skillPoints);
        }

        if (_petsLvl5 > 0) {
            topChestContentTypes.Add(ShopChestContentType.petsLvl5);
            topChestContentCounts.Add(_petsLvl5);
        }

        if (_weapons > 0) {
            topChestContentTypes.Add(ShopChestContentType.weapons);
            topChestContentCounts.Add(_weapons);
        }
        
        if (_equipmentRare > 0) {
            topChestContentTypes.Add(ShopChestContentType.equipmentRare);
            topChestContentCounts.Add(_equipmentRare);
        }
        
        if (_petsLvl1 > 0) {
            topChestContentTypes.Add(ShopChestContentType.petsLvl1);
            topChestContentCounts.Add(_petsLvl1);
        }

    }
}
