/*
 * Holds the daily reward table and the day number and date of the last collection. Awake loads the
 * table from the DailyRewardsInfo doc, keyed by day number. The last-collected values come from
 * local saves or from server data; SaveToServer and SyncToServer write nothing. GetCollected
 * compares the last collection date with today's UTC date to decide whether today's reward is
 * taken, ready or missed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public struct DailyRewardInfo
{
    public DailyRewardPrizeType type;
    public int amount;
    public int dayNumber;

    public override string ToString()
    {
        return "Day Number: " + dayNumber + " | Type: " + type + " | Amount: " + amount;
    }
}

public class DailyRewardModel : Singleton<DailyRewardModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave 
{
	[HideInInspector]
	public int NUMBER_OF_DAYS;

    // Date and Last Day Collected
    public DateTime dailyRewardDateLastCollected;
    public int dailyRewardDayNumberLastCollected;

	//Dic of each Day with its values
	public Dictionary<int,DailyRewardInfo> allDailyRewardInfo;

    #region Starting/Core Functions

    void Awake ()
	{
		GetInfo();
		// Set after GetInfo, so the table's row count does not decide the number of days.
		NUMBER_OF_DAYS = 14;
	}

    public void SaveToSaveDict(SaveDict<ISavableGlobal> writeToThis)
    {
        //this shouldn't save to server at this point. 
        writeToThis["dailyRewardDayNumberLastCollected"] = dailyRewardDayNumberLastCollected;
        writeToThis["dailyRewardDateLastCollected"] = dailyRewardDateLastCollected;
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> readFromThis)
    {
        dailyRewardDayNumberLastCollected = readFromThis.GetValueOrDefault("dailyRewardDayNumberLastCollected", 0);
        // With DateTime.MinValue as the default, a player with no saved date is reported as
        // MISSED_COLLECT_RESET.
        dailyRewardDateLastCollected = readFromThis.GetValueOrDefault("dailyRewardDateLastCollected", DateTime.MinValue);
    }

    public void SaveToServer(Dictionary<string, object> saveDict)
    {
    }

    public void LoadFromServer(Dictionary<string, object> saveDict)
    {
        // Each server value falls back to the current field value when its key is absent.
        dailyRewardDayNumberLastCollected = GHTool.GetValueOrDefault<int>("reward_num_days", saveDict, dailyRewardDayNumberLastCollected);
        dailyRewardDateLastCollected = GHTool.GetValueOrDefault<DateTime>("reward_last_collect", saveDict, dailyRewardDateLastCollected);
    }

    public void SyncToServer(Dictionary<string, object> saveDict)
    {

    }

    #endregion


    public void GetInfo()
    {
        allDailyRewardInfo = new Dictionary<int, DailyRewardInfo>();

        InfoDoc lDailyRewardDoc = InfoDocs.GetInfoDoc("DailyRewardsInfo");
        if(lDailyRewardDoc != null)
        {
            for(int i = 0; i < lDailyRewardDoc.GetRowCount(); ++i)
            {
                int tempInt32;
                // Rows without a readable Day cell are skipped, as are rows whose Day is -1.
                if(lDailyRewardDoc.TryGetCell(i, "Day", out tempInt32, false))
                {
                    if(tempInt32 == -1) { continue; }

                    DailyRewardPrizeType tempType;
                    lDailyRewardDoc.TryGetCell(i, "RewardType", out tempType, false);

                    int tempAmount;
                    lDailyRewardDoc.TryGetCell(i, "Count", out tempAmount, false);

                    DailyRewardInfo dri = new DailyRewardInfo();
                    dri.dayNumber = tempInt32;
                    dri.type = tempType;
                    dri.amount = tempAmount;

                    // Add throws if the doc repeats a Day value.
                    allDailyRewardInfo.Add(tempInt32, dri);
                }
            }
        }
    }

    public DailyRewardState GetCollected()
    {
        // Only the date parts are compared, so the time of day does not matter. If the last
        // collection was on day 3, today being day 4 gives CAN_COLLECT_TODAY and day 6 gives
        // MISSED_COLLECT_RESET.
        if (dailyRewardDateLastCollected.Date == GHTime.currentTimeUTC.Date)
        {
            return DailyRewardState.COLLECTED_TODAY;
        }
        else if (dailyRewardDateLastCollected.Date.AddDays(1) == GHTime.currentTimeUTC.Date)
        {
            return DailyRewardState.CAN_COLLECT_TODAY;
        }
        else if (dailyRewardDateLastCollected.Date.AddDays(1) < GHTime.currentTimeUTC.Date)
        {
            return DailyRewardState.MISSED_COLLECT_RESET;
        }
        else
        {
            // Reached only when the last collection date is later than today's UTC date.
            return DailyRewardState.ERROR;
        }
    }
}
