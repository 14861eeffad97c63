/*
 * Counts player taps in a window that resets every eight hours and reports whether the count is
 * within a server-set maximum. Start subscribes to the tap delegate and starts a loop that checks
 * the reset time once a minute. Both the count and the next reset time are saved, so the window
 * survives restarts.
 */
using UnityEngine;
using System.Collections;

public class AntiCheatModelScript : Singleton<AntiCheatModelScript>, ISavable<ISavableGlobal>
{
	//anti hack stuff
	int totalPlayerTaps;
	System.DateTime nextRefreshTapTime;
	System.TimeSpan nextRefreshDuration = new System.TimeSpan(8,0,0);

	// Use this for initialization
	void Start ()
	{
		Singleton<PlayerController>.instance.PlayerTapDelegate += LogPlayerTap;
		StartCoroutine(UpdateTimeCoroutine());
	}
	
	IEnumerator UpdateTimeCoroutine()
	{
		// The reset is checked every 60 seconds, so it can happen up to a minute after its due
		// time.
		while(true)
		{
			//refresh count
			if(nextRefreshTapTime <= GHTime.currentTimeUTC)
			{
				nextRefreshTapTime = GHTime.currentTimeUTC + nextRefreshDuration;
				RefreshTapCount();
			}
			yield return new WaitForSeconds(60);
		}
	}

	void RefreshTapCount()
	{
		totalPlayerTaps = 0;
	}

	void LogPlayerTap()
	{
		totalPlayerTaps ++;
	}

	public bool CanPlayerAttack()
	{
		// A count exactly equal to the maximum still allows attacking.
		return totalPlayerTaps <= ServerVarsModel.antiCheatMaxTapCount;
	}

	#region SAVING
	public void SaveToSaveDict( SaveDict<ISavableGlobal> saveDict )
	{
		saveDict.Add("antiCheatRefreshTime", nextRefreshTapTime);

		saveDict.Add("totalPlayerTaps", totalPlayerTaps);
	}
	
	public void LoadFromSaveDict( SaveDict<ISavableGlobal> saveDict )
	{
		totalPlayerTaps = saveDict.GetValueOrDefault<int>("totalPlayerTaps", 0);
		// With no saved time, a full eight-hour window starts from load.
		nextRefreshTapTime = saveDict.GetValueOrDefault<System.DateTime>("antiCheatRefreshTime", GHTime.currentTimeUTC+ nextRefreshDuration);
	}
	#endregion
}
