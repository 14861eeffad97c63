/*
 * Runs the app's lifecycle from one singleton. Awake sets up the screen, UI and cameras and hooks
 * GHTime's inactive-time event, and Start loads the game. The pause, quit and restart hooks save
 * through SaveModel. LoadGame runs inside the loading controller and raises SaveFileLoaded,
 * BonusModelLoaded and GameLoaded in that order, setting each matching flag just before its
 * delegate. When a loaded game is paused it schedules local notifications for retention, mana
 * refill and clan dungeon start, and resuming clears them. Escape asks to quit, and inactive time
 * is passed on through GameResumeDelegate unless a prestige is running.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : Singleton<GameController> {
    /// <summary>
    /// LoadGame raises these after SaveModel has loaded and any imported account save has been
    /// applied. GameResetDelegate fires in RestartGame before the scene is replaced.
    /// </summary>
    public Action SaveFileLoadedDelegate;
    public Action BonusModelLoadedDelegate;
    public Action GameLoadedDelegate;
    public Action GameResetDelegate;

    /// <summary>
    /// Carries the value passed by GHTime's InactiveElapsedTime event, and is not raised while
    /// PrestigeModel reports a prestige in progress.
    /// </summary>
    public Action<float> GameResumeDelegate;

    /// <summary>
    /// Set from SaveModel.LoadMethod's return value in LoadGame. It also decides whether the intro
    /// prefab is created and whether the current version is logged.
    /// </summary>
    public static bool isNewGame { get; private set; }
    bool gameLoaded;
    /// <summary>
    /// Both static flags read through the singleton instance, so the controller must exist before
    /// they are queried.
    /// </summary>
    public static bool isGameLoaded { get {
        return instance.gameLoaded;
    }}
    bool bonusModelLoaded;
    public static bool isBonusModelLoaded { get {
        return instance.bonusModelLoaded;
    } }

    /// <summary>
    /// When this is non-null at LoadGame time, the device's global save is removed and this
    /// dictionary is loaded through ServerSave instead. It is then set back to null so later loads
    /// use the local file again.
    /// </summary>
    public static Dictionary<string, object> importSaveDict = null;

	// Quit Alert
	AlertPanelScript quitAlertPanelScript = null;
	void Awake() {
	    TouchScreenKeyboard.hideInput = false;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		GHTool.ResizeAllCameras();
		
		tk2dUIItem.GHModified();
		tk2dUITweenItem.GHModified();
		
		// Removed again in OnDestroy so GHTime does not keep calling a destroyed controller.
		GHTime.instance.InactiveElapsedTime += InactiveElapsedTimeHandler;
		
		// Subscribed here, before Start calls LoadGame, so the intro check runs when the load
		// callback raises GameLoadedDelegate.
		GameLoadedDelegate += CreateGameIntro;
	}
	
	void Start() {
		OptionsController.instance.ToggleQualitySettingsSettings(false);
		
		LoadGame();
	}
	
	void OnDestroy() {
		GHTime.instance.InactiveElapsedTime -= InactiveElapsedTimeHandler;
	}
	
	void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            // A new confirmation is created only while no panel reference is held, so repeated
            // Escape presses do not stack panels. Confirming it quits the app.
            if (quitAlertPanelScript == null) {
                quitAlertPanelScript = PanelModel.instance.CreateConfirmationPanel(
                    "QUIT",
                    "SAVE_AND_EXIT_GAME",
                    (PanelScript panelScript) => {
                        Application.Quit();
                    }
                );
            }
        }
    }
	
	void OnApplicationQuit() {
        // StageLogicController.CollectAll runs before the save so the save written next reflects
        // its result.
        StageLogicController.CollectAll(false);
        SaveModel.instance.Save(true);
	}
	
	void OnApplicationPause(bool iPause) {
        if (iPause) {
		    // Pausing during loading saves nothing and schedules nothing, because gameLoaded stays
		    // false until LoadGame's callback finishes.
		    if (isGameLoaded) {
                SaveModel.instance.Save(true);
			
                if (OptionsController.instance.optionNotification) {
                    SetLocalNotifications();
                }
            }
		}
		else {
			// Returning from pause refreshes announcements and clears the notifications scheduled
			// at the last pause. It also forces portrait if the device is held in landscape.
			AnnouncementModel.instance.PullFromServer();
			AnnouncementModel.instance.UpdatePullTime(true);
			
			LocalNotificationController.instance.ClearAllLocalNotifications();
			
			if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight) {
				Screen.orientation = ScreenOrientation.Portrait;
			}
		}
	}
	
	public void LoadGame() {
		// Cleared first so the pause handler and isGameLoaded treat the game as unloaded until the
		// callback below completes.
		gameLoaded = false;

		LoadingController.instance.StartLoad(() => {

			// Check if we are doing a change of account. If so, we just wipe whatever save is currently on the device
			if (importSaveDict != null) {
			    SaveModel.RemoveSaveFile(typeof(ISavableGlobal));
			}

			isNewGame = SaveModel.instance.LoadMethod();

			// Load Server Save means that we made a change of account and now we are loading the local save data from the new account onto the current running app.
			if (importSaveDict != null) {
			    ServerSave.LoadServerSave(importSaveDict);
			    importSaveDict = null;
			}
				
			if (SaveFileLoadedDelegate != null) {
			    SaveFileLoadedDelegate();
			}
			
			// Each flag is set before its delegate fires, so a handler that checks
			// isBonusModelLoaded or isGameLoaded already sees true.
			bonusModelLoaded = true;
			if (BonusModelLoadedDelegate != null) {
			    BonusModelLoadedDelegate();
			}

			gameLoaded = true;
			if (GameLoadedDelegate != null) {
			    GameLoadedDelegate();
			}

			ServerVarsModel.instance.CheckStartMessage();

			// Log the current version if the app is a new install
			if (isNewGame) {
				AnalyticsModel.instance.LogCurrentVersion();
			}
		});
    }

	void CreateGameIntro() {
		// The intro appears only for a new game outside test mode. It is loaded from Resources and
		// not kept in a field.
		if (isNewGame && !GameModel.isTestMode) {
			Instantiate(Resources.Load("Prefabs/GameIntro"));
		}
	}
	
	public void RestartGame() {
		// Saves, lets reset listeners run, then loads LoadingScene in place of the current scene.
		SaveModel.instance.Save(true);
	
		if (GameResetDelegate != null) {
			GameResetDelegate();
		}
		
		SceneManager.LoadScene("LoadingScene");
    }

	void SetLocalNotifications() {
		// Cleared first so each pause replaces the previous schedule instead of adding to it.
		LocalNotificationController.instance.ClearAllLocalNotifications();

		// With unlocked helpers, each reminder at 2, 7 and 10 days shows the gold
		// InactiveGameplayModel predicts for that absence, in short form. It falls back to the
		// plain retention reminder when the prediction is zero, and all three use Retention1.
		// Without helpers, plain reminders go out on the same days as Retention1, 2 and 3.
		if (HelperModel.instance.GetUnlockedHelpers().Count > 0) {		
			string title = GameModel.deviceType == DeviceType.iOS ? LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_TITLE_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_TITLE_ANDROID");
			string body = GameModel.deviceType == DeviceType.iOS ? LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_BODY_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_BODY_ANDROID");
			
			Dictionary<string, object> offlineProgress = InactiveGameplayModel.instance.CalculateStageAdvance(LocalNotificationController.instance.GetSecondsOfDays(2));
			// The boxed value is unboxed straight to double, so goldAccumulated must be stored as
			// a double.
			if ((double)offlineProgress["goldAccumulated"] > 0) {
				LocalNotificationController.instance.SetLocalNotification(LocalNotificationController.instance.GetSecondsOfDays(2), title, GHTool.Format(body, GHTool.ShowDoubleInShortString((double)offlineProgress["goldAccumulated"], true)), LocalNotificationController.LocalNotificationType.Retention1);
			}
			else {
				LocalNotificationController.instance.SetRetentionNotification(2, LocalNotificationController.LocalNotificationType.Retention1);
			}
			
			offlineProgress = InactiveGameplayModel.instance.CalculateStageAdvance(LocalNotificationController.instance.GetSecondsOfDays(7));
			if ((double)offlineProgress["goldAccumulated"] > 0) {
				LocalNotificationController.instance.SetLocalNotification(LocalNotificationController.instance.GetSecondsOfDays(7), title, GHTool.Format(body, GHTool.ShowDoubleInShortString((double)offlineProgress["goldAccumulated"], true)), LocalNotificationController.LocalNotificationType.Retention1);
			}
			else {
				LocalNotificationController.instance.SetRetentionNotification(7, LocalNotificationController.LocalNotificationType.Retention1);
			}
			
			offlineProgress = InactiveGameplayModel.instance.CalculateStageAdvance(LocalNotificationController.instance.GetSecondsOfDays(10));
			if ((double)offlineProgress["goldAccumulated"] > 0) {
				LocalNotificationController.instance.SetLocalNotification(LocalNotificationController.instance.GetSecondsOfDays(10), title, GHTool.Format(body, GHTool.ShowDoubleInShortString((double)offlineProgress["goldAccumulated"], true)), LocalNotificationController.LocalNotificationType.Retention1);
			}
			else {
				LocalNotificationController.instance.SetRetentionNotification(10, LocalNotificationController.LocalNotificationType.Retention1);
			}
		}
		else {
			LocalNotificationController.instance.SetRetentionNotification(2, LocalNotificationController.LocalNotificationType.Retention1);
			LocalNotificationController.instance.SetRetentionNotification(7, LocalNotificationController.LocalNotificationType.Retention2);
			LocalNotificationController.instance.SetRetentionNotification(10, LocalNotificationController.LocalNotificationType.Retention3);
		}
		
		// Regen of zero or less skips the mana reminder, which also keeps the division below from
		// dividing by zero.
		if (PlayerModel.instance.currentManaRegen > 0) {
			// Seconds until mana is full. For example, cap 100, current 40 and regen 0.05 gives
			// 1200 s. That passes the 600 s threshold, so the notification fires at 1500 s. A
			// refill under ten minutes gets no notification.
			float runningTotal = (PlayerModel.instance.currentManaCap - PlayerModel.instance.currentMana) / PlayerModel.instance.currentManaRegen;
			
			if (runningTotal >= 10 * 60) { // 10 minutes in seconds
				runningTotal += 5 * 60; // 5 minutes in seconds
				
				string title = GameModel.deviceType == DeviceType.iOS ? LocalizationModel.GetLocalizedString("NOTIFICATION_MANA_REGEN_TITLE_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_MANA_REGEN_TITLE_ANDROID");
				string body = GameModel.deviceType == DeviceType.iOS ? LocalizationModel.GetLocalizedString("NOTIFICATION_MANA_REGEN_BODY_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_MANA_REGEN_BODY_ANDROID");
				
				LocalNotificationController.instance.SetLocalNotification(Mathf.CeilToInt(runningTotal), title, body, LocalNotificationController.LocalNotificationType.General1);
			}
		}

		// Clan dungeon notification
		var dungeonStartDifference = ClanModel.instance.dungeonStartTime - GHTime.currentTimeUTC;
		var tenMinutesTimeSpan = TimeSpan.FromSeconds(60 * 10);
		// A start more than ten minutes away gets a "soon" notice ten minutes early, so a start 30
		// minutes out fires at 1200 s. Between zero and ten minutes away, a "can play" notice
		// fires at the start itself. A start already past schedules nothing.
		if (dungeonStartDifference > tenMinutesTimeSpan) {
			string title = GameModel.deviceType == DeviceType.iOS ? LocalizationModel.GetLocalizedString("NOTIFICATION_DUNGEON_CAN_PLAY_TITLE_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_DUNGEON_CAN_PLAY_TITLE_ANDROID");
			string body = GameModel.deviceType == DeviceType.iOS ? LocalizationModel.GetLocalizedString("NOTIFICATION_DUNGEON_CAN_PLAY_SOON_BODY_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_DUNGEON_CAN_PLAY_SOON_BODY_ANDROID");
			LocalNotificationController.instance.SetLocalNotification( (int)(dungeonStartDifference.TotalSeconds - tenMinutesTimeSpan.TotalSeconds), title, body, LocalNotificationController.LocalNotificationType.General1);
		}
		else if (dungeonStartDifference > TimeSpan.Zero) {
			string title = GameModel.deviceType == DeviceType.iOS ? LocalizationModel.GetLocalizedString("NOTIFICATION_DUNGEON_CAN_PLAY_TITLE_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_DUNGEON_CAN_PLAY_TITLE_ANDROID");
			string body = GameModel.deviceType == DeviceType.iOS ? LocalizationModel.GetLocalizedString("NOTIFICATION_DUNGEON_CAN_PLAY_BODY_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_DUNGEON_CAN_PLAY_BODY_ANDROID");
			LocalNotificationController.instance.SetLocalNotification( (int)dungeonStartDifference.TotalSeconds, title, body, LocalNotificationController.LocalNotificationType.General1);
		}
	}
	
	public void HandleCriticalExceptionFound() {
        // Only calls SaveModel.AllowSaving(false); nothing in this class turns it back on.
        SaveModel.AllowSaving(false);
    }

	public static void ResizeCameras() {
		// Portrait screens use half of 10.8 scaled by height over width, so 1080x1920 gives 10.8 ×
		// 1.778 × 0.5 = 9.6. Square and landscape screens use 5.4. The starting 1.0 is always
		// overwritten, and the HUD camera gets the same size when a HUD exists.
		var cameraSize = 1.0f;
		if (Camera.main.pixelHeight > Camera.main.pixelWidth) {
			cameraSize = 10.8f * ((float)Camera.main.pixelHeight / (float)Camera.main.pixelWidth) * 0.5f;
		} else {
			cameraSize = 5.4f;
		}
		Camera.main.orthographicSize = cameraSize;
		if (HUD.instance != null) {
			HUD.instance.HUDCamera.orthographicSize = cameraSize;
		}
	}
	
	void InactiveElapsedTimeHandler(float timeElapsed) {
		if (PrestigeModel.instance.isPrestiging) {
			return;
		}
	
		if (GameResumeDelegate != null) {
			GameResumeDelegate(timeElapsed);
		}
	}
}
