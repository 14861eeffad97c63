/*
 * Tracks the player's tournament lifecycle: the joined tournament, the upcoming one and a
 * retirement cooldown. It turns these into a TournamentStatus by comparing them with the current
 * UTC time. State arrives from the local save, from server sync payloads, and from the server
 * calls for joining, score reports, the leaderboard, reward claims and the next-tournament lookup.
 * Most of these paths end in RefreshTournamentStatus, which schedules itself with Invoke for the
 * next time boundary and raises onStatusUpdate only on a change. Prize tables are read from an
 * info doc and cached per prize type and bracket, and server reward payloads are applied to other
 * game models and queued as reward animations.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Singleton that is saved locally as a global savable and also receives server data through
/// IServerSave.
/// </summary>
public class TournamentModel : Singleton<TournamentModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave
{
	/// <summary>
	/// Raised by RefreshTournamentStatus only when the computed status differs from
	/// lastTournamentStatus, so listeners see transitions and not every refresh.
	/// </summary>
	public Action<TournamentStatus> onStatusUpdate;
	
	/// <summary>
	/// Raised with the reported stage number, only after the server confirms a score report in
	/// UpdateProgress.
	/// </summary>
	public Action<int> onProgressReported; // different from game event

	/// <summary>
	/// Null while the player is in no tournament. It is set by joining, loading or server sync, and
	/// cleared after retiring, claiming rewards or a 404 from the server.
	/// </summary>
	public TournamentInfo currentTournament { get; private set; }

	/// <summary>
	/// Filled only from the save or from UpdateNextTournamentDate's server reply, which sets type,
	/// prize type, start and end but no ID or bracket.
	/// </summary>
	public TournamentInfo nextTournament { get; private set; }

	public TournamentStatus tournamentStatus { get; private set; }
	
	/// <summary>
	/// Starts at the enum default, so the first refresh notifies listeners only if the new status
	/// differs from that default.
	/// </summary>
	private TournamentStatus lastTournamentStatus;

	/// <summary>
	/// While the current UTC time is at or before this moment, a player with no tournament counts
	/// as Retired. MinValue means there is no cooldown.
	/// </summary>
	private DateTime retiredUntil = DateTime.MinValue;
	
	/// <summary>
	/// Loaded on the first ParsePrizeInfoDoc call that needs it and kept afterwards;
	/// ClearPrizeInfoCache does not reset it.
	/// </summary>
	private InfoDoc prizesInfoDoc = null; // Cache and reuse the info doc for performance

	/// <summary>
	/// Keys are the prize type text, an underscore and the bracket number, so bracket 3 of a type
	/// gets its own list, separate from bracket 2.
	/// </summary>
	private Dictionary<string, List<PrizeInfo>> allPrizeInfos = new Dictionary<string, List<PrizeInfo>>(); // holds all prize infos by prize type and bracket

	/// <summary>
	/// Maps bucket ID to its inclusive stage range and is rebuilt whole by ParseTournamentBuckets.
	/// </summary>
	private Dictionary<int, TournamentBucketInfo> allTournamentBuckets = new Dictionary<int, TournamentBucketInfo>();
	
	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		saveDict["currentTournament"] = currentTournament; // TournamentInfo object can be serialized by itself
		saveDict["nextTournament"] = nextTournament; // TournamentInfo object can be serialized by itself
		// Saving the cooldown end keeps a retirement in force across restarts.
		saveDict["retiredUntil"] = retiredUntil;
	}

	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		// Missing keys give null and MinValue, which RefreshTournamentStatus reads as no
		// tournament and no cooldown.
		currentTournament = saveDict.GetValueOrDefault<TournamentInfo>("currentTournament", null);
		nextTournament = saveDict.GetValueOrDefault<TournamentInfo>("nextTournament", null);
		retiredUntil = saveDict.GetValueOrDefault<DateTime>("retiredUntil", DateTime.MinValue);
	}

	/// <summary>
	/// Adds no keys; tournament state reaches the server through the dedicated ServerAPI calls in
	/// this class.
	/// </summary>
	public void SaveToServer(Dictionary<string, object> saveDict)
	{
	}

	public void LoadFromServer(Dictionary<string, object> saveDict)
	{
		// UpdateNextTournamentDate only fetches details when this date differs from the known
		// start, and it refreshes the status in both cases.
		if (saveDict.ContainsKey("next_tournament"))
		{
			UpdateNextTournamentDate(GHTool.GetValueOrDefault("next_tournament", saveDict, DateTime.MinValue));
		}

		// The end-time key marks an ongoing tournament. A fresh TournamentInfo replaces the held
		// one, so local progress values come from the new object and not from the earlier state.
		if (saveDict.ContainsKey("tournament_end_utc"))
		{
			currentTournament = new TournamentInfo();
			currentTournament.tournamentType = GHTool.GetValueOrDefault("tournament_type", saveDict, TournamentType.None);
			currentTournament.prizeType = GHTool.GetValueOrDefault("tournament_prize_type", saveDict, PrizeType.None);
			currentTournament.tournamentID = GHTool.GetValueOrDefault("tournament_id", saveDict, (string) null);
			currentTournament.startTime = GHTool.GetValueOrDefault("tournament_start", saveDict, DateTime.MinValue);
			currentTournament.endTime = GHTool.GetValueOrDefault("tournament_end_utc", saveDict, DateTime.MinValue);
			// Ignore progressReported
			// Ignore progress
			currentTournament.tournamentBracket = GHTool.GetValueOrDefault("tournament_bracket", saveDict, 1);
		}
	}

	/// <summary>
	/// Server sync data is applied the same way as a server load.
	/// </summary>
	public void SyncToServer(Dictionary<string, object> data)
	{
		LoadFromServer(data);
	}

	/// <summary>
	/// Buckets are parsed here so that bracket lookups in JoinTournament and GetAllTournamentPrizes
	/// have data before any tournament call.
	/// </summary>
	private void Awake()
	{
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		Singleton<GameController>.instance.GameResumeDelegate += GameResumeHandler;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChangedHandler;

		ParseTournamentBuckets();
	}

	/// <summary>
	/// Removes the same three handlers added in Awake, so the other singletons stop calling into a
	/// destroyed object.
	/// </summary>
	private void OnDestroy()
	{
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
		Singleton<GameController>.instance.GameResumeDelegate -= GameResumeHandler;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChangedHandler;
	}

	/// <summary>
	/// Time may have moved past a start or end while loading, so the status is recomputed.
	/// </summary>
	private void GameLoadedHandler()
	{
		RefreshTournamentStatus();
	}
	
	/// <summary>
	/// The elapsed time is not used; the refresh reads the current UTC time itself.
	/// </summary>
	private void GameResumeHandler(float timeElapsed)
	{
		RefreshTournamentStatus();
	}

	/// <summary>
	/// Cached prize lines embed localized words, so they are dropped and rebuilt in the new
	/// language on the next request.
	/// </summary>
	private void LanguageChangedHandler(Language newLanguage)
	{
		ClearPrizeInfoCache();
	}

	/// <summary>
	/// Checks cooldown first, then the next tournament's window when not joined, or the end time
	/// when joined. Every branch that has a future boundary schedules one re-check at that moment.
	/// </summary>
	public void RefreshTournamentStatus()
	{
		// Clears any pending scheduled refresh, so repeated calls leave at most one Invoke
		// waiting.
		CancelInvoke("RefreshTournamentStatus");
		DateTime currentTimeUTC = GHTime.currentTimeUTC;
		if (currentTournament == null) // No tournament -> check if we have remaining cooldown for next one
		{
			if (currentTimeUTC <= retiredUntil)
			{
				tournamentStatus = TournamentStatus.Retired;
				// With 90 seconds of cooldown left, the re-check runs in 90 seconds and then falls
				// through to the next-tournament check.
				Invoke("RefreshTournamentStatus", (float) (retiredUntil - currentTimeUTC).TotalSeconds);
			}
			else if (nextTournament != null)
			{
				double startSeconds = (nextTournament.startTime - currentTimeUTC).TotalSeconds;
				double endSeconds = (nextTournament.endTime - currentTimeUTC).TotalSeconds;
				// A start 10 seconds ago and an end in 3600 seconds give -10 and 3600, so the
				// status is Available. A window that has already closed gives None and schedules
				// nothing further.
				if (startSeconds <= 0 && endSeconds > 0) // Just started!
				{
					tournamentStatus = TournamentStatus.Available;
				}
				else
				{
					tournamentStatus = TournamentStatus.None;
					if (startSeconds > 0) // Will start later
					{
						// Wakes at the start time so the status flips to Available without any
						// player action.
						Invoke("RefreshTournamentStatus", (float) startSeconds);
					}
				}
			}
			else
			{
				tournamentStatus = TournamentStatus.None;
			}
		}
		else // Active tournament -> check if has expired
		{
			// Ended stays in force until rewards are claimed or a 404 clears the tournament; no
			// further refresh is scheduled.
			if (currentTimeUTC >= currentTournament.endTime)
			{
				tournamentStatus = TournamentStatus.Ended;
			}
			else
			{
				// Tournament in progress
				tournamentStatus = TournamentStatus.Active;
				// Each refresh during an active tournament also offers progress to the server;
				// UpdateProgress decides whether a request is actually sent.
				UpdateProgress();
				// This re-check at the end time is what turns Active into Ended.
				Invoke("RefreshTournamentStatus", (float) (currentTournament.endTime - currentTimeUTC).TotalSeconds);
			}
		}

		if (lastTournamentStatus != tournamentStatus)
		{
			lastTournamentStatus = tournamentStatus;
			if (onStatusUpdate != null)
			{
				onStatusUpdate(tournamentStatus);
			}
		}
	}

	/// <summary>
	/// Zero when not joined, and clamped at zero so a countdown never shows a negative time.
	/// </summary>
	public TimeSpan GetRemainingActiveTime()
	{
		TimeSpan remainingTime = TimeSpan.Zero;
		if (currentTournament != null)
		{
			remainingTime = currentTournament.timeLeft;
		}
		if (remainingTime < TimeSpan.Zero) // just to be sure timer stops
		{
			remainingTime = TimeSpan.Zero;
		}

		return remainingTime;
	}

	/// <summary>
	/// Same clamping as GetRemainingActiveTime, applied to the upcoming tournament.
	/// </summary>
	public TimeSpan GetRemainingJoinTime()
	{
		TimeSpan remainingTime = TimeSpan.Zero;
		if (nextTournament != null)
		{
			remainingTime = nextTournament.timeLeft;
		}
		if (remainingTime < TimeSpan.Zero) // just to be sure timer stops
		{
			remainingTime = TimeSpan.Zero;
		}

		return remainingTime;
	}

	/// <summary>
	/// The value returned is the last stage the server confirmed, not the local progress.
	/// </summary>
	public int GetReportedScore()
	{
		if (currentTournament != null)
		{
			return currentTournament.progressReported;
		}

		return 0;
	}

	/// <summary>
	/// Before joining (Available or None) the rules describe the next tournament, otherwise the
	/// joined one. Each type puts its server bonus into "{0}", and an unknown type or a missing
	/// tournament gives an empty string.
	/// </summary>
	public string GetTournamentRules()
	{
		TournamentInfo tournamentInfo = null;
		if (tournamentStatus == TournamentStatus.Available || tournamentStatus == TournamentStatus.None)
		{
			tournamentInfo = Singleton<TournamentModel>.instance.nextTournament;
		}
		else
		{
			tournamentInfo = Singleton<TournamentModel>.instance.currentTournament;
		}

		if (tournamentInfo != null)
		{
			switch (tournamentInfo.tournamentType)
			{
				case TournamentType.Standard:
					return LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_STANDARD");
				case TournamentType.Helper:
					return GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_HELPER"), "{0}", ServerVarsModel.tournamentBonusHelper.ToString());
				case TournamentType.MeleeHelper:
					return GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_MELEEHELPER"), "{0}", ServerVarsModel.tournamentBonusMeleeHelper.ToString());
				case TournamentType.RangeHelper:
					return GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_RANGEHELPER"), "{0}", ServerVarsModel.tournamentBonusRangeHelper.ToString());
				case TournamentType.SpellHelper:
					return GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_SPELLHELPER"), "{0}", ServerVarsModel.tournamentBonusSpellHelper.ToString());
				case TournamentType.CritChance:
					// Chance bonuses are multiplied by 100 for display, so 0.25 is shown as "25".
					return GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_CRITCHANCE"), "{0}", (ServerVarsModel.tournamentBonusCritChance * 100).ToString());
				case TournamentType.DoubleFairy:
					return GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_DOUBLEFAIRY"), "{0}", (ServerVarsModel.tournamentBonusDoubleFairy * 100).ToString());
				case TournamentType.ManaPool:
					return GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_MANAPOOL"), "{0}", ServerVarsModel.tournamentBonusManaPool.ToString());
				case TournamentType.ManaRegen:
					return GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_MANAREGEN"), "{0}", GHTool.ShowDoubleInShortString(ServerVarsModel.tournamentBonusManaRegen));
				case TournamentType.TapDamage:
					return GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TOURNAMENT_RULES_TAPDAMAGE"), "{0}", ServerVarsModel.tournamentBonusTapDamage.ToString());
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// A rank exists only while Active or Ended and once leaderboard data is cached on the
	/// tournament; otherwise the result is 0.
	/// </summary>
	public int GetCurrentRank()
	{
		if (tournamentStatus != TournamentStatus.Active && tournamentStatus != TournamentStatus.Ended)
		{
			return 0;
		}
		
		if (currentTournament == null)
		{
			return 0;
		}
		
		if (currentTournament.cachedTournamentData == null)
		{
			return 0;
		}

		// Reads "rank" from the "player_self" entry and uses 0 when the key is absent.
		return GHTool.GetValueOrDefault("rank", currentTournament.cachedTournamentData["player_self"] as Dictionary<string, object>, 0);
	}

	// Server requests
	public void JoinTournament(Action onSuccess = null, Action onFail = null)
	{
		// The blocker is removed first in the callback on both outcomes, so input is always
		// released when the server answers.
		int blockerID = ScreenBlocker.Add();
		ServerAPI.TournamentJoin(Singleton<StageLogicController>.instance.currentStage, delegate(ServerResponse response)
		{
			ScreenBlocker.Remove(blockerID);
			if (response.IsSuccess)
			{
				currentTournament = new TournamentInfo();
				currentTournament.tournamentType = response.GetValueOrDefault("tournament_type", TournamentType.None);
				currentTournament.prizeType = response.GetValueOrDefault("tournament_prize_type", PrizeType.None);
				currentTournament.tournamentID = response.GetValueOrDefault("tournament_id", (string) null);
				currentTournament.startTime = response.GetValueOrDefault("tournament_start", DateTime.MinValue);
				currentTournament.endTime = response.GetValueOrDefault("tournament_end_utc", DateTime.MinValue);
				// The join stage becomes the confirmed score, so UpdateProgress sends only stages
				// beyond it.
				currentTournament.progressReported = response.GetValueOrDefault("start_stage", 1);
				// When the server omits the bracket, it is computed locally from the player's
				// highest stage reached.
				currentTournament.tournamentBracket = response.GetValueOrDefault("tournament_bracket", GetTournamentBracket());

				Singleton<AchievementModel>.instance.AddProgress(AchievementType.ParticipatedTournament);
				// Joining changes profile data, so the cached copy is marked stale.
				Singleton<AccountModel>.instance.playerProfileDataCacheInvalid = true;
				Singleton<PrestigeModel>.instance.TournamentPrestige(response);
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
			else
			{
				// Code "406" gets its own alert text; any other code is appended to the generic
				// message, for example "(500)".
				if (response.ErrorCode == "406") // max prestige reached
				{
					Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "MAX_PRESTIGE_REACHED_DESC");
				}
				else
				{
					Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", LocalizationModel.GetLocalizedString("TOURNAMENT_NOT_AVAILABLE") + " (" + response.ErrorCode + ")");
				}

				if (onFail != null)
				{
					onFail();
				}
			}
		});
	}

	/// <summary>
	/// Raises local progress to the stage being played and reports it when it is ahead of the
	/// confirmed score and the throttle allows. Without a tournament, or during prestige, it fails
	/// at once. onSuccess runs immediately when nothing is sent.
	/// </summary>
	public void UpdateProgress(bool forceUpdate = false, bool showError = false, Action onSuccess = null, Action onFail = null)
	{
		if (currentTournament == null || Singleton<PrestigeModel>.instance.isPrestiging)
		{
			if (onFail != null)
			{
				onFail();
			}
			return;
		}

		// After a boss kill the next stage counts, so clearing a boss credits the stage the player
		// moves to.
		int tournamentStage = Singleton<StageLogicController>.instance.bossDefeated ? Singleton<StageLogicController>.instance.currentStageLogic.GetNextStage() : (int) Singleton<StageLogicController>.instance.currentStage;
		// Local progress only rises and is never lowered by a lower current stage.
		if (currentTournament.progress < tournamentStage)
		{
			currentTournament.progress = tournamentStage;
		}

		if (currentTournament.progress > currentTournament.progressReported)
		{
			// Sends when the cooldown since the last confirmed report has passed, when the lead
			// reaches the force threshold, or when forced. With a confirmed 100 and a threshold of
			// 10, progress 110 is sent at once while 105 waits.
			if (DateTime.UtcNow >= lastReportedTime.AddSeconds(ServerVarsModel.tournamentUpdateCooldown) ||
			    currentTournament.progress >= currentTournament.progressReported + ServerVarsModel.tournamentForceUpdateScore ||
			    forceUpdate)
			{
				// Captures the stage actually sent, so the callback records that value even if
				// progress moves on while the request is in flight.
				int reportedStage = currentTournament.progress;
				ServerAPI.TournamentSaveScore(currentTournament.progress, delegate(ServerResponse result)
				{
					if (result.IsSuccess)
					{
						// The cooldown counts from confirmed reports only; a failed report leaves
						// it unchanged so the next attempt can send right away.
						lastReportedTime = DateTime.UtcNow;
						// update progress only after server confirmation 
						if (currentTournament.progressReported < reportedStage) // this way we can't accidentally lower it
						{
							currentTournament.progressReported = reportedStage;
						}

						if (onSuccess != null)
						{
							onSuccess();
						}
						
						if (onProgressReported != null)
						{
							onProgressReported(reportedStage);
						}
					}
					else
					{
						if (showError)
						{
							Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", LocalizationModel.GetLocalizedString("TOURNAMENT_NOT_AVAILABLE") + " (" + result.ErrorCode + ")");
						}

						if (onFail != null)
						{
							onFail();
						}
					}
				});
				// Returning here leaves onSuccess and onFail to the server callback, so they are
				// not also called below.
				return;
			}
		}

		// Reached when there is nothing new to report or the throttle holds it back; both count as
		// success.
		if (onSuccess != null)
		{
			onSuccess();
		}
	}
	
	/// <summary>
	/// Not saved, so after a restart the first report is not held back by the cooldown.
	/// </summary>
	private DateTime lastReportedTime = DateTime.MinValue;

	/// <summary>
	/// Only an Active tournament can be retired. The cooldown runs to that tournament's end, so the
	/// status stays Retired until then.
	/// </summary>
	public void RetireCurrentTournament()
	{
		if (tournamentStatus != TournamentStatus.Active)
		{
			return;
		}

		retiredUntil = currentTournament.endTime;
		currentTournament = null;
		RefreshTournamentStatus();
	}

	/// <summary>
	/// Passes the raw leaderboard data on success. An error containing "404" means the server holds
	/// no tournament for the player, so the local one is dropped before onFail.
	/// </summary>
	public void GetTournamentLeaderboard(Action<Dictionary<string, object>> onSuccess = null, Action<string> onFail = null)
	{
		ServerAPI.TournamentLeaderboard(delegate(ServerResponse result)
		{
			if (result.IsSuccess)
			{
				if (onSuccess != null)
				{
					onSuccess(result.GetData());
				}
			}
			else
			{
				if (result.ErrorCode.Contains("404"))
				{
					currentTournament = null;
					RefreshTournamentStatus();
				}

				if (onFail != null)
				{
					onFail(result.ErrorCode);
				}
			}
		});
	}

	/// <summary>
	/// Looks up the prize for the current rank to learn how many equipment items it gives, and
	/// sends matching backpack item IDs with the claim. The same list is also handed to ServerAPI
	/// as an extra argument.
	/// </summary>
	public void CollectReward(Action onSuccess = null, Action onFail = null)
	{
		int blockerID = ScreenBlocker.Add();
		// A rank of 0, or one outside every range, gives no prize and therefore an empty cleanup
		// list.
		PrizeInfo prizeInfo = Singleton<TournamentModel>.instance.GetTournamentPrize(GetCurrentRank());
		Singleton<AccountModel>.instance.playerProfileDataCacheInvalid = true;
		List<int> backpackCleanup = (prizeInfo == null) ? new List<int>() : Singleton<EquipmentModel>.instance.GetRemoveAbleList(prizeInfo.equipmentCount);
		ServerAPI.TournamentClaimRewards(backpackCleanup, delegate(ServerResponse result)
		{
			ScreenBlocker.Remove(blockerID);
			if (result.IsSuccess)
			{
				// Rewards are applied before the tournament is cleared and the status refreshed.
				Singleton<RewardModel>.instance.ProcessRewards(result);
				currentTournament = null;
				RefreshTournamentStatus();
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
			else
			{
				if (result.ErrorCode.Contains("404"))
				{
					currentTournament = null;
					RefreshTournamentStatus();
				}

				if (onFail != null)
				{
					onFail();
				}
				// The alert is shown after onFail runs, using the server's error message.
				Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", result.ErrorMessage);
			}
		}, backpackCleanup);
	}
	
	/// <summary>
	/// Replaces the bucket map with a new one. Rows whose BucketID cell cannot be read, such as the
	/// header, are skipped.
	/// </summary>
	public void ParseTournamentBuckets()
	{
		allTournamentBuckets = new Dictionary<int, TournamentBucketInfo>();

		InfoDoc tournamentBucketInfoDoc = InfoDocs.GetInfoDoc("TournamentBucketInfo");
		for (int i = 0; i < tournamentBucketInfoDoc.GetRowCount(); i++)
		{
			TournamentBucketInfo tournamentBucketInfo = new TournamentBucketInfo();
			if (!tournamentBucketInfoDoc.TryGetCell(i, "BucketID", out tournamentBucketInfo.bucketID)) //skip header
			{
				continue;
			}
			
			tournamentBucketInfoDoc.TryGetCell(i, "StartStage", out tournamentBucketInfo.startStage);
			tournamentBucketInfoDoc.TryGetCell(i, "EndStage", out tournamentBucketInfo.endStage);
			
			// When a bucket ID appears twice, the later row overwrites the earlier one.
			allTournamentBuckets[tournamentBucketInfo.bucketID] = tournamentBucketInfo;
		}
	}
	
	public int GetTournamentBracket()
	{
		return CalculateBucketIDFromStage(Singleton<PlayerModel>.instance.GetMaxStageReached());
	}
	
	/// <summary>
	/// Returns the first bucket whose inclusive range holds the stage. With buckets 1 covering
	/// 1–100 and 2 covering 101–500, stage 250 gives 2, and a stage in no range falls back to 1.
	/// With overlapping ranges, dictionary enumeration order decides which bucket wins.
	/// </summary>
	public int CalculateBucketIDFromStage(int stage)
	{
		int bucketID = 1;
		
		foreach (var bucket in allTournamentBuckets.Keys)
		{
			TournamentBucketInfo bucketInfo = allTournamentBuckets[bucket];
			if (stage >= bucketInfo.startStage && stage <= bucketInfo.endStage)
			{
				bucketID = bucket;
				break;
			}
		}

		return bucketID;
	}

	/// <summary>
	/// Applies each reward kind in the "rewards" sub-response to its model right away and collects
	/// one animation entry per item. Diamonds are credited later, in the animation callback, and
	/// isDailyReward only changes the analytics source.
	/// </summary>
	public void parseServerRewards(ServerResponse result, bool isDailyReward = false)
	{
		ServerResponse rewardResponse = result.GetServerResponse("rewards");
		if (rewardResponse != null)
		{
			List<RewardAnimationInfo> rewardAnimationInfoList = new List<RewardAnimationInfo>();

			// Diamonds
			int diamonds = 0;
			if (rewardResponse.GetData().ContainsKey("diamonds"))
			{
				diamonds = rewardResponse.GetValueOrDefault("diamonds", 0);
				// A zero diamond amount produces no animation and no credit.
				if (diamonds > 0)
				{
					string diamondText = diamonds + " " + LocalizationModel.GetLocalizedString("DIAMONDS");
					rewardAnimationInfoList.Add(new RewardAnimationInfo(RewardAnimationType.Diamond, diamondText));
				}
			}

			// Equipment
			if (rewardResponse.GetData().ContainsKey("equipment"))
			{
				List<ServerResponse> equipmentList = rewardResponse.GetServerResponseList("equipment");
				if (equipmentList != null)
				{
					// Expects the response's Sender to be a list of backpack item IDs; those are
					// removed before the new equipment is added.
					List<int> backPackCleanup = (List<int>)result.Sender;
					if (backPackCleanup.Count > 0)
					{
						Singleton<EquipmentModel>.instance.RemoveFromBackpack(backPackCleanup);
					}
					
					foreach (ServerResponse equipmentInfo in equipmentList)
					{
						EquipmentID equipmentID = equipmentInfo.GetValueOrDefault("id", EquipmentID.Bad);
						int equipmentLevel = equipmentInfo.GetValueOrDefault("level", 0);
						int slot = equipmentInfo.GetValueOrDefault("slot", 0);
						Singleton<EquipmentModel>.instance.AddTournamentEquipment(equipmentID, equipmentLevel, slot);

						EquipmentInfo eqInfo = Singleton<EquipmentModel>.instance.GetEquipmentInfo(equipmentID);
						// Equipment with no info entry is shown as rarity 2. Rarities other than 2
						// or 3 get an empty label.
						int rarity = eqInfo != null ? eqInfo.rarity : 2;
						
						string rarityText = "";
						if (rarity == 2)
						{
							rarityText = ("<#5F8EED>" + LocalizationModel.GetLocalizedString("RARE").Format(string.Empty) + "</color>").Format();
						}
						else if (rarity == 3)
						{
							rarityText = ("<#F9D224>" + LocalizationModel.GetLocalizedString("LEGENDARY").Format(string.Empty) + "</color>").Format();
						}
						
						string equipmentText = rarityText + "\n" + LocalizationModel.GetLocalizedString(equipmentID.GetEnumString());
						rewardAnimationInfoList.Add(new RewardAnimationInfo(RewardAnimationType.Equipment, equipmentText, equipmentID.GetEnumString(), null, rarity));
					}
				}
			}

			// Helpers
			if (rewardResponse.GetData().ContainsKey("helper_weapons"))
			{
				List<object> helperList = rewardResponse.GetList("helper_weapons");
				if (helperList != null)
				{
					foreach (object helperData in helperList)
					{
						HelperID helperID = HelperID.None;
						// Entries that cannot be converted to a HelperID are skipped without
						// feedback.
						if (helperData.TryConvert(out helperID))
						{
							Singleton<HelperModel>.instance.AddHelperWeapon(helperID);

							string helperText = LocalizationModel.GetLocalizedString("HELPERNAME_" + helperID);
							rewardAnimationInfoList.Add(new RewardAnimationInfo(RewardAnimationType.HelperWeapon, helperText, helperID.ToString()));
						}
					}
				}
			}

			// Pets
			if (rewardResponse.GetData().ContainsKey("pets"))
			{
				List<ServerResponse> petList = rewardResponse.GetServerResponseList("pets");
				if (petList != null)
				{
					foreach (ServerResponse petInfo in petList)
					{
						PetID petID = petInfo.GetValueOrDefault("id", PetID.None);
						int petLevel = petInfo.GetValueOrDefault("level", 0);
						Singleton<PetModel>.instance.AddPetLevel(petID, petLevel);

						string petText = LocalizationModel.GetLocalizedString("PET_NAME_" + petID);
						petText += " (" + GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "{0}", petLevel.ToString()) + ")";
						rewardAnimationInfoList.Add(new RewardAnimationInfo(RewardAnimationType.Pet, petText, petID.ToString()));
					}
				}
			}

			// Gold
			if (rewardResponse.GetData().ContainsKey("monster_gold"))
			{
				// The server sends a multiple of the base monster gold, so 50 with a base of 1000
				// shows and flies 50000 gold.
				double goldAmount = rewardResponse.GetValueOrDefault("monster_gold", 0) * Singleton<MonsterModel>.instance.GetMonsterBaseGold();
				string goldText = GHTool.ShowDoubleInShortString(goldAmount) + " " + LocalizationModel.GetLocalizedString("GOLD");
				rewardAnimationInfoList.Add(new RewardAnimationInfo(RewardAnimationType.Gold, goldText, "goldReward", () => { CoinsQueue.FlyInGame(goldAmount, Vector3.zero); }));

			}

			// Perks
			if (rewardResponse.ContainsKey("perks"))
			{
				// Each perk key is read on its own and defaults to 0, so only perks with a
				// positive amount are credited and animated.
				ServerResponse perkResponse = rewardResponse.GetServerResponse("perks");
				int perkAmount = perkResponse.GetValueOrDefault("make_it_rain", 0);
				if (perkAmount > 0)
				{
					Singleton<PerkModel>.instance.AddPerkCredit(PerkID.MakeItRain, perkAmount);
					string perkText = perkAmount + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_MakeItRain");
					rewardAnimationInfoList.Add(new RewardAnimationInfo(RewardAnimationType.Perk, perkText, "MakeItRain"));
				}
				
				perkAmount = perkResponse.GetValueOrDefault("make_it_rain_clan", 0);
				if (perkAmount > 0)
				{
					Singleton<PerkModel>.instance.AddPerkCredit(PerkID.ClanMakeItRain, perkAmount);
					string perkText = perkAmount + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_ClanMakeItRain");
					rewardAnimationInfoList.Add(new RewardAnimationInfo(RewardAnimationType.Perk, perkText, "ClanMakeItRain"));
				}
				
				perkAmount = perkResponse.GetValueOrDefault("doom", 0);
				if (perkAmount > 0)
				{
					Singleton<PerkModel>.instance.AddPerkCredit(PerkID.Doom, perkAmount);
					string perkText = perkAmount + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_Doom");
					rewardAnimationInfoList.Add(new RewardAnimationInfo(RewardAnimationType.Perk, perkText, "Doom"));
				}
				
				perkAmount = perkResponse.GetValueOrDefault("mana_potion", 0);
				if (perkAmount > 0)
				{
					Singleton<PerkModel>.instance.AddPerkCredit(PerkID.ManaPotion, perkAmount);
					string perkText = perkAmount + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_ManaPotion");
					rewardAnimationInfoList.Add(new RewardAnimationInfo(RewardAnimationType.Perk, perkText, "ManaPotion"));
				}
				
				perkAmount = perkResponse.GetValueOrDefault("power_of_swipe", 0);
				if (perkAmount > 0)
				{
					Singleton<PerkModel>.instance.AddPerkCredit(PerkID.PowerOfSwipe, perkAmount);
					string perkText = perkAmount + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_PowerOfSwipe");
					rewardAnimationInfoList.Add(new RewardAnimationInfo(RewardAnimationType.Perk, perkText, "PowerOfSwipe"));
				}
				
				perkAmount = perkResponse.GetValueOrDefault("double_damage", 0);
				if (perkAmount > 0)
				{
					Singleton<PerkModel>.instance.AddPerkCredit(PerkID.DoubleDamage, perkAmount);
					string perkText = perkAmount + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_DoubleDamage");
					rewardAnimationInfoList.Add(new RewardAnimationInfo(RewardAnimationType.Perk, perkText, "DoubleDamage"));
				}
			}

			// Skill Points
			if (rewardResponse.GetData().ContainsKey("skill_point"))
			{
				// Skill points are added and shown even when the amount is 0, since only the key's
				// presence is checked.
				int skillPointAmount = rewardResponse.GetValueOrDefault("skill_point", 0);
				string skillPointText = skillPointAmount + " " + LocalizationModel.GetLocalizedString("SKILL_POINT");
				rewardAnimationInfoList.Add(new RewardAnimationInfo(RewardAnimationType.SkillPoint, skillPointText, "skillPointReward"));
				Singleton<PlayerModel>.instance.AddSkillPoints(skillPointAmount);
			}

			// Diamonds are added in the callback given to the queued animation, not with the other
			// rewards above.
			Singleton<RewardAnimationController>.instance.QueueMultiRewardAnimation(rewardAnimationInfoList, delegate
			{
				if (diamonds > 0)
				{
					Singleton<PlayerModel>.instance.AddDiamondsWithAnimation(diamonds, DiamondTransactionType.Server);
					if (isDailyReward)
					{
						Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, diamonds, DiamondSourceType.DailyReward.GetEnumString(), DiamondSourceType.DailyReward.GetEnumString());
					}
					else
					{
						Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, diamonds, DiamondSourceType.Tournament.GetEnumString(), DiamondSourceType.Tournament.GetEnumString());
					}
				}

			}, 5);
		}
	}

	/// <summary>
	/// Asks the server only when no next tournament is known or its start differs from the given
	/// date. On failure the old data is kept, and the status is refreshed either way.
	/// </summary>
	public void UpdateNextTournamentDate(DateTime nextTournamentDate)
	{
		if (nextTournament == null || nextTournament.startTime != nextTournamentDate)
		{
			ServerAPI.TournamentGetNext(delegate(ServerResponse result)
			{
				if (result.IsSuccess)
				{
					nextTournament = new TournamentInfo();
					nextTournament.tournamentType = result.GetValueOrDefault("tournament_type", TournamentType.None);
					nextTournament.prizeType = result.GetValueOrDefault("tournament_prize_type", PrizeType.None);
					// Start and end come from separate keys, and MinValue is used when a key is
					// missing.
					nextTournament.startTime = result.GetValueOrDefault("next_tournament", DateTime.MinValue);
					nextTournament.endTime = result.GetValueOrDefault("next_tournament_end", DateTime.MinValue);
				}

				RefreshTournamentStatus();
				return;
			}, null);
		}
		else
		{
			RefreshTournamentStatus();
		}
	}
	
	// Unit test access
	public List<PrizeInfo> TEST_ParsePrizeInfoDoc(PrizeType prizeType, int tournamentBracket)
	{
		// Uses the same cache as the private method, so repeated test calls return the same list
		// object.
		return ParsePrizeInfoDoc(prizeType, tournamentBracket);
	}

	/// <summary>
	/// Returns the cached list for this type and bracket. Otherwise it scans every row of the prize
	/// doc and builds one PrizeInfo for each row whose prize type and bracket match.
	/// </summary>
	private List<PrizeInfo> ParsePrizeInfoDoc(PrizeType prizeType, int tournamentBracket)
	{
		string prizeKey = prizeType + "_" + tournamentBracket;
		if (allPrizeInfos.ContainsKey(prizeKey))
		{
			return allPrizeInfos[prizeKey];
		}

		// The list is stored before the scan, so a type and bracket with no rows caches an empty
		// list and the doc is not scanned again.
		allPrizeInfos[prizeKey] = new List<PrizeInfo>();

		InfoDoc prizeInfoDoc = prizesInfoDoc;
		if (prizeInfoDoc == null)
		{
			// Create it if there is none
			prizesInfoDoc = InfoDocs.GetInfoDoc("NewPrizeInfoDoc");
			prizeInfoDoc = prizesInfoDoc;
		}

		for (int i = 0; i < prizeInfoDoc.GetRowCount(); i++)
		{
			if (prizeType.GetEnumString() != prizeInfoDoc.GetCellString(i, "PrizeType"))
			{
				continue;
			}

			// The bracket is compared as text, so a cell must hold exactly the number's digits to
			// match.
			if (tournamentBracket.ToString() != prizeInfoDoc.GetCellString(i, "TournamentBracket"))
			{
				continue;
			}

			PrizeInfo prizeInfo = new PrizeInfo();
			prizeInfo.prizeType = prizeType;
			prizeInfo.tournamentBracket = tournamentBracket;
			prizeInfoDoc.TryGetCell<int>(i, "StartRank", out prizeInfo.startRank);
			prizeInfoDoc.TryGetCell<int>(i, "EndRank", out prizeInfo.endRank);

			// Each prize column adds a display line only when its value is positive; zero or
			// unreadable cells add nothing.
			int prizeValue = 0;
			prizeInfoDoc.TryGetCell<int>(i, "Diamonds", out prizeValue);
			if (prizeValue > 0)
			{
				string diamondPrize = "<sprite=\"textSprites\" index=0> " + prizeValue + " " + LocalizationModel.GetLocalizedString("DIAMONDS");
				prizeInfo.prizes.Add(diamondPrize);
			}

			prizeValue = 0;
			prizeInfoDoc.TryGetCell<int>(i, "TitanPoint", out prizeValue);
			if (prizeValue > 0)
			{
				string titanPointPrize = "<sprite=\"textSprites\" index=25> " + prizeValue + " " + LocalizationModel.GetLocalizedString("TITAN_POINTS");
				prizeInfo.prizes.Add(titanPointPrize);
			}
			
			prizeValue = 0;
			prizeInfoDoc.TryGetCell<int>(i, "SkillPoint", out prizeValue);
			if (prizeValue > 0)
			{
				string skillPointPrize = "<sprite=\"textSprites\" index=24> " + prizeValue + " " + LocalizationModel.GetLocalizedString("SKILL_POINT");
				prizeInfo.prizes.Add(skillPointPrize);
			}

			prizeValue = 0;
			prizeInfoDoc.TryGetCell<int>(i, "Equipment", out prizeValue);
			if (prizeValue > 0)
			{
				string equipmentPrize = "<sprite=\"textSprites\" index=7> " + prizeValue + " " + LocalizationModel.GetLocalizedString("EQUIPMENT");
				prizeInfo.prizes.Add(equipmentPrize);
				// CollectReward uses this count to pick how many backpack items to clear before
				// claiming.
				prizeInfo.equipmentCount = prizeValue;
			}

			prizeValue = 0;
			prizeInfoDoc.TryGetCell<int>(i, "Weapon", out prizeValue);
			if (prizeValue > 0)
			{
				string weaponPrize = "<sprite=\"textSprites\" index=12> " + prizeValue + " " + LocalizationModel.GetLocalizedString("WEAPON_UPGRADE");
				prizeInfo.prizes.Add(weaponPrize);
			}

			prizeValue = 0;
			prizeInfoDoc.TryGetCell<int>(i, "PremiumWeapon", out prizeValue);
			if (prizeValue > 0)
			{
				string premiumWeaponPrize = "<sprite=\"textSprites\" index=13> " + prizeValue + " " + LocalizationModel.GetLocalizedString("PREMIUM_WEAPON_UPGRADE");
				prizeInfo.prizes.Add(premiumWeaponPrize);
			}

			prizeValue = 0;
			prizeInfoDoc.TryGetCell<int>(i, "Pet", out prizeValue);
			if (prizeValue > 0)
			{
				string petPrize = "<sprite=\"textSprites\" index=10> " + prizeValue + " " + LocalizationModel.GetLocalizedString("EGG");
				prizeInfo.prizes.Add(petPrize);
			}

			prizeValue = 0;
			prizeInfoDoc.TryGetCell<int>(i, "Perk", out prizeValue);
			if (prizeValue > 0)
			{
				string perkPrize = "<sprite=\"textSprites\" index=15> " + prizeValue + " " + LocalizationModel.GetLocalizedString("PERKS");
				prizeInfo.prizes.Add(perkPrize);
			}

			// Fill empty space
			for (int j = prizeInfo.prizes.Count; j < 4; j++)
			{
				// Pads to four entries, so a row with two prizes gains two empty strings; rows
				// with more than four keep all of them.
				prizeInfo.prizes.Add(string.Empty);
			}

			allPrizeInfos[prizeKey].Add(prizeInfo);
		}

		return allPrizeInfos[prizeKey];
	}

	/// <summary>
	/// Returns the first prize range, in document order, whose inclusive bounds hold the rank, or
	/// null when none does.
	/// </summary>
	public PrizeInfo GetTournamentPrize(int rank)
	{
		List<PrizeInfo> prizeInfos = GetAllTournamentPrizes();
		if (prizeInfos != null)
		{
			for (int i = 0; i < prizeInfos.Count; i++)
			{
				PrizeInfo prizeInfo = prizeInfos[i];
				if (rank >= prizeInfo.startRank && rank <= prizeInfo.endRank)
				{
					return prizeInfo;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Before joining, the bracket comes from the player's highest stage; once joined, the bracket
	/// stored on the tournament is used. Without tournament info the result is a new empty list.
	/// </summary>
	public List<PrizeInfo> GetAllTournamentPrizes()
	{
		TournamentInfo tournamentInfo = null;
		int tournamentBracket = 1;
		if (tournamentStatus == TournamentStatus.Available || tournamentStatus == TournamentStatus.None)
		{
			tournamentInfo = Singleton<TournamentModel>.instance.nextTournament;
			tournamentBracket = GetTournamentBracket(); // player can be in higher bracket than join stage
		}
		else
		{
			tournamentInfo = Singleton<TournamentModel>.instance.currentTournament;
			if (tournamentInfo != null)
			{
				tournamentBracket = tournamentInfo.tournamentBracket;
			}
		}

		if (tournamentInfo != null)
		{
			return ParsePrizeInfoDoc(tournamentInfo.prizeType, tournamentBracket);
		}

		return new List<PrizeInfo>();
	}

	/// <summary>
	/// Only the parsed prize lists are dropped; the loaded doc stays and is reused on the next
	/// parse.
	/// </summary>
	private void ClearPrizeInfoCache()
	{
		allPrizeInfos.Clear();
	}
}
