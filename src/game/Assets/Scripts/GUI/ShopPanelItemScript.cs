/*
 * Shows one shop slot. InitItem binds a ShopItemInfo, picks a sprite collection and scale by item
 * kind, and opens an info panel when the slot's button is pressed. ShopModel's refresh event
 * reaches every slot, and each slot keeps only updates whose itemShopSlot matches its own,
 * redrawing the price or a sold-out state. Awake subscribes to that event and OnDestroy
 * unsubscribes, so a destroyed slot is not called back. InitItem must run before a press does
 * anything, because both handlers check the stored item first.
 */
using UnityEngine;

public class ShopPanelItemScript : MonoBehaviour {
    public string iconName;
    public tk2dSpriteCollectionData spriteCollection;
    private ShopPanelScript parentShopScript;
    /// <summary>
    /// Latest info for this slot. It is replaced on each matching refresh, so the button handlers
    /// read the current stock.
    /// </summary>
    private ShopItemInfo thisItemInfo;

    [Header("Main Objects")]
    public tk2dSprite itemIcon;
    public tk2dUIItem itemBuyButton;
    public TMPro.TextMeshPro costText;

    [Header("Chest Objects")]
    public ShopChestScript chest;

    void Awake() {
        itemBuyButton.OnClick += OnButtonPressed;
        Singleton<ShopModel>.instance.ShopItemRefreshedDelegate += ItemRefreshedHandler;

		UpdateLanguage(LocalizationModel.currentLanguage);
    }

    void OnDestroy(){
        Singleton<ShopModel>.instance.ShopItemRefreshedDelegate -= ItemRefreshedHandler;
    }

	private void UpdateLanguage(Language currLanguage)
    {
        Singleton<LocalizationModel>.instance.SetFont(costText, currLanguage);
    }

    public void InitItem(ShopItemInfo itemInfo, ShopPanelScript parentShopScript) {
        if (itemInfo == null) {
            Debug.LogError(itemInfo + " was null when creating for shop items");
            gameObject.SetActive(false);
            return;
        }

		thisItemInfo = itemInfo;
        this.parentShopScript = parentShopScript;
        costText.text = "<sprite=\"textSprites\" index=0>" + itemInfo.cost;

        Vector3 spriteScale = Vector3.one;
        // Default collection. The switch below overrides it for equipment, helper weapons and
        // pets, and those kinds also enlarge the icon, e.g. equipment to 2.5 times.
        spriteCollection = parentShopScript.ShopCollection;

        // Hidden first so that a reused slot that held a chest does not keep showing it for
        // another item kind.
        chest.gameObject.SetActive(false);

        switch(itemInfo.shopItemID) {
            case ShopItemID.Chests:
                chest.gameObject.SetActive(true);
                chest.InitChest(itemInfo.itemServerName);
                costText.text = "<sprite=\"textSprites\" index=0>" + itemInfo.cost;
                spriteCollection = parentShopScript.ShopCollection;
                itemIcon.gameObject.SetActive(false);
                break;
            case ShopItemID.Egg:
                break;
            case ShopItemID.Equipment:
                spriteScale = Vector3.one * 2.5f;
                spriteCollection = parentShopScript.EquipmentCollection;
                break;
            case ShopItemID.HelperWeapon:
                spriteScale = Vector3.one * 2f;
                spriteCollection = parentShopScript.HUDCollection;
                break;
            case ShopItemID.HelperWeaponUpgrade:
                spriteScale = Vector3.one * 2f;
                spriteCollection = parentShopScript.HUDCollection;
                break;
            case ShopItemID.Perk:
                break;
            case ShopItemID.Pet:
                spriteScale = Vector3.one * 1f;
                spriteCollection = parentShopScript.PetCollection;
                break;
            case ShopItemID.Relics:
                break;
            case ShopItemID.SkillPoint:
                break;
            case ShopItemID.None:
                gameObject.SetActive(false);
                break;
        }

        itemIcon.scale = spriteScale;
        // A missing collection or an empty icon ID leaves the sprite unchanged, with only its
        // scale set.
        if (spriteCollection != null && itemInfo.itemIconStringID != string.Empty) {
            itemIcon.SetSprite(spriteCollection, itemInfo.itemIconStringID);
        }

        // Runs the refresh path with the item itself. Its slot always matches, so this draws the
        // initial price or sold-out look.
        ItemRefreshedHandler(thisItemInfo);
    }

    private void OnButtonPressed() {
        if(thisItemInfo != null) {
            if (thisItemInfo.shopItemID == ShopItemID.Chests) {
                ChestButtonHandler();
            }
            else {
                StandardButtonHandler();
            }
        }
    }

    private void StandardButtonHandler()
    {
        // Looks the slot up again in the model list so the panel gets current stock. A slot index
        // past the end of the list only logs.
        if (Singleton<ShopModel>.instance.shopItemInfoList.Count > thisItemInfo.itemShopSlot)
        {
            ShopItemInfo shopItemInfo = Singleton<ShopModel>.instance.shopItemInfoList[thisItemInfo.itemShopSlot];
            
            if (shopItemInfo.itemsLeft > 0)
            {
                ShopItemInfoPanelScript itemInfoPanel = Singleton<PanelModel>.instance.CreateShopItemInfoPanel(shopItemInfo, spriteCollection);
            }
        }
        else
        {
            Debug.LogError("A non existing shop item from server is being inited: " + name);
        }
    }

    private void ChestButtonHandler() {
        // Takes the last character of the server name as a 1-based digit, so a name ending in 3
        // gives chest type 2. Any other final character makes int.Parse throw.
        int chestType = (int.Parse(thisItemInfo.itemServerName[thisItemInfo.itemServerName.Length - 1].ToString())) - 1;
        ShopChestInfo chestInfo = Singleton<ShopModel>.instance.GetChestInfo(chestType);
        if (chestInfo != null) {
            Singleton<PanelModel>.instance.CreateShopChestInfoPanel(chestType, thisItemInfo.cost, chestInfo);
        }
        else {
            Debug.LogError("Shop chest info was null, please check shop model's shop chest info list");
        }
    }

    private void ItemRefreshedHandler(ShopItemInfo itemInfo) {
        if (thisItemInfo == null) {
            gameObject.SetActive(false);
            return;
        }

		// Refresh events are broadcast for every slot, so updates for other slots are ignored
		// here.
		if (thisItemInfo.itemShopSlot == itemInfo.itemShopSlot){
            thisItemInfo = itemInfo;

			if(thisItemInfo.itemsLeft > 0){
                costText.text = "<sprite=\"textSprites\" index=0>" + thisItemInfo.cost;
                itemIcon.color = Color.white;
                chest.Dim(Color.white);
                itemBuyButton.enabled = true;
            }
			else {
				// Grey tint for the chest or the plain icon when stock reaches zero. The button is
				// also disabled so presses stop.
				Color col = new Color(0.35294117647f, 0.35294117647f, 0.35294117647f);
                if(itemInfo.shopItemID == ShopItemID.Chests) {
					chest.Dim(col);
                }
                else {
					itemIcon.color = col;
                }
				costText.text = LocalizationModel.GetLocalizedString("SOLD_OUT");
				itemBuyButton.enabled = false;
			}
		}
    }
}
