/*
 * Keeps the push device registration in step with the notification option and the language.
 * Handlers for language, resume and option events are attached in Awake and removed in OnDestroy.
 * SetupNotifications clears the stored device token whenever notifications are off. A language
 * change resends any stored token with the new language through ServerAPI.SetDevice.
 */
using UnityEngine;

public class PushNotificationController : Singleton<PushNotificationController>
{
	private void Awake()
	{
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChangedHandler;
		Singleton<GameController>.instance.GameResumeDelegate += GameResumeHandler;
		Singleton<OptionsController>.instance.NotificationOptionChangedDelegate += NotificationOptionChangedHandler;
	}
	
	private void OnDestroy()
	{
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChangedHandler;
		Singleton<GameController>.instance.GameResumeDelegate -= GameResumeHandler;
		Singleton<OptionsController>.instance.NotificationOptionChangedDelegate -= NotificationOptionChangedHandler;
	}
	
	private void Start()
	{
		SetupNotifications();
	}
	
	private void SetupNotifications()
	{
		// With the token cleared, TrySendingDeviceTokenAgain has nothing to send until a token is
		// stored again.
		if (!Singleton<OptionsController>.instance.optionNotification)
		{
			Singleton<PushNotificationModel>.instance.deviceToken = string.Empty;
		}
	}
	
	private void LanguageChangedHandler(Language language)
	{
		TrySendingDeviceTokenAgain();
	}

	private void TrySendingDeviceTokenAgain()
	{
		// Both a non-empty token and notifications switched on are required before anything is
		// sent.
		if (!string.IsNullOrEmpty(Singleton<PushNotificationModel>.instance.deviceToken) && Singleton<OptionsController>.instance.optionNotification)
		{
			SetDevice(Singleton<PushNotificationModel>.instance.deviceToken, Singleton<PushNotificationModel>.instance.GetNotificationPlatformString(), LocalizationModel.currentLanguage);
		}
	}
	
    public void SetDevice(string deviceToken, string devicePlatform, Language currentLanguage)
    {
		// The language goes to the server as its enum string; the reply is passed to
		// SetDeviceCallback.
		ServerAPI.SetDevice(deviceToken, devicePlatform, GHTool.GetEnumString(currentLanguage), SetDeviceCallback);
	}
	
	private void SetDeviceCallback(ServerResponse response)
	{
	}
    private void GameResumeHandler(float time)
    {
        ResetBadgeNumber();
    }
    public void ResetBadgeNumber()
    {

    }
	
	private void NotificationOptionChangedHandler(bool notificationsEnabled)
	{
		SetupNotifications();
		
		// Only turning notifications on resets the sent flag; turning them off just clears the
		// token in SetupNotifications.
		if (Singleton<OptionsController>.instance.optionNotification)
		{	
			Singleton<PushNotificationModel>.instance.hasTriedSendingDeviceToken = false;
		}
	}
}
