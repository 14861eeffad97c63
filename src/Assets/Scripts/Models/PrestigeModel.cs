/*
 * Runs the prestige reset and works out its rewards. Prestige checks the level requirement, blocks
 * the screen and sends the current stage and server save to the server. The reply, or one passed
 * in through TournamentPrestige, goes to PrestigeHandler. On success it plays the animation and,
 * in the player controller's callback, records the best prestige stage, clears the run, and
 * applies the server's starting stage, relics and equipment drop stages; it then saves and reloads
 * the game. isPrestiging stops a second prestige until the handler finishes or fails. Relics
 * received are kept in relicDrop, saved, and flown into the HUD on the next game load.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class PrestigeModel : Singleton<PrestigeModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave
{
	public System.Action prestigeDelegate;
	
	/// <summary>
	/// Held as an anti-cheat obscured double in memory and written to the save as a plain double.
	/// </summary>
	private ObscuredDouble relicDrop;
    /// <summary>
    /// Once true, the equipment farming alert is never queued again; it is saved with the other
    /// fields.
    /// </summary>
    private bool equipmentFarmingPanelShown;
	
	public bool isPrestiging { get; private set; }
	public int maxPrestigeStageCount { get; private set; }
	public DateTime lastPrestigeTime { get; private set; }
	
    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    { 
		saveDict["relicDrop"] = (double)relicDrop;
        saveDict["maxPrestigeStageCount"] = maxPrestigeStageCount;
        saveDict["lastPrestigeTime"] = lastPrestigeTime;
        saveDict["equipmentFarmingPanelShown"] = equipmentFarmingPanelShown;
	}
	    
    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		relicDrop = saveDict.GetValueOrDefault("relicDrop", 0d);
        maxPrestigeStageCount = saveDict.GetValueOrDefault("maxPrestigeStageCount", 0);
        lastPrestigeTime = saveDict.GetValueOrDefault("lastPrestigeTime", DateTime.MinValue);
        equipmentFarmingPanelShown = saveDict.GetValueOrDefault("equipmentFarmingPanelShown", false);
    }
    public void SaveToServer(Dictionary<string, object> saveDict)
	{
	}
	
	public void LoadFromServer(Dictionary<string, object> saveDict)
    {
        // The server value is used when present; otherwise the current local value is kept as the
        // default.
        maxPrestigeStageCount = GHTool.GetValueOrDefault("max_prestige_stage", saveDict, maxPrestigeStageCount);
	}
	
	public void SyncToServer(Dictionary<string, object> saveDict)
	{
	}
	
	private void Awake()
	{
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
	}
	
	private void OnDestroy()
	{
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
	}
	
	private void GameLoadedHandler()
	{		
		// For example, 150 relics fly in as 20 items and 7 relics as 7. The value is then zeroed
		// so a later load does not replay it.
		if (relicDrop > 0)
		{
			RelicsQueue.FlyInHUD(relicDrop, Singleton<PlayerController>.instance.playerSprite.transform.position, relicDrop > 20 ? 20 : (int)relicDrop);
			relicDrop = 0;
		}
	}
	
	public bool CanPrestige()
	{
		if (Singleton<PlayerModel>.instance.level >= ServerVarsModel.prestigeLevelReq)
		{
			return true;
		}
		
		return false;
	}
	
	public void Prestige(Action onSuccess = null, Action<string> onFail = null)
	{
		// Returns without calling onFail when a prestige is already running or the level
		// requirement is not met.
		if (isPrestiging || !CanPrestige())
			return;
		
        isPrestiging = true;
		// The blocker is removed when the server reply arrives, before the handler runs.
		int blockerID = ScreenBlocker.Add(30.0f);

		RequestFinishedDelegate preStigeOnSuccess = null;
		preStigeOnSuccess = (ServerResponse result) => 
		{
			ScreenBlocker.Remove(blockerID);
			PrestigeHandler(result);
			if (result.IsSuccess)
			{
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
			else if (onFail != null)
			{
				onFail(result.ErrorCode);
			}
		};

		ServerAPI.Prestige(
			Singleton<StageLogicController>.instance.currentStage,
			ServerSave.GetServerSave(),
			preStigeOnSuccess,
			null
		);
    }

    /// <summary>
    /// Takes a reply obtained elsewhere and goes straight to the handler, skipping CanPrestige and
    /// the screen blocker.
    /// </summary>
    public void TournamentPrestige(ServerResponse response)
    {
        if (isPrestiging)
            return;
        
        isPrestiging = true;
        PrestigeHandler(response);
    }
    
	private void PrestigeHandler(ServerResponse result)
	{
		if (result.IsSuccess)
		{
			ScreenBlocker.DoPrestigeAnimation();
			Singleton<PlayerController>.instance.Prestige(() => {
				// The best prestige stage only ever grows. Analytics logs achievement progress
				// plus one because the prestige count achievement is only increased further down.
				if (Singleton<StageLogicController>.instance.currentStage > maxPrestigeStageCount)
				{
					maxPrestigeStageCount = Singleton<StageLogicController>.instance.currentStage;
                    Singleton<AnalyticsModel>.instance.LogPrestigeEvent((int)Singleton<AchievementModel>.instance.GetAchievmentInfo(AchievementType.PrestigeCount).progress + 1, maxPrestigeStageCount);
				}

				StageLogicController.CollectAll(true);
				Singleton<HelperController>.instance.ClearAllProjectiles();

				Singleton<AchievementModel>.instance.AddProgress(AchievementType.PrestigeCount, 1);
				// Gold earned since the last prestige is moved into the lost total before the
				// counter is reset; helper DPS is captured while helpers still hold their current
				// levels.
				Singleton<PlayerModel>.instance.goldLostToPrestige += Singleton<PlayerModel>.instance.goldSincePrestige;
				Singleton<PlayerModel>.instance.goldSincePrestige = 0;
				Singleton<PlayerModel>.instance.dpsLostToPrestige += Singleton<HelperModel>.instance.GetAllHelperDPS();
				
				Singleton<AccountModel>.instance.playerProfileDataCacheInvalid = true;

				// Listeners are told after the counters change but before the stage is switched to
				// the starting stage.
				if ( prestigeDelegate != null )
				{
					prestigeDelegate();
				}

				// The starting stage comes from the server's reply and defaults to 1.
				int startingStage = result.GetValueOrDefault<int>("start_stage", 1);
				Singleton<StageLogicController>.instance.currentStage = startingStage;
				Singleton<BackgroundModel>.instance.SetBackgroundModelLockValue();
				Singleton<StageLogicController>.instance.AddStartingStageGold();

				// Set before the save below so the amount is saved and then shown by
				// GameLoadedHandler after LoadGame.
				relicDrop = result.GetValueOrDefault<double>("relics_received_prestige", 0);

				if (result.ContainsKey("equipment_drop_stage_list"))
				{
					// Drop stages are sorted ascending before being handed to EquipmentModel.
					List<int> equipment_drop_stage_list = result.GetIntList("equipment_drop_stage_list")
															   .OrderBy(v => v)
															   .ToList();
					Singleton<EquipmentModel>.instance.SetExtraEquipments(equipment_drop_stage_list);

                    if (!equipmentFarmingPanelShown)
                    {
                        // Counts drop stages above 1. When there are none and the best prestige
                        // stage has reached minFarmingStage, an alert is queued for the next game
                        // load. The queued handler unsubscribes itself, so it fires once, and sets
                        // the flag.
                        int count = 0;
                        for (int i = 0; i < equipment_drop_stage_list.Count; i++)
                        {
                            if (equipment_drop_stage_list[i] > 1)
                            {
                                count++;
                            }
                        }

                        if (count == 0 && maxPrestigeStageCount >= ServerVarsModel.minFarmingStage)
                        {
                            Action showPanelAfterPrestige = null;
                            showPanelAfterPrestige = () => 
                            {
                                Singleton<GameController>.instance.GameLoadedDelegate -= showPanelAfterPrestige;
                                Singleton<PanelModel>.instance.CreateAlertPanel(string.Empty, "EQUIPMENT_FARMING_FULL_PER_DAY");
                                equipmentFarmingPanelShown = true;
                            };

                            Singleton<GameController>.instance.GameLoadedDelegate += showPanelAfterPrestige;
                        }
                    }
				}
				
				// unlock locked background feature
				if ( Singleton<BackgroundModel>.instance.IsLockBackgroundUnlocked() && !Singleton<PlayerModel>.instance.hasUnlockedBackgroundLocking)
				{
					// The feature unlocks once; the player gets an alert and the option is
					// toggled.
					Singleton<PlayerModel>.instance.hasUnlockedBackgroundLocking = true;
					Singleton<PanelModel>.instance.CreateAlertPanel("AMAZING", "UNLOCKED_STAGE_LOCKING_DESC");
					Singleton<OptionsController>.instance.ToggleLockStageBackgrounds();
				}
					
				// Save runs before LoadGame. The prestige time and the isPrestiging reset happen
				// after LoadGame returns.
				Singleton<SaveModel>.instance.Save(true);
				Singleton<GameController>.instance.LoadGame();
				lastPrestigeTime = GHTime.currentTimeUTC;
				isPrestiging = false;
			});
		}
		else
		{
			// On failure the guard is released. Code 403 starts a player sync and 406 shows the
			// max-prestige alert; other codes get no response here.
			isPrestiging = false;
			if (result.ErrorCode == "403")
			{
				Singleton<AccountModel>.instance.SyncPlayer(true);
			}
			else if (result.ErrorCode == "406")
			{
				Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "MAX_PRESTIGE_REACHED_DESC");
			}	
		}
	}
	
	public double GetBonusRelicsFromStageCount()
	{
		double relics = 0;
		// Relics are mult × ((stage − baseline) / divider) ^ power, and 0 at or below the
		// baseline. For example, with baseline 75, divider 15, power 1.5 and mult 3, stage 135
		// gives 60 / 15 = 4, 4^1.5 = 8, and 8 × 3 = 24.
		if (Singleton<StageLogicController>.instance.currentStage > ServerVarsModel.relicFromStageBaseline)
		{
			relics = ServerVarsModel.relicFromStageMult * Math.Pow((Singleton<StageLogicController>.instance.currentStage - ServerVarsModel.relicFromStageBaseline)/ ServerVarsModel.relicFromStageDivider, ServerVarsModel.relicFromStagePower) ;
		}
		
		// Any negative result is raised to 0.
		if (relics < 0)
		{
			relics = 0;
		}
		
		return relics;
	}
    
	public int GetPrestigeStartingStage()
	{
		// The current stage times the Memory bonus, truncated: stage 200 with a bonus of 0.25
		// gives 50. Results under 1 become 1.
		int prestigeStartingStage = (int)(Singleton<StageLogicController>.instance.currentStage * Singleton<BonusModel>.instance.GetBonus(BonusType.Memory));
		if (prestigeStartingStage < 1) prestigeStartingStage = 1;
		
		return prestigeStartingStage;
	}

	public int GetSkillPointsFromPrestige()
	{
		int points = 0;
		int curMaxStage = Singleton<PlayerModel>.instance.GetMaxStageReached();
		// With min 100 and delta 10: if the best prestige stage is under the minimum, max stage
		// 137 gives 37 / 10 + 1 = 4 points (stages 100, 110, 120 and 130). Otherwise, best 125 and
		// max stage 147 give (22 + 25 % 10) / 10 = 27 / 10 = 2 points (stages 130 and 140).
		if (curMaxStage < ServerVarsModel.skillPointsPrestigeMin)
		{
			points = 0;
		}
		else if (maxPrestigeStageCount < ServerVarsModel.skillPointsPrestigeMin)
		{
			points = (curMaxStage - ServerVarsModel.skillPointsPrestigeMin) / ServerVarsModel.skillPointsPrestigeDelta + 1;
		}
		else
		{
			points = (curMaxStage - maxPrestigeStageCount + ((maxPrestigeStageCount - ServerVarsModel.skillPointsPrestigeMin) % ServerVarsModel.skillPointsPrestigeDelta)) / ServerVarsModel.skillPointsPrestigeDelta;
		}
		return points;
	}
	
	public int GetNextStageLevelForSkillPoints()
	{
		// Next stage is delta − ((best − min) % delta) + best. With min 100 and delta 10, a best
		// of 125 gives 10 − 5 + 125 = 130. A negative result is shown as 0.
		int nextStage = (ServerVarsModel.skillPointsPrestigeDelta - ((maxPrestigeStageCount - ServerVarsModel.skillPointsPrestigeMin) % ServerVarsModel.skillPointsPrestigeDelta)) + maxPrestigeStageCount;
		if(nextStage < 0)
		{
			GHDebug.LogError("Skill Points value should not be smaller than 0, defaulting to 0 for display only");
			nextStage = 0;
		}
		return nextStage;
	}

    public int GetPrestigeCount()
    {
        // The prestige count is read from the PrestigeCount achievement's progress.
        return (int)Singleton<AchievementModel>.instance.GetAchievmentInfo(AchievementType.PrestigeCount).progress;
    }

    public bool HasPrestigedBefore()
    {
        bool val = false;
        if (GetPrestigeCount() > 0)
            val = true;

        return val;
    }
}
