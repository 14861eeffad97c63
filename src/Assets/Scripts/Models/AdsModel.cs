using UnityEngine;

public class AdsModel : Singleton<AdsModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
	public System.Action VideoWatchedDelegate;
	public System.Action VideoFailedDelegate;

	//SAVED: fairy videos the player said yes to, less the ones turned down
	private int watchVideoCount = 0;

	//no video ad network is linked in this build: no video is ever there to show, so the video fails
	//(VideoWatchedDelegate is what an ad network would raise once a video was seen)
	public void ShowFairyVideo()
	{
		GHDebug.Log("No fairy video available");
		if (VideoFailedDelegate != null)
		{
			VideoFailedDelegate();
		}
	}

	//the game's page in the store, where it can be rated or updated
	public void ShowRateGamePage()
	{
		Application.OpenURL("market://details?id=" + GHPlugin.GetAndroidBundleIdentifier());
	}

	public void IncrementWatchVideoCount()
	{
		watchVideoCount++;
	}

	public void DecrementWatchVideoCount()
	{
		watchVideoCount--;
	}

	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		saveDict["watchVideoCount"] = watchVideoCount;
	}

	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		watchVideoCount = saveDict.GetValueOrDefault<int>("watchVideoCount", 0);
	}
}
