using UnityEngine;

public class RelicsQueue : DroppedItemQueue {
    static RelicsQueue _instance;
    public static RelicsQueue instance {
        get {
            if (_instance == null) {
                _instance = InstanceController.GetInstance(typeof(RelicsQueue)) as RelicsQueue;
            }
            return _instance;
        }
    }

    protected override void Awake() {
        base.Awake();
        _instance = instance;
        OnObjectRecycled += OnObjectRecycledHandler;
    }

    void OnDestroy() {
        OnObjectRecycled -= OnObjectRecycledHandler;
    }

    /// <summary>
    /// Relics fly from beginPos (a world position) to the relic counter; they are added as each one arrives.
    /// </summary>
    public static void FlyInHUD(double totalAmount, Vector3 beginPos, int itemsToSpawn = 1) {
        beginPos.z = -51f;
        Vector3 flyPos = HUD.instance.relicSprite.transform.position;
        flyPos.z = -51f;

        DroppedItemQueue.SpawnAndFlyHelper(instance, totalAmount, Mathf.Max(1, itemsToSpawn), beginPos, flyPos, DroppedItemType.relic, 8);
    }

    public static void CollectAllItems() {
        instance.RecycleAll();
    }

    void OnObjectRecycledHandler(DroppedItem droppedItem) {
        PlayerModel.instance.AddRelics(droppedItem.value);
        droppedItem.value = 0;
        HUD.instance.PulseResourceSprite(DroppedItemType.relic);
    }
}
