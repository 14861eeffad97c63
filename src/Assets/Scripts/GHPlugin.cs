using System.Collections.Generic;
using UnityEngine;

//The game's native plugin: what the Android side gives the game (advertising id, package name,
//native dialogs, local notifications). This build has no Android side, so the plugin keeps what it is
//asked for itself: the notifications scheduled and the dialogs shown can be read.
public static class GHPlugin
{
	public class LocalNotification
	{
		public int id;
		public int delaySeconds;
		public string title;
		public string body;
	}

	public class NativeDialog
	{
		public string title;
		public string message;
		public string buttonText;
		public bool quitOnClose;
	}

	private const string ADVERTISING_ID_KEY = "gh_advertising_id";

	public static List<LocalNotification> scheduledNotifications = new List<LocalNotification>();
	public static List<NativeDialog> shownDialogs = new List<NativeDialog>();

	//made once for this device and kept
	public static string GetAdvertisingID()
	{
		string adID = PlayerPrefs.GetString(ADVERTISING_ID_KEY, string.Empty);
		if (string.IsNullOrEmpty(adID))
		{
			adID = System.Guid.NewGuid().ToString();
			PlayerPrefs.SetString(ADVERTISING_ID_KEY, adID);
			PlayerPrefs.Save();
		}
		return adID;
	}

	//the package the running app was built as
	public static string GetAndroidBundleIdentifier()
	{
		return Application.identifier;
	}

	//shown and closed with its one button; the app quits then if asked
	public static void ShowNativeDialog(string iTitle, string iMessage, string iButtonText, bool iQuitOnClose)
	{
		NativeDialog dialog = new NativeDialog();
		dialog.title = iTitle;
		dialog.message = iMessage;
		dialog.buttonText = iButtonText;
		dialog.quitOnClose = iQuitOnClose;
		shownDialogs.Add(dialog);
		Debug.Log("[" + iTitle + "] " + iMessage + " (" + iButtonText + ")");

		if (iQuitOnClose)
		{
			Application.Quit();
		}
	}

	public static void ScheduleLocalAndroidNotification(int iDelaySeconds, string iTitle, string iBody, int iID)
	{
		LocalNotification notification = new LocalNotification();
		notification.id = iID;
		notification.delaySeconds = iDelaySeconds;
		notification.title = iTitle;
		notification.body = iBody;
		scheduledNotifications.Add(notification);
	}

	public static void CancelAllLocalAndroidNotification()
	{
		scheduledNotifications.Clear();
	}
}
