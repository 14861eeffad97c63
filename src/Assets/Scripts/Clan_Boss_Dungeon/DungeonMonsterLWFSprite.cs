/*
 * Animates a clan-dungeon monster and paints its look. Before the base LWF load, one text asset
 * per track index is parsed into per-frame position and rotation tables, which tracking objects
 * read by currentFrame. SetUpSheet copies part images from Resources into layout rectangles of the
 * shared atlas, then notifies the dungeon script. EraseTexture later clears chosen rectangles.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;
public class DungeonMonsterLWFSprite : LWFSprite<DungeonMonsterAnimations> {
	private ClanDungeonScript currentClanDungeonScript;
	public LWFAsset[] trackFlagsAssetDM;


	public override void Initialize()
	{
		StartCoroutine("LoadLWF");

		if (playOnStart)
		{
			if (loopedOnStart)
			{
				PlayLoopedClip(0, null);
			}
			else
			{
				PlayClipOnce(0, null);
			}
		}
		else
		{
			Stop();
		}
	}

	protected override IEnumerator LoadLWF()
	{
		var loadingAssets = new HashSet<string>();
        for (int i = 0; i < trackFlagsAssetDM.Length; i++)
        {
            // Entries with no path are skipped. A failed load is logged, and that index gets no
            // table.
            if (!string.IsNullOrEmpty(trackFlagsAssetDM[i].assetPath))
            {
                var trackedFlagsAsset = trackFlagsAssetDM[i].LoadAsset<TextAsset>();
                if (trackedFlagsAsset != null)
                {
                    LoadTrackingInfo(trackedFlagsAsset, i);
                }
                else
                {
                    Debug.LogError("Failed to load Track Flags: " + trackFlagsAssetDM[i].assetPath);
                }
            }
        }
	    while (loadingAssets.Count > 0)
		{
			yield return null;
		}
		    
		// Base LWF loading starts only after every track file has been read.
		StartCoroutine(base.LoadLWF());
	}

	/// <summary>
	/// Each non-blank row gives frame, x, y and an angle in radians. Numbers are parsed with
	/// invariant culture, so decimal points read the same under any locale. Example: fields 12,
	/// 1.5, -3 and 1.5708 store position (1.5, -3, 0) and rotation (0, 0, about 90) for frame 12. A
	/// repeated frame overwrites the earlier row.
	/// </summary>
	public void LoadTrackingInfo(TextAsset data,int iIndex)
	{
		// Return if there is no tracking data.
		if (data == null)
		{
			Debug.LogError("Error: Failed to load track flags. <" + this.GetType().ToString() + ">");
			return;
		}
		
		// Load all the tracking info.
		var trackID = GetTrackID(iIndex);
		// An ID already present in either table is not parsed again.
		if (allTrackedPositions.ContainsKey(trackID) ||
		    allTrackedRotations.ContainsKey(trackID))
		{
			// Cached tracking data already loaded.  Ignore loaded if cached.
			return;
		}
		else
		{
			allTrackedPositions[trackID] = new Dictionary<int, Vector3>();
			allTrackedRotations[trackID] = new Dictionary<int, Vector3>();
		}
		
		var lines = data.text;
		var trackingLines = lines.Split('\n');
		foreach (var line in trackingLines)
		{
			if (line.Trim() == string.Empty) continue;
			var fields = GHTool.ParseRow(line);
			int frame = Convert.ToInt32(fields[0]);
			float xPos = (float)Convert.ToDouble(fields[1], CultureInfo.InvariantCulture);
			float yPos = (float)Convert.ToDouble(fields[2], CultureInfo.InvariantCulture);
			float dir = (float)Convert.ToDouble(fields[3], CultureInfo.InvariantCulture);
			allTrackedPositions[trackID][frame] = new Vector3(xPos, yPos, 0);
			allTrackedRotations[trackID][frame] = Vector3.forward * dir * Mathf.Rad2Deg;
		}

	}

	/// <summary>
	/// Looks up the row for the sprite's currentFrame. A frame with no row gives Vector3.zero, as
	/// does tracking being off.
	/// </summary>
	public Vector3 GetTrackedItemPosition(int iIndex)
	{
		if (trackObject)
		{
			Vector3 result;
			allTrackedPositions[GetTrackID(iIndex)].TryGetValue(currentFrame, out result);
			return result;
		}
		return Vector3.zero;
	}
	/// <summary>
	/// Same lookup against the rotation table, which holds Euler angles in degrees about z.
	/// </summary>
	public Vector3 GetTrackeItemRotation(int iIndex)
	{
		if (trackObject)
		{
			Vector3 result;
			allTrackedRotations[GetTrackID(iIndex)].TryGetValue(currentFrame, out result);
			return result;
		}
		return Vector3.zero;
	}

	/// <summary>
	/// The asset path doubles as the table key. An empty path falls back to the type name.
	/// </summary>
	public virtual string GetTrackID(int iIndex)
	{
		if (trackFlagsAssetDM[iIndex].assetPath.Length > 0)
			return trackFlagsAssetDM[iIndex].assetPath;
		else
			return this.GetType().ToString();
	}

	/// <summary>
	/// Keeps the dungeon script to notify when painting finishes, then paints over several frames
	/// in a coroutine.
	/// </summary>
	public void SetUpSheet(int iMonsterNumber, ClanDungeonScript iClanDungeonScript)
	{
		currentClanDungeonScript = iClanDungeonScript;
		StartCoroutine(SetUpSheet2(iMonsterNumber));
	}
	/// <summary>
	/// After one frame's wait, every layout name goes into a pending list. For each of the
	/// monster's parts, its image names are removed from that list and painted from
	/// ClanMonster_&lt;variant&gt;. Whatever remains is painted from ClanMonster_0. The target is
	/// the main texture of the last child MeshRenderer's shared material. It is edited in place and
	/// uploaded once at the end.
	/// </summary>
	public IEnumerator SetUpSheet2(int iMonsterNumber)
	{
		yield return null;

		List<string> allNames = new List<string>(ClanDungeonModel.instance.allMonsterPartsLayout.Keys);

		var meshes = GetComponentsInChildren<MeshRenderer>();
		var monsterTexture = meshes[meshes.Length-1].sharedMaterial.mainTexture as Texture2D;
		
		DungeonMonsterParts parts= ClanDungeonModel.instance.GetMonsterParts(iMonsterNumber);

		for (int i = 0; i < parts.partsList.Count; i++)
		{
			string part = parts.partsList[i].first;
			int monster = parts.partsList[i].second;
			List<string> pngNames = ClanDungeonModel.instance.GetMonsterRef(part);
			
			for (int j = 0; j < pngNames.Count; j++)
			{
				if (allNames.Contains(pngNames [j]))
				{
					allNames.Remove(pngNames [j]);
				}
				
				yield return null;

				DungeonMonsterLayout layout = ClanDungeonModel.instance.GetLayout(pngNames[j]);

				// Example: part variant 3 with layout name N loads
				// ClanMonsterPNGs/ClanMonster_3/N.
				var tex = Resources.Load("ClanMonsterPNGs/ClanMonster_" + monster + "/" + layout.name, typeof(Texture2D)) as Texture2D;
				
				if (tex == null)
				{
					Debug.LogError(layout.name + " " + monster);
				}
				
				// A layout flagged rotated is turned 90 degrees first, so its pixels match the
				// rectangle's width and height.
				if (layout.rotated)
				{
					RotateTexture(tex);
				}
				
				var pix = tex.GetPixels32();
				int x = (int)layout.point.x;
				int y = (int)layout.point.y;
				int w = (int)layout.size.x;
				int h = (int)layout.size.y;
				
				monsterTexture.SetPixels32(x, y, w, h, pix);
				// The source image is released once its pixels are in the atlas.
				Resources.UnloadAsset(tex);
			}
		}

		for (int i = 0; i < allNames.Count; i++)
		{
			DungeonMonsterLayout layout = ClanDungeonModel.instance.GetLayout(allNames[i]);
			
			var tex = Resources.Load("ClanMonsterPNGs/ClanMonster_0/" + layout.name, typeof(Texture2D)) as Texture2D;
			
			if (tex == null)
			{
				Debug.LogError(layout.name + " 0");
			}
			
			if (layout.rotated)
			{
				RotateTexture(tex);
			}
			
			var pix = tex.GetPixels32();

			int x = (int)layout.point.x;
			int y = (int)layout.point.y;
			int w = (int)layout.size.x;
			int h = (int)layout.size.y;
			yield return null;
			monsterTexture.SetPixels32(x,y,w,h, pix);

			Resources.UnloadAsset(tex);
		}

		monsterTexture.Apply();
		meshes[meshes.Length-1].sharedMaterial.SetTexture("_MainTex", monsterTexture);

		if (currentClanDungeonScript != null)
		{
			currentClanDungeonScript.ShowStartDamage();
		}
	}
	
	/// <summary>
	/// Pixels are read before Resize, which swaps width and height and does not keep the contents.
	/// New pixel (x, y) takes original column newHeight - 1 - y of row x. For a 2 by 3 source, new
	/// (0, 0) takes original index 1.
	/// </summary>
	void RotateTexture(Texture2D iTexture)
	{
		Color32[] originalPixels = iTexture.GetPixels32();
		Color32[] newPixels = new Color32[originalPixels.Length];
		iTexture.Resize(iTexture.height, iTexture.width); // Because we are rotating 90 degrees
		
		int newWidth = iTexture.width;
		int newHeight = iTexture.height;
		
		// Pivot rotate
		for (int y = 0; y < newHeight; y++)
		{
			int yIndex = y * newWidth;
			int newYIndex = newHeight - y - 1;
			for (int x = 0; x < newWidth; x++)
			{
				newPixels[x + yIndex] = originalPixels[newYIndex + x * newHeight];
			}
		}

		iTexture.SetPixels32(newPixels);
	}

	/// <summary>
	/// HandRight and HandLeft expand to their finger and hand layouts. Any other title erases the
	/// layout of that exact name. Each rectangle is filled from a new Color32 array, whose default
	/// entries are transparent black.
	/// </summary>
	public void EraseTexture(string iPartTitle)
	{
		var meshes = GetComponentsInChildren<MeshRenderer>();
		var monsterTexture = meshes[meshes.Length-1].sharedMaterial.mainTexture as Texture2D;

		List<string> eraserNames;
		if (iPartTitle == "HandRight")
		{
			eraserNames = new List<string>() {"Finger101", "Finger1Armor01", "Finger201", "Finger2Armor01", "Finger301", "Finger3Armor01", "FingerThumb01", "FingerThumbArmor01", "Hand01", "HandArmor01"};	
		}
		else if (iPartTitle == "HandLeft")
		{
			eraserNames = new List<string>() {"Finger1Left01", "Finger1ArmorLeft01", "Finger2Left01", "Finger2ArmorLeft01", "Finger3Left01", "Finger3ArmorLeft01", "FingerThumbLeft01", "FingerThumbArmorLeft01", "HandLeft01", "HandArmorLeft01"};
		}
		else
		{
			eraserNames = new List<string>() {iPartTitle};
		}

		for (int i = 0; i < eraserNames.Count; i++)
		{
			DungeonMonsterLayout layout = ClanDungeonModel.instance.GetLayout(eraserNames[i]);
			
			int x = (int)layout.point.x;
			int y = (int)layout.point.y;
			int w = (int)layout.size.x;
			int h = (int)layout.size.y;
			
			Color32[] tempClear = new Color32[w*h];
			
			monsterTexture.SetPixels32(x,y,w,h, tempClear);
		}
		
		monsterTexture.Apply();
		meshes[meshes.Length-1].sharedMaterial.SetTexture("_MainTex", monsterTexture);
	}
}
