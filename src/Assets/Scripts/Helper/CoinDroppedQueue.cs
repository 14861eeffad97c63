/*
 * Static entry points that spawn coins through one CoinsQueue, fetched lazily from
 * InstanceController. Each one sets the depth of the start point and of the target, passes the
 * amount and coin count to the DroppedItemQueue helpers, then sets the coins' scale. When a coin
 * is recycled, its value is added to the player's gold, and a floating amount is shown if it was
 * on the ground. The target is the HUD coin icon's position relative to the HUD, refreshed
 * whenever the icon moves.
 */
using UnityEngine;

public class CoinsQueue : DroppedItemQueue
{
  private Vector3 coinCounterPosHUD;
  /// <summary>
  /// Raised only by the DropInGame overload without a spawn position.
  /// </summary>
  private static int totalCoinOnGround;

  private static CoinsQueue _instance = null;
  private static CoinsQueue instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = InstanceController.GetInstance(typeof(CoinsQueue)) as CoinsQueue;
      }
      return _instance;
    }
  }

  protected override void Awake()
  {
    base.Awake();
    _instance = instance;
    OnObjectRecycled += OnObjectRecycledHandler;
    HUD.instance.CoinIconPosChangedDelegate += CoinIconPosChangedHandler;
  }
  
  protected void Start()
  {
    // Stored relative to the HUD transform, at depth -26.
    coinCounterPosHUD = HUD.instance.coinSprite.transform.position - HUD.instance.transform.position;
    coinCounterPosHUD.z = -26f;
  }

  private void OnDestroy()
  {
    OnObjectRecycled -= OnObjectRecycledHandler;
    HUD.instance.CoinIconPosChangedDelegate -= CoinIconPosChangedHandler;
  }

  public static void FlyInGame(double totalAmount, Vector3 beginPos, int itemsToSpawn = 1)
  {
    beginPos.z = -26f;
    DroppedItem[] items = DroppedItemQueue.SpawnAndFlyHelper(instance, totalAmount, itemsToSpawn, beginPos, instance.coinCounterPosHUD, DroppedItemType.coin, 0);
    for (int i = 0; i < items.Length; i++)
    {
      CoinDroppedItem coin = (CoinDroppedItem)items[i];
      coin.MakeSmallCoin();
    }
  }

  public static void DropInGame(double totalAmount, int _itemsToSpawn = 1)
  {
    int itemsToSpawn = _itemsToSpawn;
    // Caps the coin count at the whole amount: 3.7 with 5 coins gives 3 coins, and 0.5 gives 0,
    // because the cast truncates.
    if (totalAmount < itemsToSpawn)
    {
      itemsToSpawn = (int)totalAmount;
    }
    // Integer Random.Range excludes the upper bound, so the depth jitter is 0 to 0.399.
    float zOffset = Random.Range(0, 400) * 0.001f;
    Vector3 beginPos = PlayerController.instance.playerSprite.transform.position + new Vector3(0.0f, 1.0f, 0.0f);
    beginPos.z = -16f + zOffset;
    Vector3 endPos = new Vector3(instance.coinCounterPosHUD.x, instance.coinCounterPosHUD.y, -21f);
    DroppedItem[] items = DroppedItemQueue.DropItemHelper(instance, totalAmount, itemsToSpawn, beginPos, endPos, DroppedItemType.coin);
    for (int i = 0; i < items.Length; i++)
    {
      CoinDroppedItem coin = (CoinDroppedItem)items[i];
      coin.MakeSmallCoin();
    }
    // Adds the count after the cap.
    totalCoinOnGround += itemsToSpawn;
  }

  public static void DropInGame(double totalAmount, Vector3 spawnPos, int _itemsToSpawn = 1)
  {
    float zOffset = Random.Range(0, 400) * 0.001f;
    Vector3 beginPos = spawnPos;
    beginPos.z = -16f + zOffset;
    Vector3 endPos = new Vector3(instance.coinCounterPosHUD.x, instance.coinCounterPosHUD.y, -21f);
    int itemsToSpawn = _itemsToSpawn;
    if (totalAmount < itemsToSpawn)
    {
      itemsToSpawn = (int)totalAmount;
    }
    // Writes depth -16 into the stored target, which later flights use until the icon-moved
    // handler sets it back to -26.
    instance.coinCounterPosHUD.z = -16f;
    DroppedItem[] items = DroppedItemQueue.DropItemHelper(instance, totalAmount, itemsToSpawn, beginPos, endPos, DroppedItemType.coin);
    for (int i = 0; i < items.Length; i++)
    {
      CoinDroppedItem coin = (CoinDroppedItem)items[i];
      coin.MakeSmallCoin();
    }
  }

  public static void DropBigInGame(double totalAmount, Vector3 spawnPos = new Vector3(), int _itemsToSpawn = 1)
  {
    float zOffset = Random.Range(0, 400) * 0.001f;
    Vector3 beginPos = spawnPos;
    // A default (zero) position means the player's position; a real spawn at the origin also falls
    // back to the player.
    if (beginPos == new Vector3())
    {
      beginPos = PlayerController.instance.playerSprite.transform.position;
    }

    beginPos.z = -16f + zOffset;
    int itemsToSpawn = _itemsToSpawn;
    if (totalAmount < itemsToSpawn)
    {
      itemsToSpawn = (int)totalAmount;
    }
    instance.coinCounterPosHUD.z = -16f;
    DroppedItem[] items = DroppedItemQueue.DropItemHelper(instance, totalAmount, itemsToSpawn, beginPos, instance.coinCounterPosHUD, DroppedItemType.coin);
    for (int i = 0; i < items.Length; i++)
    {
      CoinDroppedItem coin = (CoinDroppedItem)items[i];
      coin.MakeBigCoin();
    }
  }

  public static void CollectAllItems()
  {
    instance.RecycleAll();
  }

  private void OnObjectRecycledHandler(DroppedItem droppedItem)
  {
    // Only coins on the ground show the floating amount; the gold is added either way, and then
    // the coin's value is zeroed.
    if (droppedItem.IsOnGround())
    {
      float zOffset = Random.Range(0f, 100f) * 0.0001f;
      Vector3 pos = droppedItem.transform.position;
      pos.z = -27f + zOffset;
      FadingTextQueue.ShowText(droppedItem.value, pos, GHtk2dFont.TitanOrange, Color.white, 1.1f, 0.25f, 3f);
    }

    PlayerModel.instance.AddGold(droppedItem.value);
    droppedItem.value = 0;
    HUD.instance.PulseResourceSprite(DroppedItemType.coin);
  }

  public override void ItemBeginFlying(DroppedItem droppedItem, bool isHUD)
  {
    base.ItemBeginFlying(droppedItem, isHUD);
    // Flights that do not target the HUD show the amount raised by a random 0 to 1.4 units and
    // move the coin to depth -21 plus a small jitter.
    if (!isHUD)
    {
      float ypos = Random.Range(0, 15) * 0.1f;
      Vector3 pos = droppedItem.transform.localPosition + new Vector3(0.0f, ypos, 0);
      pos.z = -27f;
      FadingTextQueue.ShowText(droppedItem.value, pos, GHtk2dFont.TitanOrange, Color.white, 1.1f, 0.25f, 3f);
      float zOffset = Random.Range(0f, 100f) * 0.0001f;
      Vector3 itemPos = droppedItem.transform.localPosition;
      itemPos.z = -21f + zOffset;
      droppedItem.transform.localPosition = itemPos;
    }
  }

  private void CoinIconPosChangedHandler(Vector3 pos)
  {
    coinCounterPosHUD = pos - HUD.instance.transform.position;
    coinCounterPosHUD.z = -26f;
  }
}
