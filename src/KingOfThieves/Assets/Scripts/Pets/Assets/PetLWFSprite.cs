/*
 * Extends the LWF sprite for pets with per-tracker position and rotation tables loaded from text
 * data and read back for the current frame. LoadTrackingInfo fills one table pair per tracker ID,
 * GetTrackID picks that ID, and the two getters look up the current frame in it. Initialize starts
 * loading and picks the starting playback in the same call, without waiting for loading to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class PetLWFSprite : LWFSprite<PetAnimations>
{   
	public LWFAsset[] trackFlagsAssetDM;

	override public void Initialize ()
	{
		// Playback of clip 0 is chosen right after the loading coroutine starts, not after it
		// ends.
		StartCoroutine("LoadLWF");

		if (playOnStart)
		{
			if (loopedOnStart)
			{
				PlayLoopedClip(0);
			}
			else
			{
				PlayClipOnce(0);
			}
		}
		else
		{
			Stop();
		}
	}


	override protected IEnumerator LoadLWF()
	{
		HashSet<string> bundledAsset = new HashSet<string>();

		while (bundledAsset.Count > 0)
			yield return null;

		// The base loading runs as its own nested coroutine.
		StartCoroutine (base.LoadLWF() );
	}
	
	public void LoadTrackingInfo(TextAsset data, int iIndex)
	{
		if(data == null)
		{
			Debug.LogError("Error: Failed to load track flags. <" + this.GetType().ToString() + ">");
			return;
		}

		string trackerID = GetTrackID(iIndex);
		
		// A tracker ID already present is left unchanged, so loading the same data twice does
		// nothing.
		if (allTrackedPositions.ContainsKey(trackerID) || allTrackedRotations.ContainsKey(trackerID))
			return;

		allTrackedPositions[trackerID] = new Dictionary<int, Vector3>();
		allTrackedRotations[trackerID] = new Dictionary<int, Vector3>();

		string trimText = data.text;
		
		// Each non-blank line holds a frame index, x, y and a Z rotation; invariant culture makes
		// "." the decimal separator under every locale. A later row with the same index overwrites
		// the earlier one.
		foreach(string row in trimText.Split('\n'))
		{
			if(row.Trim() == string.Empty) continue;
			string[] values = GHTool.ParseRow(row);
			int index = Convert.ToInt32(values[0], CultureInfo.InvariantCulture);
			float posX = (float)Convert.ToDouble(values[1], CultureInfo.InvariantCulture);
			float posY = (float)Convert.ToDouble(values[2], CultureInfo.InvariantCulture);
			float rotZ = (float)Convert.ToDouble(values[3], CultureInfo.InvariantCulture);
			
			allTrackedPositions[trackerID][index] = new Vector3(posX, posY, 0.0f);
			// The rotation is read in radians and stored in degrees about Z; 1.5708 becomes about
			// 90.
			allTrackedRotations[trackerID][index] = (Vector3.forward * rotZ * Mathf.Rad2Deg);
		}
	}

	public Vector3 GetTrackedItemPosition(int iIndex)
	{
		if (trackObject)
		{
			Vector3 trackPosition;
			// A frame with no row leaves trackPosition at its default, so the result is
			// Vector3.zero.
			allTrackedPositions[GetTrackID(iIndex)].TryGetValue(currentFrame, out trackPosition);
			return trackPosition;
		}
		else
			return Vector3.zero;
	}

	public Vector3 GetTrackeItemRotation (int iIndex)
	{
		if (trackObject)
		{
			Vector3 trackRotation;
			allTrackedRotations[GetTrackID (iIndex)].TryGetValue (currentFrame, out trackRotation);
			return trackRotation;
		}
		else
			return Vector3.zero;
	}

	public virtual string GetTrackID(int iIndex)
	{
		// An empty asset path falls back to the type name, so such entries share one ID, such as
		// "PetLWFSprite". iIndex must be within trackFlagsAssetDM.
		return (trackFlagsAssetDM[iIndex].assetPath.Length > 0) ? trackFlagsAssetDM[iIndex].assetPath : this.GetType().ToString();
	}
}
