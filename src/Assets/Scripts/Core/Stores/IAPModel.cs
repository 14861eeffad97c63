using System.Collections.Generic;
using Stores;

public class IAPModel : Singleton<IAPModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public System.Action<IAPItem> iAPPurchasedDelegate;
    public System.Action IAPInitializedDelegate;

    //what each pack costs in US dollars, used where the store gives no price of its own
    private static readonly Dictionary<IAPItem, float> DEFAULT_PRICES_IN_USD = new Dictionary<IAPItem, float>(GHComparers.IAPItemComparer)
    {
        { IAPItem.diamonds1, 1.99f },
        { IAPItem.diamonds2, 4.99f },
        { IAPItem.diamonds3, 9.99f },
        { IAPItem.diamonds4, 24.99f },
        { IAPItem.diamonds5, 49.99f },
        { IAPItem.diamonds6, 99.99f },
        { IAPItem.special1, 99.99f },
        { IAPItem.special2, 49.99f }
    };
    //a player who spent this much is a whale
    private const float WHALE_SPENT_IN_USD = 100f;

    //SAVED
    private float totalSpentInUSD = 0f;

    public PayerStatus payerStatus
    {
        get
        {
            if (totalSpentInUSD >= WHALE_SPENT_IN_USD)
                return PayerStatus.Whale;
            if (totalSpentInUSD > 0f)
                return PayerStatus.Payer;
            return PayerStatus.Cheap;
        }
    }

    //the store answers once the scene is up, as a real one answers later
    void Start()
    {
        List<string> productIDs = new List<string>();
        foreach (IAPItem item in System.Enum.GetValues(typeof(IAPItem)))
        {
            productIDs.Add(GetProductID(item));
        }
        StoreBilling.Init(productIDs, StoreInitializedHandler);
    }

    private void StoreInitializedHandler(bool success)
    {
        if (success && IAPInitializedDelegate != null)
        {
            IAPInitializedDelegate();
        }
    }

    #region Item info
    private static string GetProductID(IAPItem iItem)
    {
        return GHTool.GetEnumString(iItem);
    }

    public static float GetDefaultIAPPriceInUSD(IAPItem iItem)
    {
        return DEFAULT_PRICES_IN_USD[iItem];
    }

    //a localisation key
    public static string GetDefaultIAPTitle(IAPItem iItem)
    {
        return "IAP_TITLE_" + GHTool.GetEnumString(iItem);
    }

    //diamonds a pack gives, from the server vars
    public static int GetIAPAmount(IAPItem iItem)
    {
        return ServerVarsModel.iapRewards[(int)iItem];
    }

    public static bool IsSpecialIAPItem(IAPItem iItem)
    {
        return iItem == IAPItem.special1 || iItem == IAPItem.special2;
    }

    public float GetIAPPrice(IAPItem iItem)
    {
        return GetDefaultIAPPriceInUSD(iItem);
    }

    public string GetFormattedPrice(IAPItem iItem)
    {
        string storePrice = StoreBilling.GetLocalizedPrice(GetProductID(iItem));
        if (!string.IsNullOrEmpty(storePrice))
        {
            return storePrice;
        }
        return "$" + GetIAPPrice(iItem).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
    }

    //the smallest diamond pack that covers the amount (the biggest if none does)
    public IAPItem GetCheapDiamondPack(int iAmountNeeded)
    {
        List<IAPItem> packs = GetDiamondPacksByAmount();
        for (int i = 0; i < packs.Count; i++)
        {
            if (GetIAPAmount(packs[i]) >= iAmountNeeded)
            {
                return packs[i];
            }
        }
        return packs[packs.Count - 1];
    }

    //the pack above the cheap one, more diamonds for each dollar
    public IAPItem GetValueDiamondPack(int iAmountNeeded)
    {
        List<IAPItem> packs = GetDiamondPacksByAmount();
        int cheapIndex = packs.IndexOf(GetCheapDiamondPack(iAmountNeeded));
        return packs[System.Math.Min(cheapIndex + 1, packs.Count - 1)];
    }

    private List<IAPItem> GetDiamondPacksByAmount()
    {
        List<IAPItem> packs = new List<IAPItem>();
        foreach (IAPItem item in System.Enum.GetValues(typeof(IAPItem)))
        {
            if (!IsSpecialIAPItem(item))
            {
                packs.Add(item);
            }
        }
        packs.Sort((a, b) => GetIAPAmount(a).CompareTo(GetIAPAmount(b)));
        return packs;
    }

    public bool IsPlayerCheap()
    {
        return payerStatus == PayerStatus.Cheap;
    }
    #endregion

    #region Purchase
    //the store is asked, a paid purchase is checked by the server, which adds the diamonds
    public void PurchaseIAP(IAPItem iItem, PurchaseType iPurchaseType, string iItemName)
    {
        int blockerID = ScreenBlocker.Add(30f);
        StoreBilling.Purchase(GetProductID(iItem), delegate (StorePurchase purchase)
        {
            if (!purchase.paid)
            {
                ScreenBlocker.Remove(blockerID);
                GHDebug.Log("IAP " + purchase.productId + " not bought: " + purchase.error);
                Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("ERROR"), LocalizationModel.GetLocalizedString("ERROR_PROCESSING_REQUEST"), null, null);
                return;
            }

            ServerAPI.VerifyReceiptAndroid(purchase.receipt, purchase.productId, Singleton<AccountModel>.instance.playerID, purchase.signature, delegate (ServerResponse result)
            {
                ScreenBlocker.Remove(blockerID);
                if (result.IsSuccess)
                {
                    Singleton<PlayerModel>.instance.SyncDiamondsToServer(result, true);
                    totalSpentInUSD += GetIAPPrice(iItem);
                    Singleton<AnalyticsModel>.instance.LogIAP(iItem, purchase.receipt, purchase.signature, iPurchaseType, iItemName);
                    Singleton<SaveModel>.instance.Save(true);

                    if (iAPPurchasedDelegate != null)
                    {
                        iAPPurchasedDelegate(iItem);
                    }
                }
                else
                {
                    Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("ERROR"), LocalizationModel.GetLocalizedString("ERROR_PROCESSING_REQUEST"), null, null);
                }
            }, null);
        });
    }
    #endregion

    #region ISavable
    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict["totalSpentInUSD"] = totalSpentInUSD;
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        totalSpentInUSD = saveDict.GetValueOrDefault<float>("totalSpentInUSD", 0f);
    }
    #endregion
}
