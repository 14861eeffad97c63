/*
 * Holds the push device token and a flag for whether sending it has been tried, and names the
 * notification platform. On Android the name is "amazon" or "google" depending on the store; on
 * other devices it is the lowercased device type name.
 */
using UnityEngine;

public class PushNotificationModel : Singleton<PushNotificationModel>
{	
	public string deviceToken {get; set;}
	public bool hasTriedSendingDeviceToken {get; set;}
	
	private void Awake()
	{
		hasTriedSendingDeviceToken = false;
	}
	
	public string GetNotificationPlatformString()
	{
		if (GameModel.deviceType == DeviceType.android)
		{
			if (GameModel.isAmazonAppStore)
			{
				return "amazon";
			}
			else
			{
				return "google";
			}
		}

		return GHTool.GetEnumString(GameModel.deviceType).ToLower();
	}
}
