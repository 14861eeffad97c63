/*
 * Spawns equipment pickup effects through the DroppedItemQueue base. FlyInHUD starts one item from
 * a point given relative to the HUD, and DropInGame drops one at the player sprite's position.
 * Both use the instance fetched lazily from InstanceController and an end point computed in Awake
 * from the relic counter button, stored as an offset from the HUD transform.
 */
using UnityEngine;
using System;

public class EquipmentQueue : DroppedItemQueue {
    static EquipmentQueue _instance;

    Vector3 equipmentCounterPosHUD;

    #region Init
    //first time the instance being referenced, then Awake will be called
    static EquipmentQueue instance {
        get {
            // Fetched from InstanceController on first access; Awake stores the same reference.
            if (_instance == null) {
                _instance = InstanceController.GetInstance(typeof(EquipmentQueue)) as EquipmentQueue;
            }
            return _instance;
        }
    }

    protected override void Awake() {
        base.Awake();
        _instance = instance;
        OnObjectRecycled += OnObjectRecycledHandler;
        UILocationInfo relicCounter = Singleton<HUD>.instance.relicCounterButton.gameObject.GetComponent<UILocationInfo>();
        Vector3 relicCounterPos = relicCounter.GetBakedPosition(true);    //the script might be disabled later on
        equipmentCounterPosHUD = relicCounterPos - Singleton<HUD>.instance.transform.position;
    }

    void OnDestroy() {
        OnObjectRecycled -= OnObjectRecycledHandler;
    }
    #endregion

    #region Util
    public static void FlyInHUD(Vector3 beginPos) {
        // Callers pass a HUD-relative position, which is turned into world space here.
        beginPos += Singleton<HUD>.instance.transform.position;
        SpawnAndFlyHelper(instance, 1, 1, beginPos, instance.equipmentCounterPosHUD, DroppedItemType.equipment, 8);
    }

    public static void DropInGame() {
        Vector3 pos = Singleton<PlayerController>.instance.playerSprite.transform.position;
        pos.z = -16;
        DropItemHelper(instance, 1, 1, pos, instance.equipmentCounterPosHUD, DroppedItemType.equipment);
    }
    #endregion

    #region Delegate
    public static void CollectAllItems() {
        instance.RecycleAll();
    }

    void OnObjectRecycledHandler(DroppedItem droppedItem) {
    }
    #endregion

    #region Override
    public override void ItemBeginFlying(DroppedItem droppedItem, bool isHUD) {
        base.ItemBeginFlying(droppedItem, isHUD);
    }
    #endregion
}
