/*
 * Forwards game events to Unity Analytics and the GameAnalytics SDK, and keeps a server-set flag,
 * canDoSwr, that is saved and restored through the global save dictionary. Most Log methods build
 * a dot-separated event name and pass it to LogEvent. LogEvent drops the event for a flagged
 * cheater, test mode, a dev account or ServerAPI.isTeaPot, unless iForceLog is set. LogIAP,
 * LogResourceGain and LogPurchaseItem also call GameAnalytics directly and apply their own checks
 * first. SetCanDoSwrveByServer stores the flag and then runs TryInitSwrve, which sets
 * swrveInitialized at most once per instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsModel : Singleton<AnalyticsModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    /// <summary>
    /// Server-granted flag, persisted under the key "canDoSwr".
    /// </summary>
    private bool canDoSwr;
    /// <summary>
    /// Set by TryInitSwrve and never cleared here; it is not saved, so it starts false on each run.
    /// </summary>
    private bool swrveInitialized;

    private void Awake()
    {
    }

    private void OnDestroy()
    {
    }

    // Use this for initialization
    private void Start()
    {
        // Delays the forced test event by one second; Invoke finds the method by its name string,
        // so renaming LogTestEvent breaks this call.
        Invoke("LogTestEvent", 1f);
    }

    // Update is called once per frame
    private void Update()
    {
    }

    #region ISavable<ISavableGlobal> implementation

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict.Add("canDoSwr", canDoSwr);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        // A save without this key leaves the flag false.
        canDoSwr = saveDict.GetValueOrDefault("canDoSwr", false);
    }

    #endregion ISavable<ISavableGlobal> implementation

    /// <summary>
    /// Since only region gets passed to analytics, we pass this by ourselves.
    /// </summary>
    /// <param name="iCanDoSwrve">If set to <c>true</c> i can do swrve.</param>
    public void SetCanDoSwrveByServer(bool iCanDoSwrve)
    {
        canDoSwr = iCanDoSwrve;

        // Runs after the assignment so TryInitSwrve sees the new value; with false it only logs
        // and leaves swrveInitialized unchanged.
        TryInitSwrve();
    }

    public bool CanDoSwrve()
    {
        return canDoSwr;
    }

    public void UpdatePlayerAttribute()
    {
        PlayerModel pMod = Singleton<PlayerModel>.instance;
        if( pMod == null ) {
            return;
        }

        if( Singleton<AccountModel>.instance.cheaterState == CheaterState.Flagged ) {
            return;
        }

        IAPModel iMod = Singleton<IAPModel>.instance;

        // The attribute dictionary is built only when the flag is on and initialization has
        // already happened.
        if( canDoSwr && swrveInitialized ) {
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add("appVersion", GameModel.appVersion);
        }
    }

    public void LogIAP(IAPItem iIapItem, string receipt, string signature, PurchaseType purchaseType, string itemName)
    {
        // This is the same exclusion rule as LogEvent, repeated here because the Transaction and
        // GameAnalytics calls below do not go through LogEvent.
        if (Singleton<AccountModel>.instance.cheaterState == CheaterState.Flagged ||
                GameModel.isTestMode || Singleton<AccountModel>.instance.isDev || ServerAPI.isTeaPot) {
            return;
        }
        // Unity Analytics gets the price IAPModel reports for the item, while GameAnalytics below
        // gets the default USD price; both are labelled "USD".
        float price = Singleton<IAPModel>.instance.GetIAPPrice(iIapItem);
        Analytics.Transaction(iIapItem.ToString(), (decimal)price, "USD", null, null);

        // GameAnalytics takes the amount in cents, so a default price of 4.99 becomes
        // Convert.ToInt32(499.0) = 499.
        GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay("USD", System.Convert.ToInt32(IAPModel.GetDefaultIAPPriceInUSD(iIapItem) * 100),
                                                                  purchaseType.ToString(), itemName, purchaseType.ToString(),
                                                                  receipt, signature);

        string eventName = "IAP.Conversion." + purchaseType;
        // A null or empty itemName leaves the name as "IAP.Conversion.<purchaseType>"; otherwise
        // ".<itemName>" is appended.
        if (itemName != null && itemName.Length > 0) {
            eventName += "." + itemName;
        }
        LogEvent(eventName);
    }

    public void LogCurrentVersion()
    {
        LogEvent("GameVersion." + GameModel.appVersion);
    }

    private string GetMinutesPlayed()
    {
        // Divides by 60 and truncates, so 150 becomes "2".
        return string.Empty + (int)(GHTime.totalActiveGameTime / 60);
    }

    private string GetDaysInactive()
    {
        // Divides by 86400, the number of seconds in a day, and truncates, so 200000 becomes "2".
        return string.Empty + (int)(GHTime.totalInactiveGameTime / 86400d);
    }

    public void LogTutorialStart(TutorialID tutorialID)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("MinutesActive", GetMinutesPlayed());
        dic.Add("DaysPlayed", GetDaysInactive());

        // Produces names such as "Tutorial.<id>.Start"; LogEvent copies the string payload into an
        // object dictionary.
        LogEvent("Tutorial." + tutorialID + ".Start", dic);
    }

    public void LogTutorialFinished(TutorialID tutorialID)
    {

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("MinutesActive", GetMinutesPlayed());
        dic.Add("DaysPlayed", GetDaysInactive());

        LogEvent("Tutorial." + tutorialID + ".Finished", dic);
    }



    // call this when getting currency
    public void LogResourceGain(ResourceType currency, int amount, string itemType, string itemID)
    {
        // Unlike LogEvent, this does not filter test mode or dev accounts.
        if (Singleton<AccountModel>.instance.cheaterState == CheaterState.Flagged || ServerAPI.isTeaPot) {
            return;
        }

        // Source flow records currency entering the player's balance.
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, currency.ToString(), amount, itemType, itemID);
    }

    public void LogPurchaseItem(PurchaseType purchaseType, string itemName, ResourceType currency, int cost, int quantity = 1)
    {
        if (Singleton<AccountModel>.instance.cheaterState == CheaterState.Flagged || ServerAPI.isTeaPot) {
            return;
        }

        // Sink flow records currency leaving the balance, with cost as the amount and the enum
        // string of purchaseType as the item type.
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, currency.ToString(), cost, GHTool.GetEnumString(purchaseType), itemName);

    }

    #region Log Fairy

    public void LogFairyShown()
    {
        LogEvent("Fairy.Shown");
    }

    public void LogFairyClicked()
    {
        LogEvent("Fairy.Clicked");
    }
    public void LogFatFairyShown()
    {
        LogEvent("Fairy.Fat.Shown");
    }

    public void LogFatFairyClicked()
    {
        LogEvent("Fairy.Fat.Clicked");
    }

    public void LogFairyVideoShown(FairyReward rewardType)
    {
        // Whale payers get separate event names such as "FairyVideo.<reward>.WhaleShown"; the
        // return stops the plain ".Shown" event from firing as well.
        if (Singleton<IAPModel>.instance.payerStatus == PayerStatus.Whale) {
            LogEvent("FairyVideo." + GHTool.GetEnumString(rewardType) + ".WhaleShown");
            return;
        }
        LogEvent("FairyVideo." + GHTool.GetEnumString(rewardType) + ".Shown");
    }

    public void LogFairyVideoAccepted(FairyReward rewardType)
    {
        if (Singleton<IAPModel>.instance.payerStatus == PayerStatus.Whale) {
            LogEvent("FairyVideo." + GHTool.GetEnumString(rewardType) + ".WhaleAccepted");
            return;
        }
        LogEvent("FairyVideo." + GHTool.GetEnumString(rewardType) + ".Accepted");
    }

    #endregion

    public void LogPrestigeEvent(int prestigeCount, int _stageNumber)
    {
        // Integer division rounds the stage down to a multiple of ten, so stage 137 logs as 130
        // and stage 9 logs as 0.
        int cleanedStageNumber = (_stageNumber / 10) * 10;

        LogEvent("Prestige." + prestigeCount + "." + cleanedStageNumber);
    }

    public void LogEvent(string iEvent, Dictionary<string, string> iPayLoad = null, bool iForceLog = false)
    {
        // iForceLog skips every exclusion check; LogTestEvent uses it so dev accounts still send
        // the test event.
        if( !iForceLog ) {
            if( Singleton<AccountModel>.instance.cheaterState == CheaterState.Flagged ||
                    GameModel.isTestMode || Singleton<AccountModel>.instance.isDev || ServerAPI.isTeaPot ) {
                return;
            }
        }

        Dictionary<string, object> payLoadDict = new Dictionary<string, object>();
        if( iPayLoad != null ) {
            foreach( KeyValuePair<string, string> kvp in iPayLoad ) {
                // Null values become empty strings before they reach Unity Analytics.
                payLoadDict.Add(kvp.Key, kvp.Value == null ? string.Empty : kvp.Value);
            }
        }

        Analytics.CustomEvent(iEvent, payLoadDict);

        GHDebug.Log("GH Analytics Log:" + iEvent);

        //Game Analytics Specific
        string designEvent = iEvent.Replace(".", ":");
        // GameAnalytics design events use colons as hierarchy separators, so "Fairy.Fat.Shown" is
        // sent as "Fairy:Fat:Shown"; the payload is not passed on to GameAnalytics.
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(designEvent);
    }

    private void TryInitSwrve()
    {
        if (canDoSwr)
        {
            // Requires cheaterState to be exactly Non, not just different from Flagged, and runs
            // only while swrveInitialized is still false.
            if (Singleton<AccountModel>.instance.cheaterState == CheaterState.Non && !swrveInitialized)
            {
                GHDebug.Log("GH: initing swrve:" + GetSwrveGameID());
                swrveInitialized = true;
            }
        }
        else
        {
            GHDebug.Log("GH: not initing swrve because canDoSwr == false");
        }
    }

    public int GetSwrveGameID()
    {
        int gameId = 0;
        if (!Singleton<AccountModel>.instance.isDev)
        {
            gameId = 0;
        }
        return gameId;
    }

    public string GetSwrveApiKey()
    {
        string key = "SWRVE_DEV_API_KEY";
        if (!Singleton<AccountModel>.instance.isDev)
        {
            key = "SWRVE_API_KEY";
        }
        return key;
    }

    private void LogTestEvent()
    {
        string eventName = "TestEvent";

        // The platform part is always ".Android", so the result is "TestEvent.Android.Dev" or
        // "TestEvent.Android.Regular".
        eventName += ".Android";

        if (Singleton<AccountModel>.instance.isDev) {
            eventName += ".Dev";
        } else {
            eventName += ".Regular";
        }

        // Forced so that the cheater, test-mode, dev and isTeaPot checks in LogEvent are skipped.
        LogEvent(eventName, null, true);
    }

    public void TestSetUserAtt()
    {

    }
}
