/*
 * Implements the Valentines event's rules on top of GlobalEventLogic. Once activated, it counts
 * Chesterson kills toward a task, clamps task progress at each task's target and shows a
 * notification when a task completes. It persists task progress and the claimed flag through the
 * save dictionary and claims the reward from the server. For each task type, taskProgressDict
 * holds a pair whose first value is progress and whose second is the target. IsRewardClaimed
 * reports the flag, which a successful claim sets and Save writes.
 */
using System.Collections.Generic;

public class ValentinesGlobalEventLogic : GlobalEventLogic {
    /// <summary>
    /// Set only after the server confirms a claim; Save and Load carry it through the save
    /// dictionary.
    /// </summary>
    private bool collected2017Valentines;

    public ValentinesGlobalEventLogic() : base() {
        eventType = GlobalEventType.Valentines;
    }

    public override void Activate() {
        base.Activate();
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
        Singleton<TutorialModel>.instance.TutorialCompleteDelegate += TutorialCompletedHandler;
        // Each death of a Chesterson-class monster adds one to the ChestersonDefeated task; other
        // classes are ignored.
        Singleton<StageLogicController>.instance.MonsterDeathDelegate += (MonsterInfo monsterInfo) => {
            if (monsterInfo.monsterClass == MonsterClass.Chesterson) {
                Singleton<GlobalEventsController>.instance.GlobalEventTaskAddProgress(GlobalEventType.Valentines, GlobalEventTaskType.ChestersonDefeated, 1);
            }
        };
    }

    public override void Deactivate() {
        base.Deactivate();
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
        Singleton<TutorialModel>.instance.TutorialCompleteDelegate -= TutorialCompletedHandler;
    }

    public override void OnEventOver() {
        
    }

    public override void OnEventStart() {
        
    }

    /// <summary>
    /// Returns whether progress moved. The task type must already have an entry in
    /// taskProgressDict.
    /// </summary>
    public override bool TaskAddProgress(GlobalEventTaskType taskType, double amount) {
        bool canIncreaseProgress = false;
        // Zero or negative amounts are rejected without touching progress.
        if(amount <= 0){
            return false;
        }
        // A finished task rejects further progress, so this method triggers TaskComplete at most
        // once per task.
        if(taskProgressDict[taskType].first >= taskProgressDict[taskType].second) {
            canIncreaseProgress = false;
            return canIncreaseProgress;
        }
        // Overshoot is clamped to the target. With target 10 and progress 8, adding 5 stores 10
        // and completes the task, while adding 1 stores 9 and leaves it open.
        if(taskProgressDict[taskType].first + amount >= taskProgressDict[taskType].second) {
            taskProgressDict[taskType].first = taskProgressDict[taskType].second;
            canIncreaseProgress = true;
            TaskComplete(taskType);
        }
        else {
            taskProgressDict[taskType].first += amount;
            canIncreaseProgress = true;
        }
        return canIncreaseProgress;
    }
    /// <summary>
    /// Shows the localized Valentines notification after the base completion handling.
    /// </summary>
    public override void TaskComplete(GlobalEventTaskType taskType) {
        base.TaskComplete(taskType);
        Singleton<NotificationModel>.instance.ShowNotification("<sprite=\"textSprites\" index=26>" + LocalizationModel.GetLocalizedString("VALENTINES_NOTIFICATION"), 5);
    }

    /// <summary>
    /// Each save key joins a fixed prefix with the event and task enum names, giving one key per
    /// task.
    /// </summary>
    private string chestersonSaveID = "taskProgressDict" + GlobalEventType.Valentines + GlobalEventTaskType.ChestersonDefeated;
    private string clanCratesSaveID = "taskProgressDict" + GlobalEventType.Valentines + GlobalEventTaskType.ClanCratesSentReceived;
    private string specialMsgSaveID = "taskProgressDict" + GlobalEventType.Valentines + GlobalEventTaskType.SpecificClanMessage;

    /// <summary>
    /// Only progress values are written, not targets. Load assigns into existing entries, so those
    /// entries must already exist when it runs.
    /// </summary>
    public override void Save(SaveDict<ISavableGlobal> saveDict) {
        saveDict.Add(chestersonSaveID, taskProgressDict[GlobalEventTaskType.ChestersonDefeated].first);
        saveDict.Add(clanCratesSaveID, taskProgressDict[GlobalEventTaskType.ClanCratesSentReceived].first);
        saveDict.Add(specialMsgSaveID, taskProgressDict[GlobalEventTaskType.SpecificClanMessage].first);
        saveDict.Add("collected2017Valentines", collected2017Valentines);
    }

    public override void Load(SaveDict<ISavableGlobal> saveDict) {
        // Missing keys fall back to zero progress and an unclaimed reward.
        taskProgressDict[GlobalEventTaskType.ChestersonDefeated].first = saveDict.GetValueOrDefault(chestersonSaveID, 0d);
        taskProgressDict[GlobalEventTaskType.ClanCratesSentReceived].first = saveDict.GetValueOrDefault(clanCratesSaveID, 0d);
        taskProgressDict[GlobalEventTaskType.SpecificClanMessage].first = saveDict.GetValueOrDefault(specialMsgSaveID, 0d);
        collected2017Valentines = saveDict.GetValueOrDefault("collected2017Valentines", false);
    }

    private void ShowValentinesButtonIfTutorialCompleted() {
    }

    public override void ClaimReward() {
        // The removable-equipment list is sent along with the claim request.
        List<int> removeAbleList = Singleton<EquipmentModel>.instance.GetRemoveAbleList(3);

        GlobalEventInfo globalEventInfo = Singleton<GlobalEventsModel>.instance.GetGlobalEventInfo(GlobalEventType.Valentines);
        // The screen blocker stays up until the callback removes it, on either outcome.
        int screenBlockerID = ScreenBlocker.Add(30f);
        ServerAPI.ClaimEventReward(globalEventInfo.globalEventTypeServerID, removeAbleList, (result) => {
            if (result.IsSuccess) {
                Singleton<ShopModel>.instance.ProcessRewards(result);
                // The flag changes only on success. A failed claim shows an alert with the error
                // code and leaves the flag unset.
                collected2017Valentines = true;
            }
            else {
                Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("ERROR_HEADER"), "(" + result.ErrorCode + ") " + LocalizationModel.GetLocalizedString("INTERNET_REQUIRED"));
            }
            ScreenBlocker.Remove(screenBlockerID);
        },null);
    }

    private void GameLoadedHandler() {
        ShowValentinesButtonIfTutorialCompleted();
    }

    private void TutorialCompletedHandler(TutorialID tutorialCompletedID) {
        ShowValentinesButtonIfTutorialCompleted();
    }

    public override bool IsRewardClaimed() {
        return collected2017Valentines;
    }
}
