/*
 * Base class holding one global event's task state. The subclass sets eventType, and once
 * GlobalEventsModel raises GlobalEventInfoLoadedDelegate, Init builds one progress/requirement
 * pair per task type from the event's task list. A task moves through three states: open (progress
 * below its requirement), completed but uncollected (progress equal to it), and collected (one
 * above it, set once the server accepts a contribution). Contribution totals and claims go through
 * ServerAPI, and results are reported through GlobalEventsController's delegates. Subclasses
 * supply adding progress, reward claiming, the start and end hooks, and their own save and load.
 */
using System.Collections.Generic;

public abstract class GlobalEventLogic {
	protected bool isEventActive = false;
	protected int taskAmount = 0;
	protected GlobalEventType eventType = GlobalEventType.None;
	/// <summary>
	/// Keyed by task type; first is the current progress and second the requirement.
	/// </summary>
	protected Dictionary<GlobalEventTaskType, Tuple<double, double>> taskProgressDict = new Dictionary<GlobalEventTaskType, Tuple<double, double>>(GHComparers.GlobalEventTaskTypeComparer);
	/// <summary>
	/// Both stay -1 until a contribution request succeeds, and a failed request sets the global
	/// total back to -1.
	/// </summary>
	protected double currentGlobalEventContribution = -1;
	protected double currentSelfEventContribution = -1;

	public GlobalEventLogic() {
		// Subscribed at construction, so an instance must exist before the model raises the
		// delegate for its Init to run.
		GlobalEventsModel.instance.GlobalEventInfoLoadedDelegate += Init;
	}
	
	
	protected virtual void Init() {
		// Does nothing until a subclass has set eventType.
		if (eventType != GlobalEventType.None) {
			List<GlobalEventTaskInfo> currentTasksInfoList = GlobalEventsModel.instance.GetGlobalEventInfo(eventType).eventTaskList;
			taskProgressDict = new Dictionary<GlobalEventTaskType, Tuple<double, double>>();
			for (var i = 0; i < currentTasksInfoList.Count; ++i) {
				if (!taskProgressDict.ContainsKey(currentTasksInfoList[i].globalEventTaskType)) {
					Tuple<double, double> progressAndRequirements = null;
					var taskEnum = currentTasksInfoList[i].globalEventTaskType;
					// A numeric requirement above zero becomes the target. Otherwise a non-empty
					// string requirement makes the task a single step with target 1. A task with
					// neither is logged and left out, as is a second task of a type already
					// present. taskAmount counts the entries added.
					if (currentTasksInfoList[i].numberRequirement > 0) {
						progressAndRequirements = new Tuple<double, double>(0, currentTasksInfoList[i].numberRequirement);
					} else if (currentTasksInfoList[i].stringRequirement != string.Empty) {
						progressAndRequirements = new Tuple<double, double>(0, 1);
					} else {
						GHDebug.LogError("Neither of the requirements have proper values please review this task: " + currentTasksInfoList[i].globalEventTaskServerID);
						continue;
					}
					
					taskProgressDict.Add(taskEnum, progressAndRequirements);
					++taskAmount;
				} else {
					GHDebug.LogError("Each event can only have one of the same task: " + eventType);
				}
			}

		}
	}

	public virtual void Activate() {
		isEventActive = true;
	}
	
	public virtual void Deactivate() {
		isEventActive = false;
	}

	public abstract void OnEventOver();

	public abstract void OnEventStart();

	public abstract void Save(SaveDict<ISavableGlobal> saveDict);

	public abstract void Load(SaveDict<ISavableGlobal> saveDict);

	#region Task Logic
	
	public virtual bool HasUncompletedTasks() {
		// Only task types listed in the event's info are checked, so dictionary entries with no
		// matching info row are ignored.
		List<GlobalEventTaskInfo> currentTasksInfoList = GlobalEventsModel.instance.GetGlobalEventInfo(eventType).eventTaskList;
		for (var i = 0; i < currentTasksInfoList.Count; ++i) {
			var currentTaskType = currentTasksInfoList[i].globalEventTaskType;
			if (taskProgressDict.ContainsKey(currentTaskType) && taskProgressDict[currentTaskType].first < taskProgressDict[currentTaskType].second) {
				return true;
			}
		}
		return false;
	}

	public virtual bool HasUncollectedTasks() {
		List<GlobalEventTaskInfo> currentTasksInfoList = GlobalEventsModel.instance.GetGlobalEventInfo(eventType).eventTaskList;
		for (var i = 0; i < currentTasksInfoList.Count; ++i) {
			var currentTaskType = currentTasksInfoList[i].globalEventTaskType;
			// Equality means completed but not collected. Collected tasks sit one above the
			// requirement and do not count here.
			if (taskProgressDict.ContainsKey(currentTaskType) && taskProgressDict[currentTaskType].first == taskProgressDict[currentTaskType].second) {
				return true;
			}
		}
		return false;
	}

	public abstract bool TaskAddProgress(GlobalEventTaskType taskType, double amount);

	public virtual void TaskComplete(GlobalEventTaskType taskType) {
		if (GlobalEventsController.instance.GlobalEventTaskCompleteDelegate != null) {
			GlobalEventsController.instance.GlobalEventTaskCompleteDelegate(eventType, taskType);
		}
	}

