/*
 * Pools diamond pickups through a lazily fetched static instance. FlyInHUD and DropInGame split an
 * amount across recycled DroppedItems, tag each one with a transaction type and send it either
 * flying to the HUD diamond counter or dropping near the player. When an item is recycled, the
 * handler credits its value to PlayerModel and zeroes it. Start caches the counter position that
 * both spawn methods fly to.
 */
using UnityEngine;

public class DiamondsQueue : DroppedItemQueue {
    static DiamondsQueue _instance;
    public static DiamondsQueue instance {
        get {
            if (_instance == null) {
                _instance = InstanceController.GetInstance(typeof(DiamondsQueue)) as DiamondsQueue;
            }
            return _instance;
        }
    }
    private Vector3 diamondCounterPosHUD;
    private static Vector3 diamondIconOffset = new Vector3(-2.183f, 0f, -11);


    protected override void Awake() {
        base.Awake();
        // The getter fetches the instance from InstanceController when the field is still null.
        _instance = instance;
        OnObjectRecycled += OnObjectRecycledHandler;
    }

    protected void Start() {
        UILocationInfo loc = HUD.instance.diamondCounterButton.gameObject.GetComponent<UILocationInfo>();
        Vector3 pos = loc.GetBakedPosition(true);
        diamondCounterPosHUD = pos;
    }

    void OnDestroy() {
        OnObjectRecycled -= OnObjectRecycledHandler;
    }

    public static void FlyInHUD(double totalAmount, Vector3 beginPos, DiamondTransactionType diamondTransactionType, int itemsToSpawn = 1) {
        // beginPos arrives relative to the HUD and is shifted into world space; both ends share
        // one z.
        beginPos += HUD.instance.transform.position;
        beginPos.z = -51f;

        Vector3 flyPos = instance.diamondCounterPosHUD + diamondIconOffset;
        flyPos.z = -51f;
        double amountPerItem = totalAmount / itemsToSpawn;

        // Small totals spawn one diamond per unit and ignore itemsToSpawn: 3 gives three items of
        // 1, and 0 gives none.
        if (totalAmount <= 5) {
            itemsToSpawn = (int)System.Math.Round(totalAmount);
            amountPerItem = 1;
        }
        for (int i = 0; i < itemsToSpawn; i++) {
            DroppedItem droppedDiamond = instance.GetRecycled();
            // When the pool has no free item, that share is skipped and never credited.
            if (droppedDiamond != null) {
                DiamondType diamondType = droppedDiamond.GetComponent<DiamondType>();
                diamondType.diamondTransactionType = diamondTransactionType;
                droppedDiamond.gameObject.layer = 8;
                // Floor differences make the parts add up to floor(total): 10 over 3 items gives
                // 3, 3 and 4.
                double itemAmount = totalAmount > 5 ? System.Math.Floor(totalAmount * (i + 1) / itemsToSpawn) - System.Math.Floor(totalAmount * i / itemsToSpawn) : amountPerItem;
                droppedDiamond.InitAndFly(itemAmount, beginPos, flyPos, DroppedItemType.diamond, instance);
            }
        }
    }

    public static void DropInGame(double totalAmount, DiamondTransactionType diamondTransactionType, int itemsToSpawn = 1) {
        Vector3 spawnPos = PlayerController.instance.playerSprite.transform.position + new Vector3(0, 2, 0);
        spawnPos.z = -51f;
        Vector3 targetPos = instance.diamondCounterPosHUD + diamondIconOffset;
        targetPos.z = -51f;
        double amountPerItem = totalAmount / itemsToSpawn;

        if (totalAmount <= 5) {
            itemsToSpawn = (int)System.Math.Round(totalAmount);
            amountPerItem = 1;
        }

        for (int i = 0; i < itemsToSpawn; i++) {
            DroppedItem droppedObj = instance.GetRecycled();
            if (droppedObj != null) {
                DiamondType diamondType = droppedObj.GetComponent<DiamondType>();
                diamondType.diamondTransactionType = diamondTransactionType;
                droppedObj.gameObject.layer = 0;
                double itemAmount = totalAmount > 5 ? System.Math.Floor(totalAmount * (i + 1) / itemsToSpawn) - System.Math.Floor(totalAmount * i / itemsToSpawn) : amountPerItem;
                droppedObj.InitAndDrop(itemAmount, spawnPos, targetPos, DroppedItemType.diamond, instance);
            }
        }
    }

    public static void CollectAllItems() {
        instance.RecycleAll();
    }

    void OnObjectRecycledHandler(DroppedItem droppedItem) {
        // The value is truncated to int before crediting and then zeroed.
        PlayerModel.instance.AddDiamonds((int)droppedItem.value, droppedItem.GetComponent<DiamondType>().diamondTransactionType);
        droppedItem.value = 0;
        HUD.instance.PulseResourceSprite(DroppedItemType.diamond);
    }

    /// <summary>
    /// Items dropped in the world are moved into HUD space and put on layer 8 before flying.
    /// </summary>
    public override void ItemBeginFlying(DroppedItem droppedItem, bool isHUD) {
        if (!isHUD) {
            droppedItem.transform.position += HUD.instance.transform.position;
            droppedItem.gameObject.layer = 8;
        }
        base.ItemBeginFlying(droppedItem, isHUD);
        HUD.instance.ShowDiamondCounter(true, 5f);
    }
}
