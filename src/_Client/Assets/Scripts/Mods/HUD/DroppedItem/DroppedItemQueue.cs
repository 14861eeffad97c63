/// <summary>
/// Takes recycled DroppedItem objects from this pooled queue and launches them, dividing a total
/// amount evenly across the items it spawns. The two helpers share the same split logic. One makes
/// items fly on a given layer; the other drops them on layer 0. Each item is handed this queue
/// along with its share.
/// </summary>
public class DroppedItemQueue : RecycleQueue<DroppedItem>
{
	protected static DroppedItem[] SpawnAndFlyHelper(DroppedItemQueue queue, double totalAmount, int itemsToSpawn, UnityEngine.Vector3 beginPos, UnityEngine.Vector3 endPos, DroppedItemType droppedItemType, int layer)
	{
		// Each item carries an equal share: a total of 100 over 20 items gives 5 each. When the
		// total is 5 or less, one item is spawned per rounded unit, each worth 1. So a total of
		// 2.6 yields 3 items of value 1.
		double runningFlyingValues = totalAmount / itemsToSpawn;
		if (totalAmount <= 5)
		{
			itemsToSpawn = (int)System.Math.Round(totalAmount);
			runningFlyingValues = 1;
		}

		DroppedItem[] droppedItems = new DroppedItem[itemsToSpawn];
		for (int i = 0; i < itemsToSpawn; i++)
		{
			DroppedItem droppedItem = queue.GetRecycled();
			droppedItem.gameObject.layer = layer;
			droppedItem.InitAndFly(runningFlyingValues, beginPos, endPos, droppedItemType, queue);
			droppedItems[i] = droppedItem;
		}
		return droppedItems;
	}

	protected static DroppedItem[] DropItemHelper(DroppedItemQueue queue, double totalAmount, int itemsToSpawn, UnityEngine.Vector3 beginPos, UnityEngine.Vector3 endPos, DroppedItemType droppedItemType)
	{
		double runningFlyingValues = totalAmount / itemsToSpawn;
		// Same small-total rule as the flying helper, so both paths split amounts identically.
		if (totalAmount <= 5)
		{
			itemsToSpawn = (int)System.Math.Round(totalAmount);
			runningFlyingValues = 1;
		}

		DroppedItem[] droppedItems = new DroppedItem[itemsToSpawn];
		for (int i = 0; i < itemsToSpawn; i++)
		{
			DroppedItem droppedItem = queue.GetRecycled();
			droppedItem.gameObject.layer = 0;
			droppedItem.InitAndDrop(runningFlyingValues, beginPos, endPos, droppedItemType, queue);
			droppedItems[i] = droppedItem;
		}
		return droppedItems;
	}

	/// <summary>
	/// Empty hook for subclasses to override; the base class does nothing.
	/// </summary>
	public virtual void ItemBeginFlying(DroppedItem droppedItem, bool isHUD)
	{
	}
}
