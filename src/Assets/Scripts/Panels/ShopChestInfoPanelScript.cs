/*
 * Shows one chest offer in a panel. Init themes it wood, silver or gold by chest level, lists up
 * to four content rows with the leftover item count, and shows the diamond cost. Awake starts a
 * looping lid animation and wires the buy button. Buying goes through ShopModel.BuyItem, which
 * hands back a reward action; the panel is destroyed before that action runs, and a failure shows
 * an alert.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class ShopChestInfoPanelScript : PanelScript
{
	[Header("Panel BG")]
    public tk2dSlicedSprite mainBG;
    public tk2dSlicedSprite borderBG;
    public tk2dSprite topBorderRight;
    public tk2dSprite topBorderLeft;

    [Header("Chest Stuff")]
    public GameObject chestMainObject;
    public GameObject chestTop;
    public GameObject chestBottom;
    public GameObject chestInterior;
    public GameObject chestGlow;
    
    [Header("Main Content")]
    public GameObject[] itemGOs;
    public TextMeshPro itemName;
    public TextMeshPro totalItemCountText;
    public TextMeshPro[] itemDescTexts;
    public TextMeshPro[] itemCountTexts;
    public tk2dSprite[] itemIcons;
    public TextMeshPro extraEquipmentCountText;
    public TextMeshPro diamondsCost;
    public tk2dUIItem buyButton;

    /// <summary>
    /// Set by Init. BuyChest reads its itemID and cost, so Init must run before the buy button is
    /// pressed.
    /// </summary>
    private ShopChestInfo thisShopChestInfo;
    
    /// <summary>
    /// Lid offsets for the closed and open states used by the opening animation.
    /// </summary>
    private Vector3 closedPosition = new Vector3(0, 3.912756f, -0.6f);
    private Vector3 openPosition = new Vector3(0, 5.2f, -0.1f);
    private float chestTopOpenScale = 0.7f;

    /// <summary>
    /// The opening animation runs as a coroutine on this panel and loops until the panel is
    /// destroyed.
    /// </summary>
    protected override void Awake ()
	{
		base.Awake ();
        StartCoroutine(OpenChestAnimation());
        buyButton.OnClick += BuyChest;
        UpdateLanguage(LocalizationModel.currentLanguage);
	}

    /// <summary>
    /// The passed ShopChestInfo is modified: its itemID becomes crate followed by level + 1, so
    /// level 0 gives crate1, the ID sent to the server on purchase. Levels other than 0, 1 and 2
    /// keep the prefab's look.
    /// </summary>
    public void Init(int chestLevel, int cost, ShopChestInfo shopChestInfo)
    {
        thisShopChestInfo = shopChestInfo;
        thisShopChestInfo.itemID = "crate" + (chestLevel+1);
        int extraItemCount = thisShopChestInfo.totalItems;
        if(chestLevel == 0)
        {
            itemName.text = LocalizationModel.GetLocalizedString("SHOP_WOOD_CHEST");
            itemName.color = new Color(205f / 255f, 121f / 255f, 40f / 255f, 1);
            chestTop.GetComponent<tk2dSprite>().SetSprite("WoodChestTop");
            chestBottom.GetComponent<tk2dSprite>().SetSprite("WoodChestBot");
            mainBG.color = new Color(174f / 255f, 90f / 255f, 9f / 255f, 1);
            borderBG.color = new Color(99f / 255f, 49f / 255f, 1f / 255f, 1);
            topBorderLeft.SetSprite("WoodChestStrip2");
            topBorderRight.SetSprite("WoodChestStrip2");
        }
        else if( chestLevel == 1)
        {
            itemName.text = LocalizationModel.GetLocalizedString("SHOP_SILVER_CHEST");
            itemName.color = new Color(98f / 255f, 191f / 255f, 217f / 255f, 1);
            chestTop.GetComponent<tk2dSprite>().SetSprite("SilverChestTop");
            chestBottom.GetComponent<tk2dSprite>().SetSprite("SilverChestBot");
            mainBG.color = new Color(136f / 255f, 174f / 255f, 189f / 255f, 1);
            borderBG.color = new Color(60f / 255f, 98f / 255f, 113f / 255f, 1);
            topBorderLeft.SetSprite("SilverChestStrip2");
            topBorderRight.SetSprite("SilverChestStrip2");
        }
        else if( chestLevel == 2)
        {
            itemName.text = LocalizationModel.GetLocalizedString("SHOP_TITAN_CHEST");
            itemName.color = new Color(255f / 255f, 164f / 255f, 49f / 255f, 1);
            chestTop.GetComponent<tk2dSprite>().SetSprite("GoldChestTop");
            chestBottom.GetComponent<tk2dSprite>().SetSprite("GoldChestBot");
            mainBG.color = new Color(223f / 255f, 158f / 255f, 11f / 255f, 1);
            borderBG.color = new Color(133f / 255f, 133f / 255f, 18f / 255f, 1);
            topBorderLeft.SetSprite("GoldChestStrip2");
            topBorderRight.SetSprite("GoldChestStrip2");
        }

        // Shows up to four rows and hides the rows beyond the listed content counts.
        // topChestContentTypes needs at least as many entries as the counts.
        for(int i = 0; i < 4; i++)
        {

            if (i < shopChestInfo.topChestContentCounts.Count)
            {
                itemDescTexts[i].SetText(LocalizationModel.GetLocalizedString("SHOP_" + shopChestInfo.topChestContentTypes[i]));
                itemCountTexts[i].text = "X " + shopChestInfo.topChestContentCounts[i];
                SetIconSprite(itemIcons[i], shopChestInfo.topChestContentTypes[i]);

                // The leftover count is the total minus what the rows show: a total of 20 with
                // rows of 5 and 3 leaves 12.
                extraItemCount -= shopChestInfo.topChestContentCounts[i];
            }
            else
            {
                itemGOs[i].SetActive(false);
            }
        }
        
        diamondsCost.text = "<sprite=\"textsprites\" index=0>" + shopChestInfo.cost;
        totalItemCountText.text = shopChestInfo.totalItems + " <#ffffff>" + LocalizationModel.GetLocalizedString("ITEMS");
        extraEquipmentCountText.text = LocalizationModel.GetLocalizedString("SHOP_CHEST_REMAINING_ITEMS").Replace("{0}", "<#fcd407><size=4>" + extraItemCount.ToString() + "</size></color>");
        // Fonts are applied again after the texts change.
        UpdateLanguage(LocalizationModel.currentLanguage);
    }

    /// <summary>
    /// Content types not listed here leave the row's sprite as it was.
    /// </summary>
    private void SetIconSprite(tk2dSprite sprite, ShopChestContentType shopChestContentType)
    {
        switch(shopChestContentType)
        {
            case ShopChestContentType.equipmentLegendary:
                sprite.SetSprite("ChestEquipLegendary");
                break;
            case ShopChestContentType.equipmentRare:
                sprite.SetSprite("ChestEquipRare");
                break;
            case ShopChestContentType.petsLvl1:
                sprite.SetSprite("ChestEgg");
                break;
            case ShopChestContentType.petsLvl5:
                sprite.SetSprite("ChestEgg5");
                break;
            case ShopChestContentType.skillPoints:
                sprite.SetSprite("ChestSkillPoint");
                break;
            case ShopChestContentType.weapons:
                sprite.SetSprite("ChestWeapon");
                break;
        }
    }

	public override void UpdateLanguage (Language language)
	{
        base.UpdateLanguage(language);
        LocalizationModel.instance.SetFont(itemName, language);
        LocalizationModel.instance.SetFont(totalItemCountText, language);

        for (int i = 0; i < itemDescTexts.Length; i++)
        {
            LocalizationModel.instance.SetFont(itemDescTexts[i], language);
        }

        LocalizationModel.instance.SetFont(extraEquipmentCountText, language);
        LocalizationModel.instance.SetFont(diamondsCost, language);
	}

    /// <summary>
    /// Buys by chest ID and cost. The reward action is passed to the destroy animation, so rewards
    /// apply only after the panel is gone; on failure an alert is shown and the panel stays open.
    /// </summary>
    private void BuyChest()
    {
        ShopItemInfo tempItemInfo = new ShopItemInfo();
        tempItemInfo.cost = thisShopChestInfo.cost;
        Singleton<ShopModel>.instance.BuyItem(thisShopChestInfo.itemID, thisShopChestInfo.cost,
            delegate (System.Action callback)//OPENING CHEST
            {
                StartCoroutine(ChestBoughtAnimation(callback));
            },
            delegate (bool success)
            {
                if (success)
                {

                }
                else
                {
                    Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("ERROR_HEADER"), LocalizationModel.GetLocalizedString("SHOP_FAILED_ERROR"));
                }
            }
        );
    }

    /// <summary>
    /// Waits 0.4 s, then shakes the chest body at random offsets within 0.05 units for 0.35 s. Over
    /// 0.1 s it lifts the lid, squashes it to 0.7 height and grows the interior from zero, showing
    /// interior and glow. After half a second it restores the panel position, then bobs the lid
    /// 0.05 units down and back, two seconds each way, for as long as the panel lives.
    /// </summary>
    private IEnumerator OpenChestAnimation()
    {
        yield return new WaitForSeconds(0.4f);
        Vector3 originalPosition = panelGO.transform.localPosition;

        chestTop.transform.localPosition = closedPosition;
        chestGlow.SetActive(false);
        chestInterior.SetActive(false);
        chestInterior.transform.localScale = Vector3.zero;
        float timer = 0;
        while(timer < 0.35f)
        {
            chestMainObject.transform.localPosition = Random.insideUnitCircle * 0.05f;
            timer += Time.deltaTime;
            yield return null;
        }
        
        LeanTween.moveLocal(chestTop, openPosition, 0.1f);
        LeanTween.scale(chestTop, new Vector3(1, 0.7f, 1), 0.1f);
        LeanTween.scale(chestInterior, Vector3.one, 0.1f);

        chestInterior.SetActive(true);
        chestGlow.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        panelGO.transform.localPosition = originalPosition;
        WaitForSeconds waitTime = new WaitForSeconds(2);
        while (true)
        {
            LeanTween.moveLocal(chestTop, openPosition - Vector3.up * 0.05f, 2f);
            yield return waitTime;
            LeanTween.moveLocal(chestTop, openPosition, 2f);
            yield return waitTime;
        }
    }

    /// <summary>
    /// Yields once, then destroys the panel and runs the reward action, in that order.
    /// </summary>
    private IEnumerator ChestBoughtAnimation(System.Action callback)
    {
        yield return new WaitForSeconds(0);
        DestroyPanel();
        if (callback != null)
        {
            callback();
        }
    }
}
