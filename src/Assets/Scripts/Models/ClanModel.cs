/*
 * Holds the player's clan state: the current Clan, cached chat messages with their id sets, panel
 * flags and chat polling timers. SetMyClan and LoadFromSaveDict reapply the clan score bonuses
 * through BonusModel and notify listeners, while UpdateMyClanInfo merges partial server data into
 * the existing clan. LoadFromServer compares the server's clan code with the local clan and either
 * clears it, flagging the kicked panel, or fetches the new clan. Chat sync intervals grow by a
 * multiplier after each sync, up to a maximum that depends on whether the chat panel is open, and
 * reset to the minimum whenever the panel opens or closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public class ClanModel : Singleton<ClanModel>, ISavable<ISavableGlobal>, IServerSave
{
	public System.Action<double, double> ClanBonusChangedDelegate;

	public Action<Clan> ClanChangedDelegate;

	public Action<int> CurrClanMemberNumberChanged;

	/// <summary>
	/// Keys under which the clan bonuses are registered in BonusModel, so they can be replaced or
	/// removed later.
	/// </summary>
	public string DAMAGE_STRING = "clan_score_damage";
	public string MEMORY_STRING = "clan_score_memory";

	// the actual clan info and the member info, leadboard info
	public Clan myClan { get; private set; }
	/// <summary>
	/// Looks up the player's member record by support code, and returns null when there is no clan.
	/// </summary>
	public ClanMember player
    {
		get
        {
			if (myClan != null)
			{
				return myClan.GetMember(Singleton<AccountModel>.instance.supportCode);
			}
			return null;

        }
    }

	private List<Clan> clanLeaderboard;

	public List<ClanMessage> cachedClanMessages = new List<ClanMessage>();
	/// <summary>
	/// Id sets that mirror cachedClanMessages. They are rebuilt on load and cleared along with the
	/// list, and the perk set holds only MakeItRain ids.
	/// </summary>
	public HashSet<long> cachedClanMessageIDs = new HashSet<long>();
	public HashSet<long> cachedPerkMessageIDs = new HashSet<long>();
	public long lastMessageId { get; set; }
	public int numberOfNewMessages { get; set; }

	public DateTime lastViewMessageBoard { get; set; }

	// dungeon variables
	public DateTime dungeonStartTime = new DateTime();
	public DateTime lastLeaderboardTimestamp { get; private set;  }

	public bool shouldShowKickedPanel { get; private set; }
	public bool clanMemberCacheInvalid { get; set; }
	public bool myClanInfoCacheInvalid { get; set; }
	public bool clanLeaderboardCacheInvalid { get; set; }

	public bool hasSeenCoLeaderAdminPromotedPanel { get; set; }
	public bool shouldShowCoLeaderAdminPromotedPanel { get; set; }

	//chat GETting related
	public DateTime lastTimeClanChatMessagesSynced { get; private set; }
	public float secondsUntilNextClanChatMessagesSync { get; private set; }
	public bool clanChatPanelOpen { get; private set; }
	public bool forceClanChatMessagesCheck { get; set; }

	// old monster gettings
	public string monsterClan { get; private set; }
	public int monsterLevel { get; private set; }
	public int monsterHealth { get; private set; }

	public float oldKeyboardHeight = 0f;

	/// <summary>
	/// Bonuses are reapplied even for null, which removes them. Listeners are notified only for a
	/// non-null clan, so clearing fires neither delegate.
	/// </summary>
	public void SetMyClan(Clan clan)
	{
		myClan = clan;
		ApplyClanBonus();
		if (ClanChangedDelegate != null && clan != null)
		{
			ClanChangedDelegate(myClan);
		}
		if (CurrClanMemberNumberChanged != null && clan != null)
        {
			if (myClan == null)
            {
				CurrClanMemberNumberChanged(0);
			}
            else
            {
				CurrClanMemberNumberChanged(myClan.MemberCount);
			}
		}
	}

	/// <summary>
	/// Merges only the fields the incoming clan carries. An INVALID icon, an empty country code or
	/// description, or a negative stage requirement or score all mean "no value" and keep the
	/// current one, while isPrivateClan is always copied. myClan must already be set because it is
	/// dereferenced, and listeners are notified once if anything changed.
	/// </summary>
	public void UpdateMyClanInfo(Clan clan)
	{
		if (clan == null)
		{
			GHDebug.LogError("Tried to update myClan with a null clan, ignoring");
			return;
		}

		bool didChange = false;

		// icon
		if (clan.clanIconID != ClanIconID.INVALID && clan.clanIconID != myClan.clanIconID)
		{
			myClan.clanIconID = clan.clanIconID;
			didChange = true;
		}

		// country code
		if (clan.countryCode != string.Empty && clan.countryCode != myClan.countryCode)
		{
			myClan.countryCode = clan.countryCode;
			didChange = true;
		}

		// description
		if (!string.IsNullOrEmpty(clan.description) && clan.description != myClan.description)
		{
			myClan.description = clan.description;
			didChange = true;
		}

		// stage requirment
		if (clan.stageRequirement >= 0 && clan.stageRequirement != myClan.stageRequirement)
		{
			myClan.stageRequirement = clan.stageRequirement;
			didChange = true;
		}

		if(clan.isPrivateClan != myClan.isPrivateClan)
        {
			myClan.isPrivateClan = clan.isPrivateClan;
			didChange = true;
        }

		if (clan.score >= 0 && clan.score != myClan.score)
		{
			myClan.SetScore(clan.score);
			didChange = true;
		}

		if (didChange && ClanChangedDelegate != null)
		{
			ClanChangedDelegate(myClan);
		}
	}

	/// <summary>
	/// Recomputes both bonuses from the clan score, removing any that come out zero or negative.
	/// Every change is passed with dirty set to true.
	/// </summary>
	public void ApplyClanBonus()
	{
		if (myClan == null)
		{
			Singleton<BonusModel>.instance.RemoveBonus(DAMAGE_STRING, dirty: true);
			Singleton<BonusModel>.instance.RemoveBonus(MEMORY_STRING, dirty: true);

		} else
		{
            double damageBonus = GetBonusDamageFromClanScore(myClan.score);
            if (damageBonus <= 0)
            {
                Singleton<BonusModel>.instance.RemoveBonus(DAMAGE_STRING, dirty: true);
            }
            else
            {
                Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllDamage, damageBonus, DAMAGE_STRING, dirty: true);
            }

            double memoryBonus = GetBonusMemoryFromClanScore(myClan.score);
            if (memoryBonus <= 0)
            {
                Singleton<BonusModel>.instance.RemoveBonus(MEMORY_STRING, dirty: true);
            } else
            {
                Singleton<BonusModel>.instance.ModifyBonus(BonusType.Memory, memoryBonus, MEMORY_STRING, dirty: true);
            }
        }
	}

	/// <summary>
	/// Exponential up to the nerf stage, then a slower base beyond it. Example: base 1.1, stage 10,
	/// nerf base 1.05 and score 12 give 1.1^10 × 1.05^2, about 2.86. A score of 0 gives 1.
	/// </summary>
	public double GetBonusDamageFromClanScore(float _score)
	{
        double damageBonus;
        if (_score > ServerVarsModel.clanQuestStageNerf)
        {
            damageBonus = Math.Pow(ServerVarsModel.clanBonusBase, ServerVarsModel.clanQuestStageNerf) * Math.Pow(ServerVarsModel.clanBonusBaseNerf, (_score - ServerVarsModel.clanQuestStageNerf));
        }
        else
        {
            damageBonus = Math.Pow(ServerVarsModel.clanBonusBase, _score);
        }

        return damageBonus;
    }

	/// <summary>
	/// Linear with a smaller slope past the nerf stage, capped at maxMemoryAmount. Example: base 2,
	/// stage 10, nerf slope 1 and score 15 give 20 + 5 = 25 before the cap. A score of 0 gives 0,
	/// which ApplyClanBonus removes.
	/// </summary>
	public float GetBonusMemoryFromClanScore(float _score)
	{
		float bonusMemory;
		if (_score > ServerVarsModel.clanQuestStageNerf)
		{
			bonusMemory = (ServerVarsModel.clanMemoryBase * ServerVarsModel.clanQuestStageNerf) + (ServerVarsModel.clanMemoryBaseNerf * (_score - ServerVarsModel.clanQuestStageNerf));
		}
		else
		{
			bonusMemory = (ServerVarsModel.clanMemoryBase * _score);
		}

		if(bonusMemory > ServerVarsModel.maxMemoryAmount)
        {
			bonusMemory = ServerVarsModel.maxMemoryAmount;
        }

		return bonusMemory;
	}

	/// <summary>
	/// Reports the member count only when the passed clan is myClan, compared with ==.
	/// </summary>
	public void NumberOfClanMembersChanged(Clan c)
    {
		if(c == myClan && CurrClanMemberNumberChanged != null)
        {
			if(c == null)
            {
				CurrClanMemberNumberChanged(0);
			} else
            {
				CurrClanMemberNumberChanged(c.MemberCount);
			}

        }
    }

	/// <summary>
	/// Changes the member's role in place, hands it to myClan.ModifyMember, and then notifies
	/// listeners. This needs a non-null myClan.
	/// </summary>
	public void UpdateMyClanMemberRole(ClanMember member, ClanRole newRole)
	{
		member.clanRole = newRole;
		myClan.ModifyMember(member);

		if (ClanChangedDelegate != null)
		{
			ClanChangedDelegate(myClan);
		}
	}

	/// <summary>
	/// Members are stored separately from the clan and reattached through SetMembers on load. The
	/// id sets and sync timers are not saved.
	/// </summary>
	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		if (myClan != null)
		{
			saveDict.Add("clan", myClan);
			saveDict.Add("clanMembers", myClan.clanMembers);
		}
		saveDict.Add("clanMessages", cachedClanMessages);
		saveDict.Add("lastMessageId", lastMessageId);
		saveDict.Add("numberOfNewMessages", numberOfNewMessages);
		saveDict.Add("lastViewMessageBoard", lastViewMessageBoard);

		saveDict.Add("shouldShowKickedPanel", shouldShowKickedPanel);
		saveDict.Add("hasSeenCoLeaderAdminPromotedPanel", hasSeenCoLeaderAdminPromotedPanel);
		saveDict.Add("shouldShowCoLeaderAdminPromotedPanel", shouldShowCoLeaderAdminPromotedPanel);

		saveDict.Add("monsterClan", monsterClan);
		saveDict.Add("monsterLevel", monsterLevel);
		saveDict.Add("monsterHealth", monsterHealth);
	}

	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
	{
		// Assigns myClan directly rather than through SetMyClan. ClanChangedDelegate therefore
		// fires even for null, and the member-count delegate is not invoked.
		myClan = saveDict.GetValueOrDefault("clan", null as Clan);
		if (myClan != null)
		{
			myClan.SetMembers(saveDict.GetValueOrDefault("clanMembers", null as Dictionary<string, ClanMember>));
		}

		ApplyClanBonus();
		if (ClanChangedDelegate != null)
		{
			ClanChangedDelegate(myClan);
		}

		lastMessageId = saveDict.GetValueOrDefault("lastMessageId", 0L);
		lastViewMessageBoard = saveDict.GetValueOrDefault("lastViewMessageBoard", new DateTime());
		numberOfNewMessages = saveDict.GetValueOrDefault("numberOfNewMessages", 0);
		cachedClanMessages = saveDict.GetValueOrDefault("clanMessages", new List<ClanMessage>());
		shouldShowKickedPanel = saveDict.GetValueOrDefault("shouldShowKickedPanel", false);

		hasSeenCoLeaderAdminPromotedPanel = saveDict.GetValueOrDefault("hasSeenCoLeaderAdminPromotedPanel", false);
		shouldShowCoLeaderAdminPromotedPanel = saveDict.GetValueOrDefault("shouldShowCoLeaderAdminPromotedPanel", false);

		// MinValue makes the next UpdateSecondsUntilNextClanChatMessagesSync start at the maximum
		// interval, and makes opening the chat panel fetch right away.
		lastTimeClanChatMessagesSynced = DateTime.MinValue;

		// Rebuilds the id lookups from the loaded message list.
		foreach (ClanMessage message in cachedClanMessages)
		{
			cachedClanMessageIDs.Add(message.id);

			if(message.clanMessageType == ClanMessageType.MakeItRain)
            {
				cachedPerkMessageIDs.Add(message.id);
            }
		}

		// -1 and an empty string mark "no stored monster state".
		monsterHealth = saveDict.GetValueOrDefault("monsterHealth", -1);
		monsterLevel = saveDict.GetValueOrDefault("monsterLevel", -1);
		monsterClan = saveDict.GetValueOrDefault("monsterClan", string.Empty);
	}

	public void SyncToServer(Dictionary<string, object> saveDict)
	{
		LoadFromServer (saveDict);
	}

    public void SaveToServer(Dictionary<string, object> saveDict)
    {
    }

    /// <summary>
    /// Acts only when the server data contains clan_code. An empty code while a local clan exists
    /// clears it and flags the kicked panel for the next button tap. A different code, or no local
    /// clan, fetches that clan: on success it is stored and its members requested, and a null
    /// result clears the clan.
    /// </summary>
    public void LoadFromServer(Dictionary<string, object> saveDict)
	{
		// check if the player is still in a clan
		if (saveDict.ContainsKey("clan_code"))
		{
			string serverClanCode = GHTool.GetValueOrDefault("clan_code", saveDict, null);
			if (string.IsNullOrEmpty(serverClanCode))
			{
				if (Singleton<ClanModel>.instance.myClan != null)
				{
					ClearClanFully(wasKicked: false);

					shouldShowKickedPanel = true;
                }
			}
			else if (Singleton<ClanModel>.instance.myClan == null || Singleton<ClanModel>.instance.myClan.clanID != serverClanCode)
			{
				Singleton<ClanController>.instance.ClanFind(serverClanCode, delegate(Clan retClan)
					{
						if (retClan != null)
						{
							// store it into player
							SetMyClan(retClan);

							Singleton<ClanController>.instance.ClanGetMyMembers(delegate(Dictionary<string, ClanMember> clanMembers)
                            {
                                return; // I don't HAVE to do anything here then
                            }, true);
                        }
						else
						{
							// invalid clan
							ClearClanFully(wasKicked: false);
						}	
					});
			}
		}
	}

	/// <summary>
	/// Marks every cache invalid, drops all cached messages and ids, and resets the sync interval
	/// to the minimum for the current panel state. The alert is shown only when wasKicked is true.
	/// </summary>
	public void ClearClanFully(bool wasKicked = false)
	{
		Singleton<ClanModel>.instance.SetMyClan(null);
		Singleton<ClanModel>.instance.clanMemberCacheInvalid = true;
		Singleton<ClanModel>.instance.myClanInfoCacheInvalid = true;
		Singleton<ClanModel>.instance.clanLeaderboardCacheInvalid = true;
		lastMessageId = 0;
		cachedClanMessages.Clear();
		cachedClanMessageIDs.Clear();
		cachedPerkMessageIDs.Clear();
		Singleton<ClanModel>.instance.numberOfNewMessages = 0;
		lastTimeClanChatMessagesSynced = DateTime.MinValue;
		secondsUntilNextClanChatMessagesSync = GetMinSecondsBetweenCheckingMessages();
		if (wasKicked)
		{
			ShowKickedPanel();
		}
	}

	public void ShowKickedPanel(System.Action<PanelScript> iYesButtonDelegate = null, System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		Singleton<PanelModel>.instance.CreateAlertPanel("CLAN_KICKED_MESSAGE_TITLE", "CLAN_KICKED_MESSAGE", iYesButtonDelegate, iCloseButtonDelegate);
		// The flag clears as soon as the alert is created, so each kick shows it at most once.
		shouldShowKickedPanel = false;
	}

	/// <summary>
	/// Returns an inline TextMeshPro sprite tag for ranked roles, and an empty string otherwise, so
	/// callers can prepend the result unconditionally.
	/// </summary>
	public static string GetClanRoleSprite(ClanRole clanRole)
	{
		string clanRoleSprite;

		switch (clanRole)
		{
			case ClanRole.Leader:
				clanRoleSprite = "<sprite=\"textSprites\" index=21>";
				break;

			case ClanRole.CoLeaderAdmin:
				clanRoleSprite = "<sprite=\"textSprites\" index=22>";
				break;

			case ClanRole.CoLeader:
				clanRoleSprite = "<sprite=\"textSprites\" index=29>";
				break;

			case ClanRole.Elder:
				clanRoleSprite = "<sprite=\"textSprites\" index=20>";
				break;

			default:
				clanRoleSprite = string.Empty;
				break;
		}

		return clanRoleSprite;
	}

	/// <summary>
	/// Returns the id of the last entry in cachedClanMessages, or 0 when the list is empty.
	/// </summary>
	public long GetLastMessageID()
    {
		long lastMessageId = 0;
		if (Singleton<ClanModel>.instance.cachedClanMessages.Count > 0)
		{
			lastMessageId = Singleton<ClanModel>.instance.cachedClanMessages[Singleton<ClanModel>.instance.cachedClanMessages.Count - 1].id;
		}

		return lastMessageId;
	}

	/// <summary>
	/// Backoff after each sync. The first sync after a reset jumps to the maximum, and later ones
	/// multiply and cap. Example: minimum 5, multiplier 2 and maximum 30 give 5→10→20→30, and the
	/// interval stays at 30 after that.
	/// </summary>
	public void UpdateSecondsUntilNextClanChatMessagesSync()
	{
		float maxClanChatSync = GetMaxSecondsBetweenCheckingMessages();
		if (lastTimeClanChatMessagesSynced == DateTime.MinValue)
		{
			secondsUntilNextClanChatMessagesSync = maxClanChatSync;
		}
		else if (secondsUntilNextClanChatMessagesSync != maxClanChatSync)
		{
			float multiplier = GetClanChatFallOffMultiplier();
			secondsUntilNextClanChatMessagesSync = secondsUntilNextClanChatMessagesSync * multiplier;

			if (secondsUntilNextClanChatMessagesSync > maxClanChatSync)
			{
				secondsUntilNextClanChatMessagesSync = maxClanChatSync;
			}
		}

		Singleton<ClanModel>.instance.lastTimeClanChatMessagesSynced = GHTime.currentTimeUTC;
	}

	/// <summary>
	/// When the panel opens and more than the minimum interval has passed since the last sync,
	/// messages are fetched at once. The timer resets on both opening and closing, because the
	/// minimum and maximum differ by panel state.
	/// </summary>
	public void SetClanChatPanelOpen(bool clanChatPanelOpen)
	{
		this.clanChatPanelOpen = clanChatPanelOpen;

		if (clanChatPanelOpen)
		{
			if ((GHTime.currentTimeUTC - Singleton<ClanModel>.instance.lastTimeClanChatMessagesSynced).TotalSeconds > GetMinSecondsBetweenCheckingMessages())
			{
				Singleton<ClanController>.instance.ClanGetNewMessages(delegate(List<ClanMessage> clanMessages)
				{
				});
			}
		}

		ResetCheckClanChatMessagesTimer();
	}

	public void ResetCheckClanChatMessagesTimer()
	{
		lastTimeClanChatMessagesSynced = GHTime.currentTimeUTC;
		secondsUntilNextClanChatMessagesSync = GetMinSecondsBetweenCheckingMessages();
	}

	/// <summary>
	/// Uses the server value for the current panel state, falling back to 30 s when the panel is
	/// open and 120 s when it is closed if the value is zero or negative.
	/// </summary>
	public float GetMaxSecondsBetweenCheckingMessages()
	{
		float seconds = 120f;

		if (clanChatPanelOpen)
		{
			seconds = ServerVarsModel.clanChatOpenMaxSecondsBetweenChecking;
			if (seconds <= 0f)
			{
				GHDebug.LogError("ServerVarsModel.clanChatOpenMaxSecondsBetweenChecking is less than or equal to 0, defaulting to 30");
				seconds = 30f;
			}
		}
		else
		{
			seconds = ServerVarsModel.clanChatClosedMaxSecondsBetweenChecking;
			if (seconds <= 0f)
			{
				GHDebug.LogError("ServerVarsModel.clanChatClosedMaxSecondsBetweenChecking is less than or equal to 0, defaulting to 120");
				seconds = 120f;
			}
		}

		return seconds;
	}

	public float GetMinSecondsBetweenCheckingMessages()
	{
		float seconds = 5f;

		if (clanChatPanelOpen)
		{
			seconds = ServerVarsModel.clanChatOpenMinSecondsBetweenChecking;
			if (seconds <= 0f)
			{
				GHDebug.LogError("ServerVarsModel.clanChatOpenMinSecondsBetweenChecking is less than or equal to 0, defaulting to 5");
				seconds = 5f;
			}
		}
		else
		{
			seconds = ServerVarsModel.clanChatClosedMinSecondsBetweenChecking;
			if (seconds <= 0f)
			{
				GHDebug.LogError("ServerVarsModel.clanChatClosedMinSecondsBetweenChecking is less than or equal to 0, defaulting to 5");
				seconds = 5f;
			}
		}

		return seconds;
	}

	/// <summary>
	/// A multiplier must exceed 1 for the interval to grow, so values of 1 or less fall back to 2.
	/// </summary>
	public float GetClanChatFallOffMultiplier()
	{
		float multiplier = 2f;

		if (clanChatPanelOpen)
		{
			multiplier = ServerVarsModel.clanChatOpenFallOffMultiplier;
			if (multiplier <= 1)
			{
				GHDebug.LogError("ServerVarsModel.clanChatOpenFallOffMultiplier is less than or equal to 1, defaulting to 2");
				multiplier = 2f;
			}
		}
		else
		{
			multiplier = ServerVarsModel.clanChatClosedFallOffMultiplier;
			if (multiplier <= 1)
			{
				GHDebug.LogError("ServerVarsModel.clanChatClosedFallOffMultiplier is less than or equal to 1, defaulting to 2");
				multiplier = 2f;
			}
		}

		return multiplier;
	}

	public double GetClanShipAttackDamage()
	{
		if (Singleton<ClanModel>.instance.myClan == null)
		{
			return 0;
		}
		else
		{
			// Example: 20 members, multiplier 0.5, level 100 and helper DPS 900 give 20 × 0.5 ×
			// 1000 = 10000.
			return Singleton<ClanModel>.instance.myClan.MemberCount * ServerVarsModel.clanShipDmgMult * (Singleton<PlayerModel>.instance.level + Singleton<HelperModel>.instance.GetAllHelperDPS());
		}
	}

	public void UpdateOldMonsterState( string iClan, int iLevel, int iHealth )
	{
		// Stored so that SaveToSaveDict can persist them.
		monsterClan = iClan;
		monsterLevel = iLevel;
		monsterHealth = iHealth;
	}
}
