// Stand-in for the game's server: time, info files, players, accounts, saves, prestige, crash reports, push tokens, purchases.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	public partial class Server
	{
		private Dictionary<string, Player> players = new Dictionary<string, Player>();
		private List<string> crashReports = new List<string>();
		private Dictionary<string, string> infoFiles = new Dictionary<string, string>();

		// Relics for a prestige at a stage: the same rule and values as ServerVarsModel's defaults.
		private const double relicFromStageBaseline = 75;
		private const double relicFromStageDivider = 14;
		private const double relicFromStagePower = 1.75;
		private const double relicFromStageMult = 1;
		// An email account's reward, as the account create panel offers it (AccountCreatePanelScript).
		private const int emailAccountDiamonds = 50;

		private void AddPlayerRoutes()
		{
			routes["/server_time"] = ServerTime;
			routes["/server_time_delayed"] = ServerTime;
			routes["/info_files"] = InfoFiles;
			routes["/player/register"] = Register;
			routes["/player/sync"] = Sync;
			routes["/player/change_avatar"] = ChangeAvatar;
			routes["/player/change_name"] = ChangeName;
			routes["/player/profile"] = Profile;
			routes["/player/report_cheater"] = ReportCheater;
			routes["/player/download_progress"] = DownloadProgress;
			routes["/report/upload_save"] = UploadSave;
			routes["/report/crash"] = ReportCrash;
			routes["/prestige/prestige"] = Prestige;
			routes["/account/create"] = CreateAccount;
			routes["/account/login"] = Login;
			routes["/account/reset"] = ResetAccount;
			routes["/account/link_facebook"] = LinkFacebook;
			routes["/account/change_password"] = ChangePassword;
			routes["/account/import_stats"] = ImportStats;
			routes["/account/import"] = ImportAccount;
			routes["/purchase/validate"] = ValidatePurchase;
			routes["/shop/check_holiday_bundle"] = CheckHolidayBundle;
			routes["/shop/record_holiday_bundle_email"] = RecordHolidayBundleEmail;
			routes["/notifications/set_device"] = SetDevice;
		}

		// ---------------------------------------------------------------------------
		// Helpers

		private static string NewToken(int iLength)
		{
			const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
			byte[] bytes = RandomNumberGenerator.GetBytes(iLength);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < iLength; i++)
				sb.Append(chars[bytes[i] % chars.Length]);
			return sb.ToString();
		}

		private string NewPlayerCode()
		{
			string code;
			do
			{
				code = NewToken(8).ToUpperInvariant();
			} while (players.Values.Any(p => p.code == code));
			return code;
		}

		private Player NewPlayer(string iId, string iAdId)
		{
			Player player = new Player();
			player.id = string.IsNullOrEmpty(iId) ? Guid.NewGuid().ToString("N") : iId;
			player.adId = iAdId;
			player.authToken = NewToken(32);
			player.code = NewPlayerCode();
			player.createdAt = Now();
			player.lastUsed = player.createdAt;
			// The real server finds the country from the address; on loopback the machine's own region stands for it where
			// the game's texts name it (COUNTRY_NAME_<code>), else the first country they name.
			List<string> named = Table("LocalizationInfo").Select(r => Cell(r, "StringID")).Where(id => id.StartsWith("COUNTRY_NAME_"))
				.Select(id => id.Substring("COUNTRY_NAME_".Length)).ToList();
			string region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
			player.countryCode = named.Contains(region) ? region : named.FirstOrDefault() ?? string.Empty;
			// every player owns the first pet from the start (PetModel gives it "for sure")
			player.petLevels["Pet1"] = 1;
			players[player.id] = player;
			return player;
		}

		/// <summary>
		/// The player who sends the request, found by player_id. A player_id this server never saw (its memory starts
		/// empty in a new data folder) gets a new record under that id, with what the server learns from then on.
		/// </summary>
		/// <summary>
		/// A player as the server keeps it (push token, language...), or null.
		/// </summary>
		public Player FindPlayer(string iId)
		{
			lock (stateLock)
			{
				Player player;
				players.TryGetValue(iId ?? string.Empty, out player);
				return player;
			}
		}

		private Player GetPlayer(Request iRequest)
		{
			string id = iRequest.GetString("player_id");
			Player player;
			if (string.IsNullOrEmpty(id))
			{
				string adId = iRequest.GetString("ad_id");
				player = players.Values.LastOrDefault(p => p.adId == adId && !string.IsNullOrEmpty(adId));
				if (player == null)
					throw new ServerError(404, "Unknown player");
			}
			else if (!players.TryGetValue(id, out player))
			{
				player = NewPlayer(id, iRequest.GetString("ad_id"));
				player.adopted = true;
				player.authToken = string.IsNullOrEmpty(iRequest.token) ? player.authToken : iRequest.token;
			}
			else if (!string.IsNullOrEmpty(iRequest.token) && iRequest.token != player.authToken)
			{
				throw new ServerError(401, "Invalid token");
			}
			// the game's diamond spends carry its local counts: the server keeps the last ones
			if (iRequest.Has("diamond_received_local"))
			{
				player.diamondReceivedLocal = iRequest.GetInt("diamond_received_local");
				player.diamondReceivedAchievement = iRequest.GetInt("diamond_received_achievement");
				player.diamondSpentLocal = iRequest.GetInt("diamond_spent_local");
			}
			player.lastUsed = Now();
			return player;
		}

		private Player FindPlayerByCode(string iCode)
		{
			Player player = players.Values.FirstOrDefault(p => p.code == iCode);
			if (player == null)
				throw new ServerError(404, "Player not found");
			return player;
		}

		private static string HashPassword(string iPassword)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(iPassword ?? string.Empty)));
		}

		private static string FacebookId(string iToken)
		{
			return "fb" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(iToken ?? string.Empty))).Substring(0, 15).ToLowerInvariant();
		}

		private Dictionary<string, object> PlayerFields(Player iPlayer)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["player_id"] = iPlayer.id;
			answer["auth_token"] = iPlayer.authToken;
			answer["player_code"] = iPlayer.code;
			if (!iPlayer.adopted)
				answer["created_at"] = FormatTime(iPlayer.createdAt);
			answer["country_code"] = iPlayer.countryCode;
			answer["display_name"] = iPlayer.displayName;
			answer["is_developer"] = iPlayer.isDeveloper;
			if (!string.IsNullOrEmpty(iPlayer.email))
				answer["email"] = iPlayer.email;
			if (!string.IsNullOrEmpty(iPlayer.facebookId))
				answer["facebook_id"] = iPlayer.facebookId;
			return answer;
		}

		/// <summary>
		/// What the server knows of a player's progress: sent on sync and with a downloaded save.
		/// </summary>
		private Dictionary<string, object> ProgressFields(Player iPlayer)
		{
			Dictionary<string, object> answer = PlayerFields(iPlayer);
			answer["prestige_count"] = iPlayer.prestigeCount;
			answer["max_prestige_stage"] = iPlayer.maxPrestigeStage;
			answer["clan_code"] = iPlayer.clanCode ?? string.Empty;
			answer["chest_tokens"] = iPlayer.chestTokens;
			AddDiamondFields(iPlayer, answer);
			AddTournamentFields(iPlayer, answer);
			return answer;
		}

		// ---------------------------------------------------------------------------
		// Time and info files

		private Dictionary<string, object> ServerTime(Request iRequest)
		{
			return new Dictionary<string, object> { { "server_time", FormatTime(Now()) } };
		}

		/// <summary>
		/// Versions of the info files the server holds newer than the game's own: those offered, each with the
		/// MD5 of its text and the address it is downloaded from.
		/// </summary>
		private Dictionary<string, object> InfoFiles(Request iRequest)
		{
			Dictionary<string, object> answer = new Dictionary<string, object>();
			foreach (KeyValuePair<string, string> file in infoFiles)
			{
				answer[file.Key] = new Dictionary<string, object> {
					{ "hash", Md5(file.Value) },
					{ "url", Url + "/info_files/" + file.Key }
				};
			}
			return answer;
		}

		/// <summary>
		/// Offers a newer copy of an info file (its whole tab-separated text), as an update of the game data.
		/// </summary>
		public void OfferInfoFile(string iName, string iText)
		{
			lock (stateLock)
			{
				infoFiles[iName] = iText;
			}
		}

		private static string Md5(string iText)
		{
			using (MD5 md5 = MD5.Create())
				return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(iText)).Select(b => b.ToString("x2")));
		}

		// ---------------------------------------------------------------------------
		// Player

		private Dictionary<string, object> Register(Request iRequest)
		{
			Player player = NewPlayer(null, iRequest.GetString("ad_id"));
			player.isDeveloper = iRequest.GetBool("is_developer");
			return PlayerFields(player);
		}

		private Dictionary<string, object> Sync(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Dictionary<string, object> attributes = ParseJsonString(iRequest.GetString("attributes")) as Dictionary<string, object>;
			object dev;
			if (attributes != null && attributes.TryGetValue("is_developer", out dev))
				player.isDeveloper = Convert.ToString(dev, CultureInfo.InvariantCulture) == "1" || dev is bool && (bool)dev;
			return ProgressFields(player);
		}

		private Dictionary<string, object> ChangeAvatar(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			player.avatar = iRequest.GetString("avatar");
			return new Dictionary<string, object> { { "current_avatar", player.avatar } };
		}

		private Dictionary<string, object> ChangeName(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			string name = iRequest.GetString("display_name").Trim();
			if (name.Length == 0)
				throw new ServerError(400, "Empty name");
			player.displayName = name;
			return new Dictionary<string, object> { { "display_name", player.displayName } };
		}

		private Dictionary<string, object> Profile(Request iRequest)
		{
			return MemberFields(GetPlayer(iRequest));
		}

		private Dictionary<string, object> ReportCheater(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			string cheater = iRequest.GetString("cheater_id");
			FindPlayerByCode(cheater);
			player.reportedCheaters.Add(cheater);
			return new Dictionary<string, object>();
		}

		// ---------------------------------------------------------------------------
		// Saves and prestige

		private Dictionary<string, object> DownloadProgress(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			if (player.saveString == null)
				throw new ServerError(404, "No save on the server");
			return SaveFields(player);
		}

		private Dictionary<string, object> SaveFields(Player iPlayer)
		{
			Dictionary<string, object> answer = ProgressFields(iPlayer);
			answer["save_string"] = iPlayer.saveString ?? string.Empty;
			return answer;
		}

		private Dictionary<string, object> UploadSave(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			player.uploadedSaveDescription = iRequest.GetString("description");
			player.uploadedSave = iRequest.GetString("all_save");
			return new Dictionary<string, object>();
		}

		private Dictionary<string, object> ReportCrash(Request iRequest)
		{
			crashReports.Add(iRequest.GetString("ad_id") + ": " + iRequest.GetString("traceback"));
			return new Dictionary<string, object>();
		}

		private double RelicsForStage(int iStage)
		{
			if (iStage <= relicFromStageBaseline)
				return 0;
			return Math.Floor(relicFromStageMult * Math.Pow((iStage - relicFromStageBaseline) / relicFromStageDivider, relicFromStagePower));
		}

		/// <summary>
		/// A prestige: counts it, keeps the save the game sent, and answers the relics earned and the stage to start from.
		/// </summary>
		private Dictionary<string, object> PrestigeAnswer(Player iPlayer, int iStage, int iPrestigeCount)
		{
			double relics = RelicsForStage(iStage);
			iPlayer.relics += relics;
			iPlayer.skillPointsReceived += SkillPointsFromPrestige(iPlayer, iStage);
			iPlayer.prestigeCount = Math.Max(iPlayer.prestigeCount, iPrestigeCount) + 1;
			iPlayer.maxStage = Math.Max(iPlayer.maxStage, iStage);
			iPlayer.maxPrestigeStage = Math.Max(iPlayer.maxPrestigeStage, iStage);
			return new Dictionary<string, object> {
				{ "start_stage", 1 },
				{ "relics_received_prestige", relics },
				{ "prestige_count", iPlayer.prestigeCount },
				{ "max_prestige_stage", iPlayer.maxPrestigeStage }
			};
		}

		/// <summary>
		/// Skill points for a prestige at a stage: the rule of the game's PrestigeModel.GetSkillPointsFromPrestige
		/// (one at skillPointsPrestigeMin, then one every skillPointsPrestigeDelta stages above the best prestige stage).
		/// </summary>
		private int SkillPointsFromPrestige(Player iPlayer, int iStage)
		{
			int min = (int)Var("skillPointsPrestigeMin", 50);
			int delta = (int)Var("skillPointsPrestigeDelta", 50);
			int maxStage = Math.Max(iPlayer.maxStage, iStage);
			if (maxStage < min)
				return 0;
			if (iPlayer.maxPrestigeStage < min)
				return (maxStage - min) / delta + 1;
			return Math.Max(0, (maxStage - iPlayer.maxPrestigeStage + ((iPlayer.maxPrestigeStage - min) % delta)) / delta);
		}

		private Dictionary<string, object> Prestige(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			player.saveString = iRequest.GetString("save_string");
			return PrestigeAnswer(player, iRequest.GetInt("stage"), iRequest.GetInt("prestige_count"));
		}

		// ---------------------------------------------------------------------------
		// Accounts

		private Player FindAccount(Request iRequest)
		{
			Player account;
			if (iRequest.Has("facebook_token"))
			{
				string fbId = FacebookId(iRequest.GetString("facebook_token"));
				account = players.Values.FirstOrDefault(p => p.facebookId == fbId);
				if (account == null)
					throw new ServerError(404, "No account for this Facebook user");
				return account;
			}
			string email = iRequest.GetString("email").Trim().ToLowerInvariant();
			account = players.Values.FirstOrDefault(p => p.email == email);
			if (account == null)
				throw new ServerError(404, "No account for this email");
			if (account.password != HashPassword(iRequest.GetString("password")))
				throw new ServerError(403, "Wrong password");
			return account;
		}

		private Dictionary<string, object> CreateAccount(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			if (iRequest.Has("email"))
			{
				string email = iRequest.GetString("email").Trim().ToLowerInvariant();
				if (email.Length == 0 || !email.Contains("@"))
					throw new ServerError(400, "Invalid email");
				if (players.Values.Any(p => p != player && p.email == email))
					throw new ServerError(409, "Email already used");
				player.email = email;
				player.password = HashPassword(iRequest.GetString("password"));
				player.language = iRequest.GetString("language");
				// the account counts as verified at once (the next sync answers its email): its reward, once per player
				if (!player.emailAccountRewarded)
				{
					player.emailAccountRewarded = true;
					player.diamondReceivedServer += emailAccountDiamonds;
				}
				return new Dictionary<string, object> { { "email", player.email } };
			}
			string fbId = FacebookId(iRequest.GetString("facebook_token"));
			if (players.Values.Any(p => p != player && p.facebookId == fbId))
				throw new ServerError(409, "Facebook user already linked");
			player.facebookId = fbId;
			return new Dictionary<string, object> { { "facebook_id", player.facebookId } };
		}

		private Dictionary<string, object> LinkFacebook(Request iRequest)
		{
			return CreateAccount(iRequest);
		}

		private Dictionary<string, object> Login(Request iRequest)
		{
			string id = iRequest.GetString("player_id");
			Player player;
			if (!players.TryGetValue(id, out player))
				throw new ServerError(404, "Unknown player");
			if (iRequest.Has("facebook_token"))
			{
				if (player.facebookId != FacebookId(iRequest.GetString("facebook_token")))
					throw new ServerError(403, "Wrong Facebook user");
			}
			else if (player.password == null || player.password != HashPassword(iRequest.GetString("password")))
			{
				throw new ServerError(403, "Wrong password");
			}
			player.authToken = NewToken(32);
			return PlayerFields(player);
		}

		private Dictionary<string, object> ResetAccount(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			player.email = null;
			player.password = null;
			player.facebookId = null;
			return new Dictionary<string, object>();
		}

		private Dictionary<string, object> ChangePassword(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			if (string.IsNullOrEmpty(player.email))
				throw new ServerError(403, "No account");
			player.password = HashPassword(iRequest.GetString("password"));
			player.authToken = NewToken(32);
			return new Dictionary<string, object> { { "auth_token", player.authToken } };
		}

		private Dictionary<string, object> ImportStats(Request iRequest)
		{
			Player account = FindAccount(iRequest);
			Dictionary<string, object> answer = MemberFields(account);
			answer["prestige_count"] = account.prestigeCount;
			answer["display_name"] = account.displayName;
			return answer;
		}

		/// <summary>
		/// The device takes over the account: it gets the account's ids and token and its save.
		/// </summary>
		private Dictionary<string, object> ImportAccount(Request iRequest)
		{
			Player account = FindAccount(iRequest);
			account.adId = iRequest.GetString("ad_id");
			return SaveFields(account);
		}

		// ---------------------------------------------------------------------------
		// Purchases and push notifications

		/// <summary>
		/// The stand-in takes no payment: no purchase is ever valid.
		/// </summary>
		private Dictionary<string, object> ValidatePurchase(Request iRequest)
		{
			throw new ServerError(406, "Purchase not valid");
		}

		/// <summary>
		/// The holiday bundle's email is asked for after a bundle purchase; with no valid purchase there is none.
		/// </summary>
		private Dictionary<string, object> CheckHolidayBundle(Request iRequest)
		{
			GetPlayer(iRequest);
			throw new ServerError(409, "No holiday bundle purchase");
		}

		private Dictionary<string, object> RecordHolidayBundleEmail(Request iRequest)
		{
			GetPlayer(iRequest);
			throw new ServerError(409, "No holiday bundle purchase");
		}

		private Dictionary<string, object> SetDevice(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			player.deviceToken = iRequest.GetString("device_token");
			player.devicePlatform = iRequest.GetString("device_platform");
			player.deviceLanguage = iRequest.GetString("current_language");
			return new Dictionary<string, object>();
		}
	}
}
