/*
 * Keeps the game's list of news and clan announcements, pulls new ones from the server, and tracks
 * which items the player has seen, dismissed or collected rewards from. Server replies pass
 * through AnnouncementUpdate, which adds items, sorts them newest first, trims each tab and
 * recounts unread items for listeners. Refreshes come from account sync, clan changes, a timer
 * re-armed to five minutes after each reply that carries an announcements key, and an optional
 * pull before the panel opens. News items are tracked by timestamp against lastSeenTime and clan
 * items by ID against lastSeenID. All lists and markers are written to a save dictionary and
 * merged back from it, locally or nested under one server key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using System.Collections;

/// <summary>
/// A singleton component, so Invoke, CancelInvoke and StartCoroutine here run on its own GameObject
/// and stop if it is disabled or destroyed.
/// </summary>
public class AnnouncementModel : Singleton<AnnouncementModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave
{
    /// <summary>
    /// Raised at the end of LoadFromSaveDict after saved state has been merged in.
    /// </summary>
    public Action UpdatedAnnouncementDelegate;
    /// <summary>
    /// Raised by UpdateNewAnnouncementCount with the combined unread count of both tabs.
    /// </summary>
    public Action<int> UpdatedNewAnnouncementCountDelegate;

    // Properties Start

    public List<AnnouncementInfo> allAnnoucements { get; private set; }

    /// <summary>
    /// IDs of news items the player dismissed; they still sit in allAnnoucements but are excluded
    /// from the unread count, and an ID is dropped when its item is trimmed away.
    /// </summary>
    public List<int> allNewsRemove { get; private set; }

    /// <summary>
    /// IDs of dismissed clan items, handled the same way as allNewsRemove.
    /// </summary>
    public List<int> allClanRemove { get; private set; }

    /// <summary>
    /// IDs of news items whose reward is recorded as collected, so CollectAnnouncementReward does
    /// not ask the server again.
    /// </summary>
    public List<int> allNewsCollected { get; private set; }

    /// <summary>
    /// Names claimed through SavingFile and released through DoneSavingFile; a name can be claimed
    /// only once at a time.
    /// </summary>
    public List<string> currentlySavingURL { get; private set; }

    /// <summary>
    /// Set to the current UTC time, not the item's timestamp, whenever a news item arrives, and
    /// sent to the server as the starting point of the next request.
    /// </summary>
    public DateTime lastGotTime { get; private set; } // The most recent last time you got a news tab

    public DateTime lastSeenTime { get; private set; } // The most recent last time you saw a news tab thing

    /// <summary>
    /// Takes the ID of the last clan item in the server reply's order, and is sent back on the next
    /// request.
    /// </summary>
    public int lastGotID { get; private set; } // The most recent clan announcement ID you got from the server

    public int lastSeenID { get; private set; } // The most recent clan announcement ID that was seen

    /// <summary>
    /// Cached sum of both tabs' unread counts, refreshed only by UpdateNewAnnouncementCount.
    /// </summary>
    public int newAnnouncementsCount { get; private set; }

    /// <summary>
    /// Never set in Awake, so it starts at default(DateTime); the first UpdatePullTime(false) then
    /// finds the delay at or below zero and pulls at once.
    /// </summary>
    public DateTime nextServerPull { get; private set; }

    // Properties End

    private bool pullOnNextOpen;
    /// <summary>
    /// Defaults to the News tab in Awake; nothing else in this class reads or changes it.
    /// </summary>
    public AnnouncementTab savedTab;

    /// <summary>
    /// Markers start at DateTime.MinValue and 0, so before any load every news item counts as
    /// unread and any clan ID above 0 does too.
    /// </summary>
    private void Awake()
    {
        savedTab = AnnouncementTab.News;
        lastGotTime = DateTime.MinValue;
        lastSeenTime = lastGotTime;
        lastGotID = 0;
        lastSeenID = lastGotID;
        allAnnoucements = new List<AnnouncementInfo>();
        allNewsRemove = new List<int>();
        allClanRemove = new List<int>();
        allNewsCollected = new List<int>();
        currentlySavingURL = new List<string>();

        // A clan change either clears clan items or forces an immediate pull, through
        // UpdateClanHandler.
        Singleton<ClanModel>.instance.ClanChangedDelegate += UpdateClanHandler;
        // Initialize runs on every account sync, not just once.
        Singleton<AccountModel>.instance.accountSyncedDelegate += Initialize;
    }

    public void Initialize()
    {
        // lastGotTime still at MinValue means no news item has been received or loaded, so the
        // image folder is wiped before images are fetched again.
        if (lastGotTime == DateTime.MinValue)
        {
            if (Directory.Exists(Application.persistentDataPath + "/Announcement_Images"))
            {
                Directory.Delete(Application.persistentDataPath + "/Announcement_Images",true);
            }
        }
        ServerAPI.AnnouncementUpdate(lastGotTime, lastGotID, delegate(ServerResponse result)
        {
            if (result.IsSuccess)
            {
                AnnouncementUpdate(result);
            }
        });

        if (lastGotTime == DateTime.MinValue)
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/Announcement_Images");

            // Holds URLs already queued so two announcements that share an image start only one
            // download.
            List<string> list = new List<string>();
            foreach (AnnouncementInfo info in allAnnoucements)
            {
                string imageUrl = info.imageID;
                if (imageUrl != string.Empty && !list.Contains(imageUrl))
                {
                    list.Add(imageUrl);
                    // Starts the InitLoad coroutine by name, so renaming InitLoad breaks this call
                    // without a compile error.
                    StartCoroutine("InitLoad", imageUrl);
                }
            }
        }
    }

    public void OnEnabled()
    {
        // Passing false keeps the stored nextServerPull, so a pull that came due while disabled
        // runs right away and a pending one is rescheduled for the time left.
        UpdatePullTime(false);
    }

    // Sorts the annoucements to sort properly amongst mixed lists

    public void SortAnnouncements()
    {
        // Negating CompareTo makes the order descending, so newer items come first; an item from
        // ten minutes ago sorts before one from yesterday. The trimming loops depend on this,
        // since they remove from the end of the list.
        allAnnoucements.Sort(delegate (AnnouncementInfo a1, AnnouncementInfo a2) { return -1 * a1.timeStamp.CompareTo(a2.timeStamp); });
    }

    // Removes an announcement so it is no longer in the news tab

    public void RemoveAnnouncement(int iAnnouncement, AnnouncementCategory iCategory)
    {
        // Any category other than News or Clan maps to the News list, so its ID goes into
        // allNewsRemove.
        AnnouncementListType listType = GetAnnouncementListType(iCategory);

        if (listType == AnnouncementListType.News)
        {
            if (!allNewsRemove.Contains(iAnnouncement))
            {
                allNewsRemove.Add(iAnnouncement);	
            }
        }
        else if (listType == AnnouncementListType.Clan)
        {
			if (!allClanRemove.Contains(iAnnouncement)) {
				allClanRemove.Add (iAnnouncement);	
			}
        }
    }

    // Removes all news items that are at least 30 days old
    // Also removes the oldest news items beyond 50 news announcements

    private void CleanUpNewsTab()
    {
        // Both passes use the same clock as AnnouncementUpdate, which skips items stamped after
        // it.
        DateTime currentTime = GHTime.currentTimeUTC;
        TimeSpan expireTime = new TimeSpan(30, 0, 0, 0); // 30 Days

        // Iterates a copy because items are removed from allAnnoucements inside the loop.
        AnnouncementInfo[] announcementsArray = allAnnoucements.ToArray();
        foreach (AnnouncementInfo info in announcementsArray)
        {
            if (GetAnnouncementListType(info.category) == AnnouncementListType.News)
            {
                if (currentTime - info.timeStamp >= expireTime)
                {
                    string imgUrl = info.imageID;
                    if (allNewsRemove.Contains(info.announcementID))
                    {
                        allNewsRemove.Remove(info.announcementID);
                    }
                    if (allAnnoucements.Contains(info))
                    {
                        allAnnoucements.Remove(info);
                    }
                    // The boolean result is not used here.
                    IsUrlUsed(imgUrl);
                }
            }
        }

        // With 53 news items left after the age pass, tooManyNews is 3, and the loop below removes
        // the last three news items, which after sorting are the oldest.
        int tooManyNews = GetTabAnnouncementCount(AnnouncementTab.News) - 50;
        // Walks backwards so RemoveAt does not shift entries that have not been visited yet; clan
        // items are stepped over and do not count toward the quota.
        for (int i = allAnnoucements.Count - 1; tooManyNews > 0 && i >= 0; --i)
        {
            if (GetAnnouncementListType(allAnnoucements[i].category) == AnnouncementListType.News)
            {
                string imgUrl = allAnnoucements[i].imageID;
                if (allNewsRemove.Contains(allAnnoucements[i].announcementID))
                {
                    allNewsRemove.Remove(allAnnoucements[i].announcementID);
                }
                allAnnoucements.RemoveAt(i);
                IsUrlUsed(imgUrl);
                --tooManyNews;
            }
        }
    }

    // Removes all clan items if you're not in a clan 
    // Removes all clan items that are 30 days old
    // Removes the oldest clan items beyond 50 clan announcements

    public void CleanUpClanTab()
    {
        // Without a clan every clan item and every dismissed clan ID is dropped, whatever its age.
        if (Singleton<ClanModel>.instance.myClan == null)
        {
            AnnouncementInfo[] announcementsArray = allAnnoucements.ToArray();
            foreach (AnnouncementInfo info in announcementsArray)
            {
                if (GetAnnouncementListType(info.category) == AnnouncementListType.Clan)
                {
                    if (allClanRemove.Contains(info.announcementID))
                    {
                        allClanRemove.Remove(info.announcementID);
                    }
                    if (allAnnoucements.Contains(info))
                    {
                        allAnnoucements.Remove(info);
                    }
                }
            }
        }
        else
        {
            DateTime currentTime = GHTime.currentTimeUTC;
            TimeSpan expireTime = new TimeSpan(30, 0, 0, 0); // 30 Days

            AnnouncementInfo[] announcementsArray = allAnnoucements.ToArray();
            foreach (AnnouncementInfo info in announcementsArray)
            {
                if (GetAnnouncementListType(info.category) == AnnouncementListType.Clan)
                {
                    if (currentTime - info.timeStamp >= expireTime)
                    {
                        if (allClanRemove.Contains(info.announcementID))
                        {
                            allClanRemove.Remove(info.announcementID);
                        }
                        if (allAnnoucements.Contains(info))
                        {
                            allAnnoucements.Remove(info);
                        }
                    }
                }
            }

            // Clan items map to the Clan tab, so this tab count equals GetClanAnnouncementCount;
            // with 60 clan items the last 10 clan entries, the oldest, are removed.
            int tooManyClan = GetTabAnnouncementCount(AnnouncementTab.Clan) - 50;
            for (int i = allAnnoucements.Count - 1; tooManyClan > 0 && i >= 0; --i)
            {
                if (GetAnnouncementListType(allAnnoucements[i].category) == AnnouncementListType.Clan)
                {
                    if (allClanRemove.Contains(allAnnoucements[i].announcementID))
                    {
                        allClanRemove.Remove(allAnnoucements[i].announcementID);
                    }
                    allAnnoucements.RemoveAt(i);
                    --tooManyClan;
                }
            }
        }
    }

    /// <summary>
    /// News items count when their timestamp is at or after lastSeenTime, clan items when their ID
    /// is above lastSeenID; dismissed IDs never count. With lastSeenID 12, clan IDs 11, 13 and 14,
    /// and 14 dismissed, the clan result is 1.
    /// </summary>
    public int GetNewAnnouncementCount(AnnouncementTab iTab)
    {
        int newCount = 0;
        foreach (AnnouncementInfo item in allAnnoucements)
        {
            if (iTab == GetAnnouncementTab(item.category))
            {
                AnnouncementListType listType = GetAnnouncementListType(item.category);
                if (listType == AnnouncementListType.News)
                {
                    if (item.timeStamp >= lastSeenTime && !allNewsRemove.Contains(item.announcementID))
                    {
                        newCount++;
                    }
                }
                else if (listType == AnnouncementListType.Clan)
                {
                    if (item.announcementID > lastSeenID && !allClanRemove.Contains(item.announcementID))
                    {
                        newCount++;
                    }
                }
            }
        }

        return newCount;
    }

    /// <summary>
    /// Counts by tab, so a category other than News or Clan is counted under News.
    /// </summary>
    public int GetTabAnnouncementCount(AnnouncementTab iTab)
    {
        int count = 0;

        foreach (AnnouncementInfo item in allAnnoucements)
        {
            if (iTab == GetAnnouncementTab(item.category))
            {
                count++;
            }
        }

        return count;
    }

    public int GetClanAnnouncementCount()
    {
        int count = 0;

        foreach (AnnouncementInfo item in allAnnoucements)
        {
            AnnouncementListType listType = GetAnnouncementListType(item.category);
            if (listType == AnnouncementListType.Clan)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Rebuilds the cached total from scratch rather than adjusting it, then notifies the listener
    /// if one is attached.
    /// </summary>
    public void UpdateNewAnnouncementCount()
    {
        newAnnouncementsCount = 0;
        newAnnouncementsCount += GetNewAnnouncementCount(AnnouncementTab.News);
        newAnnouncementsCount += GetNewAnnouncementCount(AnnouncementTab.Clan);
        if (UpdatedNewAnnouncementCountDelegate != null)
        {
            UpdatedNewAnnouncementCountDelegate(newAnnouncementsCount);
        }
    }

    /// <summary>
    /// When a pull was requested, this call only starts the request and returns null; a successful
    /// reply reaches AnnouncementUpdate with iOpenPanel set, which calls back here with the flag
    /// cleared and builds the panel then. A failed reply opens no panel.
    /// </summary>
    public AnnouncementPanelScript CreateAnnouncementPanel()
    {
		if (pullOnNextOpen) {
			pullOnNextOpen = false;
			ServerAPI.AnnouncementUpdate(lastGotTime, lastGotID, delegate(ServerResponse result) {
				if (result.IsSuccess) {
					AnnouncementUpdate(result, true);
				}
			});
			return null;
		}

        // create panel
        GameObject panelObj = Singleton<PanelModel>.instance.CreatePanel(Resources.Load("Prefabs/AnnouncementPanel") as GameObject);

        // Returns null if the prefab did not produce an object or the object lacks an
        // AnnouncementPanelScript.
        if (panelObj != null)
        {
            AnnouncementPanelScript panel = panelObj.GetComponent<AnnouncementPanelScript>();
            if (panel != null)
            {
                panel.InitPanel();
                return panel;
            }
        }

        return null;
    }

    /// <summary>
    /// A reply without the announcements key still sorts, trims and recounts, but does not re-arm
    /// the five-minute timer.
    /// </summary>
    public void AnnouncementUpdate(ServerResponse result, bool iOpenPanel = false)
    {
        if (result.GetData().ContainsKey("announcements"))
        {
            // get each announcement in the array
            List<ServerResponse> announcements = result.GetServerResponseList("announcements");

            if (announcements != null)
            {
                foreach (ServerResponse announcement in announcements)
                {
                    // get announcement data
                    DateTime timeStamp = announcement.GetValueOrDefault<DateTime>("Timestamp", DateTime.MinValue);
                    // Checks if the announcement is from the future
                    if (timeStamp > GHTime.currentTimeUTC)
                    {
                        continue;
                    }

                    int announcementID = announcement.GetValueOrDefault<int>("AnnouncementID", -1);
                    AnnouncementCategory category = announcement.GetValueOrDefault<AnnouncementCategory>("AnnouncementCategory", AnnouncementCategory.None);
                    string title = announcement.GetValueOrDefault<string>("Title", string.Empty);
                    string description = announcement.GetValueOrDefault<string>("Description", string.Empty);
                    string imageID = announcement.GetValueOrDefault<string>("Image", string.Empty);
                    RewardID reward = RewardID.None;
                    float rewardAmount = 0f;
                    string rewardData = announcement.GetValueOrDefault<string>("Reward", string.Empty);

                    if (rewardData != string.Empty)
                    {
                        // The reward text is split at the first colon: for "A:2.5" the part "A"
                        // goes to GetEnum and 2.5 becomes the amount, parsed with the invariant
                        // culture so a dot is always the decimal mark. Text without a colon leaves
                        // no reward and an amount of 0.
                        int index = rewardData.IndexOf(":");
                        if (index >= 0)
                        {
                            reward = GHTool.GetEnum<RewardID>(rewardData.Substring(0, index));
                            rewardAmount = float.Parse(rewardData.Substring(index + 1), System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }

                    // Clan posts get a built title: the poster's name, a space, then the sprite
                    // for their role, which defaults to Member when the role is missing.
                    if (category == AnnouncementCategory.Clan)
                    {
                        ClanRole clanRole = announcement.GetValueOrDefault<ClanRole>("Role", ClanRole.Member);
                        string name = announcement.GetValueOrDefault<string>("Name", string.Empty);
                        string clanRoleSprite = ClanModel.GetClanRoleSprite(clanRole);
                        title = name + " " + clanRoleSprite;
                    }

                    AnnouncementInfo newInfo = new AnnouncementInfo(announcementID, timeStamp, category, title, description, imageID, reward, rewardAmount);
                    // add to announcements
                    if (!allAnnoucements.Contains(newInfo))
                    {
                        allAnnoucements.Add(newInfo);
                    }
                    AnnouncementListType listType = GetAnnouncementListType(newInfo.category);
                    if (listType == AnnouncementListType.News)
                    {
                        lastGotTime = GHTime.currentTimeUTC;
                    }
                    else if (listType == AnnouncementListType.Clan)
                    {
                        lastGotID = newInfo.announcementID;
                    }
                }
            }

            // Re-arms the timer so the next automatic pull comes five minutes after this reply.
            UpdatePullTime(true);
        }

        // Sorting must come before the clean-ups because their trimming loops remove from the end
        // of the list, and the count is taken only after trimming.
        SortAnnouncements(); 
        CleanUpNewsTab();
        CleanUpClanTab();
        UpdateNewAnnouncementCount();

        // When unread news exists, the localization update finishes before the panel opens, so
        // opening waits for that callback.
        if (GetNewAnnouncementCount(AnnouncementTab.News) > 0)
        {
            InfoDocsUpdater.UpdateLocalizationUpdate(delegate()
            {
                Singleton<LocalizationModel>.instance.ParseUpdateLocalizationInfoDoc();
                if (iOpenPanel)
                {
                    CreateAnnouncementPanel();
                }
            });
        }
        else if (iOpenPanel)
        {
            CreateAnnouncementPanel();
        }
    }

    /*** Persistence Code Start ***/
    public void SaveToSaveDict(SaveDict<ISavableGlobal> writeToThis)
    {
        // Each item writes its own dictionary; the ID lists are copied into List<object> so they
        // store as plain objects.
        List<Dictionary<string, object>> announcementList = new List<Dictionary<string, object>>();
        for (int i = 0; i < allAnnoucements.Count; ++i)
        {
            announcementList.Add(allAnnoucements[i].GetSaveDict());
        }
        writeToThis["allAnnouncement"] = announcementList;

        List<object> removeList = new List<object>();
        for (int i = 0; i < allNewsRemove.Count; ++i)
        {
            removeList.Add(allNewsRemove[i]);
        }
        writeToThis["allNewsRemove"] = removeList;

        List<object> clanRemoveList = new List<object>();
        for (int i = 0; i < allClanRemove.Count; ++i)
        {
            clanRemoveList.Add(allClanRemove[i]);
        }
        writeToThis["allClanRemove"] = clanRemoveList;

        List<object> newsCollectedList = new List<object>();
        for (int i = 0; i < allNewsCollected.Count; ++i)
        {
            newsCollectedList.Add(allNewsCollected[i]);
        }
        writeToThis["allNewsCollected"] = newsCollectedList;

        writeToThis["lastGotTime"] = lastGotTime;
        writeToThis["lastSeenTime"] = lastSeenTime;
        writeToThis["lastGotID"] = lastGotID;
        writeToThis["lastSeenID"] = lastSeenID;
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> readFromThis)
    {
        if (readFromThis.ContainsKey("allAnnouncement"))
        {
            // Loading merges into the current lists and skips entries already present rather than
            // replacing them, so calling it twice does not create duplicates.
            List<Dictionary<string, object>> announcementList = readFromThis.GetValueOrDefault<List<Dictionary <string, object>>>("allAnnouncement");
            foreach (Dictionary<string, object> item in announcementList)
            {
                AnnouncementInfo newInfo = new AnnouncementInfo();
                newInfo.LoadSaveDict(item);
                if (!allAnnoucements.Contains(newInfo))
                {
                    allAnnoucements.Add(newInfo);
                }
            }
        }

        if (readFromThis.ContainsKey("allNewsRemove"))
        {
            List<object> removeList = readFromThis.GetValueOrDefault<List<object>>("allNewsRemove");
            foreach (object item in removeList)
            {
                // The unboxing cast needs each stored entry to be a boxed int; any other numeric
                // type throws here.
                int remove = (int)item;
                if (!allNewsRemove.Contains(remove))
                {
                    allNewsRemove.Add(remove);
                }
            }
        }

        if (readFromThis.ContainsKey("allClanRemove"))
        {
            List<object> clanRemoveList = readFromThis.GetValueOrDefault<List<object>>("allClanRemove");
            foreach (object item in clanRemoveList)
            {
                int remove = (int)item;
                if (!allClanRemove.Contains(remove))
                {
                    allClanRemove.Add(remove);
                }
            }
        }

        if (readFromThis.ContainsKey("allNewsCollected"))
        {
            List<object> newsCollectedList = readFromThis.GetValueOrDefault<List<object>>("allNewsCollected");
            foreach (object item in newsCollectedList)
            {
                int collected = (int)item;
                if (!allNewsCollected.Contains(collected))
                {
                    allNewsCollected.Add(collected);
                }
            }
        }

        // A marker is overwritten only when its key exists, so a save without it keeps the value
        // already in memory.
        if (readFromThis.ContainsKey("lastGotTime"))
        {
            lastGotTime = readFromThis.GetValueOrDefault<DateTime>("lastGotTime");
        }

        if (readFromThis.ContainsKey("lastSeenTime"))
        {
            lastSeenTime = readFromThis.GetValueOrDefault<DateTime>("lastSeenTime");
        }

        if (readFromThis.ContainsKey("lastGotID"))
        {
            lastGotID = readFromThis.GetValueOrDefault<int>("lastGotID");
        }

        if (readFromThis.ContainsKey("lastSeenID"))
        {
            lastSeenID = readFromThis.GetValueOrDefault<int>("lastSeenID");
        }

        if (UpdatedAnnouncementDelegate != null)
        {
            UpdatedAnnouncementDelegate();
        }
    }

    public void SaveToServer(Dictionary<string, object> saveDict)
    {
        // The whole local save dictionary is nested under the single key allAnnouncement, which
        // LoadFromServer reads back.
        SaveDict<ISavableGlobal> dict = new SaveDict<ISavableGlobal>();
        SaveToSaveDict(dict);
        saveDict["allAnnouncement"] = dict;
    }

    public void LoadFromServer(Dictionary<string, object> saveDict)
    {
        // Any exception is logged with its stack trace only, and whatever was merged before the
        // failure stays in memory.
        try
        {
            if (saveDict.ContainsKey("allAnnouncement"))
            {
                SaveDict<ISavableGlobal> dict = new SaveDict<ISavableGlobal>((Dictionary<string, object>)saveDict["allAnnouncement"]);
                LoadFromSaveDict(dict);
            }
        }
        catch (Exception e)
        {
            GHDebug.LogError(e.StackTrace);
        }
    }

    public void SyncToServer(Dictionary<string, object> data)
    {
        
    }
    /*** Persistence Code End ***/

    public void UpdatePullTime(bool iNewTime)
    {
        // Cancels any pending timed pull first, so at most one is ever queued.
        CancelInvoke("PullFromServer");

        if (iNewTime)
        {
            // Only a true argument pushes the next pull to five minutes from now; false reuses the
            // stored time.
            nextServerPull = GHTime.currentTimeUTC + new TimeSpan(0, 5, 0); // Every 5 minutes
        }

        float time = (float)(nextServerPull - GHTime.currentTimeUTC).TotalSeconds;
        if (time <= 0)
        {
            PullFromServer();
        }
        else
        {
            Invoke("PullFromServer", (float)(nextServerPull - GHTime.currentTimeUTC).TotalSeconds);
        }

    }

    public void PullFromServer()
    {
        // The request sends both markers, lastGotTime for news and lastGotID for clan items; the
        // reply is applied only when it succeeds.
        ServerAPI.AnnouncementUpdate(lastGotTime, lastGotID, delegate (ServerResponse result)
        {
            if (result.IsSuccess)
            {
                AnnouncementUpdate(result);
            }
        });
    }

    /// <summary>
    /// Reports whether any remaining announcement still points at the given image URL.
    /// </summary>
    public bool IsUrlUsed(string url)
    {
        for (int i = 0; i < allAnnoucements.Count; ++i)
        {
            if (allAnnoucements[i].imageID == url)
            {
                return true;
            }
        }

        return false;
    }

    IEnumerator InitLoad(string url)
    {
        // The local file name is the URL with every slash removed, so "a/b/c.png" is saved as
        // "abc.png" in the image folder.
        var file = url;
        while (file.Contains("/"))
        {
            var index = file.IndexOf("/");
            file = file.Remove(index, 1);
        }
        WWW www = new WWW(url);
        yield return www;
        // Bytes are written only when the request reports no error; a failed download leaves no
        // file.
        if (www.error == null || www.error == string.Empty)
        {
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath + "/Announcement_Images", file), www.bytes);
        }
    }

    /// <summary>
    /// Works as a claim: the first caller for a name gets true and adds it, later callers get false
    /// until DoneSavingFile releases it.
    /// </summary>
    public bool SavingFile(string file)
    {
        if (!currentlySavingURL.Contains(file))
        {
            currentlySavingURL.Add(file);
            return true;
        }
        return false;
    }

    public void DoneSavingFile(string file)
    {
        if (currentlySavingURL.Contains(file))
        {
            currentlySavingURL.Remove(file);
        }
    }

    /// <summary>
    /// Releases every claim at once, so any later SavingFile call succeeds again.
    /// </summary>
    public void ClearSavingURLs()
    {
        currentlySavingURL.Clear();
    }

    /// <summary>
    /// Starts from News, so any category other than Clan, including None, lands in the News tab.
    /// </summary>
    public AnnouncementTab GetAnnouncementTab(AnnouncementCategory iCategory)
    {
        AnnouncementTab tab = AnnouncementTab.News;

        switch (iCategory)
        {
            case AnnouncementCategory.News:
                tab = AnnouncementTab.News;
                break;
            case AnnouncementCategory.Clan:
                tab = AnnouncementTab.Clan;
                break;
        }

        return tab;
    }

    /// <summary>
    /// Same mapping as GetAnnouncementTab; only Clan goes to the Clan list, everything else to
    /// News.
    /// </summary>
    public AnnouncementListType GetAnnouncementListType(AnnouncementCategory iCategory)
    {
        AnnouncementListType listType = AnnouncementListType.News;

        switch (iCategory)
        {
            case AnnouncementCategory.News:
                listType = AnnouncementListType.News;
                break;
            case AnnouncementCategory.Clan:
                listType = AnnouncementListType.Clan;
                break;
        }

        return listType;
    }

    /// <summary>
    /// Leaving a clan drops all clan items; joining or changing clan pulls at once and restarts the
    /// five-minute timer.
    /// </summary>
    public void UpdateClanHandler(Clan iClan)
    {
        if (iClan == null)
        {
            CleanUpClanTab();
        }
        else
        {
            PullFromServer();
            UpdatePullTime(true);
        }
    }

    public string GetYourAnnouncementTitle()
    {
        // Without a loaded clan player this logs an error and returns an empty title rather than
        // throwing.
        if (Singleton<ClanModel>.instance.player == null)
        {
            GHDebug.LogError("Tried to GetYourAnnouncementTitle when player was null");
            return string.Empty;
        }

        ClanRole clanRole = Singleton<ClanModel>.instance.player.clanRole;
        string clanRoleSprite = ClanModel.GetClanRoleSprite(clanRole);
        // Builds the same name, space, role sprite format as the titles made for incoming clan
        // posts.
        return Singleton<ClanModel>.instance.player.playerName + " " + clanRoleSprite;
    }

    /// <summary>
    /// Marks every news item stamped before now as seen and refreshes the unread total.
    /// </summary>
    public void UpdateLastSeenTime()
    {
        lastSeenTime = GHTime.currentTimeUTC;
        UpdateNewAnnouncementCount();
    }

    public void UpdateLastSeenID(int iNewID)
    {
        // The marker only moves forward, so passing an older ID changes nothing and does not
        // recount.
        if (iNewID > lastSeenID)
        {
            lastSeenID = iNewID;
            UpdateNewAnnouncementCount();
        }
    }

	/// <summary>
	/// Sets a one-shot flag that the next CreateAnnouncementPanel call consumes.
	/// </summary>
	public void PullOnNextOpen() {
		pullOnNextOpen = true;
	}

    // Collect the reward for the news tab item
	public void CollectAnnouncementReward(int iAnnouncement, AnnouncementListItem item)
	{
		// An ID already recorded as collected sends no request and does not call back the item.
		if (!allNewsCollected.Contains (iAnnouncement)) {
			// Get reward from server
			ServerAPI.CollectAnnouncementReward(iAnnouncement, delegate(ServerResponse result)
	            {
	                // A success applies the rewards, records the ID and notifies the list item; a
	                // failure other than code 406 records nothing, so the player can try again.
	                if (result.IsSuccess)
	                {
	                    Singleton<RewardModel>.instance.ProcessRewards(result);
	                    allNewsCollected.Add(iAnnouncement);
	                    item.CollectCallBack();
	                }
	                else if (result.ErrorCode == "406")
	                {
	                    // Says message already collected, which means we can safely remove it.
	                    Singleton<NotificationModel>.instance.ShowNotification(LocalizationModel.GetLocalizedString("ANNOUNCEMENT_ALREADY_COLLECTED"), 5f);
	                    // Code 406 is handled like a success without giving rewards: the ID is
	                    // recorded and the item is notified.
	                    allNewsCollected.Add(iAnnouncement);
	                    item.CollectCallBack();
	                }
	            });
		}
    }
}
