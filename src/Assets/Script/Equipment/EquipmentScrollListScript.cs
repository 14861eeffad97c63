using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The equipment tab's list: one list item for each piece in the backpack, rebuilt when the backpack changes
/// </summary>
public class EquipmentScrollListScript : Singleton<EquipmentScrollListScript>
{
	public GameObject listItemPrefab;
	public Transform container;
	public float itemSpacing = 1.2f;

	List<EquipmentListItemScript> listItems = new List<EquipmentListItemScript>();

	void Awake()
	{
		Singleton<EquipmentModel>.instance.UpdatedBackpack += UpdatedBackpackHandler;
	}

	void OnDestroy()
	{
		if (Singleton<EquipmentModel>.instance != null)
		{
			Singleton<EquipmentModel>.instance.UpdatedBackpack -= UpdatedBackpackHandler;
		}
	}

	void UpdatedBackpackHandler(EquipmentAction iAction, EquipmentInfo iEquipment)
	{
		List<EquipmentInfo> backpack = Singleton<EquipmentModel>.instance.GetBackpackEquipment();

		while (listItems.Count < backpack.Count)
		{
			GameObject itemObject = Instantiate(listItemPrefab, container);
			itemObject.transform.localPosition = Vector3.down * itemSpacing * listItems.Count;
			listItems.Add(itemObject.GetComponent<EquipmentListItemScript>());
		}

		for (int i = 0; i < listItems.Count; i++)
		{
			if (i < backpack.Count)
			{
				listItems[i].Init(backpack[i]);
				listItems[i].UpdateEquipmentState(backpack[i].equipped);
			}
			else
			{
				listItems[i].Clear();
			}
		}
	}

	public void FeedAnim(EquipmentInfo iEquipment, bool iPlay)
	{
		foreach (EquipmentListItemScript listItem in listItems)
		{
			if (listItem.currentEquipment != null && listItem.currentEquipment.uniqueID == iEquipment.uniqueID)
			{
				listItem.FeedAnim(iPlay);
			}
		}
	}

	public EquipmentListItemScript GetAnEquippedListItem()
	{
		foreach (EquipmentListItemScript listItem in listItems)
		{
			if (listItem.currentEquipment != null && listItem.currentEquipment.equipped)
			{
				return listItem;
			}
		}
		return null;
	}
}
