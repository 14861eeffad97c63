/*
 * Connects the UI to the clan endpoints of ServerAPI and keeps ClanModel in step with the server.
 * Most public methods send one request and hand the response to a private *_Callback method. That
 * method parses the response, updates the ClanModel, AccountModel or PlayerModel singletons, and
 * returns the value passed to the caller's callback. When the game finishes loading, a player who
 * is in a clan gets the member list and equipment fetched. After that, Update polls for clan chat
 * on a timer. Parsing messages can start more work: a forced member refetch, perk and level-up
 * notifications, and global-event progress. A 403 on create or join starts a server sync that
 * works out which clan the player is really in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ClanController : Singleton<ClanController> {

	/// <summary>
	/// Called at the end of every chat-board parse with the messages newly added to the cache in
	/// that batch. The list is passed even when it is empty.
	/// </summary>
	public Action<List<ClanMessage>> newMessagesReceivedDelegate;
	/// <summary>
	/// Called after a parsed batch that holds at least one new LevelUp message. It takes no data,
	/// so listeners must read the updated clan state themselves.
	/// </summary>
	public Action clanQuestCompletionMessageReceivedDelegate;
	/// <summary>
	/// Gets a map from perk to the names of the players who sent it. It is called only when a batch
	/// holds at least one new MakeItRain perk from another player.
	/// </summary>
	public Action<Dictionary<PerkID, List<string>>> clanPerkReceivedDelegate;

	#region CallbackDelegates
	#pragma warning disable 414
	static Action<Dictionary<string, ClanMember>> ClanGetMyMembers_Callback_Delegate;
	static Action<List<ClanMessage>> ClanGetNewMessages_Callback_Delegate;
	static Action<List<ClanMessage>> ClanPostMessage_Callback_Delegate;
	static Action<Dictionary<string, ClanMember>> GetClanMemberInfoNonClan_Callback_Delegate;
	static  RequestFinishedDelegate ClanConflictSync_Callback_Delegate;
	static Action<Clan> ClanFindMyClanInfo_Callback_Delegate;
	static Action<PanelScript> CreateAlertPanel_Callback_Delegate;
	#pragma warning restore 414
	#endregion

	/// <summary>
	/// Panels registered through AddClanPanelsToDestroy. Each panel is stored at most once, and the
	/// list is emptied by DestroyClanPanels.
	/// </summary>
	private List<PanelScript> panelsToDestroy = new List<PanelScript>();

	#region Unity
	/// <summary>
	/// Subscribes in Awake, so GameController.instance must already exist when this singleton
	/// wakes.
	/// </summary>
	void Awake() {
		GameController.instance.GameLoadedDelegate += GameLoadedHandler;
	}

	/// <summary>
	/// Does nothing for a player without a clan. The member fetch is forced when the member cache
	/// is flagged invalid. Its result is thrown away here because ClanGetMyMembers already writes
	/// the members into the model.
	/// </summary>
	private void GameLoadedHandler() {
		//Get clan members and their equipment on load.
		if (ClanModel.instance.myClan != null) {
			ClanController.instance.ClanGetMyMembers(delegate(Dictionary<string, ClanMember> clanMembers) {}, ClanModel.instance.clanMemberCacheInvalid);
			GetClanEquipments();
		}
	}
	/// <summary>
	/// Sends the local equipped slots first, then asks for the whole clan's equipment list with no
	/// callback. The list is written straight into myClan.
	/// </summary>
	private void GetClanEquipments()
	{
		ServerAPI.ClanUpdateEquipment( EquipmentModel.instance.GetEquippedSlots() );
		ClanController.instance.ClanEquipmentList(null);
	}

	/// <summary>
	/// Runs every frame. ClanCheckRefreshNewMessages decides whether a request is actually due.
	/// </summary>
	void Update() {
		ClanCheckRefreshNewMessages();
	}
	#endregion

	#region Clan Search / Find
	public void ClanSearch(Action<List<Clan>> clanSearchCallback) {
		ServerAPI.ClanList(delegate(ServerResponse response) {
			clanSearchCallback(ClanSearch_Callback(response));
		});
	}
	/// <summary>
	/// Each entry under "clans" is cast to a dictionary. Missing fields fall back to an empty id
	/// and name, a member count of 1, a score of 0 and ClanIcon1. A response without "clans" gives
	/// an empty list rather than null.
	/// </summary>
	public List<Clan> ClanSearch_Callback(ServerResponse response) {
        List<Clan> clanResults = new List<Clan>();
		List<object> clansList = response.GetValueOrEmpty<List<object>>("clans");
		for(int i = 0; i < clansList.Count; i++) {
			Dictionary<string, object> clanDic = (Dictionary<string, object>) clansList[i];
			Clan newClanResult = new Clan();
			newClanResult.clanID = GHTool.GetValueOrDefault<string>(ServerFields.clan_code, clanDic, string.Empty);
			newClanResult.MemberCount = GHTool.GetValueOrDefault<int>(ServerFields.members_count, clanDic, 1);
			newClanResult.name = GHTool.GetValueOrDefault<string>(ServerFields.name, clanDic, string.Empty);
			newClanResult.SetScore(GHTool.GetValueOrDefault<float>(ServerFields.score, clanDic, 0.0f));
			newClanResult.clanIconID = GHTool.GetValueOrDefault<ClanIconID>(ServerFields.clan_icon, clanDic, ClanIconID.ClanIcon1);
			clanResults.Add(newClanResult);
		}
		return clanResults;
	}

	/// <summary>
	/// Looks up any clan by code. The callback gets null when the request fails.
	/// </summary>
	public void ClanFind(string code, Action<Clan> clanFindCallback) {
		ServerAPI.ClanInfo(code, delegate(ServerResponse response) {
			clanFindCallback(ClanFind_Callback(response));
		});
	}

	/// <summary>
	/// Requires myClan. Without it, the method logs and calls back with null at once. The cached
	/// endpoint is bypassed while myClanInfoCacheInvalid is true. On success the flag is cleared
	/// and the data is merged into the model. On failure the flag is set, so the next call goes to
	/// the server.
	/// </summary>
	public void ClanFindMyClanInfo(Action<Clan> clanFindMyClanCallback) {
        if (ClanModel.instance.myClan == null) {
			GHDebug.LogError("Tried to call ClanFindMyClanInfo but myClan is null", null);
			clanFindMyClanCallback(null);
			return;
		}

		ServerAPI.MyClanInfoCached( ClanModel.instance.myClan.clanID, delegate(ServerResponse response) {
			Clan retClan = ClanFind_Callback(response);
            if (retClan != null)
            {
                ClanModel.instance.myClanInfoCacheInvalid = false;
                ClanModel.instance.UpdateMyClanInfo(retClan);
            } else {
				ClanModel.instance.myClanInfoCacheInvalid = true;
			}

			// Passes the model's myClan, not retClan, so after a failed request the caller still
			// gets the clan stored earlier.
			clanFindMyClanCallback(ClanModel.instance.myClan);
		}, ClanModel.instance.myClanInfoCacheInvalid);
	}

	/// <summary>
	/// Shared by ClanFind and ClanFindMyClanInfo. The Clan constructor does the parsing, and a
	/// failed response gives null.
	/// </summary>
	Clan ClanFind_Callback(ServerResponse response)
	{
        if ( response.IsSuccess )
			return new Clan(response);

		return null;
	}
	#endregion
	#region Clan Create / Settings
	/// <summary>
	/// Diamonds are spent locally before the request is sent. If the player cannot pay, no request
	/// is made and clanCreateCallback is never called. The screen-blocker id is passed into the
	/// callback so that the blocker is removed whatever the outcome.
	/// </summary>
	public void ClanCreate(string clanName, string clanDesc, bool isLocalClan, bool isPrivateClan, int stageReq, ClanIconID clanIconID, Action<bool> clanCreateCallback) {
		if (ClanModel.instance.myClan != null)
			Debug.LogError("Player already has a clan, can't create one until quit current clan!");

		int cost = ServerVarsModel.createClanCost;
		if (PlayerModel.instance.CheckEnoughDiamondsThenSpend(cost, DiamondTransactionType.Server, PurchaseType.ClanCreate, GHTool.GetEnumString(PurchaseType.ClanCreate))) {
			//Block screen while executing server call
			int blockId = ScreenBlocker.Add(30f);

			ServerAPI.ClanCreate(clanName, clanDesc, stageReq, isLocalClan, isPrivateClan, ((int)clanIconID), delegate(ServerResponse response) {
				clanCreateCallback(ClanCreate_Callback(response, clanName, clanDesc, isLocalClan, isPrivateClan, stageReq, clanIconID, blockId));
			});
		}
	}

	/// <summary>
	/// On success, diamonds are synced to the server's figures. The Clan parsed from the response
	/// then gets the name, description, privacy, stage, icon and locality the player entered. The
	/// creator is added as its only member, with the Leader role. Refunds happen only for the 406
	/// and 403 codes. Any other non-empty code starts a full player sync and shows a generic alert.
	/// An empty code shows nothing.
	/// </summary>
	bool ClanCreate_Callback(ServerResponse response, string clanName, string clanDesc, bool isLocalClan, bool isPrivateClan, int stageReq, ClanIconID clanIconID, int blockId) {
		if(response.IsSuccess) {
			PlayerModel.instance.SyncDiamondsToServer(response, false);

			Clan newClan = new Clan(response);
			newClan.name = clanName;
			newClan.description = clanDesc;
			newClan.isPrivateClan = isPrivateClan;
			newClan.stageRequirement = stageReq;
			newClan.clanIconID = clanIconID;
			// A null countryCode marks a clan that is not local. A local clan takes the player's
			// own country.
			newClan.countryCode = isLocalClan ? AccountModel.instance.countryCode : null;
			newClan.leaderName = AccountModel.instance.displayName;
			ClanMember myClanMember = new ClanMember();
			// The support code is used as the member's playerID. ClanGetMyMembers looks the local
			// player up by that same key.
			myClanMember.playerID = AccountModel.instance.supportCode;
			myClanMember.playerName = AccountModel.instance.displayName;
			myClanMember.clanRole = ClanRole.Leader;
			newClan.AddMember(myClanMember);
			ClanModel.instance.SetMyClan(newClan);
		}
		else {
			if (!string.IsNullOrEmpty(response.ErrorCode)){
				// Error codes are compared as strings. 406 means the name is already taken, as the
				// alert key says.
				if(response.ErrorCode.Equals("406")) {
					PlayerModel.instance.RefundDiamondSpentServer(ServerVarsModel.createClanCost);
					PanelModel.instance.CreateAlertPanel("ERROR", "CLAN_CREATE_ERROR_UNIQUE_NAME");
				}
				else if(response.ErrorCode.Equals("403")) {
					PlayerModel.instance.RefundDiamondSpentServer(ServerVarsModel.createClanCost);
					// The refund is made before ClanConflictSync sends its own request, so the
					// diamonds come back even if the sync fails.
					ClanConflictSync();
				}
				else {
					AccountModel.instance.SyncPlayer(true);
					PanelModel.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST");
				}
			}
		}

		// Runs after every branch, so the blocker added in ClanCreate is always cleared once a
		// response arrives.
		ScreenBlocker.Remove(blockId);
		return response.IsSuccess;
	}

	/// <summary>
	/// When the player is not in a clan, this logs and returns without calling clanLeaveCallback.
	/// </summary>
	public void ClanLeave(Action<bool> clanLeaveCallback) {
		if (ClanModel.instance.myClan == null) {
			Debug.LogError("Player is not in a clan!");
			return ;
		}

		ServerAPI.ClanLeave(delegate(ServerResponse response) {
			clanLeaveCallback(ClanLeave_Callback(response));
		});
	}

	/// <summary>
	/// On success, ClearClanFully is called with false, which differs from the true used after a
	/// 409. On failure the server message is logged and a generic alert is shown.
	/// </summary>
	bool ClanLeave_Callback(ServerResponse response) {
		if(response.IsSuccess) {
			ClanModel.instance.ClearClanFully(false);
		}
		else {
			Debug.LogError(response.ErrorMessage);
			PanelModel.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST");
		}

		return response.IsSuccess;
	}

	/// <summary>
	/// clanData is the caller's own Clan object. On success it becomes myClan as it stands, with no
	/// refetch. The password defaults to an empty string for public clans.
	/// </summary>
	public void ClanJoin(string code, Action<bool> clanJoinCallback, Clan clanData, string password = "") {
		ServerAPI.ClanJoin(code, password, delegate(ServerResponse response) {
			clanJoinCallback(ClanJoin_Callback(response, clanData));
		});
	}

	/// <summary>
	/// A 403 means the server thinks the player is already in a clan, so it goes to
	/// ClanConflictSync. Every other failure shows the join error alert.
	/// </summary>
	bool ClanJoin_Callback(ServerResponse serverResponse, Clan clanData) {
		if(serverResponse.IsSuccess) {

			ClanModel.instance.SetMyClan(clanData);
		}
		else {
			if(serverResponse.ErrorCode.Equals("403")) {
				ClanConflictSync();
			}
			else {
				PanelModel.instance.CreateAlertPanel("ERROR_HEADER", "CLAN_JOIN_ERROR");
			}
		}

		return serverResponse.IsSuccess;
	}

	/// <summary>
	/// forced is passed through to ServerAPI.ClanMembers. Before storing the new members, the
	/// player's old role is compared with the new one to detect a promotion. The cache-invalid flag
	/// follows response.IsSuccess, so a failed call forces a fetch from GameLoadedHandler next
	/// time.
	/// </summary>
	public void ClanGetMyMembers(Action<Dictionary<string, ClanMember>> clanGetMyMembersCallback, bool forced = false) {
		ServerAPI.ClanMembers(delegate(ServerResponse response) {
			Dictionary<string, ClanMember> members = ClanGetMembers_Callback(response);
			if (ClanModel.instance.player != null && members != null) { 
				ClanRole oldRole = ClanModel.instance.player.clanRole;
				if (members.ContainsKey(AccountModel.instance.supportCode) && members[AccountModel.instance.supportCode] != null) {
					ClanRole newRole = members[AccountModel.instance.supportCode].clanRole;
					// Relies on the numeric order of ClanRole. The promotion panel flag is set
					// only when the role moves from any value below CoLeaderAdmin to exactly
					// CoLeaderAdmin. Going from CoLeaderAdmin to CoLeaderAdmin, or on to Leader,
					// leaves the flag alone.
					if(oldRole < ClanRole.CoLeaderAdmin && newRole == ClanRole.CoLeaderAdmin) {
						ClanModel.instance.shouldShowCoLeaderAdminPromotedPanel = true;
					}
				}
			}
			// members is null after a failed request, and it is still passed to SetMembers.
			if (ClanModel.instance.myClan != null)
				ClanModel.instance.myClan.SetMembers(members);
			if(response.IsSuccess) {
				ClanModel.instance.clanMemberCacheInvalid = false;
			}
			else {
				ClanModel.instance.clanMemberCacheInvalid = true;
			}
			clanGetMyMembersCallback(members);
		}, forced);
	}

	/// <summary>
	/// Gets the members of any clan by code. ClanModel is only touched when the server answers 409.
	/// </summary>
	public void ClanGetMembersByCode(string clanCode, Action<Dictionary<string, ClanMember>> clanGetMembersCallback) {
		ServerAPI.ClanMembersByCode(clanCode, delegate(ServerResponse response) {
			clanGetMembersCallback(ClanGetMembers_Callback(response));
		});
	}

	/// <summary>
	/// If the request carried a Sender, it is cast to Action&lt;bool&gt; and called with true, but
	/// only on success. Members are keyed by playerID, so two entries with the same id would make
	/// Dictionary.Add throw. A success with no member list gives an empty dictionary, while any
	/// failure gives null. That lets callers tell "no members" apart from "request failed".
	/// </summary>
	Dictionary<string, ClanMember> ClanGetMembers_Callback(ServerResponse response) {
		Dictionary<string, ClanMember> returnedMembers = new Dictionary<string, ClanMember>();
		Action<bool> callback = null;
		if(response.Sender != null)
			callback = (Action<bool>) response.Sender;
		
		if(response.IsSuccess) {
			List<ServerResponse> memberList = response.GetServerResponseList(ServerFields.members);
			if(memberList != null) {
				for(int i = 0; i < memberList.Count; i++) {
                    ServerResponse memberDic = memberList[i];
					ClanMember newClanMember = new ClanMember(memberDic);

                    returnedMembers.Add(newClanMember.playerID, newClanMember);
				} 
			}
			if(callback != null) callback(true);
		}
		else {
			// A 409 means the player no longer belongs to the clan, so all local clan state is
			// cleared.
			if(response.ErrorCode.Equals("409"))
				ClanModel.instance.ClearClanFully(true);

			returnedMembers = null;
		}

		return returnedMembers;
	}
	/// <summary>
	/// Reports false at once when there is no clan. Otherwise, for each player, each equipment
	/// entry's EquipmentCategory and LookID strings become enums and are stored under that player's
	/// code in myClan. The callback gets the request's success either way.
	/// </summary>
	public void ClanEquipmentList(Action<bool> callback)
	{
        if (ClanModel.instance.myClan == null)
        {
            if (callback != null) callback(false);
            return;
        }
		ServerAPI.ClanEquipmentList(delegate(ServerResponse response) {
            if (response.IsSuccess)
            {
                List<ServerResponse> playerList = response.GetServerResponseList("players");
                foreach (ServerResponse player in playerList)
                {
                    string player_code = player.GetString("player_code", string.Empty);
                    List<ServerResponse> equips = player.GetServerResponseList("equipment");
                    foreach (ServerResponse equip in equips)
                    {
                        EquipmentCategory e_cat = EquipmentCategory.None;
                        e_cat = GHTool.GetEnum<EquipmentCategory>(equip.GetString("EquipmentCategory", string.Empty));
                        EquipmentID e_id = EquipmentID.None;
                        e_id = GHTool.GetEnum<EquipmentID>(equip.GetString("LookID", string.Empty));
                        ClanModel.instance.myClan.ModifyEquipment(player_code, e_cat, e_id);
                    }
                }
            }
            if (callback != null) callback(response.IsSuccess);
        });
    }
	/// <summary>
	/// Sends the last cached message id along with the text, so the server can return any messages
	/// posted since then in the same reply.
	/// </summary>
	public void ClanPostMessage(string message, Action<bool> completionCallback) {
		ServerAPI.ClanPostMessage(message, ClanModel.instance.GetLastMessageID(), delegate(ServerResponse response) {
			completionCallback(ClanPostMessage_Callback(response));
		});
	}

	/// <summary>
	/// If the reply holds messages, they go through the same parser as a board fetch, which adds
	/// the player's own message and any others. If it does not, the force flag makes the next
	/// Update fetch once outside the timer. A 409 clears the clan.
	/// </summary>
	bool ClanPostMessage_Callback(ServerResponse response) {
		if(response.IsSuccess) {
			if (response.ContainsKey(ServerFields.messages)) {
				ClanGetNewMessages_Callback(response);
			} else { //if messages not contained, then it is accepted, and we must force get future messages (cuz we accepted our own message)
				ClanModel.instance.forceClanChatMessagesCheck = true;
			}
		}
		else if (response.ErrorCode.Equals("409")) {
			ClanModel.instance.ClearClanFully(true);
		}

		return response.IsSuccess;
	}

	/// <summary>
	/// Needs a clan and a loaded game. A MinValue sync time means this is the first check since
	/// startup, so it fetches and reschedules. A negative elapsed time, after a clock change,
	/// counts as due, the same as reaching the interval. Otherwise a pending force flag is cleared
	/// and one fetch is made without rescheduling. Example: with a 30 s interval, a sync 10 s ago
	/// and the flag set, one fetch is made and the timer is left alone.
	/// </summary>
	private void ClanCheckRefreshNewMessages() {
		if (ClanModel.instance.myClan != null && GameController.isGameLoaded) {
			//Get new clan chat messages after a timer.
			if (ClanModel.instance.lastTimeClanChatMessagesSynced == DateTime.MinValue) { //On first run (first time this is called since start of game, then get new clan messages because it hasn't been initialized)
				ClanRefreshNewMessages();
			}
			else {
				TimeSpan elapsedTime = GHTime.currentTimeUTC - ClanModel.instance.lastTimeClanChatMessagesSynced;
				if (elapsedTime.TotalSeconds < 0 || elapsedTime.TotalSeconds >= ClanModel.instance.secondsUntilNextClanChatMessagesSync) {
					ClanRefreshNewMessages();
				}
				else if (ClanModel.instance.forceClanChatMessagesCheck) {
					ClanModel.instance.forceClanChatMessagesCheck = false;
					ClanGetNewMessages( delegate(List<ClanMessage> clanMessages) {});
				}
			}
		}
	}
	
	/// <summary>
	/// UpdateSecondsUntilNextClanChatMessagesSync runs right after the request is sent, not when
	/// its reply comes back.
	/// </summary>
	private void ClanRefreshNewMessages() {
		ClanGetNewMessages( delegate(List<ClanMessage> clanMessages) {});
		ClanModel.instance.UpdateSecondsUntilNextClanChatMessagesSync();
	}

	/// <summary>
	/// Only messages after the last cached id are asked for, and the parser adds them to the
	/// model's cache.
	/// </summary>
	public void ClanGetNewMessages(Action<List<ClanMessage>> clanGetMsgCallback) {
		ServerAPI.ClanBoard(ClanModel.instance.GetLastMessageID(), delegate(ServerResponse response) {
			clanGetMsgCallback(ClanGetNewMessages_Callback(response));
		});
	}

	/// <summary>
	/// Dereferences myClan without a check, so a clan must be set. Clan-level fields are
	/// overwritten only when present. Each has a marker for "absent": level uses -1, icon uses
	/// None, and country and description use an empty string. Chat messages are then deduplicated,
	/// cached, trimmed and counted. After that, perks from other players are collected, and
	/// delegates and follow-up syncs run last.
	/// </summary>
	List<ClanMessage> ClanGetNewMessages_Callback(ServerResponse response) {
		List<ClanMessage> receivedClanMessages = new List<ClanMessage>();
		// The level field of the reply is stored as the clan's score.
		int clanScore = response.GetValueOrDefault<int>(ServerFields.level, -1);
		if (clanScore != -1) {
        	ClanModel.instance.myClan.SetScore(clanScore);
		}

		ClanIconID clanIcon = response.GetValueOrDefault<ClanIconID>(ServerFields.clan_icon, ClanIconID.None);
		if (clanIcon != ClanIconID.None) {
			ClanModel.instance.myClan.clanIconID = clanIcon;
		}

		string countryCode = response.GetValueOrDefault<string>(ServerFields.country_code, string.Empty);
		if (countryCode != string.Empty) {
			ClanModel.instance.myClan.countryCode = countryCode;
		}

		string description = response.GetString(ServerFields.description, string.Empty);
		if(!string.IsNullOrEmpty(description)) {
			ClanModel.instance.myClan.description = description;
		}
		// Unlike the fields above, this is written on every parse, and a missing "private" key
		// sets it to false.
		ClanModel.instance.myClan.isPrivateClan  = response.GetValueOrDefault<bool>("private", false);

		bool shouldForceClanSync = false;
		bool shouldForceClanMembersSync = false;

		List<object> msgList = response.GetValueOrEmpty<List<object>>(ServerFields.messages);
		for(int i = 0; i < msgList.Count; i++) {
			Dictionary<string, object> msgDic = (Dictionary<string, object>) msgList[i];
			ClanMessage clanMessage = new ClanMessage();
			clanMessage.clanMessageType = GHTool.GetValueOrDefault<ClanMessageType>(ServerFields.message_type, msgDic, ClanMessageType.None);
			clanMessage.message = GHTool.GetStringFromDict(ServerFields.message, msgDic);
			clanMessage.memberPlayerId = GHTool.GetStringFromDict(ServerFields.player_from, msgDic);
			clanMessage.memberName = GHTool.GetStringFromDict(ServerFields.name, msgDic);
			clanMessage.timeStamp = GHTool.GetStringFromDict(ServerFields.timestamp, msgDic);
			clanMessage.isMe = GHTool.GetStringFromDict(ServerFields.player_from, msgDic) == AccountModel.instance.supportCode;
            // Every chat message gets ClanMakeItRain with a duration of 0. Perk handling below
            // reads a separate list.
            clanMessage.perkID = PerkID.ClanMakeItRain;
            clanMessage.perkDuration = 0;
            clanMessage.role = GHTool.GetValueOrDefault<ClanRole>(ServerFields.role, msgDic, ClanRole.Member);
            clanMessage.avatarID = GHTool.GetValueOrDefault<AvatarID>(ServerFields.current_avatar, msgDic, AvatarID.Avatar1);
            clanMessage.id = GHTool.GetValueOrDefault<long>(ServerFields.id, msgDic, 0);

            // Ids already cached are skipped entirely. They are not returned or counted, and they
            // fire no events or syncs. A message without an id reads as 0, so once one such
            // message is cached, later ones with id 0 are skipped too.
            if (!ClanModel.instance.cachedClanMessageIDs.Contains(clanMessage.id))
            {
                clanMessage.globalEventsMessageIsPartOf = GlobalEventsController.instance.GetEventTypesThatMeetsSpecificClanMessageTaskRequirements(clanMessage.message);

                // Global-event progress is added only for the local player's own messages. Each
                // matching event type gets one unit of progress.
                if (clanMessage.globalEventsMessageIsPartOf != null && clanMessage.globalEventsMessageIsPartOf.Count > 0 && ClanModel.instance.player != null && ClanModel.instance.player.playerID.Equals(clanMessage.memberPlayerId))
                {
                    for (int j = 0; j < clanMessage.globalEventsMessageIsPartOf.Count; ++j)
                    {
                        GlobalEventsController.instance.GlobalEventTaskAddProgress(System.Linq.Enumerable.ElementAt(clanMessage.globalEventsMessageIsPartOf, j), GlobalEventTaskType.SpecificClanMessage, 1);
                    }
                }
                receivedClanMessages.Add(clanMessage);
                ClanModel.instance.cachedClanMessages.Add(clanMessage);
                ClanModel.instance.cachedClanMessageIDs.Add(clanMessage.id);
                // LevelUp leads to the quest-completion delegate. Messages about membership or
                // role changes lead to one forced member refetch after the loop, however many such
                // messages arrived.
                if (clanMessage.clanMessageType == ClanMessageType.LevelUp)
                {
                    shouldForceClanSync = true;
                }
                else if (clanMessage.clanMessageType == ClanMessageType.Demote || clanMessage.clanMessageType == ClanMessageType.Promote || 
                    clanMessage.clanMessageType == ClanMessageType.Leave || clanMessage.clanMessageType == ClanMessageType.Kick || clanMessage.clanMessageType == ClanMessageType.Join)
                {
                    shouldForceClanMembersSync = true;
                }
            }
			//keep only the most recent messages
			if (ClanModel.instance.cachedClanMessages.Count > ServerVarsModel.clanMaxMessageStorage) {
				ClanModel.instance.cachedClanMessageIDs.Remove(ClanModel.instance.cachedClanMessages[0].id);
				ClanModel.instance.cachedClanMessages.RemoveAt(0);
			}
		}
		// numberOfNewMessages keeps growing across fetches. Nothing in this class resets it.
		if(receivedClanMessages.Count != 0)
			ClanModel.instance.numberOfNewMessages += receivedClanMessages.Count;

        //HANDLE PERKS
        Dictionary<PerkID, List<string>> perksReceived = new Dictionary<PerkID, List<string>>(GHComparers.PerkIDComparer);
		List<object> perkList = response.GetValueOrEmpty<List<object>>(ServerFields.perks);
        for (int i = 0; i < perkList.Count; i++)
        {
            Dictionary<string, object> msgDic = (Dictionary<string, object>)perkList[i];
            ClanMessageType clanMessageType = GHTool.GetValueOrDefault<ClanMessageType>(ServerFields.message_type, msgDic, ClanMessageType.None);
            long id = GHTool.GetValueOrDefault<long>(ServerFields.id, msgDic, 0);
            if (ClanModel.instance.player!=null && !ClanModel.instance.player.playerID.Equals(GHTool.GetStringFromDict(ServerFields.player_from, msgDic)) && !ClanModel.instance.cachedPerkMessageIDs.Contains(id))
            {
                if (clanMessageType == ClanMessageType.MakeItRain)
                {
                    if (!perksReceived.ContainsKey(PerkID.ClanMakeItRain))
                        perksReceived.Add(PerkID.ClanMakeItRain, new List<string>());
                    perksReceived[PerkID.ClanMakeItRain].Add(GHTool.GetStringFromDict(ServerFields.name, msgDic));
                }
                ClanModel.instance.cachedPerkMessageIDs.Add(id);
            }
        }
        // Entries are only ever added under ClanMakeItRain, so when the map is not empty that key
        // exists for the lookup below.
        if (perksReceived.Count > 0)
        {
			Debug.LogError("Received Crate:" + perksReceived[PerkID.ClanMakeItRain].Count);
            clanPerkReceivedDelegate(perksReceived);
        }

		// New messages that arrive while the chat panel is open reset the check timer.
		if (receivedClanMessages.Count > 0 && ClanModel.instance.clanChatPanelOpen) {
			ClanModel.instance.ResetCheckClanChatMessagesTimer();
		}

		if (newMessagesReceivedDelegate != null) {
			newMessagesReceivedDelegate(receivedClanMessages);
		}

		if (shouldForceClanSync && clanQuestCompletionMessageReceivedDelegate != null) {
			clanQuestCompletionMessageReceivedDelegate();
		}

		// The forced refetch may also set the promotion panel flag through its role comparison.
		if (shouldForceClanMembersSync)
			ClanGetMyMembers(delegate(Dictionary<string, ClanMember> clanMembers) {}, forced:true);

		return receivedClanMessages;
	}

	/// <summary>
	/// The callback gets the clans above, at and below the player's clan, plus the top list. Any of
	/// them can be null.
	/// </summary>
	public void ClanLeaderboard(Action<Clan /* above clan */, Clan /* same clan */, Clan /*below clan */, List<Clan> /* top 10 */> clanLeaderboardCallback, bool forced = false) {
		ServerAPI.ClanLeaderboard(delegate(ServerResponse response) {
			Clan aboveClan, playersClanInfo, belowClan;
			List<Clan> clanLeaderboard;

			ClanLeaderboard_Callback(response, out aboveClan, out playersClanInfo, out belowClan, out clanLeaderboard);
			 
			clanLeaderboardCallback(aboveClan, playersClanInfo, belowClan, clanLeaderboard);
		}, forced);
	}

	/// <summary>
	/// Every out value starts as null and stays null when its key is missing or the request fails.
	/// The leaderboard stays null if its value is not a list. The cache flag follows success, so a
	/// failed call can be forced later.
	/// </summary>
	void ClanLeaderboard_Callback(ServerResponse response, out Clan aboveClan, out Clan playersClanInfo, out Clan belowClan, out List<Clan> leaderboardClans) {
		aboveClan = null;
		playersClanInfo = null;
		belowClan = null;
		leaderboardClans = null;

		if (response.IsSuccess) {
			ClanModel.instance.clanLeaderboardCacheInvalid = false;
			Dictionary<string, object> responseDic = response.GetData();
			if (responseDic.ContainsKey(ServerFields.clan_above_info)) {
				aboveClan = ClanLeaderboardClanParser(responseDic[ServerFields.clan_above_info] as Dictionary<string, object>);
			}

			if (responseDic.ContainsKey(ServerFields.clan_info)) {
				playersClanInfo = ClanLeaderboardClanParser(responseDic[ServerFields.clan_info] as Dictionary<string, object>);
			}

			if (responseDic.ContainsKey(ServerFields.clan_below_info)) {
				belowClan = ClanLeaderboardClanParser(responseDic[ServerFields.clan_below_info] as Dictionary<string, object>);
			}

			if (responseDic.ContainsKey(ServerFields.leaderboard)) {
				List<object> leaderboardList = responseDic[ServerFields.leaderboard] as List<object>;
				if (leaderboardList != null) {
					leaderboardClans = new List<Clan>();
					for (int i = 0; i < leaderboardList.Count; i++) {
						// Entries that are not dictionaries, or are empty, become null items in
						// the list rather than being left out.
						leaderboardClans.Add(ClanLeaderboardClanParser(leaderboardList[i] as Dictionary<string, object>));
					}
				}
			}
		} else {
            ClanModel.instance.clanLeaderboardCacheInvalid = true;
		}
	}

	/// <summary>
	/// Null or empty input gives null. The icon here is read from ServerFields.icon, while
	/// ClanSearch_Callback reads clan_icon.
	/// </summary>
	Clan ClanLeaderboardClanParser(Dictionary<string, object> serverResponseClanDic) {
		if (serverResponseClanDic == null || serverResponseClanDic.Count <= 0) {
			return null;
		}
		
		Clan newClan = new Clan();
		newClan.clanID = GHTool.GetValueOrDefault<string>(ServerFields.clan_code, serverResponseClanDic, string.Empty);
		newClan.rank = GHTool.GetValueOrDefault<int>(ServerFields.rank, serverResponseClanDic, 0);
		newClan.name =  GHTool.GetValueOrDefault<string>(ServerFields.name, serverResponseClanDic, string.Empty);
		newClan.SetScore(GHTool.GetValueOrDefault<float>(ServerFields.score, serverResponseClanDic, 0.0f));
		newClan.clanIconID = GHTool.GetValueOrDefault<ClanIconID>(ServerFields.icon, serverResponseClanDic, ClanIconID.ClanIcon1);
		return newClan;
	}

	public void ClanPromoteMember(string playerID, Action<bool> completionCallback) {
		ServerAPI.ClanPromoteMember(playerID, delegate(ServerResponse response) {
			completionCallback(ClanPromoteMember_Callback(response, playerID));
		});
	}
	/// <summary>
	/// The new role is the member's current role plus one, applied only up to MaxRange. If the
	/// member becomes Leader while the local player is Leader, the local player's role drops by
	/// one. The playerID must be a key in clanMembers, or the lookup throws.
	/// </summary>
	bool ClanPromoteMember_Callback(ServerResponse serverResponse, string playerID) {
		if (serverResponse.IsSuccess) {
			ClanRole newRole = (ClanRole)((int)(ClanModel.instance.myClan.clanMembers[playerID].clanRole) + 1);
			if((int)newRole <= (int)ClanRole.MaxRange) {
				ClanModel.instance.UpdateMyClanMemberRole(ClanModel.instance.myClan.clanMembers[playerID], newRole);
				if (newRole == ClanRole.Leader && ClanModel.instance.player.clanRole == ClanRole.Leader) {
					ClanModel.instance.UpdateMyClanMemberRole(ClanModel.instance.player, (ClanRole)((int)(ClanModel.instance.player.clanRole) - 1));
				}
			}
		}
		
		return serverResponse.IsSuccess;
	}
	
	public void ClanDemoteMember(string playerID, Action<bool> completionCallback) {
		ServerAPI.ClanDemoteMember(playerID, delegate(ServerResponse response) {
			completionCallback(ClanDemoteMember_Callback(response, playerID));
		});
	}
	/// <summary>
	/// Lowers the role by one and applies it only when the result is at least MinRange. The
	/// playerID must be a key in clanMembers.
	/// </summary>
	bool ClanDemoteMember_Callback(ServerResponse serverResponse, string playerID) {
		if (serverResponse.IsSuccess) {
			ClanRole newRole = (ClanRole)((int)(ClanModel.instance.myClan.clanMembers[playerID].clanRole) - 1);
			if((int)newRole >= (int)ClanRole.MinRange) {
				ClanModel.instance.UpdateMyClanMemberRole(ClanModel.instance.myClan.clanMembers[playerID], newRole);
			}
		}
		
		return serverResponse.IsSuccess;
	}
	
	public void ClanKickMember(string playerID, Action<bool> completionCallback) {
		ServerAPI.ClanKickMember(playerID, delegate(ServerResponse response) {
			completionCallback(ClanKickMember_Callback(response, playerID));
		});
	}
	/// <summary>
	/// Removes the member object found by playerID, which must be a key in clanMembers.
	/// </summary>
	bool ClanKickMember_Callback(ServerResponse serverResponse, string playerID) {
		if (serverResponse.IsSuccess) {
            ClanModel.instance.myClan.RemoveMember(ClanModel.instance.myClan.clanMembers[playerID]);
		}
		return serverResponse.IsSuccess;
	}

	/// <summary>
	/// The fifth ClanConfigure argument is false here and true in ClanRefreshCode, where the
	/// reply's password is read back as the new code.
	/// </summary>
	public void ClanSettingsUpdate(string description, bool localClan, bool privateClan, int stageReq, ClanIconID clanIconID, Action<bool> completionCallback) {
		ServerAPI.ClanConfigure(description, stageReq, localClan, privateClan, false, ((int)clanIconID), delegate(ServerResponse response) {
			completionCallback(ClanSettingsUpdate_Callback(response, description, localClan, privateClan, stageReq, clanIconID)); 
		});
	}

	/// <summary>
	/// The local model takes the submitted values only after the server accepts them. A new
	/// passCode is read only for a private clan. Flagging the info cache invalid makes the next
	/// ClanFindMyClanInfo skip the cache. ClanChangedDelegate then tells listeners.
	/// </summary>
	bool ClanSettingsUpdate_Callback(ServerResponse response, string description, bool localClan, bool privateClan, int stageReq, ClanIconID clanIconID) {
		if (response.IsSuccess) {
			ClanModel.instance.myClan.description = description;
			ClanModel.instance.myClan.isPrivateClan = privateClan;
			ClanModel.instance.myClan.stageRequirement = stageReq;
			ClanModel.instance.myClan.clanIconID = clanIconID;
			ClanModel.instance.myClan.countryCode = localClan ? AccountModel.instance.countryCode : null;
			if (privateClan) {
				ClanModel.instance.myClan.passCode = response.GetString("password", string.Empty);
			}
			ClanModel.instance.myClanInfoCacheInvalid = true;
			if (ClanModel.instance.ClanChangedDelegate != null) {
				ClanModel.instance.ClanChangedDelegate(ClanModel.instance.myClan);
			}
		} else {
			PanelModel.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST");
		}
		return response.IsSuccess;
	}

	public void ClanRefreshCode(Action<string> completionCallback) {
		// Sends the current description and privacy again with the refresh flag set. The stage and
		// icon arguments are fixed values, and isGlobalClan fills the locality slot.
		ServerAPI.ClanConfigure(ClanModel.instance.myClan.description, 0, ClanModel.instance.myClan.isGlobalClan, ClanModel.instance.myClan.isPrivateClan, true, 1, delegate(ServerResponse response) {
			completionCallback(ClanRefreshCode_Callback(response));
		});
	}

	/// <summary>
	/// Gives an empty string on failure and leaves passCode unchanged in that case.
	/// </summary>
	private string ClanRefreshCode_Callback(ServerResponse response)
	{
		string newCode = string.Empty;
		if (response.IsSuccess) {
			newCode = response.GetString("password",string.Empty);
			ClanModel.instance.myClan.passCode = newCode;
		}
		return newCode;
	}
	#endregion

	#region ClanMemberInfo
	/// <summary>
	/// Fetches one player's details, whether or not they are in the player's clan. The callback
	/// gets null on failure.
	/// </summary>
	public void GetClanMemberInfoNonClan(string memberID, Action<ClanMember> completionCallback) {
		ServerAPI.ClanMemberInfo(memberID, delegate(ServerResponse response) {
			completionCallback(GetClanMemberInfoNonClan_Callback(response));
		});
	}
	
	private ClanMember GetClanMemberInfoNonClan_Callback(ServerResponse response) {
		ClanMember newClanMember = null;
		if (response.IsSuccess) {
            
            newClanMember = new ClanMember(response);
		}
		return newClanMember;
	}
	#endregion

	/// <summary>
	/// Registers a panel to be closed by DestroyClanPanels, which ClanConflictSync calls after the
	/// player's clan is replaced.
	/// </summary>
	public void AddClanPanelsToDestroy(PanelScript panelScript) {
		if(!panelsToDestroy.Contains(panelScript)) {
			panelsToDestroy.Add(panelScript);
		}
	}

	/// <summary>
	/// The null check skips panels already destroyed, since Unity compares destroyed objects equal
	/// to null. The list is cleared afterwards.
	/// </summary>
	public void DestroyClanPanels() {
		for(int i = 0; i < panelsToDestroy.Count; i++) {
			if(panelsToDestroy[i] != null) {
				panelsToDestroy[i].DestroyPanel();
			}
		}
		panelsToDestroy.Clear();
	}

	/// <summary>
	/// Settles a mismatch between the client and the server about clan membership. Sync data is
	/// read for clan_code, that clan is fetched and becomes myClan, open clan panels are closed,
	/// and a conflict alert opens clan chat and resyncs the player when dismissed. If the sync data
	/// has no clan code, a generic error is shown and the model is left unchanged.
	/// </summary>
	private void ClanConflictSync() {
		ServerAPI.Sync(delegate(ServerResponse result) {
			if(result.IsSuccess) {
				Dictionary<string, object> data = result.GetData();
				if(data.ContainsKey(ServerFields.clan_code)) {
					string clanCode = GHTool.GetValueOrDefault<string>(ServerFields.clan_code, data);

					ClanController.instance.ClanFind(clanCode, delegate(Clan retClan) {
						if(retClan != null) {
							ClanModel.instance.SetMyClan(retClan);

							ClanController.instance.DestroyClanPanels();
							PanelModel.instance.CreateAlertPanel("ERROR", "CLAN_CONFLICT_ERROR", delegate(PanelScript panelScript) {
								PanelModel.instance.CreateClanChatPanel();
								AccountModel.instance.SyncPlayer(true);
							});
						}
						else {
							PanelModel.instance.CreateAlertPanel("ERROR", "INTERNET_REQUIRED");
						}
					});
				}
				else {
					PanelModel.instance.CreateAlertPanel("ERROR", "ERROR_PROCESSING_REQUEST");
				}
			}
			else {
				PanelModel.instance.CreateAlertPanel("ERROR", "INTERNET_REQUIRED");
			}
		});
	}

	/// <summary>
	/// Copies the local equipped looks into the local player's entry in myClan. Both myClan and
	/// ClanModel.player must be set.
	/// </summary>
	public void UpdateClanMemberCustomization() {
		Dictionary<EquipmentCategory, EquipmentID> equips = EquipmentModel.instance.GetEquippedLooks();
		ClanModel clanModel = ClanModel.instance;
		foreach (KeyValuePair<EquipmentCategory, EquipmentID> equip in equips) {
			clanModel.myClan.ModifyEquipment(clanModel.player.playerID, equip.Key, equip.Value);
		}
	}

    /// <summary>
    /// Sends each piece of equipment to the right place. A non-default Aura spawns a prefab loaded
    /// from Resources by enum name as a child of the sprite. Slash goes to the animation handler,
    /// and every other category goes to the sprite. Each call spawns another aura, so calling twice
    /// on the same sprite gives two.
    /// </summary>
    public void LoadClanMemberCustomization(ClanMember iMember, PlayerLWFSprite clanPlayerLWFSprite, DungeonPlayerAnimationStateHandler clanPlayerStateHandler)
    {
        Dictionary<EquipmentCategory, EquipmentID> memberEquipments = iMember.equipment;
        foreach (KeyValuePair<EquipmentCategory, EquipmentID> equipment in memberEquipments)
        {
            if (equipment.Key == EquipmentCategory.Aura)
            {
                if (equipment.Value != EquipmentID.AuraDefault)
                    GameObject.Instantiate(Resources.Load("Prefabs/AuraPrefabs/" + equipment.Value.ToString()),
                            clanPlayerLWFSprite.transform.position, Quaternion.identity, clanPlayerLWFSprite.transform);
            }
            else if (equipment.Key == EquipmentCategory.Slash)
            {
                clanPlayerStateHandler.SetSlash(equipment.Value);
            }
            else
            {
                clanPlayerLWFSprite.SetEquipment(equipment.Key, equipment.Value);
            }
        }
    }
}
