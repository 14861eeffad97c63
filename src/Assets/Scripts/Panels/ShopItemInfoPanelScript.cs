/*
 * Shows one shop slot and lets the player buy it. Init draws the icon, the cost or sold-out state,
 * and the texts from a ShopItemInfo. The panel subscribes to ShopModel's slot refresh event and
 * runs Init again when its slot is re-parsed, which happens after a purchase or a language change.
 * Buying uses ShopModel.BuyItem with no deferred reward step, so rewards apply as soon as the
 * server confirms.
 */
using UnityEngine;

public class ShopItemInfoPanelScript : PanelScript
{
    [Header("Item Info")]
    public tk2dSprite itemIcon;
    public TMPro.TextMeshPro itemNameText;
    public TMPro.TextMeshPro itemStatsText;
    public TMPro.TextMeshPro itemDescText;
    public TMPro.TextMeshPro itemCostText;
    public TMPro.TextMeshPro itemSoldOut;
    public tk2dUIItem itemBuyButton;
    public ParticleSystem buyPS;

    ShopItemInfo currentShopItemInfo;
    tk2dSpriteCollectionData currentCollection;

    protected override void Awake ()
	{
		base.Awake ();
        itemBuyButton.OnClick += BuyItem;
        // Unsubscribed in OnDestroy so that the model does not call back into a destroyed panel.
        Singleton<ShopModel>.instance.ShopItemRefreshedDelegate += UpdatePanel;

        UpdateLanguage(LocalizationModel.currentLanguage);
    }

	public override void UpdateLanguage (Language language)
	{
        LocalizationModel.instance.SetFont(itemNameText, language);
        LocalizationModel.instance.SetFont(itemStatsText, language);
        LocalizationModel.instance.SetFont(itemDescText, language);
        LocalizationModel.instance.SetFont(itemCostText, language);
        LocalizationModel.instance.SetFont(itemCostText, language);
    }

    private void OnDestroy()
    {
        Singleton<ShopModel>.instance.ShopItemRefreshedDelegate -= UpdatePanel;
    }

    /// <summary>
    /// The icon is set only when a sprite collection is given. It is scaled 1.25 by default, 1 for
    /// pets, and 2 for equipment, weapons and weapon upgrades. A count left of 0 or less disables
    /// the button and shows the sold-out text.
    /// </summary>
    public void Init(ShopItemInfo shopItemInfo, tk2dSpriteCollectionData collection)
    {
        currentCollection = collection;
        currentShopItemInfo = shopItemInfo;

        if (currentCollection != null)
        {
            float scale = 1.25f;
            if (shopItemInfo.shopItemID == ShopItemID.Pet)
            {
                scale = 1.0f;
            }
            else if (shopItemInfo.shopItemID == ShopItemID.Equipment)
            {
                scale = 2.0f;
            }
            else if (shopItemInfo.shopItemID == ShopItemID.HelperWeapon)
            {
                scale = 2.0f;
            }
            else if (shopItemInfo.shopItemID == ShopItemID.HelperWeaponUpgrade)
            {
                scale = 2.0f;
            }
            itemIcon.scale = new Vector3(scale, scale, scale);
            itemIcon.SetSprite(currentCollection, shopItemInfo.itemIconStringID);
        }

        if(shopItemInfo.itemsLeft <= 0)
        {
            itemBuyButton.enabled = false;
            itemCostText.text = LocalizationModel.GetLocalizedString("SOLD_OUT");
        }
        else
        {
            itemBuyButton.enabled = true;
            itemCostText.text = "<sprite=\"textSprites\" index=0>" + shopItemInfo.cost;
        }

        if (shopItemInfo.shopItemID == ShopItemID.Equipment)
        {
            EquipmentID equipmentID = GHTool.GetEnum<EquipmentID>(shopItemInfo.itemServerName);
            // For equipment, {0} in the name is replaced with the equipment's category.
            itemNameText.text = shopItemInfo.itemNameText.Replace("{0}", Singleton<EquipmentModel>.instance.GetEquipmentInfo(equipmentID).category.ToString());
        }
        else
        {
            itemNameText.text = shopItemInfo.itemNameText;
        }
        itemStatsText.text = shopItemInfo.itemStatsText;
        itemDescText.text = shopItemInfo.itemDescText;
       
    }

    private void BuyItem()
    {
        // On success only the particle effect plays here; the slot's new state arrives through
        // UpdatePanel.
        Singleton<ShopModel>.instance.BuyItem(currentShopItemInfo.itemServerName, currentShopItemInfo.cost, null, delegate(bool obj) {

            if(obj)
            {
                buyPS.Play();
            }
            else
            {
                Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("ERROR_HEADER"), LocalizationModel.GetLocalizedString("SHOP_FAILED_ERROR"));
            }

        });
    }

    /// <summary>
    /// Items are matched by slot, since each parse creates new item objects. The panel closes once
    /// the slot's count left reaches exactly 0.
    /// </summary>
    private void UpdatePanel(ShopItemInfo shopItemInfo)
    {
        if(shopItemInfo.itemShopSlot == currentShopItemInfo.itemShopSlot)
        {
            currentShopItemInfo = shopItemInfo;
            Init(currentShopItemInfo, currentCollection);

            if (currentShopItemInfo.itemsLeft == 0)
            {
                DestroyPanel();
            }
        }
    }
}
