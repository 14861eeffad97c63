/*
 * Dresses a chest display by its server chest name: crate1, crate2 and crate3 get wood, silver or
 * gold sprites at scales 0.8, 0.9 and 1.05, and any other name leaves the chest unchanged. Dim
 * tints both halves of the chest with one color.
 */
using UnityEngine;

public class ShopChestScript : MonoBehaviour
{
    public tk2dSprite chestTopSprite;
    public tk2dSprite chestBotSprite;

    public void InitChest(string itemServerName)
    {
        if (itemServerName == "crate1")
        {
            chestTopSprite.SetSprite("WoodChestTop");
            chestBotSprite.SetSprite("WoodChestBot");
            transform.localScale = Vector3.one * 0.8f;
        }
        else if(itemServerName == "crate2")
        {
            chestTopSprite.SetSprite("SilverChestTop");
            chestBotSprite.SetSprite("SilverChestBot");
            transform.localScale = Vector3.one * 0.9f;
        }
        else if (itemServerName == "crate3")
        {
            chestTopSprite.SetSprite("GoldChestTop");
            chestBotSprite.SetSprite("GoldChestBot");
            transform.localScale = Vector3.one * 1.05f;
        }
    }

    public void Dim(Color dimColor)
    {
        chestTopSprite.color = dimColor;
        chestBotSprite.color = dimColor;
    }
}
