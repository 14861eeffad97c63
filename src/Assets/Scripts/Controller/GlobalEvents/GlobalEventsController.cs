/*
 * Routes global event requests from the rest of the game to the GlobalEventLogic held in each
 * event's GlobalEventInfo in GlobalEventsModel. It also owns the delegates that the logic raises
 * for completed tasks, collected rewards, contribution results and a new day. Activation and
 * deactivation reject the None type and only touch events that are in effect and have logic
 * attached.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalEventsController : Singleton<GlobalEventsController> {

    public Action<GlobalEventType, GlobalEventTaskType> GlobalEventTaskCompleteDelegate;

    public Action<GlobalEventsRewardCallback> GlobalEventRewardCollectedDelegate;

    // true if valid results. global contribution, player contributions
    public Action<bool, double, double> GlobalEventContributionDelegate;

    public Action GlobalEventNewDayDelegate;

    public void ActivateGlobalEvent(GlobalEventType eventToActivate) {
		// The switch only rejects None; every other type falls through to the lookup.
		switch (eventToActivate) {
			case GlobalEventType.None:
				GHDebug.LogError("Cannont run a none event");
				return;
		}
		
		GlobalEventInfo tempInfo = GlobalEventsModel.instance.GetGlobalEventInfo(eventToActivate);
		// An event that is not in effect, or has no logic object, is left unchanged without a log.
		if (tempInfo.inEffect && tempInfo.globalEventLogic != null) {
			tempInfo.globalEventLogic.Activate();
		}
    }

	public void DeactivateGlobalEvent(GlobalEventType eventToDectivate) {
		switch (eventToDectivate) {
		case GlobalEventType.None:
			GHDebug.LogError("Cannont deactivate a none event");
			return;
		}

		GlobalEventInfo tempInfo = GlobalEventsModel.instance.GetGlobalEventInfo(eventToDectivate);
		if (tempInfo.inEffect && tempInfo.globalEventLogic != null) {
			tempInfo.globalEventLogic.Deactivate();
		}
	}

	public bool GlobalEventTaskAddProgress(GlobalEventType eventType, GlobalEventTaskType taskType, double amount) {
		GlobalEventLogic currentEvent = GlobalEventsModel.instance.GetGlobalEventInfo(eventType).globalEventLogic;
		// Returns false when the event has no logic; otherwise it returns whatever the event's
		// TaskAddProgress reports.
		if (currentEvent == null) {
			GHDebug.LogError("No event of: " + eventType + " found");
			return false;
		}

		return currentEvent.TaskAddProgress(taskType, amount);
	}
	
	public void GlobalEventCollectReward(GlobalEventType eventType, GlobalEventTaskType taskType) {
		// Hands off to ContributeToEvent, which only sends the claim when the task's progress
		// equals its requirement. The outcome comes back through
		// GlobalEventRewardCollectedDelegate.
		GlobalEventsModel.instance.GetGlobalEventInfo(eventType).globalEventLogic.ContributeToEvent(taskType);
	}

	public void UpdateEventValues() {

	}

	// Returns a hashset with valid global event types that meet the requirements for a particular clan message
	public HashSet<GlobalEventType> GetEventTypesThatMeetsSpecificClanMessageTaskRequirements(string message) {
		HashSet<GlobalEventType> retResult = new HashSet<GlobalEventType>();

		var currentValidEventsList = GlobalEventsModel.instance.GetActiveInEffectGlobalEvents();
		foreach (var validEvent in currentValidEventsList) {
			GlobalEventTaskInfo tempTaskInfo = GlobalEventsModel.instance.GetGlobalEventTaskInfo(validEvent, GlobalEventTaskType.SpecificClanMessage);

			// The requirement is a comma-separated keyword list, matched case-insensitively as
			// substrings after trimming, and one hit is enough. For example, "love, heart" adds
			// the event for the message "I LOVE it". An empty keyword, such as one left by a
			// trailing comma, matches any message.
			string[] stringsToCheck = tempTaskInfo.stringRequirement.Split(',');

			string lowerMessage = message.ToLowerInvariant();

			for (var i = 0; i < stringsToCheck.Length; ++i) {
				if (lowerMessage.Contains(stringsToCheck[i].Trim().ToLowerInvariant())) {
					retResult.Add(validEvent);
					break;
				}
			}
		}

		return retResult;
	}
}
