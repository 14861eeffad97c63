// Stand-in for the game's server: tournaments, announcements (news and clan posts) and global events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		private Dictionary<string, Tournament> tournaments = new Dictionary<string, Tournament>();
		private List<Announcement> announcements = new List<Announcement>();
		private GlobalEvent globalEvent = new GlobalEvent();
		private int nextAnnouncementId = 1;

		// Tournament kinds and prize kinds by the names of the game's TournamentType and PrizeType.
		private static readonly string[] tournamentTypes = { "Standard", "Helper", "MeleeHelper", "RangeHelper", "SpellHelper", "TapDamage", "ManaRegen", "ManaPool", "DoubleFairy", "CritChance" };
		private static readonly string[] prizeTypes = { "Type1", "Type2", "Type3" };

		private void AddEventRoutes()
		{
			routes["/tournament/join"] = TournamentJoin;
			routes["/tournament/save_score"] = TournamentSaveScore;
			routes["/tournament/leaderboard"] = TournamentLeaderboard;
			routes["/tournament/get_next"] = TournamentGetNext;
			routes["/tournament/claim_reward"] = TournamentClaimReward;
			routes["/announcements/get"] = AnnouncementsGet;
			routes["/announcements/post"] = AnnouncementsPost;
			routes["/announcements/collect"] = AnnouncementsCollect;
			routes["/events/current"] = EventCurrent;
			routes["/events/contribute"] = EventContribute;
			routes["/events/results"] = EventResults;
			routes["/events/claim_reward"] = EventClaimReward;
		}

		/// <summary>
		/// Adds a news announcement, with an optional reward written "type:amount" (e.g. "diamonds:50").
		/// </summary>
		public int PostNews(string iTitle, string iDescription, string iReward = "")
		{
			lock (stateLock)
			{
				Announcement news = new Announcement();
				news.id = nextAnnouncementId++;
				news.category = "News";
				news.timestamp = Now();
				news.title = iTitle;
				news.description = iDescription;
				news.reward = iReward ?? string.Empty;
				announcements.Add(news);
				return news.id;
			}
		}

		// ---------------------------------------------------------------------------
		// Tournaments: one a day, from 00:00 to 24:00 UTC, its kind and prize turning with the day.

		private Tournament TournamentOn(DateTime iDay)
		{
			DateTime start = iDay.Date;
			string id = "T" + start.ToString("yyyyMMdd");
			Tournament tournament;
			if (!tournaments.TryGetValue(id, out tournament))
			{
				int day = (int)(start - new DateTime(2000, 1, 1)).TotalDays;
				tournament = new Tournament();
				tournament.id = id;
				tournament.start = start;
				tournament.end = start.AddDays(1);
				tournament.type = tournamentTypes[day % tournamentTypes.Length];
				tournament.prizeType = prizeTypes[day % prizeTypes.Length];
				tournaments[id] = tournament;
			}
			return tournament;
		}

		/// <summary>
		/// The latest tournament the player joined and has not yet been rewarded for.
		/// </summary>
		private Tournament PlayerTournament(Player iPlayer)
		{
			return tournaments.Values.Where(t => t.entries.ContainsKey(iPlayer.id) && !t.entries[iPlayer.id].claimed)
				.OrderByDescending(t => t.start).FirstOrDefault();
		}

		private Tournament NextTournament(Player iPlayer)
		{
			Tournament today = TournamentOn(Now());
			if (today.entries.ContainsKey(iPlayer.id))
				return TournamentOn(today.end);
			return today;
		}

		private static Dictionary<string, object> TournamentFields(Tournament iTournament)
		{
			return new Dictionary<string, object> {
				{ "tournament_id", iTournament.id },
				{ "tournament_type", iTournament.type },
				{ "tournament_prize_type", iTournament.prizeType },
				{ "tournament_start", FormatTime(iTournament.start) },
				{ "tournament_end_utc", FormatTime(iTournament.end) }
			};
		}

		private void AddTournamentFields(Player iPlayer, Dictionary<string, object> iAnswer)
		{
			iAnswer["next_tournament"] = FormatTime(NextTournament(iPlayer).start);
			Tournament joined = PlayerTournament(iPlayer);
			if (joined != null)
			{
				foreach (KeyValuePair<string, object> field in TournamentFields(joined))
					iAnswer[field.Key] = field.Value;
			}
		}

		private List<TournamentEntry> Ranking(Tournament iTournament)
		{
			return iTournament.entries.Values.OrderByDescending(e => e.stage).ThenBy(e => e.joinedAt).ToList();
		}

		/// <summary>
		/// The tournament bracket of a stage: the TournamentBucketInfo row whose StartStage..EndStage holds it
		/// (TournamentModel.CalculateBucketIDFromStage).
		/// </summary>
		private int TournamentBracket(int iStage)
		{
			foreach (Dictionary<string, string> row in Table("TournamentBucketInfo"))
				if (iStage >= CellNumber(row, "StartStage") && iStage <= CellNumber(row, "EndStage"))
					return (int)CellNumber(row, "BucketID", 1);
			return 1;
		}

		/// <summary>
		/// A rank's prizes: the NewPrizeInfoDoc row of the tournament's prize type and the player's bracket whose
		/// StartRank..EndRank holds the rank, as RewardModel.ProcessRewards reads them.
		/// </summary>
		private List<object> TournamentPrizes(Player iPlayer, Tournament iTournament, TournamentEntry iEntry, int iRank, List<int> iSalvage)
		{
			List<object> rewards = new List<object>();
			Dictionary<string, string> prize = Table("NewPrizeInfoDoc").FirstOrDefault(r => Cell(r, "PrizeType") == iTournament.prizeType
				&& (int)CellNumber(r, "TournamentBracket") == iEntry.bracket && iRank >= CellNumber(r, "StartRank") && iRank <= CellNumber(r, "EndRank"));
			if (prize == null)
				return rewards;
			int diamonds = (int)CellNumber(prize, "Diamonds");
			if (diamonds > 0)
			{
				iPlayer.diamondReceivedServer += diamonds;
				rewards.Add(Reward("diamonds", diamonds));
			}
			int titanPoints = (int)CellNumber(prize, "TitanPoint");
			if (titanPoints > 0)
				rewards.Add(Reward("titan_points", titanPoints));
			int skillPoints = (int)CellNumber(prize, "SkillPoint");
			if (skillPoints > 0)
			{
				iPlayer.skillPointsReceived += skillPoints;
				rewards.Add(Reward("skill_point", skillPoints));
			}
			int salvaged = 0;
			for (int i = 0; i < (int)CellNumber(prize, "Equipment"); i++)
				rewards.Add(EquipmentReward(iPlayer, RandomEquipmentRow(0), EquipmentLevel(iPlayer.maxStage), iSalvage, ref salvaged));
			if (salvaged > 0)
				rewards.Add(Reward("equipment_salvage_diamonds", salvaged));
			// A premium weapon upgrade has no reward kind of its own in RewardModel: it goes out as a helper weapon.
			for (int i = 0; i < (int)CellNumber(prize, "Weapon") + (int)CellNumber(prize, "PremiumWeapon"); i++)
				rewards.Add(WeaponReward(iPlayer));
			for (int i = 0; i < (int)CellNumber(prize, "Pet"); i++)
				rewards.Add(RewardItem("pet", GivePet(iPlayer, RandomPet(), 1)));
			for (int i = 0; i < (int)CellNumber(prize, "Perk"); i++)
				rewards.Add(PerkReward(iPlayer, Pick(rewardPerks), 1));
			return rewards;
		}

		/// <summary>
		/// Joining a tournament is a prestige that starts the tournament run.
		/// </summary>
		private Dictionary<string, object> TournamentJoin(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Tournament tournament = TournamentOn(Now());
			if (tournament.entries.ContainsKey(player.id))
				throw new ServerError(409, "Already joined");
			Dictionary<string, object> answer = PrestigeAnswer(player, iRequest.GetInt("stage"), iRequest.GetInt("prestige_count"));
			TournamentEntry entry = new TournamentEntry();
			entry.playerId = player.id;
			entry.stage = (int)answer["start_stage"];
			entry.joinedAt = Now();
			entry.bracket = TournamentBracket(player.maxStage);
			tournament.entries[player.id] = entry;
			player.totalTournaments++;
			foreach (KeyValuePair<string, object> field in TournamentFields(tournament))
				answer[field.Key] = field.Value;
			answer["tournament_bracket"] = entry.bracket;
			return answer;
		}

		private Dictionary<string, object> TournamentSaveScore(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Tournament tournament = TournamentOn(Now());
			TournamentEntry entry;
			if (!tournament.entries.TryGetValue(player.id, out entry))
				throw new ServerError(404, "Not in the running tournament");
			entry.stage = Math.Max(entry.stage, iRequest.GetInt("stage"));
			player.maxStage = Math.Max(player.maxStage, entry.stage);
			return new Dictionary<string, object> { { "stage", entry.stage } };
		}

		private Dictionary<string, object> TournamentLeaderboard(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Tournament tournament = PlayerTournament(player);
			if (tournament == null)
				throw new ServerError(404, "Not in a tournament");
			List<TournamentEntry> ranking = Ranking(tournament);
			List<object> list = new List<object>();
			Dictionary<string, object> self = null;
			for (int i = 0; i < ranking.Count; i++)
			{
				Player p = players[ranking[i].playerId];
				Dictionary<string, object> row = new Dictionary<string, object> {
					{ "rank", i + 1 },
					{ "player_code", p.code },
					{ "name", p.displayName },
					{ "score", ranking[i].stage },
					{ "country_code", p.countryCode }
				};
				if (!string.IsNullOrEmpty(p.avatar))
					row["current_avatar"] = p.avatar;
				list.Add(row);
				if (p == player)
					self = row;
			}
			Dictionary<string, object> answer = TournamentFields(tournament);
			answer["leaderboard"] = list;
			answer["player_self"] = self;
			return answer;
		}

		private Dictionary<string, object> TournamentGetNext(Request iRequest)
		{
			Tournament next = NextTournament(GetPlayer(iRequest));
			return new Dictionary<string, object> {
				{ "next_tournament", FormatTime(next.start) },
				{ "next_tournament_end", FormatTime(next.end) },
				{ "tournament_type", next.type },
				{ "tournament_prize_type", next.prizeType }
			};
		}

		private Dictionary<string, object> TournamentClaimReward(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Tournament tournament = PlayerTournament(player);
			if (tournament == null)
				throw new ServerError(404, "No tournament to claim");
			if (Now() < tournament.end)
				throw new ServerError(406, "The tournament has not ended");
			int rank = Ranking(tournament).FindIndex(e => e.playerId == player.id) + 1;
			tournament.entries[player.id].claimed = true;
			if (player.highestTournament == 0 || rank < player.highestTournament)
				player.highestTournament = rank;
			return new Dictionary<string, object> {
				{ "rank", rank },
				{ "rewards", TournamentPrizes(player, tournament, tournament.entries[player.id], rank, SalvageList(iRequest)) }
			};
		}

		private static Dictionary<string, object> Reward(string iType, double iCount)
		{
			return new Dictionary<string, object> {
				{ "item_type", iType },
				{ "data", new Dictionary<string, object> { { "count", iCount } } }
			};
		}

		// ---------------------------------------------------------------------------
		// Announcements

		private Dictionary<string, object> AnnouncementFields(Announcement iAnnouncement)
		{
			Dictionary<string, object> answer = new Dictionary<string, object> {
				{ "AnnouncementID", iAnnouncement.id },
				{ "AnnouncementCategory", iAnnouncement.category },
				{ "Timestamp", FormatTime(iAnnouncement.timestamp) },
				{ "Title", iAnnouncement.title },
				{ "Description", iAnnouncement.description },
				{ "Image", iAnnouncement.image },
				{ "Reward", iAnnouncement.reward }
			};
			if (iAnnouncement.category == "Clan")
			{
				answer["Name"] = iAnnouncement.name;
				answer["Role"] = iAnnouncement.role;
			}
			return answer;
		}

		/// <summary>
		/// News newer than last_seen_time, and posts of the player's clan after last_seen_id.
		/// </summary>
		private Dictionary<string, object> AnnouncementsGet(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			DateTime lastSeen = ParseTime(iRequest.GetString("last_seen_time"), DateTime.MinValue);
			int lastId = iRequest.GetInt("last_seen_id");
			List<object> list = announcements.Where(a =>
				(a.category == "News" && a.timestamp > lastSeen) ||
				(a.category == "Clan" && a.clanCode == player.clanCode && a.id > lastId))
				.Select(a => (object)AnnouncementFields(a)).ToList();
			return new Dictionary<string, object> { { "announcements", list } };
		}

		private Dictionary<string, object> AnnouncementsPost(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			MyClan(player);
			if (player.role != "Leader" && player.role != "CoLeaderAdmin")
				throw new ServerError(403, "Not allowed");
			Announcement post = new Announcement();
			post.id = nextAnnouncementId++;
			post.category = "Clan";
			post.timestamp = Now();
			post.description = iRequest.GetString("description");
			post.clanCode = player.clanCode;
			post.name = player.displayName;
			post.role = player.role;
			announcements.Add(post);
			return AnnouncementFields(post);
		}

		private Dictionary<string, object> AnnouncementsCollect(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			int id = iRequest.GetInt("announcement_id");
			Announcement news = announcements.FirstOrDefault(a => a.id == id && a.category == "News");
			if (news == null)
				throw new ServerError(404, "Announcement not found");
			if (player.collectedAnnouncements.Contains(id))
				throw new ServerError(406, "Already collected");
			player.collectedAnnouncements.Add(id);
			List<object> rewards = new List<object>();
			int index = news.reward.IndexOf(':');
			double amount;
			if (index > 0 && double.TryParse(news.reward.Substring(index + 1), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out amount))
			{
				string type = news.reward.Substring(0, index);
				rewards.Add(Reward(type, amount));
				// The balances the server keeps count what it hands out.
				if (type == "diamonds")
					player.diamondReceivedServer += (int)amount;
				else if (type == "relics")
					player.relics += amount;
				else if (type == "skill_point")
					player.skillPointsReceived += (int)amount;
			}
			return new Dictionary<string, object> { { "rewards", rewards } };
		}

		// ---------------------------------------------------------------------------
		// Global event: the server runs one event; each task counts once a day per player.

		private Dictionary<string, object> EventCounts(Player iPlayer)
		{
			int mine;
			globalEvent.playerCounts.TryGetValue(iPlayer.id, out mine);
			return new Dictionary<string, object> {
				{ "global_count", globalEvent.globalCount },
				{ "player_count", mine },
				{ "task_expiration_time", FormatTime(Now().Date.AddDays(1)) }
			};
		}

		private Dictionary<string, object> EventCurrent(Request iRequest)
		{
			return EventCounts(GetPlayer(iRequest));
		}

		private Dictionary<string, object> EventContribute(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			string task = iRequest.GetString("task");
			if (task.Length == 0)
				throw new ServerError(400, "No task");
			string key = player.id + "/" + task;
			DateTime last;
			if (globalEvent.lastTaskContribution.TryGetValue(key, out last) && last >= Now().Date)
				throw new ServerError(406, "Task already collected today");
			globalEvent.lastTaskContribution[key] = Now();
			int mine;
			globalEvent.playerCounts.TryGetValue(player.id, out mine);
			globalEvent.playerCounts[player.id] = mine + 1;
			globalEvent.globalCount++;
			// the task's reward (GlobalEventTasksInfo), which the game adds as diamonds given by the server
			Dictionary<string, string> taskRow = FindRow("GlobalEventTasksInfo", "TaskName", task);
			if (Cell(taskRow, "RewardType") == "diamonds")
				player.diamondReceivedServer += (int)CellNumber(taskRow, "RewardAmount");
			Dictionary<string, object> answer = EventCounts(player);
			AddDiamondFields(player, answer);
			// the player's diamonds with the reward, which the game checks against its own before it adds the reward
			answer["diamonds_received"] = Diamonds(player);
			return answer;
		}

		private Dictionary<string, object> EventResults(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Dictionary<string, object> answer = EventCounts(player);
			answer["event"] = iRequest.GetString("event");
			return answer;
		}

		/// <summary>
		/// The end-of-event claim of a player who took part. The event's prizes are in the game's own tables, which
		/// this server does not hold, so the claim is recorded and carries no reward items.
		/// </summary>
		private Dictionary<string, object> EventClaimReward(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			if (!globalEvent.playerCounts.ContainsKey(player.id))
				throw new ServerError(404, "Did not take part");
			if (!globalEvent.claimed.Add(player.id))
				throw new ServerError(406, "Already claimed");
			return new Dictionary<string, object> { { "rewards", new List<object>() } };
		}
	}
}
