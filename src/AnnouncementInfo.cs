/*
 * Holds one announcement's data (id, time, category, text, image id and optional reward),
 * read-only from outside, and converts it to and from a string-keyed dictionary for saving.
 * Equality and hashing use only the category and id, so two announcements with the same pair count
 * as the same entry in sets and dictionaries.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

public class AnnouncementInfo
{
    public AnnouncementInfo()
    {
        // The default marks an empty announcement: id -1, no category, no reward, and empty
        // strings rather than null.
        announcementID = -1;
        timeStamp = DateTime.MinValue;
        category = AnnouncementCategory.None;
        title = string.Empty;
        description = string.Empty;
        imageID = string.Empty;
        reward = RewardID.None;
        rewardAmount = 0;
    }

    public AnnouncementInfo(int iAnnouncementID, DateTime iTimeStamp, AnnouncementCategory iCategory, string iTitle, string iDescription, string iImageID, RewardID iReward = RewardID.None, float iRewardAmount = 0)
    {
        announcementID = iAnnouncementID;
        timeStamp = iTimeStamp;
        category = iCategory;
        title = iTitle;
        description = iDescription;
        imageID = iImageID;
        reward = iReward;
        rewardAmount = iRewardAmount;
    }

    public int announcementID { get; private set; }

    public DateTime timeStamp { get; private set; }

    public AnnouncementCategory category { get; private set; }

    public string title { get; private set; }

    public string description { get; private set; }

    public string imageID { get; private set; }

    public RewardID reward { get; private set; }

    public float rewardAmount { get; private set; }

    public Dictionary<string, object> GetSaveDict()
    {
        Dictionary<string, object> saveDict = new Dictionary<string, object>();
        // LoadSaveDict reads category and reward back as boxed int, timeStamp as DateTime and
        // rewardAmount as float; any other boxed type throws InvalidCastException there.
        saveDict["announcementID"] = announcementID;
        saveDict["timeStamp"] = timeStamp;
        saveDict["category"] = category;
        saveDict["title"] = title;
        saveDict["description"] = description;
        saveDict["imageID"] = imageID;
        saveDict["reward"] = reward;
        saveDict["rewardAmount"] = rewardAmount;
        return saveDict;
    }

    public void LoadSaveDict(Dictionary<string, object> saveDict)
    {
        // Each field is set only when its key is present, so missing keys keep the values already
        // held.
        if (saveDict.ContainsKey("announcementID"))
            announcementID = (int)saveDict["announcementID"];

        if (saveDict.ContainsKey("timeStamp"))
            timeStamp = (DateTime)saveDict["timeStamp"];

        if (saveDict.ContainsKey("category"))
            category = (AnnouncementCategory)(int)saveDict["category"];

        if (saveDict.ContainsKey("title"))
            title = (string)saveDict["title"];

        if (saveDict.ContainsKey("description"))
            description = (string)saveDict["description"];

        if (saveDict.ContainsKey("imageID"))
            imageID = (string)saveDict["imageID"];

        if (saveDict.ContainsKey("reward"))
            reward = (RewardID)(int)saveDict["reward"];

        if (saveDict.ContainsKey("rewardAmount"))
            rewardAmount = (float)saveDict["rewardAmount"];
    }

    public override bool Equals(object obj)
    {
        if (obj == null) {
            return false;
        }

        AnnouncementInfo other = obj as AnnouncementInfo;

        if (other == null) {
            return false;
        } else {
            // Compares the category name joined with the id text, the same string GetHashCode
            // hashes, so equal objects always get equal hash codes.
            return other.category.ToString() + other.announcementID.ToString() == category.ToString() + announcementID.ToString();
        }
    }

    public override int GetHashCode()
    {
        return (category.ToString() + announcementID.ToString()).GetHashCode();
    }
}
