/*
 * Holds one instance of every TutorialInfo subclass, keyed by its tutorialID and built by
 * reflection in Awake, and routes status queries, activation and completion to them. When the game
 * controller signals that the save file is loaded, each tutorial that is not Completed gets Init
 * once. For loaded statuses to count, LoadFromSaveDict and LoadFromServer must run before that
 * signal. Saving writes each tutorial's own data and status under its ID string. It also spawns
 * the pointing-finger prefab that tutorials use.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class TutorialModel : Singleton<TutorialModel>, ISavable<ISavableGlobal>, IServerSave
{
	/// <summary>
	/// TutorialInfo.Complete invokes this with the ID of each tutorial that has just become
	/// Completed.
	/// </summary>
	public Action<TutorialID> TutorialCompleteDelegate;
	public GameObject tutorialFingerPrefab;
	
	/// <summary>
	/// Keys are compared with GHComparers.TutorialIDComparer; subclasses that report the same
	/// tutorialID overwrite each other, and the last one created wins.
	/// </summary>
	private Dictionary<TutorialID, TutorialInfo> allTutorialInfos;

	void Awake()
	{
		// Collects every subclass of TutorialInfo in its assembly; each one needs a public
		// parameterless constructor for Activator.CreateInstance below.
		List<Type> tutorialTypes = typeof(TutorialInfo).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(TutorialInfo))).ToList();

		allTutorialInfos = new Dictionary<TutorialID, TutorialInfo>(tutorialTypes.Count, GHComparers.TutorialIDComparer);
		for(int i = 0; i < tutorialTypes.Count; i++)
		{
			TutorialInfo tutInfo = (TutorialInfo)Activator.CreateInstance(tutorialTypes[i]);
			allTutorialInfos[tutInfo.tutorialID] = tutInfo;
		}
			
		// The handler is declared as null first so the lambda can refer to itself and unsubscribe
		// after its first run.
		Action saveLoadedHandler = null;
		saveLoadedHandler = () => {
			foreach(TutorialInfo tutorial in allTutorialInfos.Values)
			{
				// By this point statuses reflect the loaded save, so completed tutorials are
				// skipped and every other one is reset to Incomplete by Init and may start
				// watching for its trigger.
				if(tutorial.tutorialStatus != TutorialStatus.Completed)
					tutorial.Init();
			}

			Singleton<GameController>.instance.SaveFileLoadedDelegate -= saveLoadedHandler;
		};
		Singleton<GameController>.instance.SaveFileLoadedDelegate += saveLoadedHandler;
	}

	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		// For each tutorial it writes an entry keyed by the ID string that holds a "data"
		// dictionary filled by the tutorial and its "status"; LoadFromSaveDict reads the same
		// shape back.
		foreach(KeyValuePair<TutorialID, TutorialInfo> kvp in allTutorialInfos)
		{
			SaveDict<ISavableGlobal> tutorialDict = new SaveDict<ISavableGlobal>();
			SaveDict<ISavableGlobal> dataDict = new SaveDict<ISavableGlobal>();

			kvp.Value.SaveToSaveDict(dataDict);
			tutorialDict["data"] = dataDict;
			tutorialDict["status"] = kvp.Value.tutorialStatus;

			saveDict[kvp.Key.GetEnumString()] = tutorialDict;
		}
	}

	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		foreach(KeyValuePair<string, object> kvp in saveDict)
		{
			// Entries whose parsed ID is not registered are ignored; a missing "data" or "status"
			// key leaves that part of the tutorial unchanged.
			TutorialID tutorialID = kvp.Key.GetEnum<TutorialID>();
			if(allTutorialInfos.ContainsKey(tutorialID))
			{
				TutorialInfo tutorialInfo = allTutorialInfos[tutorialID];
				SaveDict<ISavableGlobal> tutorialDict = saveDict.GetValueOrEmpty<SaveDict<ISavableGlobal>>(kvp.Key);
				if(tutorialDict.ContainsKey("data"))
				{
					SaveDict<ISavableGlobal> dataDict = tutorialDict.GetValueOrEmpty<SaveDict<ISavableGlobal>>("data");
					tutorialInfo.LoadFromSaveDict(dataDict);
				}
				if(tutorialDict.ContainsKey("status"))
				{
					tutorialInfo.tutorialStatus = tutorialDict.GetValueOrDefault<TutorialStatus>("status", TutorialStatus.None);
				}
			}
		}
	}

	public void SaveToServer(Dictionary<string, object> saveDict)
	{
	}

	/// <summary>
	/// Does not read saveDict. It marks a fixed list of tutorials as Completed, so Init skips them
	/// after the save-loaded signal; IDs that are not registered are passed over.
	/// </summary>
	public void LoadFromServer(Dictionary<string, object> saveDict)
	{
		if(allTutorialInfos.ContainsKey(TutorialID.ActiveSkill))
			allTutorialInfos[TutorialID.ActiveSkill].tutorialStatus = TutorialStatus.Completed;
		if(allTutorialInfos.ContainsKey(TutorialID.BossBattle))
			allTutorialInfos[TutorialID.BossBattle].tutorialStatus = TutorialStatus.Completed;
		if(allTutorialInfos.ContainsKey(TutorialID.Clan))
			allTutorialInfos[TutorialID.Clan].tutorialStatus = TutorialStatus.Completed;
		if(allTutorialInfos.ContainsKey(TutorialID.HelperTab))
			allTutorialInfos[TutorialID.HelperTab].tutorialStatus = TutorialStatus.Completed;
		if(allTutorialInfos.ContainsKey(TutorialID.PetTab))
			allTutorialInfos[TutorialID.PetTab].tutorialStatus = TutorialStatus.Completed;
		if(allTutorialInfos.ContainsKey(TutorialID.PlayerTab))
			allTutorialInfos[TutorialID.PlayerTab].tutorialStatus = TutorialStatus.Completed;
		if(allTutorialInfos.ContainsKey(TutorialID.Shop))
			allTutorialInfos[TutorialID.Shop].tutorialStatus = TutorialStatus.Completed;
		if(allTutorialInfos.ContainsKey(TutorialID.SkillPoint))
			allTutorialInfos[TutorialID.SkillPoint].tutorialStatus = TutorialStatus.Completed;
		if(allTutorialInfos.ContainsKey(TutorialID.InactiveGold))
			allTutorialInfos[TutorialID.InactiveGold].tutorialStatus = TutorialStatus.Completed;
		if(allTutorialInfos.ContainsKey(TutorialID.ArtifactTab))
			allTutorialInfos[TutorialID.ArtifactTab].tutorialStatus = TutorialStatus.Completed;
		if(allTutorialInfos.ContainsKey(TutorialID.Transmorph))
			allTutorialInfos[TutorialID.Transmorph].tutorialStatus = TutorialStatus.Completed;
	}
	
	public void SyncToServer(Dictionary<string, object> data)
	{}

	/// <summary>
	/// Unregistered IDs report None instead of throwing.
	/// </summary>
	public TutorialStatus GetTutorialStatus(TutorialID tutorialID)
	{
		if(allTutorialInfos.ContainsKey(tutorialID))
			return allTutorialInfos[tutorialID].tutorialStatus;
		return TutorialStatus.None;
	}

	/// <summary>
	/// Returns true only when the tutorial exists and its own Activate or Complete accepted the
	/// transition.
	/// </summary>
	public bool ActivateTutorial(TutorialID tutorialID)
	{
		if(allTutorialInfos.ContainsKey(tutorialID))
			return allTutorialInfos[tutorialID].Activate();
		return false;
	}

	public bool CompleteTutorial(TutorialID tutorialID)
	{
		if(allTutorialInfos.ContainsKey(tutorialID))
			return allTutorialInfos[tutorialID].Complete();
		return false;
	}
	
	public TutorialFingerScript CreateTutorialFinger(Vector3 position, Vector3 rotation, bool inverted = false, bool onHUD = false, Transform parent = null)
	{
		// The object is spawned with identity rotation and then rotated by the given Euler angles
		// in degrees; inverted mirrors it horizontally by negating the x scale.
		GameObject newObj = Instantiate(tutorialFingerPrefab, position, Quaternion.identity);
		newObj.transform.rotation = Quaternion.Euler(rotation);
		if(inverted)
		{
			Vector3 scale = newObj.transform.localScale;
			scale.x *= -1f;
			newObj.transform.localScale = scale;
		}
		if(onHUD)
		{
			// onHUD moves the object and its direct children to the HUD layer. Deeper descendants
			// keep their layer, because foreach over a Transform visits only immediate children.
			int layer = LayerMask.NameToLayer("HUD");
			newObj.layer = layer;
			foreach(Transform child in newObj.transform)
			{
				child.gameObject.layer = layer;
			}
		}
		
		if(parent != null)
		{
			// SetParent keeps the world position by default, so the finger stays at the given
			// position.
			newObj.transform.SetParent(parent);
		}

		// Returns null if the prefab has no TutorialFingerScript.
		return newObj.GetComponent<TutorialFingerScript>();
	}
}
