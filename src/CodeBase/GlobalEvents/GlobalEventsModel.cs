/*
 * Loads global event settings from two info documents into lookup tables. It sorts each in-effect
 * event into an active list or a claim-only list by today's UTC date, then passes queries and
 * reward claims to a per-event logic object. Awake loads the data, activates active events through
 * the controller, defers deactivation until a save file loads, and starts a coroutine that resets
 * daily task progress. Task rows must load before event rows, because event rows find their tasks
 * through the task table. Only the Valentines logic and the next-day time are saved and restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlobalEventsModel : Singleton<GlobalEventsModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
	/// <summary>
	/// Raised once, at the end of LoadInfo; because LoadInfo only runs from Awake, handlers added
	/// afterwards never receive it.
	/// </summary>
	public Action GlobalEventInfoLoadedDelegate;
	/// <summary>
	/// A UTC moment at which daily task progress resets. It starts at DateTime's default, so unless
	/// a save load sets it first, the first coroutine tick treats the day as already over.
	/// </summary>
	public DateTime timeTilNextDay { get; private set; }

	private Dictionary<GlobalEventType, GlobalEventInfo> globalEventToInfoDict = new Dictionary<GlobalEventType, GlobalEventInfo>(GHComparers.GlobalEventTypeComparer);
	/// <summary>
	/// Entries can hold null logic for event types that GetNewEventLogic does not build.
	/// </summary>
	private Dictionary<GlobalEventType, GlobalEventLogic> globalEventToLogicDict = new Dictionary<GlobalEventType, GlobalEventLogic>(GHComparers.GlobalEventTypeComparer);
	/// <summary>
	/// Keyed by the TaskName column; a repeated name keeps the first row and logs an error.
	/// </summary>
	private Dictionary<string, GlobalEventTaskInfo> idToTaskInfoDict = new Dictionary<string, GlobalEventTaskInfo>();

	/// <summary>
	/// Events whose start to end range contains today's UTC date.
	/// </summary>
	private List<GlobalEventType> activeEvents = new List<GlobalEventType>();
	/// <summary>
	/// Events past their end date but still on or before their last claim date.
	/// </summary>
	private List<GlobalEventType> deactivatedEvents = new List<GlobalEventType>();

	private bool fetchingNewTime;

	private void Awake()
	{
		LoadInfo();
		// Must follow LoadInfo, because activeEvents is only filled during loading.
		ActivateIneffectEvents();
	

		// Claim-only events are deactivated each time the game controller reports a loaded save
		// file.
		Singleton<GameController>.instance.SaveFileLoadedDelegate += DeactiveInEffectEvents;

		StartCoroutine(UpdateTimeCoroutine());
	}

	private void LoadInfo()
	{
		LoadGlobalEventTaskInfo();
		LoadGlobalEventInfo();

		if (GlobalEventInfoLoadedDelegate != null)
			GlobalEventInfoLoadedDelegate();
	}

	private void LoadGlobalEventTaskInfo()
	{
		InfoDoc doc = InfoDocs.GetInfoDoc("GlobalEventTasksInfo");

		if (doc != null)
		{
			for (int rowIndex = 0; rowIndex < doc.GetRowCount(); rowIndex++)
			{
				GlobalEventTaskInfo info = new GlobalEventTaskInfo();
				doc.TryGetCell<string>(rowIndex, "TaskName", out info.globalEventTaskServerID, true);
				doc.TryGetCell<GlobalEventTaskType>(rowIndex, "TaskType", out info.globalEventTaskType, true);
				// The requirement is read as a number first; only if that fails is it read as
				// text.
				if (!doc.TryGetCell<double>(rowIndex, "Requirements", out info.numberRequirement, false))
				{
					doc.TryGetCell<string>(rowIndex, "Requirements", out info.stringRequirement, true);
				}

				// Rows where neither read produced a requirement, judged by the -1 and empty
				// values, are logged and skipped.
				if (info.numberRequirement == -1 && info.stringRequirement == string.Empty)
				{
					Debug.LogError("Neither requirements for this task is valid, please review task: " + info.globalEventTaskServerID);
				}
				else
				{
					string rewardtypeString = string.Empty;
					doc.TryGetCell<string>(rowIndex, "RewardType", out rewardtypeString, true);
					// Only the exact text "diamonds" maps to Diamond; anything else becomes None.
					info.rewardType = GetRewardAnimationTypeFromString(rewardtypeString);
					doc.TryGetCell<double>(rowIndex, "RewardAmount", out info.rewardAmount, true);

					if (!idToTaskInfoDict.ContainsKey(info.globalEventTaskServerID))
					{
						idToTaskInfoDict.Add(info.globalEventTaskServerID, info);
					}
					else
					{
						Debug.LogError(info.globalEventTaskServerID + " id already exists in the document");
					}
				}
				
			}
		}
	}

	private void LoadGlobalEventInfo()
	{
		InfoDoc doc = InfoDocs.GetInfoDoc("GlobalEventInfo");

		if (doc != null)
		{
			for (int rowIndex = 0; rowIndex < doc.GetRowCount(); rowIndex++)
			{
				GlobalEventInfo info = new GlobalEventInfo();

				// Rows whose InEffect cell is missing or false are skipped entirely.
				doc.TryGetCell<bool>(rowIndex, "InEffect", out info.inEffect, false);

				if (info.inEffect)
				{
					doc.TryGetCell<string>(rowIndex, "EventId", out info.globalEventTypeServerID, true);
					doc.TryGetCell<GlobalEventType>(rowIndex, "EventType", out info.globalEventType, true);
					doc.TryGetCell<DateTime>(rowIndex, "StartTime", out info.startDate, true);
					doc.TryGetCell<DateTime>(rowIndex, "EndTime", out info.endDate, true);
					doc.TryGetCell<DateTime>(rowIndex, "LastClaimTime", out info.lastClaimDate, true);

					string taskNamesList = string.Empty;
					doc.TryGetCell<string>(rowIndex, "TaskNames", out taskNamesList, true);


					// Names are split on commas without trimming, so "a, b" looks up " b". Names
					// missing from the task table are dropped silently.
					string[] taskNamesArray = taskNamesList.Split(',');

					for (int i = 0; i < taskNamesArray.Length; i++)
					{
						if (idToTaskInfoDict.ContainsKey(taskNamesArray[i]))
						{
							info.eventTaskList.Add(idToTaskInfoDict[taskNamesArray[i]]);
						}
					}

					// A logic object is built for every row, but if the type already has one, the
					// first is kept and info is linked to it.
					GlobalEventLogic logic = GetNewEventLogic(info.globalEventType);
					if (!globalEventToLogicDict.ContainsKey(info.globalEventType))
					{
						globalEventToLogicDict.Add(info.globalEventType, logic);
					}
					else
					{
						GHDebug.LogError("Event type already existed, duplicated event, please check info file");
					}

					info.globalEventLogic = globalEventToLogicDict[info.globalEventType];

					if (!globalEventToInfoDict.ContainsKey(info.globalEventType))
					{
						globalEventToInfoDict.Add(info.globalEventType, info);

						// Example: with start on day 10, end on day 14 and last claim on day 17,
						// today being day 12 makes it active. Day 16 makes it claim-only, and day
						// 20 logs an error but leaves the info stored.
						if (GHTime.currentTimeUTC.Date >= info.startDate && GHTime.currentTimeUTC.Date <= info.endDate)
						{
							activeEvents.Add(info.globalEventType);
						}
						else if (GHTime.currentTimeUTC.Date > info.endDate && GHTime.currentTimeUTC.Date <= info.lastClaimDate)
						{
							deactivatedEvents.Add(info.globalEventType);
						}
						else
						{
							GHDebug.LogError("Event could not be added: " + info.globalEventType);
						}
					}
					else
					{
						Debug.LogError("Cannot declare the same event twice: " + info.globalEventType);
					}
				}
			}
		}
	}

	private GlobalEventLogic GetNewEventLogic(GlobalEventType eventType)
	{
		// Only Valentines gets a logic object; DarkLord, None and any other type return null.
		switch (eventType)
		{
			case GlobalEventType.Valentines:
				return new ValentinesGlobalEventLogic();
			case GlobalEventType.DarkLord:
			case GlobalEventType.None:
				break;
		}

		return null;
	}

	public void ActivateIneffectEvents()
	{
		for(int i = 0; i < activeEvents.Count; i++)
		{
			Singleton<GlobalEventsController>.instance.ActivateGlobalEvent(activeEvents[i]);
		}
	}

	public void DeactiveInEffectEvents()
	{
		for (int i = 0; i < deactivatedEvents.Count; i++)
		{
			Singleton<GlobalEventsController>.instance.DeactivateGlobalEvent(deactivatedEvents[i]);
		}
	}

	public GlobalEventInfo GetGlobalEventInfo(GlobalEventType globalEvent)
	{
		if (globalEventToInfoDict.ContainsKey(globalEvent))
		{
			return globalEventToInfoDict[globalEvent];
		}

		Debug.LogError("Could not find event info for :" + globalEvent);
		return null;
	}

	public GlobalEventTaskInfo GetGlobalEventTaskInfo(GlobalEventType eventType, GlobalEventTaskType taskType)
	{
		// The indexer throws if the event type was never loaded. The first task with a matching
		// type is returned, or null if none matches.
		List<GlobalEventTaskInfo> taskInfos = globalEventToInfoDict[eventType].eventTaskList;

		for (int i = 0; i < taskInfos.Count; i++)
		{
			if (taskInfos[i].globalEventTaskType.Equals(taskType))
			{
				return taskInfos[i];
			}
		}

		return null;
	}

	public double GetGlobalEventProgress(GlobalEventType eventType, GlobalEventTaskType taskType)
	{
		if (globalEventToLogicDict.ContainsKey(eventType))
		{
			if (globalEventToLogicDict[eventType] != null)
				return globalEventToLogicDict[eventType].GetProgress(taskType);
		}
		Debug.LogError(eventType + " does not exist");
		// -1 stands for an unknown type or null logic.
		return -1;
	}

	public double GetGlobalEventRequirement(GlobalEventType eventType, GlobalEventTaskType taskType)
	{
		if (globalEventToLogicDict.ContainsKey(eventType))
		{
			return globalEventToLogicDict[eventType].GetMaxProgress(taskType);
		}
		Debug.LogError(eventType + " does not exist");
		// -1 stands for an unknown event type.
		return -1;
	}

	public void UpdateCurrentContributions(GlobalEventType eventType)
	{

		if (globalEventToLogicDict.ContainsKey(eventType))
		{
			// The return value is discarded; this only triggers the logic's own update.
			globalEventToLogicDict[eventType].GetCurrentContribution();
		}
		else
		{
			Debug.LogError(eventType + "does not exist");
		}
	}

	public TimeSpan GetTimeTilEventEnds(GlobalEventType eventType)
	{
		if (globalEventToInfoDict.ContainsKey(eventType))
		{
			// Turns negative once the end date has passed; an unknown type gives a zero span.
			return globalEventToInfoDict[eventType].endDate - GHTime.currentTimeUTC;
		}
		Debug.LogError(eventType + "does not exist");
		return new TimeSpan();
	}

	public bool ClaimReward(GlobalEventType eventType)
	{
		if (globalEventToLogicDict.ContainsKey(eventType))
		{
			globalEventToLogicDict[eventType].ClaimReward();
			// True means the claim was passed on, not that a reward was granted.
			return true;
		}

		Debug.LogError(eventType + "does not exist");
		return false;
	}

	public bool HasUncompletedTasks(GlobalEventType eventType)
	{
		if (globalEventToLogicDict.ContainsKey(eventType))
		{
			if(globalEventToLogicDict[eventType] != null)
				return globalEventToLogicDict[eventType].HasUncompletedTasks();

			Debug.LogError(eventType + " is null in globalEventToLogicDict");
			return false;
		}

		Debug.LogError(eventType + " does not exist");
		return false;

	}

	public bool HasUncollectedTasks(GlobalEventType eventType)
	{
		if (globalEventToLogicDict.ContainsKey(eventType))
		{
			if (globalEventToLogicDict[eventType] != null)
				return globalEventToLogicDict[eventType].HasUncollectedTasks();

			Debug.LogError(eventType + " is null in globalEventToLogicDict");
			return false;
		}

		Debug.LogError(eventType + " does not exist");
		return false;
	}

	public bool GetGlobalEventTaskCollected(GlobalEventType eventType, GlobalEventTaskType taskType)
	{
		if (globalEventToLogicDict.ContainsKey(eventType))
		{
			return globalEventToLogicDict[eventType].IsTaskCollected(taskType);
		}

		Debug.LogError(eventType + " does not exist");
		return false;
	}

	public bool IsRewardClaimed(GlobalEventType eventType)
	{
		if (globalEventToLogicDict.ContainsKey(eventType))
		{
			return globalEventToLogicDict[eventType].IsRewardClaimed();
		}

		Debug.LogError(eventType + " does not exist");
		// An unknown event reports true, so callers treat it as already claimed.
		return true;
	}

	private RewardAnimationType GetRewardAnimationTypeFromString(string rewardString)
	{
		if (rewardString == "diamonds")
		{
			return RewardAnimationType.Diamond;
		}

		return RewardAnimationType.None;
	}

	private IEnumerator UpdateTimeCoroutine()
	{
		while (true)
		{
			// Polls every 10 seconds, so a reset can happen up to about 10 seconds after the
			// boundary.
			yield return new WaitForSeconds(10f);

			if (timeTilNextDay <= GHTime.currentTimeUTC)
			{
				// The next boundary is counted from when the change was noticed, not from the old
				// boundary. A check at 00:00:07 sets the next one to 00:00:22 the following day.
				timeTilNextDay = GHTime.currentTimeUTC + TimeSpan.FromDays(1) + TimeSpan.FromSeconds(15);
				ResetAllTaskProgress();

				if (Singleton<GlobalEventsController>.instance.GlobalEventNewDayDelegate != null)
					Singleton<GlobalEventsController>.instance.GlobalEventNewDayDelegate();
			}
		}
	}

	/// <summary>
	/// Only active events are reset; claim-only events keep their progress.
	/// </summary>
	private void ResetAllTaskProgress()
	{
		for(int i = 0; i < activeEvents.Count; i++)
		{
			if (globalEventToInfoDict.ContainsKey(activeEvents[i]) && globalEventToInfoDict[activeEvents[i]].globalEventLogic != null)
			{
				globalEventToInfoDict[activeEvents[i]].globalEventLogic.ResetTasks();
			}
		}
	}

	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		// Only the Valentines logic is saved, and its keys must match those read in
		// LoadFromSaveDict.
		if (globalEventToLogicDict.ContainsKey(GlobalEventType.Valentines))
		{
			globalEventToLogicDict[GlobalEventType.Valentines].Save(saveDict);
		}

		saveDict.Add("eventModelNextDayTime", timeTilNextDay);

	}

	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		if (globalEventToLogicDict.ContainsKey(GlobalEventType.Valentines))
		{
			globalEventToLogicDict[GlobalEventType.Valentines].Load(saveDict);
		}
		// If the key is missing, the boundary defaults to one day after the current time.
		timeTilNextDay = saveDict.GetValueOrDefault("eventModelNextDayTime", GHTime.currentTimeUTC + TimeSpan.FromDays(1));
	}

	public IEnumerable<GlobalEventType> GetActiveInEffectGlobalEvents()
	{
		
		// Returns the internal list itself, not a copy.
		return activeEvents;
	}

	public IEnumerable<GlobalEventType> GetDeactivatedInEffectGlobalEvents()
	{
		return deactivatedEvents;
	}

	public void UpdateEventRefreshTime(DateTime dateTime)
	{
		// Moving the boundary later than the current one resets progress first; moving it earlier
		// only replaces the time.
		if (dateTime > timeTilNextDay)
		{
			ResetAllTaskProgress();
		}

		timeTilNextDay = dateTime;
	}
}
