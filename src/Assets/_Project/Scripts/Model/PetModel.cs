/*
 * Tracks the player's pets: each pet's level, the active pet, the damage the pet deals, and an egg
 * timer that stores up to two eggs to be redeemed through the server. Awake subscribes to player,
 * controller, skill, tutorial and bonus events and parses datasheet rows; LoadFromSaveDict then
 * builds runtime PetInfo objects from those rows, so parsing has to run first. Tap damage, bonus,
 * attack-rate, speed and level changes all funnel into RefreshCurrentDamage, which recomputes
 * damage and DPS and raises PetDamageChangedDelegate. Once started, CheckTimer runs every second
 * to add eggs. Collection and level sync go through ServerAPI callbacks, and rewarded levels are
 * applied by the reward animations' callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Class that keeps track of the pet system
/// </summary>
public class PetModel : Singleton<PetModel>, ISavable<ISavableGlobal>, IServerSave
{
    /// <summary>
    /// Caps both the CheckTimer loop and the egg count computed in SyncToServer.
    /// </summary>
    public static readonly int MAX_NUMBER_OF_EGGS = 2;

	public Action<PetID> PetLevelChangedDelegate;
	public Action<PetID> ReceivedNewPetDelegate;
	public Action<PetID> CurrentPetChangedDelegate;
	public Action NumberOfEggsChangedDelegate;
	public Action<double> PetDamageChangedDelegate;
	public Action PetCollectProcessingFinishedDelegate;
	public Action PetsSyncedDelegate;
	
	/// <summary>
	/// Backing field for NumberOfEggs; write through the property so listeners are told about
	/// changes.
	/// </summary>
	private int eggsNum;
	public int NumberOfEggs 
	{
		get { return eggsNum; }
		// Raises NumberOfEggsChangedDelegate on every assignment, even when the value is
		// unchanged, e.g. resetting 0 to 0.
		private set 
		{
			eggsNum = value;
			if(NumberOfEggsChangedDelegate != null)
			{
				NumberOfEggsChangedDelegate();
			}
		}
	}
	
    #region properties
	/// <summary>Current pet</summary>
	public PetID currentPet { get; private set; }
	
	/// <summary>Total numbers of pet levels</summary>
	public int totalPetLevels { get; private set; }
	
	/// <summary>
	/// Product of player damage with average crit and the PetDamage and PetDamageMult bonuses,
	/// rebuilt by RefreshCurrentDamage.
	/// </summary>
	public double currentDamage { get; private set; }
	/// <summary>
	/// Damage divided by the attack cooldown when auto attack is on; otherwise equal to
	/// currentDamage.
	/// </summary>
	public double currentDPS { get; private set; }
	/// <summary>
	/// Attack speed factor, capped at ServerVarsModel.maxPetSpeedBoost; any speed above the cap is
	/// stored in petExtraSpeedDamage as a damage multiplier instead.
	/// </summary>
	public double petSpeedModifier { get; private set; }
	public double petExtraSpeedDamage { get; private set; }
	
	/// <summary>
	/// DateTime.MaxValue until StartGivingPets stamps the current UTC time; the first collection
	/// request sends this value.
	/// </summary>
	public DateTime firstEggCollectionTime { get; private set; }
	/// <summary>
	/// Start of the interval now filling; it moves forward one egg interval per egg earned and can
	/// be overwritten by server times.
	/// </summary>
	public DateTime lastEggCollectionTime { get; private set; }
	public bool didFirstEggCollection { get; private set; }
	/// <summary>
	/// Set once by StartGivingPets; guards against scheduling CheckTimer twice and is restored from
	/// saves.
	/// </summary>
	public bool eggTimerStarted { get; private set; }
    #endregion //properties

	
	/// <summary>All parsed pet data from datasheets</summary>
	private Dictionary<PetID, ParsedPetInfo> allParsedPetInfos = new Dictionary<PetID, ParsedPetInfo>(GHComparers.PetIDComparer);
	
	/// <summary>All runtime pet infos</summary>
	private Dictionary<PetID, PetInfo> allPetInfos = new Dictionary<PetID, PetInfo>(GHComparers.PetIDComparer);

    /// <summary>Pet title colours</summary>
    private Dictionary<PetID, Color> petTitleColours = new Dictionary<PetID, Color>(GHComparers.PetIDComparer);

    #region unity
    /// <summary>
    /// Parsing happens here so allParsedPetInfos is filled before a later LoadFromSaveDict calls
    /// InitModel, which builds runtime infos from it.
    /// </summary>
    private void Awake()
	{
		Singleton<PlayerModel>.instance.TapDamageChangedDelegate += TapDamageChangedHandler;
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		Singleton<PetController>.instance.PetAttackRateChangedDelegate += PetAttackRateChangedDelegate;
		Singleton<ActiveSkillModel>.instance.skillStatusChangedDelegate += OnActiveSkillStatusChanged;
		Singleton<TutorialModel>.instance.TutorialCompleteDelegate += PetTutorialCompletedDelegate;
		Singleton<BonusModel>.instance.bonusUpdatedDelegate += BonusUpdatedHandler;
		
		ParsePetInfo();
        InitPetTitleColours();
	}
	
	private void OnDestroy()
	{
		Singleton<ActiveSkillModel>.instance.skillStatusChangedDelegate -= OnActiveSkillStatusChanged;
	}
	#endregion //unity

	/// <summary>Parse all pet info from the datasheet</summary>
	private void ParsePetInfo()
	{
		allParsedPetInfos = new Dictionary<PetID, ParsedPetInfo>(GHComparers.PetIDComparer);
		
		// Reads the "PetInfo" sheet; each row is one pet, keyed by its PetID column.
		InfoDoc infoDoc = InfoDocs.GetInfoDoc("PetInfo");
		
		//rowI iterates through rows
		int rowCount = infoDoc.GetRowCount();
		for(int rowI = 0; rowI < rowCount; rowI++)
		{
			PetID petID = PetID.None;
			
			//Try to get ID
			if(!infoDoc.TryGetCell<PetID>(rowI, "PetID", out petID))
			{
				// Rows whose PetID cell can't be read are skipped.
				continue;
			}
			
			// A later row with the same PetID replaces the earlier one in allParsedPetInfos.
			ParsedPetInfo parsedInfo = new ParsedPetInfo();
			parsedInfo.ID = petID;
			infoDoc.TryGetCell<BonusType>(rowI, "BonusType", out parsedInfo.bonusType, true);
			infoDoc.TryGetCell<double>(rowI, "DamageBase", out parsedInfo.damageBase);
			infoDoc.TryGetCell<double>(rowI, "DamageInc1to40", out parsedInfo.damageInc1);
			infoDoc.TryGetCell<double>(rowI, "DamageInc41to80", out parsedInfo.damageInc2);
			infoDoc.TryGetCell<double>(rowI, "DamageInc80on", out parsedInfo.damageInc3);
			infoDoc.TryGetCell<double>(rowI, "BonusBase", out parsedInfo.bonusBase);
			infoDoc.TryGetCell<double>(rowI, "BonusInc", out parsedInfo.bonusInc);
			
			//Add parsedInfo
			allParsedPetInfos[petID] = parsedInfo;
		}
	}
	
	/// <summary>Initializes model (only called when reseting player progress or the first time the player plays)</summary>
	private void InitModel()
	{
		// Clears every runtime value, then creates one PetInfo per parsed datasheet pet, so only
		// pets present in the sheet exist at runtime.
		totalPetLevels = 0;
		currentPet = PetID.None;
		allPetInfos = new Dictionary<PetID, PetInfo>(GHComparers.PetIDComparer);
		didFirstEggCollection = false;
		firstEggCollectionTime = DateTime.MaxValue;
		lastEggCollectionTime = DateTime.MaxValue;
		
		//Create new pet infos based on parsedPetInfos
		foreach(ParsedPetInfo parsedInfo in allParsedPetInfos.Values)
		{
			allPetInfos[parsedInfo.ID] = new PetInfo(parsedInfo);
		}
	}

	#region save
	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		// Only pets above level 0 go into allPetLevels, so level-0 pets read back as absent; the
		// new flag is stored for every pet.
		saveDict["currentPet"] = currentPet;
		Dictionary<PetID, int> savedPetLevels = new Dictionary<PetID, int>(GHComparers.PetIDComparer);
		Dictionary<PetID, bool> savedPetNewStatus = new Dictionary<PetID, bool>(GHComparers.PetIDComparer);
		
		foreach(PetInfo petInfo in allPetInfos.Values)
		{
			if(petInfo.level > 0)
			{
				savedPetLevels[petInfo.ID] = petInfo.level;
			}
			savedPetNewStatus[petInfo.ID] = petInfo.isNew;
		}
		saveDict["allPetLevels"] = savedPetLevels;
		saveDict["allPetNew"] = savedPetNewStatus;
		
		saveDict["didFirstEggCollection"] = didFirstEggCollection;
		saveDict["firstEggCollectionTime"] = firstEggCollectionTime;
		saveDict["lastEggCollectionTime"] = lastEggCollectionTime;
		
		saveDict["NumberOfEggs"] = NumberOfEggs;
		saveDict["eggTimerStarted"] = eggTimerStarted;
	}

	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		// Rebuilds the model from scratch so pets from an earlier session don't carry over into
		// this load.
		InitModel();
		// A save with no current pet falls back to Pet1.
		currentPet = GHTool.GetValueOrDefault<PetID>("currentPet", saveDict, PetID.Pet1);
		// Read before the level loop, because the new flags below are restored only once the egg
		// timer has started.
		eggTimerStarted = GHTool.GetValueOrDefault<bool>("eggTimerStarted", saveDict, false);

		//Give the player the first pet for sure
		allPetInfos[PetID.Pet1].SetLevel(1);
		
		// totalPetLevels sums only the saved levels of known pets: e.g. {Pet1:3, Pet4:2} gives 5,
		// and IDs missing from the datasheet add nothing.
		if(saveDict.ContainsKey("allPetLevels"))
		{
			Dictionary<PetID, int> savedPetLevels = saveDict.GetValueOrDefault<Dictionary<PetID, int>>("allPetLevels", null);
			Dictionary<PetID, bool> savedPetNewStatus = saveDict.GetValueOrDefault<Dictionary<PetID, bool>>("allPetNew", null);
			
			foreach(PetID petID in savedPetLevels.Keys)
			{
				if(allPetInfos.ContainsKey(petID))
				{
					allPetInfos[petID].SetLevel(savedPetLevels[petID]);
					totalPetLevels += savedPetLevels[petID];
				}
				
				// Each pet still flagged new adds one notification to the pet tab.
				if(StartedGivingPets() && savedPetNewStatus.ContainsKey(petID))
				{
					allPetInfos[petID].isNew = savedPetNewStatus[petID];
					if(savedPetNewStatus[petID])
					{
						Singleton<MenuBar>.instance.IncreaseNotificationCount(Tab.TabPet);
					}
				}
			}
		}
		else
		{
			//Backwards compatibility - for cases where the saved save didn't have pet list
            //if we want to add a new pet later on, we can just set their init level to 0, but not
            //to add it to the savedPetLevel list. This way, when we look them up, it will default to 0
			totalPetLevels = 1;
		}
		
		didFirstEggCollection = GHTool.GetValueOrDefault<bool>("didFirstEggCollection", saveDict, false);
		firstEggCollectionTime = GHTool.GetValueOrDefault<DateTime>("firstEggCollectionTime", saveDict, DateTime.MaxValue);
		lastEggCollectionTime = GHTool.GetValueOrDefault<DateTime>("lastEggCollectionTime", saveDict, DateTime.MaxValue);
		NumberOfEggs = GHTool.GetValueOrDefault<int>("NumberOfEggs", saveDict, 0);

		// Speed boosts are not saved, so both modifiers reset to neutral 1 here.
		petSpeedModifier = 1;
		petExtraSpeedDamage = 1;
		
		if(eggTimerStarted)
		{
			// Restarts the per-second egg check; the 0f delay makes the first check run at once.
			InvokeRepeating("CheckTimer", 0f, 1f);
		}
	}
	#endregion //save
	
	#region SERVER_SAVE
	
	public void SaveToServer(Dictionary<string, object> saveDict)
	{
		//Save only happens when collecting pet, implemented at the collect methods
	}
	
	/// <summary>
	/// The server list is authoritative: every owned pet drops to 0 first, because pets at level 0
	/// are not sent, then each listed pet gets its level and the total is rebuilt. Any exception is
	/// caught and only its stack trace is logged.
	/// </summary>
	public void LoadFromServer(Dictionary<string, object> saveDict)
	{
		try
		{
			if(saveDict.ContainsKey("list"))
			{
				List<object> petList = GHTool.GetValueOrEmpty<List<object>>("list", saveDict);
				
				//First reset all currently known pets to level 0) (since server doesn't send levels 0 pets)
				foreach(PetInfo petInfo in allPetInfos.Values)
				{
					if(petInfo.level > 0)
					{
						petInfo.SetLevel(0, false);
					}
				}
				
				//Reset total pet level count
				totalPetLevels = 0;
				
				//Loop through the pet list that is returned from server and update current pet info
				for(int i = 0; i < petList.Count; i++)
				{
					//each 'pet' is a dictionary<string, object>
					Dictionary<string, object> pet = petList[i] as Dictionary<string, object>;
					
					// Pets without a pet_id fall back to PetID.None and those without a level fall
					// back to 0.
					PetID petID = GHTool.GetValueOrDefault<PetID>("pet_id", pet, PetID.None);
					int level = GHTool.GetValueOrDefault<int>("level", pet, 0);
					
					totalPetLevels += level;
					allPetInfos[petID].SetLevel(level);
				}
				
				//setting current pet
				if(currentPet == PetID.None || allPetInfos[currentPet].level < 1)
				{
					Singleton<PetController>.instance.SetPet(PetID.Pet1);
				}
				else
				{
					Singleton<PetController>.instance.SetPet(currentPet);
				}
				
				//pet sync done (push notification could be waiting)
				if(PetsSyncedDelegate != null)
				{
					PetsSyncedDelegate();
				}
			}
		}
		catch(Exception e)
		{
			GHDebug.LogError(e.StackTrace);
		}
	}
	
	/// <summary>
	/// Converts the server's last-collect time into ready eggs. Example with a 4-hour interval and
	/// 9 hours elapsed: i=1 passes (9&gt;=4), i=2 passes (9&gt;=8), giving 2 eggs and a start time
	/// 8 hours later, so 1 hour has run into the next egg. With 5 hours elapsed: 1 egg, and again 1
	/// hour into the next.
	/// </summary>
	public void SyncToServer(Dictionary<string, object> data)
	{
		//SYNC 1: Pet egg collection time data to make sure player knows how much time till next collection
		DateTime serverLastEggCollectAfterReward = GHTool.GetValueOrDefault<DateTime>("pet_last_collect", data, DateTime.MinValue);

		//only update last egg collection time if user has collected at least once (server knows)
		if(serverLastEggCollectAfterReward != DateTime.MinValue)
		{
			lastEggCollectionTime = serverLastEggCollectAfterReward;

			//What's current time?
			TimeSpan collectionDiff = GHTime.currentTimeUTC - serverLastEggCollectAfterReward;
			
			//How many eggs are ready?
			int eggsToBeCollected = 0;
			for(int i = 1; i <= MAX_NUMBER_OF_EGGS; i++)
			{
				if(collectionDiff.TotalHours >= ServerVarsModel.hoursToCollectEgg * i)
				{
					lastEggCollectionTime += TimeSpan.FromHours(ServerVarsModel.hoursToCollectEgg);
					eggsToBeCollected++;
				}
			}
			
			// Replaces the local count outright, not adding to it.
			NumberOfEggs = eggsToBeCollected;
		}
		
		//SYNC 2: Get pet sum from the server, and if that doesn't give the same number then sync pet list
		int totalPetLevelFromServer = GHTool.GetValueOrDefault<int>("pet_sync_sum", data, 0);
		// Compares only level sums; on a mismatch the full list is fetched and passed to
		// LoadFromServer, and a failed request changes nothing.
		if(!totalPetLevelFromServer.Equals(totalPetLevels))
		{
			ServerAPI.PetList(delegate(ServerResponse result)
			{
				if(result.IsSuccess)
				{
					LoadFromServer(result.GetData());
				}
			});
		}
	}
	
	#endregion //SERVER_SAVE
	
    /// <summary>Called from screen when player sees the packs panel</summary>
    public bool MarkAllAsSeen()
    {
        // Returns true if any owned pet lost its new flag, so the caller can tell whether anything
        // changed.
        bool updated = false;

        foreach (PetInfo petInfo in allPetInfos.Values)
        {
            if (petInfo.level > 0 && petInfo.isNew)
            {
                updated = true;
                petInfo.MarkAsSeen();
            }
        }

        return updated;
    }
    
	/// <summary>Get damage of a normal attack</summary>
	public double GetNormalAttack()
	{
		// petExtraSpeedDamage is above 1 only when the requested speed exceeded the cap.
		return currentDamage * petExtraSpeedDamage;
	}
	
	public double GetQTEBigAttack()
	{
		// Scales pet damage by the PetQTE talent amount from the skill tree.
		return currentDamage * Singleton<SkillTreeModel>.instance.GetCurrentTalentAmount(TalentID.PetQTE);
	}
	
	public int GetBossQTEAttackCount()
	{
		return 5;
	}
	
	public double GetBossQTEAttackSmallAttack()
	{
		return currentDamage * Singleton<BonusModel>.instance.GetBonus(BonusType.PetBossDamage);
	}
	
	public double GetBossQTEAttackBigAttack()
	{
		// Ten times the small boss QTE hit.
		return currentDamage * Singleton<BonusModel>.instance.GetBonus(BonusType.PetBossDamage) * 10;
	}
	
	/// <summary>Set the active pet</summary>
	public void SetCurrentPet(PetID _petID)
	{
		// Same pet, unknown IDs and locked pets are ignored. currentPet is reassigned before both
		// RefreshBonus calls, so the new and the old pet each refresh against the new selection;
		// damage is then recomputed and listeners notified.
		if(currentPet != _petID)
		{
			//	make sure the pet is available
			PetInfo newPetInfo = GetPetInfo(_petID);
			if(newPetInfo != null && newPetInfo.IsUnlocked)
			{
				GHDebug.Log("Switching pet to:" + _petID);
				
				//get current pet info
				PetInfo currentPetInfo = currentPet == PetID.None ? null : GetPetInfo(currentPet);
				
				currentPet = _petID;
				//update newly selected pet info
				newPetInfo.RefreshBonus();
				//update not selected pet info
				if(currentPetInfo != null) {currentPetInfo.RefreshBonus();}
				
				//Update current damage
				RefreshCurrentDamage();
				
				//Events
				if(CurrentPetChangedDelegate != null)
				{
					CurrentPetChangedDelegate(_petID);
				}
			}
		}
	}
	
	/// <summary>Gets the pet info of a specific pet</summary>
	public PetInfo GetPetInfo(PetID petID)
	{
		// On a miss it logs an error and returns null; callers in this class check for null.
		if(allPetInfos.ContainsKey(petID))
		{
			return allPetInfos[petID];	
		}
		
		GHDebug.LogError("Trying to get a non-existing pet info for pet ID " + petID);
		return null;
	}
	
	/// <summary>Sets a specific pet's level</summary>
	private void SetPetLevel(PetID petID, int newLevel)
	{
		// Does nothing if the level is unchanged. The total moves by the difference, e.g. 3→5 with
		// a total of 10 gives 12. Only increases count toward the daily achievement,
		// ReceivedNewPetDelegate fires only when the old level was 0, and the level achievement
		// always receives the new total.
		PetInfo petInfo = GetPetInfo(petID);
		
		if(petInfo != null && petInfo.level != newLevel)
		{
			int oldLevel = petInfo.level;
			petInfo.SetLevel(newLevel);
			RefreshCurrentDamage();
			//update model
			totalPetLevels = totalPetLevels - oldLevel + newLevel;
			
			//register achievement
			if(oldLevel < newLevel)
			{
				Singleton<AchievementModel>.instance.AddToDailyAchievement(DailyAchievementType.Pet, (newLevel - oldLevel));
			}
			
			//brodcast new pet event
			if(oldLevel == 0 && ReceivedNewPetDelegate != null)
			{
				ReceivedNewPetDelegate(petID);
			}
			
			//brodcast pet info changed event
			if(PetLevelChangedDelegate != null)
			{
				PetLevelChangedDelegate(petID);
			}
			
			//Update achievement
			Singleton<AchievementModel>.instance.SetProgress(AchievementType.PetLevel, totalPetLevels, false);
		}
	}
	
	/// <summary>Adds to a pet's current level</summary>
	public void AddPetLevel(PetID _petID, int _level)
	{
		// Adds _level to the current level through SetPetLevel, so all of its events and totals
		// apply.
		PetInfo petInfo = GetPetInfo(_petID);
		
		if(petInfo != null)
		{
			int oldPetLevel = petInfo.level;
			int newPetLevel = petInfo.level+_level;
			SetPetLevel(_petID, newPetLevel);
		}
	}
	
	private void PetAttackRateChangedDelegate()
	{
		RefreshCurrentDamage();
	}
	
	private void RefreshCurrentDamage()
	{
		// Example: player damage 100, PetDamage 2 and PetDamageMult 1.5 give 300; with a 2-second
		// cooldown and extra damage 1, DPS is 150. Without auto attack, DPS equals the per-hit
		// damage.
		currentDamage = Singleton<PlayerModel>.instance.GetPlayerDamageWithAverageCrit() * 
                        Singleton<BonusModel>.instance.GetBonus(BonusType.PetDamage) *
                        Singleton<BonusModel>.instance.GetBonus(BonusType.PetDamageMult);
		if (IsAutoAttackOn())
		{
		    currentDPS = currentDamage / GetPetAttackCooldown() * petExtraSpeedDamage;
		}
		else
		{
		    currentDPS = currentDamage;
		}

		if(PetDamageChangedDelegate != null)
		{
			PetDamageChangedDelegate(currentDamage);
		}
	}
	
	public double GetPetOfflineDPS()
	{
		// Same per-hit damage as RefreshCurrentDamage, divided by the base auto-attack duration;
		// speed modifiers are left out.
		return Singleton<PlayerModel>.instance.GetPlayerDamageWithAverageCrit() * 
            Singleton<BonusModel>.instance.GetBonus(BonusType.PetDamage) *
            Singleton<BonusModel>.instance.GetBonus(BonusType.PetDamageMult) / ServerVarsModel.petAutoAttackDuration;
	}

	public bool IsAutoAttackOn()
	{
	    // Auto attack depends on the summed level of all pets, not on the current pet's level.
	    return totalPetLevels >= ServerVarsModel.petAutoAttackLevel;
	}
	
	private void TapDamageChangedHandler(double newDamage)
	{
		RefreshCurrentDamage();
	}
	
	private void BonusUpdatedHandler(BonusType bonusType, double amount)
	{
		// Only these three bonus types trigger a recompute; other bonus updates leave the damage
		// as it is.
		if(bonusType == BonusType.PetDamageMult || bonusType == BonusType.CritChance || bonusType == BonusType.CritDamage)
		{
			RefreshCurrentDamage();
		}
	}
	
	private void GameLoadedHandler()
	{
		// If the pet tutorial was finished before its event handler could run, the egg timer is
		// started here instead; StartGivingPets' own guard stops a second start.
		RefreshCurrentDamage();
		
		//NOTE: this is here going back to the first version of the game, because i didn't realize that
		//tutorials have events (StartGivingPets would make sense that it should be here, but it has to be here!)
		if(!StartedGivingPets() && Singleton<TutorialModel>.instance.GetTutorialStatus(TutorialID.PetTab) == TutorialStatus.Completed)
		{
			StartGivingPets();
		}
	}
	
	public void RestorePetSpeedModifier()
	{
		// Make sure no skill by chance is messing this up
		SetPetSpeedModifier(1);
	}

	public float GetPetAttackCooldown()
	{
		// Example: a 4-second duration with modifier 2 gives a 2-second cooldown.
		return (float) (ServerVarsModel.petAutoAttackDuration / petSpeedModifier);
	}
	
	private void OnActiveSkillStatusChanged(ActiveSkillID skill, SkillStatus status)
	{
		bool apply = false;
		if(apply && skill == ActiveSkillID.HelperBoost)
		{
			if(status == SkillStatus.Active)
			{
				double newSpeed = Singleton<ActiveSkillModel>.instance.GetCurrentSkillAmount(ActiveSkillID.HelperBoost);
				Singleton<PetModel>.instance.SetPetSpeedModifier(newSpeed);
			}
			else
			{
				Singleton<PetModel>.instance.RestorePetSpeedModifier();
			}
		}
	}
	
	public void SetPetSpeedModifier(double newSpeed)
	{
		// Example with a cap of 3: a request of 6 sets the speed to 3 and extra damage to 2. A
		// request of 2 sets the speed to 2 and extra damage to 1. The attack timer is then
		// refreshed so the new speed takes effect.
		if(newSpeed > ServerVarsModel.maxPetSpeedBoost)
		{
			petSpeedModifier = ServerVarsModel.maxPetSpeedBoost;
			petExtraSpeedDamage = newSpeed / ServerVarsModel.maxPetSpeedBoost;
		}
		else
		{
			petSpeedModifier = newSpeed;
			petExtraSpeedDamage = 1;
		}
		RefreshCurrentDamage();
		Singleton<PetController>.instance.RefreshAttackTimer();
	}
	
	/// <summary>Returns the required number of times the player needs to tap to do one attack</summary>
	public int GetTapCountToAttack()
	{
		int tapToAttack = 1;
		// Integer truncation: petTapAmount 10 with modifier 3 gives 3. The result is clamped to at
		// least 1 so large modifiers can't reach 0 taps.
		tapToAttack = (int)(ServerVarsModel.petTapAmount / petSpeedModifier);
		if (tapToAttack < 1)
		{
			tapToAttack = 1;
		}
		return tapToAttack;
	}
	
	private void CheckTimer()
	{
		// Adds one egg per full interval passed, moving the start time forward each time. Uses a
		// strict >, so an exactly elapsed interval waits for the next tick, unlike the >= in
		// SyncToServer. At MAX_NUMBER_OF_EGGS the start time stops moving.
		TimeSpan ts = GHTime.currentTimeUTC - lastEggCollectionTime;
		while(ts.TotalHours > ServerVarsModel.hoursToCollectEgg && NumberOfEggs < MAX_NUMBER_OF_EGGS)
		{
			lastEggCollectionTime += TimeSpan.FromHours(ServerVarsModel.hoursToCollectEgg);
			NumberOfEggs++;
			
			ts = GHTime.currentTimeUTC - lastEggCollectionTime;
		}
	}
	
	public void CollectPets()
	{
		// The first collection ever sends firstEggCollectionTime; later ones send only the
		// request. Both answer in CollectPetsCallback.
		if (NumberOfEggs > 0)
		{
			if (!didFirstEggCollection)
			{
				// this is the first egg collection EVER
				ServerAPI.PetRewardFirstCollect(firstEggCollectionTime, CollectPetsCallback);
			}
			else
			{
				ServerAPI.PetReward(CollectPetsCallback);
			}
		}
		else
		{
			GHDebug.LogError("Can't collect pet. No eggs");
			// Even with nothing to collect, listeners still receive the finished signal.
			if(PetCollectProcessingFinishedDelegate != null)
			{
				PetCollectProcessingFinishedDelegate();
			}
		}
	}
	
	private void CollectPetsCallback(ServerResponse response)
	{
		// Every failure path shows a notification and raises PetCollectProcessingFinishedDelegate,
		// so listeners get a finish signal whatever happens.
		if (!response.IsSuccess)
		{
			Singleton<NotificationModel>.instance.ShowNotification(LocalizationModel.GetLocalizedString("INTERNET_REQUIRED"), 5f);
			if(PetCollectProcessingFinishedDelegate != null)
			{
				PetCollectProcessingFinishedDelegate();
			}
			return;            
		}
		
		bool success = response.GetValueOrDefault<bool>("did_collect", false);
		if (success)
		{
			DateTime lastCollected = response.GetValueOrDefault<DateTime>("last_collected", DateTime.MinValue);
			// The server's collect time is adopted only when the eggs were full; otherwise the
			// local start time is kept and later syncs correct it.
			if (lastCollected != DateTime.MinValue && NumberOfEggs == MAX_NUMBER_OF_EGGS)
			{
				//only set when its basically full capacity, otherwise we set eggnumber to 0 and the time we lose is the sync onwards
				lastEggCollectionTime = lastCollected;
			}

			List<object> reward = response.GetList("reward");
			List<RewardAnimationInfo> petAnimationInfos = new List<RewardAnimationInfo>();
			if (reward != null)
			{
				// Eggs are zeroed only when a reward list arrived. Levels are not applied here:
				// each animation info carries an AddPetLevel callback.
				NumberOfEggs = 0;
				for(int i = 0; i < reward.Count; i++)
				{
					Dictionary<string, object> rewardInfo = reward[i] as Dictionary<string, object>;
					if (rewardInfo != null)
					{
						PetID newPet = GHTool.GetValueOrDefault<PetID>("id", rewardInfo, PetID.None);
						int newLevel = GHTool.GetValueOrDefault<int>("level", rewardInfo, 0);
						GHDebug.Log("Received from server pet: " + newPet + " (lvl:" + newLevel + ")");
						
						// Entries with no ID or a level of 0 get no animation.
						if(newPet != PetID.None && newLevel != 0)
						{
							petAnimationInfos.Add(GetPetRewardAnimationInfo(newPet, newLevel));
						}
					}
					else
					{
						GHDebug.LogError("An element of reward was null!");
					}
				}
				
				if(PetCollectProcessingFinishedDelegate != null)
				{
					PetCollectProcessingFinishedDelegate();
				}
				Singleton<RewardAnimationController>.instance.QueueMultiRewardAnimation(petAnimationInfos, null, 1);
				
				if (!didFirstEggCollection)
				{
					// Set only after a reward list was handled, so a failed first collection is
					// retried as a first collection.
					didFirstEggCollection = true;
				}
			}
			else
			{
				GHDebug.LogError("Reward from CollectPet was null!");
				Singleton<NotificationModel>.instance.ShowNotification(LocalizationModel.GetLocalizedString("ERROR_PROCESSING_REQUEST"), 5f);
				if(PetCollectProcessingFinishedDelegate != null)
				{
					PetCollectProcessingFinishedDelegate();
				}
			}
		}
		else
		{
			GHDebug.LogError("Did not collect pet from server");
			Singleton<NotificationModel>.instance.ShowNotification(LocalizationModel.GetLocalizedString("ERROR_PROCESSING_REQUEST"), 5f);
			if(PetCollectProcessingFinishedDelegate != null)
			{
				PetCollectProcessingFinishedDelegate();
			}
		}
	}
	
	/// <summary>Returns a reward animation info for the pet</summary>
	private RewardAnimationInfo GetPetRewardAnimationInfo(PetID newPet, int newLevel)
	{
		// The enum name serves as the animation key and the localization suffix "PET_NAME_<name>";
		// the level text replaces "{0}" in LEVEL_SHORT.
		string petName = GHTool.GetEnumString(newPet);
		string levelString = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "{0}", newLevel + string.Empty);
		string textToShow = LocalizationModel.GetLocalizedString("PET_NAME_" + petName) + " " + levelString;
		
		return new RewardAnimationInfo(RewardAnimationType.Pet, textToShow, petName, delegate 
		{
			// Runs AddPetLevel only when the reward animation invokes this callback, so the
			// level-up fires its events then.
			AddPetLevel(newPet, newLevel);
		}, 2);
	}
	
	public void StartGivingPets()
	{
		// Called from both the tutorial event and GameLoadedHandler; the guard keeps CheckTimer
		// from being scheduled twice and the start times from being reset.
		if(!eggTimerStarted)
		{
			eggTimerStarted = true;
			NumberOfEggs = 0;
			firstEggCollectionTime = GHTime.currentTimeUTC;
			lastEggCollectionTime = GHTime.currentTimeUTC;
			
			RefreshCurrentDamage();
			InvokeRepeating("CheckTimer", 0f, 1f);
		}
	}
	
	public bool StartedGivingPets()
	{
		return eggTimerStarted;
	}
	
	public TimeSpan GetTimeLeftForNextEgg()
	{
		// Goes negative once an egg is due, e.g. a 4-hour interval with 5 hours elapsed gives -1
		// hour.
		TimeSpan ts = GHTime.currentTimeUTC - lastEggCollectionTime;
		return TimeSpan.FromHours(ServerVarsModel.hoursToCollectEgg) - ts;
	}
	
	public List<PetInfo> GetUnlockedPetsInfoListByLevel()
	{
		// OrderByDescending is stable, so pets with equal levels keep dictionary order.
		return allPetInfos.Values.Where(petInfo => petInfo.IsUnlocked).OrderByDescending(petInfo => petInfo.level).ToList();
	}
	
	public PetID GetHighestLevelPetID()
	{
		// Returns None before the egg timer starts; the strict > keeps the first pet found among
		// equal levels and skips level-0 pets.
		PetID petID = PetID.None;
		if(!StartedGivingPets()) 
			return petID;
		
		int highestLevel = 0;
		
		foreach(PetInfo petInfo in allPetInfos.Values) 
		{
			if(petInfo.level > highestLevel) 
			{
				petID = petInfo.ID;
				highestLevel = petInfo.level;
			}
		}
		
		return petID;
	}
	
	public void PetTutorialCompletedDelegate(TutorialID tutID)
	{
		if(tutID == TutorialID.PetTab)
		{
			StartGivingPets();
			
			// Adds a tab notification only when none is pending.
			if(Singleton<MenuBar>.instance.GetNotificationCount(Tab.TabPet) == 0)
			{
				Singleton<MenuBar>.instance.IncreaseNotificationCount(Tab.TabPet);
			}
		}
	}

    /// <summary>Initialize pet panel title colour</summary>
    private void InitPetTitleColours()
    {
        // Colour components are written out of 255; Dictionary.Add throws on a duplicate key, so
        // this runs once, from Awake.
        petTitleColours.Add(PetID.Pet1, new Color(254f/255f, 179f/255f, 0f/255f, 1f));
        petTitleColours.Add(PetID.Pet2, new Color(156f/255f, 180f/255f, 24f/255f, 1f));
        petTitleColours.Add(PetID.Pet3, new Color(239f/255f, 104f/255f, 31f/255f, 1f));
        petTitleColours.Add(PetID.Pet4, new Color(250f/255f, 217f/255f, 15f/255f, 1f));
        petTitleColours.Add(PetID.Pet5, new Color(31f/255f, 195f/255f, 164f/255f, 1f));
        petTitleColours.Add(PetID.Pet6, new Color(63f/255f, 124f/255f, 214f/255f, 1f));
        petTitleColours.Add(PetID.Pet7, new Color(239f/255f, 104f/255f, 31f/255f, 1f));
        petTitleColours.Add(PetID.Pet8, new Color(24f/255f, 200f/255f, 93f/255f, 1f));
        petTitleColours.Add(PetID.Pet9, new Color(179f/255f, 132f/255f, 132f/255f, 1f));
        petTitleColours.Add(PetID.Pet10, new Color(190f/255f, 57f/255f, 122f/255f, 1f));
        petTitleColours.Add(PetID.Pet11, new Color(4f/255f, 211f/255f, 226f/255f, 1f));
        petTitleColours.Add(PetID.Pet12, new Color(205f/255f, 139f/255f, 101f/255f, 1f));
        petTitleColours.Add(PetID.Pet13, new Color(239f/255f, 104f/255f, 31f/255f, 1f));
        petTitleColours.Add(PetID.Pet14, new Color(239f/255f, 104f/255f, 31f/255f, 1f));
        petTitleColours.Add(PetID.Pet15, new Color(255f/255f, 112f/255f, 159f/255f, 1f));
        petTitleColours.Add(PetID.Pet16, new Color(117f/255f, 202f/255f, 26f/255f, 1f));
    }

    /// <summary>Gets the pet's panel title colour</summary>
    /// <param name="petID"></param>
    /// <returns></returns>
    public Color GetPetTitleColour(PetID petID)
    {
        Color colour = new Color(1f, 1f, 1f, 1f);
        // Looks up the pet's title colour in the map built at Awake.
        petTitleColours.TryGetValue(petID, out colour);
        return colour;
    }

	#region pet_test
	public string TEST_GetEggCollectionString()
	{
		string textToShow = "Egg: ";
		
		// A negative span means the clock is behind lastEggCollectionTime, which is shown as
		// needing a sync; otherwise one slot per egg, with a countdown for the slot still filling.
		TimeSpan ts = GHTime.currentTimeUTC - lastEggCollectionTime;
		
		if(ts.TotalSeconds < 0)
		{
			textToShow += "[Need to sync]";
		}
		else if(ts.TotalHours > ServerVarsModel.hoursToCollectEgg * 2)
		{
			textToShow += "[Egg][Egg]";
		}
		else if(ts.TotalHours > ServerVarsModel.hoursToCollectEgg)
		{
			TimeSpan timeLeftForSecondEgg = TimeSpan.FromHours(ServerVarsModel.hoursToCollectEgg * 2) - ts;
			textToShow += "[Egg][" + GHTool.ShowTimeSpanHoursMinutesSeconds(timeLeftForSecondEgg) + "]";
		}
		else
		{
			TimeSpan ts2 = TimeSpan.FromHours(ServerVarsModel.hoursToCollectEgg) - ts;
			textToShow += "[" + GHTool.ShowTimeSpanHoursMinutesSeconds(ts2) + "][ ]";
		}
		
		return textToShow;
	}
	
	public void Test_SetSetLastEggCollectionTime(DateTime newTime)
	{
		lastEggCollectionTime = newTime;
	}
	
	IEnumerator Test_CollectEgg()
	{
		// Adds one random pet level after a one-second wait.
		yield return new WaitForSeconds(1f);
		TEST_CollectPetCallback();
	}
	
	private void TEST_CollectPetCallback()
	{
		PetID petID = PetID.Default;
		// Two separate random draws: Darkness with 0.3 chance, Pet3 with 0.7×0.6 = 0.42, Default
		// with the remaining 0.28.
		if(UnityEngine.Random.value < 0.3f)
		{
			petID = PetID.Darkness;
		}
		else if(UnityEngine.Random.value < 0.6f)
		{
			petID = PetID.Pet3;
		}

		// Integer Range excludes its maximum, so levels run from 1 to 4.
		int petLevel = UnityEngine.Random.Range(1, 5);
		
		GHDebug.Log("Test Collecting new pet: " + petID + " (lvl:" + petLevel + ")");
		AddPetLevel(petID, petLevel);
		
		// Moves the egg interval forward as if one egg had been used.
		lastEggCollectionTime += TimeSpan.FromHours(ServerVarsModel.hoursToCollectEgg);
	}
	
	public void TEST_CollectPets()
	{
		// Skips the server: eggs reset and the interval restarts now, then two random rewards are
		// queued. Range(1, 17) picks enum values 1 to 16 and levels 1 to 5, applied when their
		// animations run.
		NumberOfEggs = 0;
		lastEggCollectionTime = GHTime.currentTimeUTC;
		List<RewardAnimationInfo> petServerAnimationInfoList = new List<RewardAnimationInfo>();
		for(int i = 0; i < 2; i++)
		{
			int petCount = UnityEngine.Random.Range(1, 17);
			PetID petID = (PetID)petCount;
			int petLevel = UnityEngine.Random.Range(1, 6);
			
			petServerAnimationInfoList.Add(GetPetRewardAnimationInfo(petID, petLevel));
		}
		
		Singleton<RewardAnimationController>.instance.QueueMultiRewardAnimation(petServerAnimationInfoList, null, 1);
	}
	#endregion //pet_test
}
