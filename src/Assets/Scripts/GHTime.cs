/*
 * Keeps the game's clock on a static singleton. Each frame adds scaled frame time to active play
 * time and raises maxDateTime, the highest UTC reading seen so far. A server reply sets an offset
 * that corrects local time. On each return to the foreground, listeners get the seconds spent in
 * the background and a throttled server sync is requested. GetPenaltyTime reports how far the
 * device clock now lags behind maxDateTime. All state is static, so every member shares one set of
 * values, saved through the global save dictionary and partly through the server save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GHTime : Singleton<GHTime>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave
{
    static TimeSpan serverOffset = TimeSpan.Zero;
    static DateTime lastSyncedTime = DateTime.MinValue;
    static DateTime lastSyncAttempt = DateTime.MinValue;
    /// <summary>
    /// High-water mark of DateTime.UtcNow. UpdateMaxDateTime only raises it, but a server sync or a
    /// server force reset can lower it.
    /// </summary>
    static DateTime maxDateTime = DateTime.MinValue;
    /// <summary>
    /// Set in LoadFromSaveDict. Until then it is MinValue, so realtimeSinceStartup is meaningless
    /// before a load.
    /// </summary>
    static DateTime startDateTime = DateTime.MinValue;
    static DateTime lastInactiveTime = DateTime.MinValue;

    static DateTime gameInstallDate = DateTime.MinValue;

    #region public
    public Action<DateTime> ServerTimeSyncedDelegate;
    public Action<float> InactiveElapsedTime;
    #endregion

    #region properties
    public static float time { get { return Time.time; } }
    public static float deltaTime { get { return Time.deltaTime; } }
    /// <summary>
    /// Measured between two stored values rather than from the live clock, so it cannot go backward
    /// if the device clock is set back. Example: start 10:00:00 and max 10:05:00 give 300.
    /// </summary>
    public static float realtimeSinceStartup { get { return (float)(maxDateTime - startDateTime).TotalSeconds; } }

    /// <summary>
    /// The Good Server Time
    /// </summary>
    /// <value>The current time.</value>
    public static DateTime currentTime { get { return DateTime.Now + serverOffset; } }
    public static DateTime currentTimeUTC { get { return DateTime.UtcNow + serverOffset; } }

    public static bool isTimeSyncedToServer { get { return lastSyncedTime != DateTime.MinValue; } }
    /// <summary>
    /// If no sync has ever happened, lastSyncedTime is MinValue and this span is huge.
    /// </summary>
    public static TimeSpan timeSinceLastSync { get { return DateTime.UtcNow - lastSyncedTime; } }

    /// <summary>
    /// Total time this game installation has been running in SECONDS
    /// </summary>
    /// <value>The total game time sec.</value>
    /// <remarks> Time is updated automatically in Update. Time is saved and loaded from world save</remarks>
    public static double totalActiveGameTime { get; private set; }
    public static double totalInactiveGameTime { get { return totalGameTime - totalActiveGameTime; } }
    /// <summary>
    /// Seconds since install on the server-corrected UTC clock. Inactive time is whatever part of
    /// this span was not counted by Update.
    /// </summary>
    public static double totalGameTime { get { return (currentTimeUTC - gameInstallDate).TotalSeconds; } }
    #endregion

    #region Start

    void Awake()
    {
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
    }

    void OnDestroy()
    {
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
    }

    /// <summary>
    /// Raises the apply pause event.
    /// </summary>
    /// <param name="paused">status of application, true if pasued.</param>
    /// <remarks> Event handles both time referenced here and Time.timeScale in the GameController.</remarks> 
    void OnApplicationPause(bool paused)
    {
        // Pause events before the game has loaded are ignored; GameLoadedHandler performs the
        // first foreground step instead.
        if (GameController.isGameLoaded)
        {
            if (!paused)
            {
                OnEnterForegroundAction();
            }
            else
            {
                OnEnterBackgroundAction();
            }
        }

    }
    #endregion

    // Update is called once per frame
    void Update()
    {
        // Time.deltaTime is scaled by Time.timeScale, so a zero time scale adds nothing here.
        totalActiveGameTime += deltaTime;
        UpdateMaxDateTime();
    }

    void GameLoadedHandler()
    {
        OnEnterForegroundAction();
    }

    void OnEnterForegroundAction()
    {
        // The maximum must be raised first so the broadcast elapsed time reaches the present
        // moment.
        UpdateMaxDateTime();
        BroadcastInactiveElapsedTime();
        SyncServerTime();
    }

    void OnEnterBackgroundAction()
    {
        UpdateMaxDateTime();
        lastInactiveTime = maxDateTime;
    }

    void UpdateMaxDateTime()
    {
        // Only moves forward. A device clock set back leaves the old maximum in place, and
        // GetPenaltyTime measures that gap.
        if (DateTime.UtcNow > maxDateTime)
        {
            maxDateTime = DateTime.UtcNow;
        }
    }

    public void IAPResetMaxDateTime()
    {
        UpdateMaxDateTime();
    }

    public static TimeSpan GetPenaltyTime()
    {
        // Example: max 12:00 and device now 11:30 give 30 minutes. A clock at or past the max
        // gives zero.
        TimeSpan timeDiff = maxDateTime - DateTime.UtcNow;
        if (timeDiff < TimeSpan.Zero)
        {
            timeDiff = TimeSpan.Zero;
        }
        return timeDiff;
    }

    void BroadcastInactiveElapsedTime()
    {
        // Example: went to the background at 09:00 and came back at 09:10, so 600 seconds are
        // broadcast. Negative spans are clamped to zero.
        float inactiveElapsedTime = (float)(maxDateTime - lastInactiveTime).TotalSeconds;
        if (inactiveElapsedTime < 0f)
        {
            inactiveElapsedTime = 0f;
        }
        if (InactiveElapsedTime != null)
        {
            InactiveElapsedTime(inactiveElapsedTime);
        }
    }

    public void SyncServerTime(bool forceSync = false, Action<DateTime> successAction = null, Action failAction = null)
    {
        // Runs when forced or when at least the configured minutes separate the last sync from
        // now. Math.Abs also triggers a sync when lastSyncedTime lies in the future.
        if (forceSync || Math.Abs((lastSyncedTime - DateTime.UtcNow).TotalMinutes) >= ServerVarsModel.minutesToSyncServerTime)
        {
            DateTime syncStartTime = DateTime.UtcNow;

            ServerAPI.ServerTime((response) =>
                {
                    if (response.IsSuccess && response.ContainsKey("server_time"))
                    {
                        DateTime serverTime = response.GetValueOrDefault<DateTime>("server_time");

                        // Full round-trip duration. Half of it is later used as the one-way delay
                        // estimate.
                        TimeSpan syncRequestTime = DateTime.UtcNow - syncStartTime;

                        // A response that took at or above the threshold is treated as a failure
                        // and changes no state.
                        if (Math.Abs(syncRequestTime.TotalSeconds) >= ServerVarsModel.secondsToRejectTimeSync)
                        {
                            if (failAction != null)
                            {
                                failAction();
                            }
                        }
                        else if (Math.Abs((DateTime.UtcNow - serverTime).TotalDays) > ServerVarsModel.maxDateOffset)
                        {
                            // The device clock differs from the server by more than the allowed
                            // days, so a panel that cannot be closed is shown and nothing is
                            // updated.
                            var panel = Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "TIME_OFF_MESSAGE");
                            panel.MakePanelNotClosable();
                            if (failAction != null)
                            {
                                failAction();
                            }
                        }
                        else
                        {
                            // Caps the high-water mark at server time plus
                            // inactiveGoldMinSyncDays. Example: max five days past server time
                            // with a limit of two becomes server time plus two days.
                            if ((maxDateTime - serverTime).TotalDays > ServerVarsModel.inactiveGoldMinSyncDays)
                            {
                                maxDateTime = serverTime.AddDays(ServerVarsModel.inactiveGoldMinSyncDays);
                            }

                            // Example: server 10:00:05, local now 10:00:03, round trip 2 s, so the
                            // offset is 2 s − 1 s = 1 s.
                            serverOffset = serverTime - DateTime.UtcNow - TimeSpan.FromMilliseconds(syncRequestTime.TotalMilliseconds / 2.0);

                            lastSyncedTime = DateTime.UtcNow;

                            if (ServerTimeSyncedDelegate != null)
                            {
                                ServerTimeSyncedDelegate(serverTime);
                            }

                            if (successAction != null)
                            {
                                successAction(serverTime);
                            }
                        }
                    }
                    else
                    {
                        // Reached when the request failed or the reply lacks server_time.
                        if (failAction != null)
                        {
                            failAction();
                        }
                    }
                });
        }
    }

    void RetrySyncTime()
    {
        // Schedules a sync one second later, at most once per 60 seconds.
        if ((DateTime.UtcNow - lastSyncAttempt).TotalSeconds > 60)
        {
            lastSyncAttempt = DateTime.UtcNow;
            Invoke("SyncServerTime", 1f);
        }
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict["serverOffset"] = serverOffset;
        saveDict["totalActiveGameTime"] = totalActiveGameTime;
        saveDict["maxDateTime"] = maxDateTime;
        saveDict["lastInactiveTime"] = maxDateTime; // not a bug. we don't want to play back the inactive time when we come back but we will just save the maxDateTime as the current time now otherwise there will be double penalite.
        saveDict["lastSyncedTime"] = lastSyncedTime;
        saveDict["gameInstallDate"] = gameInstallDate;
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        serverOffset = saveDict.GetValueOrDefault<TimeSpan>("serverOffset", TimeSpan.Zero);
        totalActiveGameTime = saveDict.GetValueOrDefault<double>("totalActiveGameTime", 0);
        // A missing key falls back to the current UTC time, which gives no penalty on first run.
        maxDateTime = saveDict.GetValueOrDefault<DateTime>("maxDateTime", DateTime.UtcNow);
        lastInactiveTime = saveDict.GetValueOrDefault<DateTime>("lastInactiveTime", maxDateTime);
        lastSyncedTime = saveDict.GetValueOrDefault<DateTime>("lastSyncedTime", DateTime.UtcNow);
        gameInstallDate = saveDict.GetValueOrDefault<DateTime>("gameInstallDate", DateTime.UtcNow);
        // The start becomes the later of now and the saved maximum, and maxDateTime is raised to
        // match. If the clock went back, realtimeSinceStartup therefore starts at zero and grows
        // only once real time passes the old maximum.
        startDateTime = DateTime.UtcNow;
        if (maxDateTime > startDateTime)
        {
            startDateTime = maxDateTime;
        }
        else
        {
            maxDateTime = startDateTime;
        }
    }

    public void SaveToServer(Dictionary<string, object> saveDict)
    {
        // Only the install date and the active play time are kept server-side.
        saveDict["installDate"] = gameInstallDate;
        saveDict["gameTime"] = totalActiveGameTime;
    }

    public void LoadFromServer(Dictionary<string, object> saveDict)
    {
        // Missing keys keep the current in-memory values.
        gameInstallDate = GHTool.GetValueOrDefault<DateTime>("installDate", saveDict, gameInstallDate);
        totalActiveGameTime = GHTool.GetValueOrDefault<double>("gameTime", saveDict, totalActiveGameTime);
    }

    public void SyncToServer(Dictionary<string, object> saveDict)
    {
        // A server flag resets the high-water mark to now, which clears any penalty left by a
        // device clock that had run ahead.
        if (GHTool.GetValueOrDefault<bool>("force_reset_time", saveDict, false))
        {
            maxDateTime = DateTime.UtcNow;
        }
    }
}
