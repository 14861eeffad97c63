/*
 * Keeps the player's artifact state. Awake turns the "ArtifactInfo" table into per-ID defaults.
 * LoadFromSaveDict builds ArtifactInfo objects from those defaults plus local save data, and
 * LoadFromServer later overwrites them with the server's list. Purchase and salvage block the
 * screen and change local state only after the server confirms. Upgrades are applied and paid for
 * at once, collected in a queue, and sent one batch at a time; the batch in flight becomes the
 * pending set. Every change is pushed to BonusModel as per-artifact entries plus one combined
 * AllDamage entry equal to HSArtifactDamage times ArtifactDamage.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class ArtifactModel : Singleton<ArtifactModel>, ISavable<ISavableGlobal>, IServerSave
{
  //========================================
  // Private Members
  //========================================

  private Dictionary<ArtifactID, ParsedArtifactInfo> allParsedArtifactInfos;
  /// <summary>
  /// Filled by LoadFromSaveDict with one entry per parsed table row, and nothing else adds keys, so
  /// GetArtifactInfo returns null for any ID missing from the table.
  /// </summary>
  private Dictionary<ArtifactID, ArtifactInfo> allArtifactInfos;
  /// <summary>
  /// The unlocked subset of allArtifactInfos; its Count is the n used by the purchase, salvage-cost
  /// and salvage-amount formulas.
  /// </summary>
  private HashSet<ArtifactInfo> allUnlockedArtifactInfos;

  //Declare delegates for if artifacts are unlocked or upgraded.
  public Action<ArtifactInfo> artifactUnlockedDelegate = null;
  public Action<ArtifactInfo> artifactUpgradeDelegate = null;
  /// <summary>
  /// Also fired from LoadFromServer when an artifact's level drops from above zero to zero.
  /// </summary>
  public Action<ArtifactInfo> artifactSalvagedDelegate = null;
  /// <summary>
  /// Key of the combined AllDamage entry; it is recomputed after every per-artifact bonus change.
  /// </summary>
  private string ALL_ARTIFACT_DAMAGE_BONUS_ID = "AllArtifactDamageBonus";

  public int unlockedArtifactCount { get { return allUnlockedArtifactInfos.Count; } }
  public double nextArtifactCost { get; private set; }

  /// <summary>
  /// Upgrade counts per artifact made since the last request was sent; they are already paid for
  /// and shown locally.
  /// </summary>
  private Dictionary<ArtifactID, int> queuedArtifactUpgrades = new Dictionary<ArtifactID, int>(GHComparers.ArtifactIDComparer);
  /// <summary>
  /// The batch awaiting a server reply. While it is non-empty a request is in flight, and new
  /// upgrades only add to the queue.
  /// </summary>
  private Dictionary<ArtifactID, int> pendingArtifactUpgrades = new Dictionary<ArtifactID, int>(GHComparers.ArtifactIDComparer);
  /// <summary>
  /// Relics spent on the queued upgrades; on failure it is refunded together with
  /// pendingUpgradeCost.
  /// </summary>
  private double queuedUpgradeCost;
  private double pendingUpgradeCost;
  /// <summary>
  /// Starts at float.MinValue so the first computed Invoke delay is negative and the first batch is
  /// not held back.
  /// </summary>
  private float lastServerCallTime = float.MinValue;

  /// <summary>
  /// Parsing here fills allParsedArtifactInfos, which LoadFromSaveDict reads when it builds the
  /// artifact objects.
  /// </summary>
  private void Awake()
  {
    GameController.instance.SaveFileLoadedDelegate += SaveFileLoadedHandler;
    ParseArtifactInfoDoc();
  }

  private void OnDestroy()
  {
    GameController.instance.SaveFileLoadedDelegate -= SaveFileLoadedHandler;
  }

  /// <summary>
  /// Runs after a save loads, when the unlocked set reflects that save, so the next cost and the
  /// bonuses match the loaded state.
  /// </summary>
  private void SaveFileLoadedHandler()
  {
    RefreshNextArtifactCost();
    ApplyAllArtifactBonuses();
  }

  private void ParseArtifactInfoDoc()
  {
    allParsedArtifactInfos = new Dictionary<ArtifactID, ParsedArtifactInfo>(GHComparers.ArtifactIDComparer);
    InfoDoc infoDoc = InfoDocs.GetInfoDoc("ArtifactInfo");

    for (int row = 0; row < infoDoc.GetRowCount(); row++)
    {
      ArtifactID artifactID = ArtifactID.None;
      // Rows without a readable ArtifactID are skipped. Other cells that fail to read stay at the
      // struct's zero defaults.
      if (!infoDoc.TryGetCell(row, "ArtifactID", out artifactID, false)) continue;

      

      ParsedArtifactInfo parsedArtifactInfo;
      parsedArtifactInfo = new ParsedArtifactInfo();
      parsedArtifactInfo.artifactID = artifactID;
      infoDoc.TryGetCell(row, "MaxLevel", out parsedArtifactInfo.maxLevel, false);
      infoDoc.TryGetCell(row, "BonusType", out parsedArtifactInfo.bonusType, false);
      infoDoc.TryGetCell(row, "EffectPerLevel", out parsedArtifactInfo.effectPerLevel, false);
      infoDoc.TryGetCell(row, "DamageBonus", out parsedArtifactInfo.damageBonus, false);
      infoDoc.TryGetCell(row, "CostCoef", out parsedArtifactInfo.costCoef, false);
      infoDoc.TryGetCell(row, "CostExpo", out parsedArtifactInfo.costExpo, false);

      // A repeated ID overwrites the earlier row.
      allParsedArtifactInfos[artifactID] = parsedArtifactInfo;

    }
  }

  /// <summary>
  /// Writes every artifact, locked or not, keyed by ID under "allArtifactInfo".
  /// </summary>
  public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
  {
    Dictionary<ArtifactID, Dictionary<string, object>> artifactDict = new Dictionary<ArtifactID, Dictionary<string, object>>(GHComparers.ArtifactIDComparer);
    foreach (KeyValuePair<ArtifactID, ArtifactInfo> kvp in allArtifactInfos)
    {
      artifactDict[kvp.Key] = kvp.Value.GetSaveDict();
    }
    saveDict["allArtifactInfo"] = artifactDict;
  }
  /// <summary>
  /// Rebuilds all state from the parsed defaults, then overlays the saved values. No bonuses are
  /// applied here; SaveFileLoadedHandler applies them.
  /// </summary>
  public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
  {
    allArtifactInfos = new Dictionary<ArtifactID, ArtifactInfo>(GHComparers.ArtifactIDComparer);
    allUnlockedArtifactInfos = new HashSet<ArtifactInfo>();

    foreach (ParsedArtifactInfo parsedArtifactInfo in allParsedArtifactInfos.Values)
    {
      allArtifactInfos[parsedArtifactInfo.artifactID] = new ArtifactInfo(parsedArtifactInfo);
    }
    if (saveDict.ContainsKey("allArtifactInfo"))
    {
      Dictionary<ArtifactID, Dictionary<string, object>> artifactDict = saveDict.GetValueOrDefault<Dictionary<ArtifactID, Dictionary<string, object>>>("allArtifactInfo", null);
      foreach (ArtifactID artifactID in artifactDict.Keys)
      {
        // An ID in the save but not in the table gets a new ArtifactInfo that is loaded but never
        // stored in allArtifactInfos. It still joins the unlocked set if it is unlocked.
        ArtifactInfo artifactInfo = GetArtifactInfo(artifactID);
        if (artifactInfo == null)
        {
          artifactInfo = new ArtifactInfo(artifactID);
        }
        artifactInfo.LoadSaveDict(artifactDict[artifactID]);
        artifactInfo.RefreshInfo();
        if (artifactInfo.isUnlocked)
        {
          allUnlockedArtifactInfos.Add(artifactInfo);
        }
      }
    }
  }

  public void SaveToServer(Dictionary<string, object> saveDict)
  {
    //Do nothing, we use REST for artifacts
  }

  /// <summary>
  /// Replaces local artifact state with the server's "artifact_list". It records each prior level,
  /// resets every artifact, removes all bonuses, loads each entry, reapplies the bonuses, and then
  /// compares levels to fire events. Any exception is caught and only its stack trace is logged.
  /// </summary>
  public void LoadFromServer(Dictionary<string, object> saveDict)
  {
    try
    {
      if (saveDict.ContainsKey("artifact_list"))
      {
        List<object> artList = GHTool.GetValueOrEmpty<List<object>>("artifact_list", saveDict);

        // Levels are captured before the reset so the event pass below can classify each change.
        Dictionary<ArtifactID, int> preUnlockedArtifactLevels = new Dictionary<ArtifactID, int>(allArtifactInfos.Count, GHComparers.ArtifactIDComparer);
        foreach (KeyValuePair<ArtifactID, ArtifactInfo> kvp in allArtifactInfos)
        {
          preUnlockedArtifactLevels[kvp.Key] = kvp.Value.level;
          kvp.Value.ResetArtifact();
        }
        // All bonuses are removed before reloading, so artifacts that are now locked leave no
        // stale entries.
        RemoveAllArtifactBonuses();
        allUnlockedArtifactInfos.Clear();

        for (int i = 0; i < artList.Count; i++)
        {
          Dictionary<string, object> artInfo = artList[i] as Dictionary<string, object>;
          ArtifactID artifactID = GHTool.GetValueOrDefault<ArtifactID>("artifact_id", artInfo, ArtifactID.None);
          ArtifactInfo artifactInfo = GetArtifactInfo(artifactID);
          // Unknown IDs in the server list are skipped, unlike LoadFromSaveDict, which loads them
          // into unstored objects.
          if (artifactInfo == null) continue;
          artifactInfo.LoadSaveDict(artInfo);
          artifactInfo.RefreshInfo();
          if (artifactInfo.isUnlocked)
          {
            allUnlockedArtifactInfos.Add(artifactInfo);
          }
        }

        ApplyAllArtifactBonuses();

        //Fire off events, also make sure this isn't the loading in cutscene!
        if (GameController.isGameLoaded)
        {
          foreach (KeyValuePair<ArtifactID, ArtifactInfo> kvp in allArtifactInfos)
          {
            ArtifactInfo artifactInfo = kvp.Value;
            int preUnlockLevel = preUnlockedArtifactLevels[kvp.Key];
            // At most one event per artifact. For example, 0 to 3 fires unlocked, 3 to 0 fires
            // salvaged, 3 to 5 fires upgrade, and an unchanged level fires nothing.
            if ((preUnlockLevel == 0) && (artifactInfo.level > 0))
            {
              if (artifactUnlockedDelegate != null) artifactUnlockedDelegate(artifactInfo);
            }
            else if ((preUnlockLevel > 0) && (artifactInfo.level == 0))
            {
              if (artifactSalvagedDelegate != null) artifactSalvagedDelegate(artifactInfo);
            }
            else if (preUnlockLevel != artifactInfo.level)
            {
              if (artifactUpgradeDelegate != null) artifactUpgradeDelegate(artifactInfo);
            }
          }
        }
      }
    }
    catch (Exception e)
    {
      GHDebug.LogError(e.StackTrace);
    }
  }

  public void SyncToServer(Dictionary<string, object> data)
  {
    //Do nothing, we use REST for artifacts
  }

  /// <summary>
  /// Fetches the server's list and reloads it on success; failures are ignored. Purchase, upgrade
  /// and salvage failures all call this to resync.
  /// </summary>
  public void SyncArtifactList()
  {
    ServerAPI.ArtifactList((result) => { if (result.IsSuccess) LoadFromServer(result.GetData()); });
  }

  public ArtifactInfo GetArtifactInfo(ArtifactID artifactID)
  {
    if (allArtifactInfos.ContainsKey(artifactID)) return allArtifactInfos[artifactID];
    else return null;
  }
  public List<ArtifactInfo> GetAllArtifactInfos()
  {
    return allArtifactInfos.Values.ToList();
  }
  public List<ArtifactInfo> GetAllUnlockedArtifactInfos()
  {
    return allUnlockedArtifactInfos.ToList();
  }

  /// <summary>
  /// Counts artifacts in the table that are not unlocked.
  /// </summary>
  public int GetAvailableArtifactCount()
  {
    return allArtifactInfos.Count - allUnlockedArtifactInfos.Count;
  }

  /// <summary>
  /// Buying artifact n+1 costs floor((n+1) * base^(n+1)). For example, with base 2 and 3 unlocked,
  /// floor(4 * 16) = 64.
  /// </summary>
  private void RefreshNextArtifactCost()
  {
    int nextArtifactCount = unlockedArtifactCount + 1;
    nextArtifactCost = Math.Floor(nextArtifactCount * Math.Pow(ServerVarsModel.artifactCostBase, nextArtifactCount));
  }

  /// <summary>
  /// The result depends only on the unlocked count n. It sums the unfloored purchase formula for n
  /// and n+1, scales the sum, and raises the power base to the log of that sum. It then adds the
  /// minimum and caps the total at the maximum. For example, with base 2, n = 2, scale 1 and log
  /// base 2: 2*4 + 3*8 = 32, log is 5, and power base 3 gives 243 + minimum. Convert.ToInt32 rounds
  /// to the nearest integer.
  /// </summary>
  public int GetSalvageCost(ArtifactID artifactID)
  {
    double totalRelicsSpent = ((unlockedArtifactCount * Math.Pow(ServerVarsModel.artifactCostBase, unlockedArtifactCount)) +
                               ((unlockedArtifactCount + 1) * Math.Pow(ServerVarsModel.artifactCostBase, (unlockedArtifactCount + 1)))) * ServerVarsModel.artifactSalvageCostBaseScale;
    int cost = Math.Min(Convert.ToInt32(Math.Pow(ServerVarsModel.artifactSalvagePowerBase, Math.Log(totalRelicsSpent, ServerVarsModel.artifactSalvageLogBase))) + ServerVarsModel.minimumSalvageCost, ServerVarsModel.maximumSalvageCost);
    return cost;
  }
  /// <summary>
  /// Returns floor(n * base^n), the price of the n-th purchase, plus the relics this artifact has
  /// spent on upgrades. For example, with base 2, n = 3 and 100 relics spent: 24 + 100 = 124.
  /// Returns 0 for an unknown ID.
  /// </summary>
  public double GetSalvageAmount(ArtifactID artifactID)
  {
    double salvageAmount = 0d;
    ArtifactInfo artifactInfo = GetArtifactInfo(artifactID);
    if (artifactInfo != null)
    {
      salvageAmount = Math.Floor(unlockedArtifactCount * Math.Pow(ServerVarsModel.artifactCostBase, unlockedArtifactCount)) + artifactInfo.relicsSpent;
    }
    return salvageAmount;
  }

  /// <summary>
  /// The relic check here is local, against nextArtifactCost. Which artifact is granted comes from
  /// the server's reply. The screen stays blocked for up to 30 seconds, until the callback runs.
  /// </summary>
  public void BuyArtifact(Action<ArtifactID> onSuccess = null, Action<string> onFail = null)
  {
    if (PlayerModel.instance.relics < nextArtifactCost)
    {
      NotificationModel.instance.ShowNotification(LocalizationModel.GetLocalizedString("NOT_ENOUGH_RELICS"), 5f);
      if (onFail != null) onFail(string.Empty);
      return;
    }
    int blockerID = ScreenBlocker.Add(30f, true);
    ServerAPI.ArtifactPurchase((result) =>
    {
      ScreenBlocker.Remove(blockerID);
      if (result.IsSuccess)
      {
        // A successful reply without an "artifact" entry changes nothing and calls neither
        // callback.
        Dictionary<string, object> artInfo = result.GetValueOrDefault<Dictionary<string, object>>("artifact");
        if (artInfo != null)
        {
          //Add artifact to player's inventory
          ArtifactID artifactID = GHTool.GetValueOrDefault<ArtifactID>("artifact_id", artInfo, ArtifactID.None);
          ArtifactInfo artifactInfo = GetArtifactInfo(artifactID);
          // Saved and live values are set to the same server numbers because a purchase is
          // confirmed, not applied optimistically.
          artifactInfo.savedLevel = GHTool.GetValueOrDefault<int>("level", artInfo, 0);
          artifactInfo.level = artifactInfo.savedLevel;
          artifactInfo.savedRelicsSpent = GHTool.GetValueOrDefault<double>("relics_spent", artInfo, 0d);
          artifactInfo.relicsSpent = artifactInfo.savedRelicsSpent;
          artifactInfo.RefreshInfo();

          AddBonus(artifactInfo);
          allUnlockedArtifactInfos.Add(artifactInfo);

          //Consume Relics
          PlayerModel.instance.SyncRelics(result.GetData(), false);
          // Recomputed after the artifact joins the unlocked set, so the price rises by one step.
          RefreshNextArtifactCost();
          AchievementModel.instance.SetProgress(AchievementType.OwnArtifacts, unlockedArtifactCount, false);
          AccountModel.instance.playerProfileDataCacheInvalid = true;

          if (artifactUnlockedDelegate != null) artifactUnlockedDelegate(artifactInfo);
          if (onSuccess != null) onSuccess(artifactID);
        }
      }
      else
      {
        // Every failure resyncs the list. 406 and 409 get short notices; any other code shows an
        // alert that includes the code.
        SyncArtifactList();
        if (result.ErrorCode.Contains("406")) NotificationModel.instance.ShowNotification(LocalizationModel.GetLocalizedString("NO_MORE_ARTIFACTS"), 5f);
        else if (result.ErrorCode.Contains("409")) NotificationModel.instance.ShowNotification(LocalizationModel.GetLocalizedString("NOT_ENOUGH_RELICS"), 5f);
        else PanelModel.instance.CreateAlertPanel("ERROR", LocalizationModel.GetLocalizedString("UNABLE_TO_PURCHASE_ARTIFACT") + " (" + result.ErrorCode + ")");
        if (onFail != null) onFail(result.ErrorCode);
      }
    });
  }

  /// <summary>
  /// Buys one level. Relics are deducted locally, the upgrade is queued, and the new level and
  /// bonus are applied before the server sees it.
  /// </summary>
  public void UpgradeArtifact(ArtifactID artifactID)
  {
    ArtifactInfo artifactInfo = GetArtifactInfo(artifactID);
    if ((artifactInfo == null) ||
       (!artifactInfo.isUnlocked) ||
       (artifactInfo.isMaxed)) return;

    // upgradeCost is read before RefreshInfo, so the spend, the queued cost and relicsSpent all
    // use the cost of the current level. RefreshInfo then recomputes it for the next level.
    if (!PlayerModel.instance.SpendRelics(artifactInfo.upgradeCost))
    {
      NotificationModel.instance.ShowNotification(LocalizationModel.GetLocalizedString("NOT_ENOUGH_RELICS"), 5f);
      return;
    }

    //Queue up 1 upgrade
    if (!queuedArtifactUpgrades.ContainsKey(artifactID)) queuedArtifactUpgrades[artifactID] = 1;
    else queuedArtifactUpgrades[artifactID]++;
    queuedUpgradeCost += artifactInfo.upgradeCost;

    //Optimistically update the artifact's level and bonus
    artifactInfo.level += 1;
    artifactInfo.relicsSpent += artifactInfo.upgradeCost;
    artifactInfo.RefreshInfo();
    AddBonus(artifactInfo);

    if (artifactUpgradeDelegate != null) artifactUpgradeDelegate(artifactInfo);

    // Scheduled only when no request is in flight; otherwise the pending call's callback schedules
    // the queue. The delay is artifactUpgradeServerTime minus the time since the last call. For
    // example, with 2s, a last call at t=10 and now t=10.5, the delay is 1.5s. Extra Invokes from
    // fast taps return at the guard in UpgradeArtifactServerCall.
    if (pendingArtifactUpgrades.Count == 0)
    {
      Invoke("UpgradeArtifactServerCall", lastServerCallTime - Time.time + ServerVarsModel.artifactUpgradeServerTime);
    }
  }

  /// <summary>
  /// Buys GetMaxMultiUpgrade levels at once for GetMultiUpgradeCost relics, then queues and applies
  /// them like UpgradeArtifact.
  /// </summary>
  public void MultiUpgradeArtifact(ArtifactID artifactID)
  {
    ArtifactInfo artifactInfo = GetArtifactInfo(artifactID);
    if ((artifactInfo == null) ||
       (!artifactInfo.isUnlocked)) return;
    
    int multiUpgradeAmount = artifactInfo.GetMaxMultiUpgrade();
    double multiUpgradeCost = artifactInfo.GetMultiUpgradeCost();
          
    // A maxLevel of 0 means no cap. Otherwise the whole batch is refused if it would overshoot;
    // for example, maxLevel 10, level 8 and amount 5 gives 13, so it returns.
    if ((artifactInfo.maxLevel != 0) &&
        (artifactInfo.maxLevel < artifactInfo.level + multiUpgradeAmount)) return;

    if (!PlayerModel.instance.SpendRelics(multiUpgradeCost))
    {
      NotificationModel.instance.ShowNotification(LocalizationModel.GetLocalizedString("NOT_ENOUGH_RELICS"), 5f);
      return;
    }

    //Queue up the upgrades
    if (!queuedArtifactUpgrades.ContainsKey(artifactID)) queuedArtifactUpgrades[artifactID] = multiUpgradeAmount;
    else queuedArtifactUpgrades[artifactID] += multiUpgradeAmount;
    queuedUpgradeCost += multiUpgradeCost;

    //Optimistically update the artifact's level and bonus
    artifactInfo.level += multiUpgradeAmount;
    artifactInfo.relicsSpent += multiUpgradeCost;
    artifactInfo.RefreshInfo();
    AddBonus(artifactInfo);

    if (artifactUpgradeDelegate != null) artifactUpgradeDelegate(artifactInfo);

    if (pendingArtifactUpgrades.Count == 0)
    {
      Invoke("UpgradeArtifactServerCall", lastServerCallTime - Time.time + ServerVarsModel.artifactUpgradeServerTime);
    }
  }

  /// <summary>
  /// Sends the queued counts as one request and waits for the reply before sending the next batch.
  /// </summary>
  private void UpgradeArtifactServerCall()
  {
    // Skipped when nothing is queued, or when a request is already in flight.
    if ((queuedArtifactUpgrades.Count == 0) || (pendingArtifactUpgrades.Count > 0)) return;

    Dictionary<string, int> artifactIssuance = new Dictionary<string, int>(queuedArtifactUpgrades.Count);
    foreach (ArtifactID artifactID in queuedArtifactUpgrades.Keys)
    {
      // The server receives counts keyed by each ID's enum string.
      artifactIssuance[artifactID.GetEnumString()] = queuedArtifactUpgrades[artifactID];
    }

    // The queue is moved to pending by reference and replaced with a fresh dictionary. Upgrades
    // made during the request then build up separately from the batch being sent.
    pendingArtifactUpgrades = queuedArtifactUpgrades;
    pendingUpgradeCost = queuedUpgradeCost;
    queuedArtifactUpgrades = new Dictionary<ArtifactID, int>(GHComparers.ArtifactIDComparer);
    queuedUpgradeCost = 0d;
    lastServerCallTime = Time.time;

    ServerAPI.ArtifactUpgrade(artifactIssuance, (result) =>
    {
      if (result.IsSuccess)
      {
        //Update savedLevel and savedRelicsSpent
        List<object> artUpgrades = result.GetValueOrEmpty<List<object>>("artifact_upgrades");
        for (int i = 0; i < artUpgrades.Count; i++)
        {
          Dictionary<string, object> artInfo = artUpgrades[i] as Dictionary<string, object>;
          if (artInfo != null)
          {
            ArtifactID artifactID = GHTool.GetValueOrDefault<ArtifactID>("artifact_id", artInfo, ArtifactID.None);
            ArtifactInfo artifactInfo = GetArtifactInfo(artifactID);
            artifactInfo.savedLevel = GHTool.GetValueOrDefault<int>("level", artInfo, 0);
            artifactInfo.savedRelicsSpent = GHTool.GetValueOrDefault<double>("relics_spent", artInfo, 0d);
          }
        }
        pendingArtifactUpgrades.Clear();
        pendingUpgradeCost = 0d;

        // Relics are taken from the server only when nothing is queued. The server's figure does
        // not include relics already spent on upgrades that have not been sent.
        if (queuedArtifactUpgrades.Count > 0)
        {
          Invoke("UpgradeArtifactServerCall", lastServerCallTime - Time.time + ServerVarsModel.artifactUpgradeServerTime);
        }
        else
        {
          //Sync relics after all upgrades are completed
          PlayerModel.instance.SyncRelics(result.GetData(), false);
        }
      }
      else
      {
        //Revert back to savedLevel and savedRelicsSpent
        HashSet<ArtifactID> revertUpgrades = new HashSet<ArtifactID>();
        foreach (ArtifactID artifactID in queuedArtifactUpgrades.Keys)
        {
          if (!revertUpgrades.Contains(artifactID)) revertUpgrades.Add(artifactID);
        }
        foreach (ArtifactID artifactID in pendingArtifactUpgrades.Keys)
        {
          if (!revertUpgrades.Contains(artifactID)) revertUpgrades.Add(artifactID);
        }
        foreach (ArtifactID artifactID in revertUpgrades)
        {
          ArtifactInfo artifactInfo = GetArtifactInfo(artifactID);
          artifactInfo.level = artifactInfo.savedLevel;
          artifactInfo.relicsSpent = artifactInfo.savedRelicsSpent;
          artifactInfo.RefreshInfo();
          AddBonus(artifactInfo);
          if (artifactUpgradeDelegate != null) artifactUpgradeDelegate(artifactInfo);
        }

        //Refund Relics!
        PlayerModel.instance.AddRelics(pendingUpgradeCost + queuedUpgradeCost);

        queuedArtifactUpgrades.Clear();
        pendingArtifactUpgrades.Clear();
        queuedUpgradeCost = 0d;
        pendingUpgradeCost = 0d;

        SyncArtifactList();
        if (result.ErrorCode.Contains("409")) NotificationModel.instance.ShowNotification(LocalizationModel.GetLocalizedString("NOT_ENOUGH_RELICS"), 5f);
        else PanelModel.instance.CreateAlertPanel("ERROR", LocalizationModel.GetLocalizedString("UNABLE_TO_UPGRADE_ARTIFACT") + " (" + result.ErrorCode + ")");
      }
    });
  }

  /// <summary>
  /// Diamonds are spent locally before the server call. Artifact state changes only on success, and
  /// some error codes refund the diamonds.
  /// </summary>
  public void SalvageArtifact(ArtifactID artifactID, Action onSuccess = null, Action<string> onFail = null)
  {
    ArtifactInfo artifact = GetArtifactInfo(artifactID);
    if ((artifact == null) || !artifact.isUnlocked)
    {
      if (onFail != null) onFail(string.Empty);
      return;
    }

    var diamondCost = GetSalvageCost(artifactID);
    // The diamond cost is computed before the call and reused for refunds, so a later change in
    // the unlocked count does not alter the refunded amount.
    if (!PlayerModel.instance.CheckEnoughDiamondsThenSpend(diamondCost, DiamondTransactionType.Server, PurchaseType.SalvageArtifact, artifactID.GetEnumString()))
    {
      if (onFail != null) onFail(string.Empty);
      return;
    }
    int blockerID = ScreenBlocker.Add(30f, true);
    ServerAPI.ArtifactSalvage(artifactID.GetEnumString(), (result) =>
    {
      ScreenBlocker.Remove(blockerID);
      if (result.IsSuccess)
      {
        //Sync Diamonds and add relics
        double relicsReceived = result.GetValueOrDefault("salvage_relics_received", 0d);
        PlayerModel.instance.SyncDiamondsToServer(result, false);
        PlayerModel.instance.SyncRelics(result.GetData(), false);

        //Remove artifact from player's inventory (reset)
        artifact.ResetArtifact();
        artifact.RefreshInfo();

        RemoveBonus(artifact);
        allUnlockedArtifactInfos.Remove(artifact);

        RefreshNextArtifactCost();
        AccountModel.instance.playerProfileDataCacheInvalid = true;

        if (artifactSalvagedDelegate != null) artifactSalvagedDelegate(artifact);
        if (onSuccess != null) onSuccess();
      }
      else
      {
        SyncArtifactList();
        // cannot salvage artifact
        if (result.ErrorCode.Contains("406"))
        {
          NotificationModel.instance.ShowNotification(LocalizationModel.GetLocalizedString("<sprite=\"textSprites\" index=23> UNABLE_TO_SALVAGE_ARTIFACT"), 5f);
          PlayerModel.instance.RefundDiamondSpentServer(diamondCost);
        }
        // not enough diamonds
        else if (result.ErrorCode.Contains("409"))
        {
          NotificationModel.instance.ShowNotification(LocalizationModel.GetLocalizedString("<sprite=\"textSprites\" index=0> NOT_ENOUGH_DIAMONDS"), 5f);
          PlayerModel.instance.RefundDiamondSpentServer(diamondCost);
        }
        else
        {
          //Something went horribly wrong. Show generic alert message and resync the player
            PanelModel.instance.CreateAlertPanel("ERROR", LocalizationModel.GetLocalizedString("UNABLE_TO_SALVAGE_ARTIFACT") + " (" + result.ErrorCode + ")");
          // Other errors trigger a full player resync instead of a refund.
          AccountModel.instance.SyncPlayer();
        }
        if (onFail != null) onFail(result.ErrorCode);
      }
    });
  }
  /// <summary>
  /// Adds both entries for every artifact above level 0, then recomputes the combined entry once.
  /// LoadFromServer pairs it with RemoveAllArtifactBonuses.
  /// </summary>
  public void ApplyAllArtifactBonuses()
  {
    foreach (ArtifactInfo artifactInfo in allArtifactInfos.Values)
    {
      if (artifactInfo.level > 0)
      {
        BonusModel.instance.ModifyBonus(artifactInfo.bonusType, artifactInfo.totalEffectBonus, artifactInfo.effectBonusID);
        BonusModel.instance.ModifyBonus(BonusType.ArtifactDamage, artifactInfo.totalDamageBonus, artifactInfo.damageBonusID);
      }
    }
    BonusModel.instance.ModifyBonus(BonusType.AllDamage, BonusModel.instance.GetBonus(BonusType.HSArtifactDamage) * BonusModel.instance.GetBonus(BonusType.ArtifactDamage), ALL_ARTIFACT_DAMAGE_BONUS_ID);
  }
  public void RemoveAllArtifactBonuses()
  {
    foreach (ArtifactInfo artifactInfo in allArtifactInfos.Values)
    {
      BonusModel.instance.RemoveBonus(artifactInfo.effectBonusID);
    }
    // ArtifactDamage is cleared as a whole instead of by each artifact's damage ID.
    BonusModel.instance.ResetBonus(BonusType.ArtifactDamage);
    BonusModel.instance.RemoveBonus(ALL_ARTIFACT_DAMAGE_BONUS_ID);
  }
  /// <summary>
  /// The combined AllDamage entry must come last because it reads the ArtifactDamage total that the
  /// line before it updates.
  /// </summary>
  private void AddBonus(ArtifactInfo artifactInfo)
  {
    BonusModel.instance.ModifyBonus(artifactInfo.bonusType, artifactInfo.totalEffectBonus, artifactInfo.effectBonusID);
    BonusModel.instance.ModifyBonus(BonusType.ArtifactDamage, artifactInfo.totalDamageBonus, artifactInfo.damageBonusID);
    BonusModel.instance.ModifyBonus(BonusType.AllDamage, BonusModel.instance.GetBonus(BonusType.HSArtifactDamage) * BonusModel.instance.GetBonus(BonusType.ArtifactDamage), ALL_ARTIFACT_DAMAGE_BONUS_ID);
  }
  /// <summary>
  /// Removes both of this artifact's entries, then rebuilds the combined entry from what remains.
  /// </summary>
  private void RemoveBonus(ArtifactInfo artifactInfo)
  {
    BonusModel.instance.RemoveBonus(artifactInfo.effectBonusID);
    BonusModel.instance.RemoveBonus(artifactInfo.damageBonusID);
    BonusModel.instance.ModifyBonus(BonusType.AllDamage, BonusModel.instance.GetBonus(BonusType.HSArtifactDamage) * BonusModel.instance.GetBonus(BonusType.ArtifactDamage), ALL_ARTIFACT_DAMAGE_BONUS_ID);
  }
  /// <summary>
  /// Reads the ArtifactDamage part of the combined entry's key.
  /// </summary>
  public double GetAllArtifactDamage()
  {
    return BonusModel.instance.GetBonus(ALL_ARTIFACT_DAMAGE_BONUS_ID, BonusType.ArtifactDamage);
  }
}

/// <summary>
/// One table row as read by ParseArtifactInfoDoc; any cell that failed to read stays zero.
/// </summary>
public struct ParsedArtifactInfo
{
  public ArtifactID artifactID;
  public int maxLevel;
  public BonusType bonusType;
  public double effectPerLevel;
  public double damageBonus;
  public double costCoef;
  public double costExpo;
  /// <summary>
  /// Builds a single-line, space-separated list of every field for logging.
  /// </summary>
  public override string ToString()
  {
    string info = string.Empty;
    info += " ID: " + artifactID;
    info += " MaxLevel: " + maxLevel;
    info += " BonusType: " + bonusType;
    info += " EffectPerLevel: " + effectPerLevel;
    info += " DamageBonus: " + damageBonus;
    info += " CostCoef: " + costCoef;
    info += " CostExpo: " + costExpo;
    return info;
  }
}
