/*
 * Schedules and cancels Android local notifications through GHPlugin. Nothing is scheduled while
 * the notification option is off. Retention reminders pick platform-specific title and body
 * strings and insert the localized background name for the current stage.
 */
using System;
using MiniJSON;
using UnityEngine;

public class LocalNotificationController : Singleton<LocalNotificationController>
{

	public enum LocalNotificationType
    {
		/// <summary>
		/// SetLocalNotification refuses this negative value; the others map to 0 through 7 and are
		/// passed on as the notification ID.
		/// </summary>
		None = -1,
		Retention1,
		Retention2,
		Retention3,
		General1,
		General2,
		General3,
		General4,
		General5
    }

	// Use this for initialization
	void Start()
    {
	}

    public void SetRetentionNotification(int days, LocalNotificationType type)
    {
        if (Singleton<OptionsController>.instance.optionNotification == false)
            return;
        
        int retentionSeconds = GetSecondsOfDays(days);
		string title = (GameModel.deviceType == DeviceType.Apple) ? LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_TITLE_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_TITLE_ANDROID");
		string body = (GameModel.deviceType == DeviceType.Apple) ? LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_NO_HELPER_BODY_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_NO_HELPER_BODY_ANDROID");
                                                            
		// The stage's background theme, looked up with CharacterType.SwordMaster, is localized and
		// inserted into the body text.
		string tempName = LocalizationModel.GetLocalizedString(("BACKGROUND_NAME_" + Singleton<BackgroundModel>.instance.GetBackgroundThemeByLevel((int)Singleton<StageLogicController>.instance.currentStage, CharacterType.SwordMaster, false).ToString())).Trim();

		SetLocalNotification(retentionSeconds, title, GHTool.Format(body, tempName), type);

    }

	public int GetSecondsOfDays(int days) 
	{
		// For example, 3 days gives 3 * 86400 = 259200 seconds.
		return days * 24 * 60 * 60;
	}


	public void SetLocalNotification(int waitTime, string title, string body, LocalNotificationType type)
	{
        // The option is checked here too, so direct callers are also blocked when notifications
        // are off.
        if (type < 0 || Singleton<OptionsController>.instance.optionNotification == false)
            return;

		if (GameModel.isTestMode) {
			Debug.Log ("[" + type.ToString () + "] -> title: " + title + ", message: " + body + " -> in " + waitTime + " seconds");
		}

		// Reusing an enum value as the ID ties each reminder type to one notification slot.
		GHPlugin.ScheduleLocalAndroidNotification(waitTime, title, body, (int)type);
	}

    public void ClearAllLocalNotifications() 
	{
		GHPlugin.CancelAllLocalAndroidNotification();
    }

    public void RegisterLocalNotification() 
	{

    }
}
