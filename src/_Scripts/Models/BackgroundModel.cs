/*
 * Maps stage numbers to backgrounds, bosses and monster lists, and runs the background lock. Awake
 * reads a sheet of background rows (theme, boss, monsters) and a sheet of cycle rows.
 * GetCycleIndex and GetBackgroundIndex turn any stage into a row position, and the boss, monster,
 * theme and icon getters all use that position. A boss death on every fifth stage, or a save load,
 * pins a row position that overrides GetBackgroundThemeByLevel while a coroutine reports lock
 * progress. Platform unlock flags are the only saved state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class BackgroundModel : Singleton<BackgroundModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
	#region Constants

	public const int BIG_BOSS_STAGE_DELTA = 5; //For every ___ stage, there will be a big boss (ex 5 means it will be every 5 stages 5, 10, 15..)

	#endregion


	#region Private Static Members
	
	private static float groundY;
	
	#endregion


	#region Private Members
	
	/// <summary>
	/// Elapsed lock time in seconds, kept between coroutine runs and reset only when the timer
	/// routine completes.
	/// </summary>
	private float timer = 0f;
	#endregion

	#region Datum

	//Each character has a separate list of levels that they will need
	Dictionary<CharacterType, List<BackgroundInfo>> characterToStageDict = new Dictionary<CharacterType, List<BackgroundInfo>>(GHComparers.CharacterTypeComparer);

	/// <summary>
	/// Awake adds one false entry per PlatformPosition, and BackgroundScript reads it by casting
	/// platform array indexes to PlatformPosition.
	/// </summary>
	public Dictionary<PlatformPosition, bool> platformUnlockedDict = new Dictionary<PlatformPosition, bool>(GHComparers.PlatformPositionComparer);
	/// <summary>
	/// Holds a position in the background list, not a stage number; -1 means unset, and
	/// GetBackgroundThemeByLevel then ignores locking.
	/// </summary>
	int lockedStageStartingStageIndex = -1; //Stage of the level where we started when we unlocked the picture.

	#endregion

	#region Monobehaviour Functions
	private void Awake()
	{
		string[] names = System.Enum.GetNames(typeof(PlatformPosition));
		for (int i = 0; i < names.Length; i++)
		{
			platformUnlockedDict.Add(GHTool.GetEnum<PlatformPosition>(names[i]), false);
		}

		//Sword Master
		CharacterType characterType = CharacterType.SwordMaster;
		// Must exist before LoadInfoDoc, which indexes this key directly.
		characterToStageDict.Add(characterType, new List<BackgroundInfo>());

        //Register to see when we passed a boss to see if we can lock picture.
        StageLogicController.instance.MonsterDeathDelegate += delegate (MonsterInfo obj)
        {
            if (obj.monsterClass == MonsterClass.Boss && OptionsController.instance.lockBackground)
            {
                // Only bosses on multiples of five lock: stage 15 gives 0 and locks, stage 12
                // gives 2 and does not.
                int determinantStage = (int)StageLogicController.instance.currentStage % BIG_BOSS_STAGE_DELTA;
                if (determinantStage == 0)
                {
                    LockBackground();
                }
            }
        };

        LoadInfoDoc("BackgroundInfo", characterType);
		LoadBackgroundCycleData();

		GameController.instance.SaveFileLoadedDelegate += SaveLoaded;
	}
	#endregion


	#region Private/protected Functions

	public void SetBackgroundModelLockValue()
	{
		 // Uses the stage after the current one: with one cycle row at Level 1 and ThemeEnd 10,
		 // current stage 10 gives position (11 - 1) % 10 = 0.
		 lockedStageStartingStageIndex = GetBackgroundIndex((int)StageLogicController.instance.currentStage + 1);
	}

	private void SaveLoaded()
	{
		SetBackgroundModelLockValue();
		if (OptionsController.instance.lockBackground && PlayerModel.instance.hasUnlockedBackgroundLocking)
		{
			LockBackground();
		}
	}

	public bool IsLockBackgroundUnlocked()
	{
		// Strictly greater, so reaching the unlock stage exactly is not enough.
		return PlayerModel.instance.GetMaxStageReached() > ServerVarsModel.unlockBackgroundLockStage;
	}

	/// <summary>
	/// Stays false while the lock timer runs, so further boss deaths in that window do not restart
	/// it.
	/// </summary>
	public bool lockedWaitingForBossDefeat = true; //basically if its true, it will alert us that we have not slain boss yet.
	public void LockBackground()
	{
		if (OptionsController.instance.lockBackground)
		{
			if (lockedWaitingForBossDefeat)
			{ //Was true, we just killed a boss and will now reset values
				lockedWaitingForBossDefeat = false;
				SetBackgroundModelLockValue();//reset the value for BGModel.
				// The pinned position was just refreshed, so when locking applies the colour comes
				// from the pinned theme.
				StageProgressionScript.instance.SetBGLockColor(GetBackgroundThemeByLevel((int)StageLogicController.instance.currentStage));

				// Started by name so it can be stopped by the same name; stopping first keeps one
				// timer running.
				StopCoroutine("BackgroundLockTimerRoutine");
				StartCoroutine("BackgroundLockTimerRoutine");
			}
		}
		else
		{
			// Turning the option off clears the progress display and re-arms the flag for the next
			// enabled boss kill.
			StageProgressionScript.instance.SetBGLockProgress(0f);
			StopCoroutine("BackgroundLockTimerRoutine");
			lockedWaitingForBossDefeat = true;
		}
	}

	IEnumerator BackgroundLockTimerRoutine()
	{
		while (timer < ServerVarsModel.backgroundLockDuration)
		{
			timer += Time.deltaTime;
			// Reports the elapsed fraction each frame: with a 10 second duration, 2.5 seconds in
			// gives 0.25.
			StageProgressionScript.instance.SetBGLockProgress(timer/ServerVarsModel.backgroundLockDuration);
			yield return null;
		}
		timer = 0f;
		lockedWaitingForBossDefeat = true;
	}

	//Update Background cycles based on Level
	List<int> levelKeysInCycleInfo = new List<int>();
	Dictionary<int, BackgroundCycleInfo> levelTobackgroundCycleInfoDict = new Dictionary<int, BackgroundCycleInfo>();
	private void LoadBackgroundCycleData()
	{
		InfoDoc infoDoc = InfoDocs.GetInfoDoc("BackgroundCycleInfo");
		if (infoDoc != null)
		{
			for (int row = 0; row < infoDoc.GetRowCount(); row++)
			{
				BackgroundCycleInfo data;
				// BackgroundCycleInfo is assigned field by field, so it is a struct and each
				// stored entry is its own copy; TryGetCell then writes every field through its out
				// parameter.
				data.stageLevel = 1;
				data.themeEnd = 10;
				data.numberOfMonsters = 1;
				data.monsterScale = 1;
				infoDoc.TryGetCell<int>(row, "Level", out data.stageLevel, true);
				infoDoc.TryGetCell<int>(row, "ThemeEnd", out data.themeEnd, true);
				infoDoc.TryGetCell<int>(row, "MonsterDiversity", out data.numberOfMonsters, true);
				infoDoc.TryGetCell<float>(row, "Scale", out data.monsterScale, true);
				// Levels must be unique: the first row for a level is kept and later duplicates
				// are logged and dropped.
				if (!levelTobackgroundCycleInfoDict.ContainsKey(data.stageLevel))
				{
                    levelTobackgroundCycleInfoDict.Add(data.stageLevel, data);
					levelKeysInCycleInfo.Add(data.stageLevel);
				}
				else
				{
					GHDebug.LogError("Already contain stage level: " + data.stageLevel);
				}
			}
			// GetCycleIndex relies on this order for BinarySearch. If the sheet is missing or has
			// no rows, the list stays empty and every stage lookup indexes past its end.
			levelKeysInCycleInfo.Sort();
		}
	}

	private void LoadInfoDoc(string infoDocName, CharacterType characterType = CharacterType.SwordMaster)
	{
		InfoDoc infoDoc = InfoDocs.GetInfoDoc(infoDocName);
		// Column 0 is not read; column 1 holds the theme name, column 2 the boss, and each later
		// column a regular monster.
		int backgroundTypeIndex = 1;
		int monsterBossIndex = 2;
		if (infoDoc != null)
		{
			for (int row = 0; row < infoDoc.GetRowCount(); row++)
			{
				BackgroundType backgroundType;
				// The name must match a BackgroundType member exactly; anything else becomes
				// ArcaneFields.
				if (System.Enum.IsDefined(typeof(BackgroundType), infoDoc.GetRow(row)[backgroundTypeIndex]))
				{
					backgroundType = (BackgroundType)System.Enum.Parse(typeof(BackgroundType), infoDoc.GetRow(row)[backgroundTypeIndex]);
				}
				else
				{
					GHDebug.LogError(infoDoc.GetRow(row)[backgroundTypeIndex] + " is not part of the stages. Assigning a stage");
					backgroundType = BackgroundType.ArcaneFields; //Default type
				}
				
				var bossString = infoDoc.GetRow(row)[monsterBossIndex];
				Tuple<MonsterType, int> bossTuple = ParseMonster(bossString);
				
				List<Tuple<MonsterType, int>> monsterList = new List<Tuple<MonsterType, int>>();
				for (int monsterIndex = monsterBossIndex + 1; monsterIndex < infoDoc.GetRow(row).Count; monsterIndex++)
				{
					var monsterString = infoDoc.GetRow(row)[monsterIndex];
					monsterList.Add(ParseMonster(monsterString));
				}

				// Rows with no monster columns are skipped, so list positions follow the order of
				// valid rows, not sheet row numbers.
				if (monsterList.Count > 0)
				{
					characterToStageDict[characterType].Add(new BackgroundInfo(
						backgroundType, bossTuple, monsterList
					));
					
				}
				else
				{
					GHDebug.LogError("Row " + row + ": Monsters is empty, not a valid entry");
				}
			}
		}
		else
		{
			GHDebug.LogError("Background Info is NULL");
		}
	}
	
	private Tuple<MonsterType, int> ParseMonster(string monsterString)
	{
		Tuple<MonsterType, int> tuple = null;
		
		int number = 0;
		// The last character is the variation digit and the rest is the name: Cactus3 gives
		// (Cactus, 3). Only one digit is read, so Cactus12 splits into name Cactus1 and variation
		// 2. An empty cell makes Remove throw.
		string name = monsterString.Remove(monsterString.Length - 1);
		
		if (int.TryParse(monsterString[monsterString.Length - 1].ToString(), out number))
		{
			//Check if it is valid
			if (System.Enum.IsDefined(typeof(MonsterType), name))
			{
				MonsterType type = (MonsterType)System.Enum.Parse(typeof(MonsterType), name);
				tuple = new Tuple<MonsterType, int>(type, number);
			}
			else
			{
				GHDebug.LogError(monsterString + " is not part of the monsters.");
			}
		}
		else
		{
			GHDebug.LogError(monsterString + " does not have a variation number on it.");
		}

		if (tuple == null)
		{
			GHDebug.LogError(monsterString + " parsing this monster created null. Defaulting.");
			// Every parse failure yields (Cactus, 1), so callers never receive null.
			tuple = new Tuple<MonsterType, int>(MonsterType.Cactus, 1);
		}

		return tuple;
	}

	#endregion

	#region Get Functions
	public Tuple<MonsterType, int> GetBossByLevel(int stageLevel, CharacterType characterType = CharacterType.SwordMaster)
	{
		int backgroundIndex = GetBackgroundIndex(stageLevel);
		// Positions run from 0 to ThemeEnd - 1, so this list needs at least ThemeEnd entries for
		// each cycle row.
		return characterToStageDict[characterType][backgroundIndex].stageBoss;
	}

	public List<Tuple<MonsterType, int>> GetMonsterListByLevel(int stageLevel, CharacterType characterType = CharacterType.SwordMaster)
	{
		int backgroundIndex = GetBackgroundIndex(stageLevel);
		return characterToStageDict[characterType][backgroundIndex].monsterIDList;

	}

	public BackgroundCycleInfo GetBackgroundCycleInfoByLevel(int _stageLevel)
	{
		BackgroundCycleInfo info = new BackgroundCycleInfo();

		// Picks the cycle row with the highest Level strictly below the stage, or the first row;
		// the returned value is a struct copy.
		int level = levelKeysInCycleInfo[GetCycleIndex(_stageLevel)];
		if (levelTobackgroundCycleInfoDict.ContainsKey(level))
		{
			info = levelTobackgroundCycleInfoDict[level];
		}
		else
		{
			GHDebug.LogError("Does not contain this stage num in cycle info: " + level);
		}

		return info;
	}

	/// <summary>
	/// Get the index of level inside of levelKeysInCycleInfo
	/// </summary>
	/// <returns></returns>
	public int GetCycleIndex(int _stageLevel)
	{
		int index = levelKeysInCycleInfo.BinarySearch(_stageLevel);
		if (index < 0)
		{
			index = ~index; //inverse of where index would have been if <0, so this is the index of where it would just after the thing before it. Ex 5, 15, 20 and stagelevel is 16, will return 2 instead of 1
		}
		// Dropping one means a stage equal to a key belongs to the previous row: with keys 1 and
		// 50, stage 50 is found at 1 and returns 0, while stage 51 has insertion point 2 and
		// returns 1.
		index = (index > 0) ? index - 1 : 0;
		return index;
	}


	private int GetBackgroundIndex(int _stageLevel)
	{
		int cycleLevelListIndex = GetCycleIndex(_stageLevel);
		int level = levelKeysInCycleInfo[cycleLevelListIndex];
		// Counts stages from the row's start and wraps by ThemeEnd; rows after the first start one
		// past their Level. With keys 1 (ThemeEnd 10) and 50 (ThemeEnd 8), stage 50 gives (50 - 1)
		// % 10 = 9 and stage 51 gives (51 - 51) % 8 = 0.
		int index = (_stageLevel - (level + ((cycleLevelListIndex > 0) ? 1 : 0))) % levelTobackgroundCycleInfoDict[level].themeEnd;
		// Stages before the first row's start give a negative remainder, clamped to 0.
		index = (index >= 0) ? index : 0;
		return index;
	}

	public BackgroundType GetBackgroundThemeByLevel(int _stageLevel, CharacterType characterType = CharacterType.SwordMaster, bool forceGrabNormal = false)
	{
		if (_stageLevel <= 0)
		{
			return BackgroundType.None;
		}

		// The pinned position applies only when the option is on, locking is earned, the caller
		// did not force the normal theme, and a position is set.
		bool useLockBackground = OptionsController.instance.lockBackground && PlayerModel.instance.hasUnlockedBackgroundLocking && !forceGrabNormal && lockedStageStartingStageIndex >= 0;
		
		int index = useLockBackground ? lockedStageStartingStageIndex : GetBackgroundIndex(_stageLevel);

		return characterToStageDict[characterType][index].backgroundType;
	}

	public BackgroundInfo GetLevelInfo(int level, CharacterType characterType = CharacterType.SwordMaster)
	{
		// Takes a list position directly, not a stage number.
		return characterToStageDict[characterType][level];
	}
	
	public Vector3 GetBackgroundPos()
	{
		var mainCameraOrthoSize = MainCamera.instance.camera.orthographicSize;
		// Works out to 0.0762 of the orthographic size: size 10 gives 10 - 0.4619 * 20 = 0.762.
		float camBottom =  mainCameraOrthoSize - 0.4619f * (2f * mainCameraOrthoSize);
		return new Vector3(0, camBottom, 10f);
	}
	
	public Vector3 GetGroundPos()
	{
		var mainCameraOrthoSize = MainCamera.instance.camera.orthographicSize;
		float camBottom = mainCameraOrthoSize - 0.4619f * (2f * mainCameraOrthoSize);
		
		// Same y as GetBackgroundPos; only z differs, and -20 matches the ground z set in
		// BackgroundScript.
		return new Vector3(0, camBottom, -20f);
	}

	public string GetStageIconName(int stage, CharacterType characterType = CharacterType.SwordMaster, bool forceGrab = false)
	{
		// Icons repeat every five stages: stage 7 with theme value 3 gives StageIcon3_1. Stage 0
		// gives theme None and suffix -1.
		return "StageIcon" + (int)GetBackgroundThemeByLevel(stage, characterType, forceGrab) + "_" + (stage - 1) % BIG_BOSS_STAGE_DELTA;
	}

	public void AdjustToGround(GameObject GO){

		float tk2dGroundSize = 9.598595f;
		float camBottom = tk2dGroundSize - 0.4619f * (2f * tk2dGroundSize);

		float delta = camBottom - GO.transform.position.y;
		// Keeps the object's offset from the reference ground, about 0.731, on the current ground:
		// y -2 gives delta 2.731, and at size 10 the new y is 0.762 - 2.731, about -1.969.
		GO.transform.position = new Vector3(GO.transform.position.x, BackgroundModel.instance.GetGroundPos().y - delta,  GO.transform.position.z);
	}

	//Used for stage font for each theme for easing manager
	public static tk2dFontData GetFontForBackground(BackgroundType type)
	{
		tk2dFontData tk2dFont;
		switch (type)
		{
			case BackgroundType.EnchantedForest:
			{
				tk2dFont = LocalizationModel.instance.GetTk2dFontData(GHtk2dFont.StageGreen);
				break;
			}
			case BackgroundType.FalloutLand:
			case BackgroundType.FlamingCavern:
			case BackgroundType.BushidoValley:
			{
				tk2dFont = LocalizationModel.instance.GetTk2dFontData(GHtk2dFont.StageRed);
				break;
			}
			case BackgroundType.ArcaneFields:
			case BackgroundType.MechFactory:
			{
				tk2dFont = LocalizationModel.instance.GetTk2dFontData(GHtk2dFont.StagePurple);
				break;
			}
			default:
			{
				// Any type not listed above, None included, gets the blue font.
				tk2dFont = LocalizationModel.instance.GetTk2dFontData(GHtk2dFont.StageBlue);
				break;
			}
		}
		return tk2dFont;
	}
	#endregion


	#region Implementation of ISavable
	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		// Lock state is not stored; SaveLoaded recomputes the pinned position after each load.
		saveDict.Add("platformUnlockedDict", platformUnlockedDict);
	}

	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		// The loaded dictionary replaces the one Awake filled rather than merging into it, and the
		// current one is kept only when the key is absent.
		platformUnlockedDict = saveDict.GetValueOrDefault<Dictionary<PlatformPosition, bool>>("platformUnlockedDict", platformUnlockedDict); 
	}
	
	#endregion

}
