/*
 * While isShowing is set, copies the remaining penalty time into a text and its drop shadow every
 * frame, and asks the HUD to hide the button once the penalty reaches zero.
 */
using UnityEngine;
using System;

public class CheaterGoldButtonScript : MonoBehaviour {
	public TMPro.TextMeshPro timerText;
	public TMPro.TextMeshPro dropShadowText;
	string s;
	
	public bool isShowing = false;
	
	void Update () { 
		if (isShowing) {
			if (GHTime.GetPenaltyTime() == TimeSpan.Zero )
				Singleton<HUD>.instance.ShowCheaterGoldButton(false);
			
			s = GHTool.ShowTimeSpanHoursMinutesSeconds(GHTime.GetPenaltyTime());
			timerText.text = s;
			dropShadowText.text = s;
		}
    }
	

}
