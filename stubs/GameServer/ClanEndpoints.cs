// Stand-in for the game's server: clans (create, search, join, leave, info, chat, roles, leaderboard, perks/crates, dungeon).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		private Dictionary<string, Clan> clans = new Dictionary<string, Clan>();
		private long nextMessageId = 1;

		// Clan roles from lowest to highest, by the names of the game's ClanRole.
		private static readonly string[] roles = { "MemberRecruit", "Member", "Elder", "CoLeader", "CoLeaderAdmin", "Leader" };
		private const int clanMaxMembers = 50;
		private const int clanMessagesKept = 200;
		private const int clanMessagesFirstPull = 50;
		private const int clanLeaderboardSize = 10;
		private const int dungeonHPPerLevelAndMember = 250;
		private const int dungeonFreePlayMinutes = 60;
		private const int dungeonRestHours = 1;
		private const int dungeonLengthHours = 24;
		// A fight before the free one is due, which the clan boss panel offers for this many diamonds (dungeon_diamond_cost).
		private const int dungeonDiamondCost = 5;
		// A member's hit on the clan boss: Mathf.Max(score, 50) (ClanDungeonScript.Init), the members' answers carrying no score.
		private const int dungeonMemberDamage = 50;

		private void AddClanRoutes()
		{
			routes["/clan/create"] = ClanCreate;
			routes["/clan/configure"] = ClanConfigure;
			routes["/clan/list"] = ClanList;
			routes["/clan/info"] = ClanInfo;
			routes["/clan/join"] = ClanJoin;
			routes["/clan/leave"] = ClanLeave;
			routes["/clan/member/kick"] = ClanKick;
			routes["/clan/member/promote"] = ClanPromote;
			routes["/clan/member/demote"] = ClanDemote;
			routes["/clan/member/info"] = ClanMemberInfo;
			routes["/clan/member/list"] = ClanMembers;
			routes["/clan/member/list_by_code"] = ClanMembersByCode;
			routes["/clan/member/equipment"] = ClanEquipment;
			routes["/clan/update_equipment"] = ClanUpdateEquipment;
			routes["/clan/forum/board"] = ClanBoard;
			routes["/clan/forum/post_message"] = ClanPostMessage;
			routes["/clan/forum/post_rumour"] = ClanPostRumour;
			routes["/clan/leaderboard"] = ClanLeaderboard;
			routes["/clan/perks/make_it_rain"] = ClanMakeItRain;
			routes["/dungeon/contributions"] = DungeonContributions;
			routes["/dungeon/contribute"] = DungeonContribute;
		}

		// ---------------------------------------------------------------------------
		// Helpers

		private static int RoleIndex(string iRole)
		{
			int index = Array.IndexOf(roles, iRole);
			return index < 0 ? 1 : index;
		}

		private Clan FindClan(string iCode)
		{
			Clan clan;
			if (string.IsNullOrEmpty(iCode) || !clans.TryGetValue(iCode.ToUpperInvariant(), out clan))
				throw new ServerError(404, "Clan not found");
			return clan;
		}

		/// <summary>
		/// The requesting player's clan; 409 (the game then clears its clan) when the player is in none.
		/// </summary>
		private Clan MyClan(Player iPlayer)
		{
			Clan clan;
			if (string.IsNullOrEmpty(iPlayer.clanCode) || !clans.TryGetValue(iPlayer.clanCode, out clan))
			{
				iPlayer.clanCode = null;
				throw new ServerError(409, "Not in a clan");
			}
			return clan;
		}

		private string NewClanCode()
		{
			string code;
			// as long as the game's find panel takes (ClanFindPanel: 5 characters)
			do
			{
				code = NewToken(5).ToUpperInvariant();
			} while (clans.ContainsKey(code));
			return code;
		}

		private IEnumerable<Player> Members(Clan iClan)
		{
			return iClan.members.Where(id => players.ContainsKey(id)).Select(id => players[id]);
		}

		private Player Leader(Clan iClan)
		{
			return Members(iClan).OrderByDescending(p => RoleIndex(p.role)).FirstOrDefault();
		}

		private List<Clan> ClansByRank()
		{
			return clans.Values.OrderByDescending(c => c.level).ThenBy(c => c.createdAt).ToList();
		}

		private ClanMessage PostClanMessage(Clan iClan, Player iFrom, string iType, string iMessage)
		{
			ClanMessage message = new ClanMessage();
			message.id = nextMessageId++;
			message.type = iType;
			message.message = iMessage;
			message.playerFrom = iFrom.code;
			message.name = iFrom.displayName;
			message.role = iFrom.role;
			message.avatar = iFrom.avatar;
			message.timestamp = Now();
			iClan.messages.Add(message);
			if (iClan.messages.Count > clanMessagesKept)
				iClan.messages.RemoveAt(0);
			return message;
		}

		private static Dictionary<string, object> MessageFields(ClanMessage iMessage)
		{
			Dictionary<string, object> answer = new Dictionary<string, object> {
				{ "id", iMessage.id },
				{ "message_type", iMessage.type },
				{ "message", iMessage.message },
				{ "player_from", iMessage.playerFrom },
				{ "name", iMessage.name },
				{ "role", iMessage.role },
				{ "timestamp", FormatTime(iMessage.timestamp) }
			};
			if (!string.IsNullOrEmpty(iMessage.avatar))
				answer["current_avatar"] = iMessage.avatar;
			return answer;
		}

		/// <summary>
		/// A player as ClanMember reads it (also the player profile).
		/// </summary>
		private Dictionary<string, object> MemberFields(Player iPlayer)
		{
			Dictionary<string, object> answer = new Dictionary<string, object> {
				{ "player_code", iPlayer.code },
				{ "name", iPlayer.displayName },
				{ "stage", iPlayer.maxStage },
				{ "max_stage", iPlayer.maxStage },
				{ "total_clan_quests", iPlayer.totalClanQuests },
				{ "weekly_dungeon_count", iPlayer.weeklyDungeonCount },
				{ "crates_shared", iPlayer.cratesShared },
				{ "last_used", FormatTime(iPlayer.lastUsed) },
				{ "total_tournaments", iPlayer.totalTournaments },
				{ "highest_tournament", iPlayer.highestTournament },
				{ "country_code", iPlayer.countryCode },
				{ "equipment", new List<object>() }
			};
			if (!string.IsNullOrEmpty(iPlayer.avatar))
				answer["current_avatar"] = iPlayer.avatar;
			Clan clan;
			if (!string.IsNullOrEmpty(iPlayer.clanCode) && clans.TryGetValue(iPlayer.clanCode, out clan))
			{
				answer["clan_code"] = clan.code;
				answer["clan_name"] = clan.name;
				answer["clan_icon"] = clan.icon;
				answer["role"] = iPlayer.role;
			}
			return answer;
		}

		private Dictionary<string, object> ClanFields(Clan iClan, bool iWithPassword)
		{
			Player leader = Leader(iClan);
			Dictionary<string, object> answer = new Dictionary<string, object> {
				{ "clan_code", iClan.code },
				{ "name", iClan.name },
				{ "description", iClan.description },
				{ "score", iClan.level },
				{ "level", iClan.level },
				{ "rank", ClansByRank().IndexOf(iClan) + 1 },
				{ "country_code", iClan.countryCode },
				{ "private", iClan.isPrivate },
				{ "min_stage", iClan.minStage },
				{ "members_count", iClan.members.Count },
				{ "leader_name", leader == null ? string.Empty : leader.displayName },
				{ "clan_icon", iClan.icon }
			};
			if (iWithPassword && iClan.isPrivate)
				answer["clan_password"] = iClan.password;
			return answer;
		}

		private Dictionary<string, object> LeaderboardFields(Clan iClan, int iRank)
		{
			return new Dictionary<string, object> {
				{ "clan_code", iClan.code },
				{ "rank", iRank },
				{ "name", iClan.name },
				{ "score", iClan.level },
				{ "icon", iClan.icon }
			};
		}

		private Dictionary<string, object> MemberList(Clan iClan)
		{
			List<object> list = Members(iClan).OrderByDescending(p => RoleIndex(p.role)).ThenByDescending(p => p.maxStage).Select(p => (object)MemberFields(p)).ToList();
			return new Dictionary<string, object> { { "members", list } };
		}

		private void RemoveMember(Clan iClan, Player iPlayer)
		{
			iClan.members.Remove(iPlayer.id);
			iClan.contributions.Remove(iPlayer.code);
			bool wasLeader = iPlayer.role == "Leader";
			iPlayer.clanCode = null;
			iPlayer.role = null;
			if (iClan.members.Count == 0)
			{
				clans.Remove(iClan.code);
				return;
			}
			if (wasLeader)
			{
				Player next = Members(iClan).OrderByDescending(p => RoleIndex(p.role)).ThenBy(p => iClan.members.IndexOf(p.id)).First();
				next.role = "Leader";
			}
		}

		private void AddMember(Clan iClan, Player iPlayer, string iRole)
		{
			iClan.members.Add(iPlayer.id);
			iPlayer.clanCode = iClan.code;
			iPlayer.role = iRole;
		}

		// ---------------------------------------------------------------------------
		// Create, configure, search, info

		private Dictionary<string, object> ClanCreate(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			if (!string.IsNullOrEmpty(player.clanCode) && clans.ContainsKey(player.clanCode))
				throw new ServerError(403, "Already in a clan");
			string name = iRequest.GetString("name").Trim();
			if (name.Length == 0)
				throw new ServerError(400, "Empty clan name");
			if (clans.Values.Any(c => c.name.Equals(name, StringComparison.OrdinalIgnoreCase)))
				throw new ServerError(406, "Clan name already used");

			Clan clan = new Clan();
			clan.code = NewClanCode();
			clan.name = name;
			clan.description = iRequest.GetString("description");
			clan.minStage = iRequest.GetInt("min_stage");
			clan.countryCode = iRequest.GetBool("local") ? player.countryCode : string.Empty;
			clan.isPrivate = iRequest.GetBool("private");
			clan.password = clan.isPrivate ? NewToken(6).ToUpperInvariant() : string.Empty;
			clan.icon = iRequest.GetLong("clan_icon");
			clan.createdAt = Now();
			clans[clan.code] = clan;
			AddMember(clan, player, "Leader");
			StartDungeon(clan, Now());
			// The game has spent createClanCost diamonds of the server's count; it takes the server's counts back.
			player.diamondSpentServer += (int)Var("createClanCost", 200);
			Dictionary<string, object> answer = ClanFields(clan, true);
			AddDiamondFields(player, answer);
			return answer;
		}

		private Dictionary<string, object> ClanConfigure(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Clan clan = MyClan(player);
			if (RoleIndex(player.role) < RoleIndex("CoLeader"))
				throw new ServerError(403, "Not allowed");
			if (iRequest.GetBool("change_password"))
			{
				clan.password = NewToken(6).ToUpperInvariant();
			}
			else
			{
				clan.description = iRequest.GetString("description");
				clan.minStage = iRequest.GetInt("min_stage");
				clan.countryCode = iRequest.GetBool("local") ? player.countryCode : string.Empty;
				bool wasPrivate = clan.isPrivate;
				clan.isPrivate = iRequest.GetBool("private");
				if (clan.isPrivate && !wasPrivate)
					clan.password = NewToken(6).ToUpperInvariant();
				clan.icon = iRequest.GetLong("clan_icon");
			}
			Dictionary<string, object> answer = ClanFields(clan, true);
			answer["password"] = clan.isPrivate ? clan.password : string.Empty;
			return answer;
		}

		/// <summary>
		/// The clans a player may join: not full and asking no more than the player's stage; best first.
		/// </summary>
		private Dictionary<string, object> ClanList(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			int maxStage = iRequest.GetInt("max_stage");
			player.maxStage = Math.Max(player.maxStage, maxStage);
			List<object> list = ClansByRank()
				.Where(c => c.code != player.clanCode && c.members.Count < clanMaxMembers && c.minStage <= maxStage)
				.Select(c => (object)ClanFields(c, false)).ToList();
			return new Dictionary<string, object> { { "clans", list } };
		}

		private Dictionary<string, object> ClanInfo(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Clan clan = FindClan(iRequest.GetString("clan_code"));
			Dictionary<string, object> answer = ClanFields(clan, clan.code == player.clanCode);
			answer["clanMembers"] = MemberList(clan)["members"];
			return answer;
		}

		// ---------------------------------------------------------------------------
		// Join, leave, roles

		private Dictionary<string, object> ClanJoin(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			player.maxStage = Math.Max(player.maxStage, iRequest.GetInt("max_stage"));
			if (!string.IsNullOrEmpty(player.clanCode) && clans.ContainsKey(player.clanCode))
				throw new ServerError(403, "Already in a clan");
			Clan clan = FindClan(iRequest.GetString("clan_code"));
			if (clan.members.Count >= clanMaxMembers)
				throw new ServerError(406, "Clan is full");
			if (player.maxStage < clan.minStage)
				throw new ServerError(406, "Stage too low");
			if (clan.isPrivate && !clan.password.Equals(iRequest.GetString("password"), StringComparison.OrdinalIgnoreCase))
				throw new ServerError(406, "Wrong password");
			AddMember(clan, player, "Member");
			PostClanMessage(clan, player, "Join", player.displayName);
			return ClanFields(clan, true);
		}

		private Dictionary<string, object> ClanLeave(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Clan clan = MyClan(player);
			PostClanMessage(clan, player, "Leave", player.displayName);
			RemoveMember(clan, player);
			return new Dictionary<string, object>();
		}

		private Player ClanTarget(Request iRequest, Clan iClan)
		{
			Player target = FindPlayerByCode(iRequest.GetString("player_code"));
			if (target.clanCode != iClan.code)
				throw new ServerError(404, "Player not in the clan");
			return target;
		}

		private Dictionary<string, object> ClanKick(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Clan clan = MyClan(player);
			Player target = ClanTarget(iRequest, clan);
			if (target == player || RoleIndex(player.role) <= RoleIndex(target.role) || RoleIndex(player.role) < RoleIndex("Elder"))
				throw new ServerError(403, "Not allowed");
			PostClanMessage(clan, player, "Kick", target.displayName);
			RemoveMember(clan, target);
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// One role up. A leader who makes another member leader steps down one role.
		/// </summary>
		private Dictionary<string, object> ClanPromote(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Clan clan = MyClan(player);
			Player target = ClanTarget(iRequest, clan);
			int mine = RoleIndex(player.role);
			int next = RoleIndex(target.role) + 1;
			if (target == player || next >= roles.Length || (next >= mine && player.role != "Leader"))
				throw new ServerError(403, "Not allowed");
			target.role = roles[next];
			if (target.role == "Leader")
				player.role = roles[mine - 1];
			PostClanMessage(clan, player, "Promote", target.displayName);
			return new Dictionary<string, object> { { "role", target.role } };
		}

		private Dictionary<string, object> ClanDemote(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Clan clan = MyClan(player);
			Player target = ClanTarget(iRequest, clan);
			int current = RoleIndex(target.role);
			if (target == player || current == 0 || RoleIndex(player.role) <= current)
				throw new ServerError(403, "Not allowed");
			target.role = roles[current - 1];
			PostClanMessage(clan, player, "Demote", target.displayName);
			return new Dictionary<string, object> { { "role", target.role } };
		}

		// ---------------------------------------------------------------------------
		// Members

		private Dictionary<string, object> ClanMemberInfo(Request iRequest)
		{
			GetPlayer(iRequest);
			return MemberFields(FindPlayerByCode(iRequest.GetString("player_code")));
		}

		private Dictionary<string, object> ClanMembers(Request iRequest)
		{
			return MemberList(MyClan(GetPlayer(iRequest)));
		}

		private Dictionary<string, object> ClanMembersByCode(Request iRequest)
		{
			GetPlayer(iRequest);
			return MemberList(FindClan(iRequest.GetString("clan_code")));
		}

		/// <summary>
		/// The members' equipped looks: the pieces of the backpack slots each member sent as equipped, with their
		/// category from EquipmentInfo and the look chosen for them.
		/// </summary>
		private Dictionary<string, object> ClanEquipment(Request iRequest)
		{
			Clan clan = MyClan(GetPlayer(iRequest));
			List<object> list = Members(clan).Select(p => (object)new Dictionary<string, object> {
				{ "player_code", p.code },
				{ "equipment", IntList(p.equipmentSlots).Where(slot => p.equipment.ContainsKey(slot)).Select(slot => (object)new Dictionary<string, object> {
					{ "EquipmentCategory", Cell(FindRow("EquipmentInfo", "EquipmentID", p.equipment[slot].equipmentId), "EquipmentCategory") },
					{ "LookID", p.equipment[slot].lookId }
				}).ToList() }
			}).ToList();
			return new Dictionary<string, object> { { "players", list } };
		}

		private Dictionary<string, object> ClanUpdateEquipment(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			object slots;
			if (iRequest.data.TryGetValue("equipment", out slots) && slots is List<object>)
				player.equipmentSlots = (List<object>)slots;
			return new Dictionary<string, object>();
		}

		// ---------------------------------------------------------------------------
		// Chat board

		/// <summary>
		/// The clan's messages after last_message_id (the latest ones on a first pull), its perks (crates) and its settings.
		/// </summary>
		private Dictionary<string, object> BoardAnswer(Clan iClan, long iLastMessageId)
		{
			List<ClanMessage> newMessages = iClan.messages.Where(m => m.id > iLastMessageId).ToList();
			if (iLastMessageId <= 0 && newMessages.Count > clanMessagesFirstPull)
				newMessages = newMessages.GetRange(newMessages.Count - clanMessagesFirstPull, clanMessagesFirstPull);
			return new Dictionary<string, object> {
				{ "level", iClan.level },
				{ "clan_icon", iClan.icon },
				{ "country_code", iClan.countryCode },
				{ "description", iClan.description },
				{ "private", iClan.isPrivate },
				{ "messages", newMessages.Select(m => (object)MessageFields(m)).ToList() },
				{ "perks", newMessages.Where(m => m.type == "MakeItRain").Select(m => (object)MessageFields(m)).ToList() }
			};
		}

		private Dictionary<string, object> ClanBoard(Request iRequest)
		{
			Clan clan = MyClan(GetPlayer(iRequest));
			return BoardAnswer(clan, iRequest.GetLong("last_message_id"));
		}

		private Dictionary<string, object> ClanPostMessage(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Clan clan = MyClan(player);
			string text = iRequest.GetString("message");
			if (text.Trim().Length == 0)
				throw new ServerError(400, "Empty message");
			PostClanMessage(clan, player, "Message", text);
			return BoardAnswer(clan, iRequest.GetLong("last_message_id"));
		}

		private Dictionary<string, object> ClanPostRumour(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Clan clan = MyClan(player);
			PostClanMessage(clan, player, "SystemMessage", string.Empty);
			return new Dictionary<string, object>();
		}

		// ---------------------------------------------------------------------------
		// Leaderboard and perks

		private Dictionary<string, object> ClanLeaderboard(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			List<Clan> ranked = ClansByRank();
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["leaderboard"] = ranked.Take(clanLeaderboardSize).Select((c, i) => (object)LeaderboardFields(c, i + 1)).ToList();
			Clan mine;
			if (!string.IsNullOrEmpty(player.clanCode) && clans.TryGetValue(player.clanCode, out mine))
			{
				int index = ranked.IndexOf(mine);
				answer["clan_info"] = LeaderboardFields(mine, index + 1);
				if (index > 0)
					answer["clan_above_info"] = LeaderboardFields(ranked[index - 1], index);
				if (index + 1 < ranked.Count)
					answer["clan_below_info"] = LeaderboardFields(ranked[index + 1], index + 2);
			}
			return answer;
		}

		/// <summary>
		/// Shares a crate shower with the clan: every other member gets it with the next board pull. It takes one of the
		/// player's Clan Make It Rain perks or, with none left, the perk's cost (PerkInfo) from the server's diamonds, as
		/// the game does (PerkModel.TryBuyMakeItRainClan); the game takes the server's counts back.
		/// </summary>
		private Dictionary<string, object> ClanMakeItRain(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Clan clan = MyClan(player);
			int received;
			player.perksReceived.TryGetValue("make_it_rain_clan", out received);
			if (player.clanMakeItRainSpent < received)
			{
				player.clanMakeItRainSpent++;
			}
			else
			{
				SpendDiamonds(player, (int)CellNumber(FindRow("PerkInfo", "PerkID", "ClanMakeItRain"), "BaseCost"));
			}
			player.cratesShared++;
			PostClanMessage(clan, player, "MakeItRain", string.Empty);
			Dictionary<string, object> answer = new Dictionary<string, object> { { "crates_shared", player.cratesShared } };
			AddDiamondFields(player, answer);
			return answer;
		}

		// ---------------------------------------------------------------------------
		// Dungeon (the clan boss)

		private int DungeonGoal(Clan iClan)
		{
			return dungeonHPPerLevelAndMember * iClan.level * Math.Max(1, iClan.members.Count);
		}

		private void StartDungeon(Clan iClan, DateTime iStart)
		{
			iClan.dungeonStart = iStart;
			iClan.dungeonEnd = iStart.AddHours(dungeonLengthHours);
			iClan.dungeonGoal = DungeonGoal(iClan);
			iClan.dungeonHP = iClan.dungeonGoal;
			iClan.contributions.Clear();
		}

		/// <summary>
		/// A beaten boss comes back at the next level after a rest; one not beaten in time starts again with full health.
		/// </summary>
		private void RefreshDungeon(Clan iClan)
		{
			DateTime now = Now();
			if (iClan.dungeonHP <= 0 && now >= iClan.dungeonStart)
				StartDungeon(iClan, iClan.dungeonStart);
			else if (iClan.dungeonHP > 0 && now >= iClan.dungeonEnd)
				StartDungeon(iClan, now);
		}

		private Dictionary<string, object> DungeonAnswer(Clan iClan, Player iPlayer)
		{
			DateTime now = Now();
			bool active = iClan.dungeonHP > 0 && now >= iClan.dungeonStart;
			List<Player> others = Members(iClan).Where(p => p != iPlayer)
				.OrderByDescending(p => iClan.contributions.ContainsKey(p.code) ? iClan.contributions[p.code] : 0).Take(2).ToList();
			// always two: the game reads a helper's code as none when empty (ClanDungeonScript.Init)
			List<object> helpers = others.Select(p => (object)p.code).Concat(new object[] { string.Empty, string.Empty }).Take(2).ToList();
			List<object> contributions = iClan.contributions.OrderByDescending(kv => kv.Value)
				.Select(kv => (object)new Dictionary<string, object> {
					{ "player_code", kv.Key },
					{ "name", players.Values.Where(p => p.code == kv.Key).Select(p => p.displayName).FirstOrDefault() ?? string.Empty },
					{ "contribution", kv.Value }
				}).ToList();
			return new Dictionary<string, object> {
				{ "active", active },
				{ "start_time", FormatTime(iClan.dungeonStart) },
				{ "end_time", FormatTime(iClan.dungeonEnd) },
				{ "last_time_contributed", FormatTime(iPlayer.lastDungeonContribution == DateTime.MinValue ? new DateTime(2000, 1, 1) : iPlayer.lastDungeonContribution) },
				{ "clan_level", iClan.level },
				{ "clan_goal", iClan.dungeonGoal },
				{ "current_hp", Math.Max(0, iClan.dungeonHP) },
				{ "dungeon_diamond_cost", dungeonDiamondCost },
				{ "dungeon_helpers", helpers },
				{ "contributions", contributions }
			};
		}

		private Dictionary<string, object> DungeonContributions(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Clan clan = MyClan(player);
			RefreshDungeon(clan);
			return DungeonAnswer(clan, player);
		}

		private Dictionary<string, object> DungeonContribute(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Clan clan = MyClan(player);
			RefreshDungeon(clan);
			DateTime now = Now();
			if (clan.dungeonHP <= 0 || now < clan.dungeonStart)
				throw new ServerError(406, "The clan boss is not active");
			if (iRequest.GetBool("use_diamonds"))
			{
				// the game spends the fight's cost as server spending once this answers (ClanDungeonScript.ContributeCallBack)
				SpendDiamonds(player, dungeonDiamondCost);
			}
			else if ((now - player.lastDungeonContribution).TotalMinutes < dungeonFreePlayMinutes)
				throw new ServerError(406, "No free attack yet");
			// the game sends its taps; the boss loses what the fight showed it dealt (ClanDungeonScript.ShowEndPanel): the
			// taps and the whole play of the helpers it was given (two at most), no more than the health left
			int helpers = Math.Min(2, Members(clan).Count(p => p != player));
			double helperDamage = dungeonMemberDamage * (float)Var("clanDungoenHeroTaps", 3) * (int)Var("clanDungoenPlayTime", 30);
			int contribution = (int)Math.Min(clan.dungeonHP, Math.Max(0, iRequest.GetInt("contribution")) * dungeonMemberDamage + helpers * helperDamage);
			player.lastDungeonContribution = now;
			clan.contributions[player.code] = (clan.contributions.ContainsKey(player.code) ? clan.contributions[player.code] : 0) + contribution;
			clan.dungeonHP -= contribution;
			if (clan.dungeonHP <= 0)
			{
				foreach (Player member in Members(clan).Where(p => clan.contributions.ContainsKey(p.code)))
				{
					member.totalClanQuests++;
					member.weeklyDungeonCount++;
				}
				clan.level++;
				clan.dungeonStart = now.AddHours(dungeonRestHours);
				clan.dungeonEnd = clan.dungeonStart.AddHours(dungeonLengthHours);
				PostClanMessage(clan, player, "LevelUp", clan.level.ToString());
			}
			return DungeonAnswer(clan, player);
		}
	}
}