	public virtual double GetProgress(GlobalEventTaskType taskType) {
		if (taskProgressDict.ContainsKey(taskType)) {
			return taskProgressDict[taskType].first;
		} else {
			GHDebug.LogError(taskType + " does not exist within the current event: " + eventType);
		}

		// -1 marks an unknown task type, which is also logged as an error.
		return -1;
	}

	public virtual double GetMaxProgress(GlobalEventTaskType taskType) {
		if (taskProgressDict.ContainsKey(taskType)) {
			return taskProgressDict[taskType].second;
		} else {
			GHDebug.LogError(taskType + " does not exist within the current event: " + eventType);
		}
		
		return -1;
	}

	public abstract void ClaimReward();
	
	public abstract bool IsRewardClaimed();

	public virtual bool IsTaskCollected(GlobalEventTaskType taskType) {
		if (taskProgressDict.ContainsKey(taskType)) {
			// A task counts as collected when progress exceeds the requirement, e.g. 11 against 10
			// after ContributeToEvent.
			return taskProgressDict[taskType].first > taskProgressDict[taskType].second;
		} else {
			GHDebug.LogError(taskType + " does not exist within the current event: " + eventType);
		}
		
		return false;
	}

	public virtual void GetCurrentContribution() {
		// On success, both totals and the event refresh time come from the response. On failure
		// only the global total becomes -1 and the player total keeps its last value. The delegate
		// fires either way with the success flag.
		ServerAPI.GetCurrentEvent((ServerResponse result) => {
			if (result.IsSuccess) {
				currentGlobalEventContribution = result.GetValueOrDefault<double>("global_count");
				currentSelfEventContribution = result.GetValueOrDefault<double>("player_count");
				GlobalEventsModel.instance.UpdateEventRefreshTime(result.GetValueOrEmpty<System.DateTime>("task_expiration_time"));
			} else {
				currentGlobalEventContribution = -1;
			}
			
			if (GlobalEventsController.instance.GlobalEventContributionDelegate != null) {
				GlobalEventsController.instance.GlobalEventContributionDelegate(result.IsSuccess, currentGlobalEventContribution, currentSelfEventContribution);
			}
		});
	}

	public virtual void ContributeToEvent(GlobalEventTaskType taskType) {
		// Only a completed, uncollected task is sent. Open or already collected tasks return
		// without a request or a delegate call.
		if (taskProgressDict[taskType].first != taskProgressDict[taskType].second) {
			return;
		}

		// Task data is read before the request so the callback reports this task's reward amount
		// and type.
		GlobalEventTaskInfo tempTaskInfo = GlobalEventsModel.instance.GetGlobalEventTaskInfo(eventType, taskType);
		string tempTaskID = tempTaskInfo.globalEventTaskServerID;
		double tempRewardAmount = tempTaskInfo.rewardAmount;
		RewardAnimationType tempRewardType = tempTaskInfo.rewardType;
		ServerAPI.ContributeToCurrentEvent(tempTaskID, (ServerResponse result) => {
			if (result.IsSuccess) {
				// The server's diamonds_received minus the local diamond count is compared with
				// the task reward, and a mismatch is only logged.
				var checkFailed = result.GetValueOrEmpty<int>("diamonds_received") - PlayerModel.instance.Diamonds;
				if (checkFailed != tempRewardAmount) {
					GHDebug.LogError("Somehow reward amount is different on server and local");
				}
				// Setting progress to requirement + 1 marks the task collected, which
				// IsTaskCollected and HasUncollectedTasks rely on.
				taskProgressDict[taskType].first = taskProgressDict[taskType].second + 1;
			}
			else if (result.ErrorCode == "406") {
				PanelModel.instance.CreateAlertPanel( LocalizationModel.GetLocalizedString("ERROR_HEADER"), LocalizationModel.GetLocalizedString("VALENTINES_COLLECTED_ALREADY"));
			}
			
			GlobalEventsRewardCallback callBack = new GlobalEventsRewardCallback();
			callBack.amount = tempRewardAmount;
			callBack.eventType = eventType;
			callBack.taskType = taskType;
			callBack.rewardType = tempRewardType;
			callBack.isSuccess = result.IsSuccess;
			
			if (GlobalEventsController.instance.GlobalEventRewardCollectedDelegate != null) {
				GlobalEventsController.instance.GlobalEventRewardCollectedDelegate(callBack);
			}
		});
	}

	public virtual void ResetTasks() {
		List<GlobalEventTaskInfo> currentTasksInfoList = GlobalEventsModel.instance.GetGlobalEventInfo(eventType).eventTaskList;
		for (var i = 0; i < currentTasksInfoList.Count; ++i) {
			var currentTaskType = currentTasksInfoList[i].globalEventTaskType;
			if (taskProgressDict.ContainsKey(currentTaskType)) {
				// Resets progress to 0 for every listed task, reopening collected ones too.
				// Requirements stay as Init set them.
				taskProgressDict[currentTaskType].first = 0;
			}
		}
	}

	#endregion
}
