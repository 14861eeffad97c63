// Stand-in for the game's server: the records it keeps (players and their inventories, clans, messages, tournaments,
// announcements), and what of them it remembers from one run to the next.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public class Player
	{
		public string id;
		public string adId;
		public string authToken;
		public string code;
		public string displayName = string.Empty;
		public string avatar = string.Empty;
		public string countryCode = string.Empty;
		public DateTime createdAt;
		// A player this server's memory did not hold: registered before it started.
		public bool adopted;
		public DateTime lastUsed;
		public bool isDeveloper;

		// Known only once the player prestiged (or joined a tournament) on this server.
		public int prestigeCount;
		public int maxStage;
		public int maxPrestigeStage;
		public string saveString;
		public string uploadedSave;
		public string uploadedSaveDescription;

		public string email;
		public string password;
		public string language;
		public string facebookId;
		public bool emailAccountRewarded;

		public string clanCode;
		public string role;
		public List<object> equipmentSlots = new List<object>();
		public int cratesShared;
		public int totalClanQuests;
		public int weeklyDungeonCount;
		public DateTime lastDungeonContribution = DateTime.MinValue;

		public int totalTournaments;
		public int highestTournament;

		public string deviceToken;
		public string devicePlatform;
		public string deviceLanguage;
		public HashSet<string> reportedCheaters = new HashSet<string>();
		public HashSet<int> collectedAnnouncements = new HashSet<int>();

		// Balances the server hands out and checks: relics, diamonds, skill points, perks, chest tokens.
		public double relics;
		public int diamondReceivedServer;
		public int diamondSpentServer;
		public int diamondReceivedFairy;
		// The game's own diamond counts (received locally and from achievements, spent locally), as it sent them last.
		public int diamondReceivedLocal;
		public int diamondReceivedAchievement;
		public int diamondSpentLocal;
		public int skillPointsReceived;
		public int skillPointsSpent;
		public int skillPointsStageCollected;
		public Dictionary<string, int> perksReceived = new Dictionary<string, int>();
		public int clanMakeItRainSpent;
		public int chestTokens;

		// Inventories: artifacts, pets, equipment by backpack slot, looks, skill tree, helper weapons.
		public Dictionary<string, OwnedArtifact> artifacts = new Dictionary<string, OwnedArtifact>();
		public Dictionary<string, int> petLevels = new Dictionary<string, int>();
		public DateTime petLastCollect = DateTime.MinValue;
		public SortedDictionary<int, OwnedEquipment> equipment = new SortedDictionary<int, OwnedEquipment>();
		public HashSet<string> equipmentLooks = new HashSet<string>();
		public int maxEquipmentStage;
		public int totalEquipmentCollected;
		public Dictionary<string, int> skillLevels = new Dictionary<string, int>();
		public Dictionary<string, int> helperWeapons = new Dictionary<string, int>();

		// Daily reward, daily achievement, fat fairy and the shop of the day.
		public int dailyRewardDay;
		public DateTime dailyRewardLastCollect = DateTime.MinValue;
		public DateTime dailyAchievementLastCollect = DateTime.MinValue;
		public DateTime fatFairyLastReward = DateTime.MinValue;
		public List<ShopSlot> shop = new List<ShopSlot>();
		public string[] shopChestIds = new string[3];
		public DateTime shopExpire = DateTime.MinValue;
	}

	public class OwnedArtifact
	{
		public string id;
		public int level;
		public double relicsSpent;
	}

	public class OwnedEquipment
	{
		public int slot;
		public string equipmentId;
		public int level;
		public string lookId;
	}

	public class ShopSlot
	{
		public string itemType;
		public string item;
		public double level;
		public int cost;
		public int countLeft;
	}

	public class ClanMessage
	{
		public long id;
		public string type;
		public string message;
		public string playerFrom;
		public string name;
		public string role;
		public string avatar;
		public DateTime timestamp;
	}

	public class Clan
	{
		public string code;
		public string name;
		public string description;
		public int minStage;
		public string countryCode = string.Empty;
		public bool isPrivate;
		public string password = string.Empty;
		public long icon;
		public int level = 1;
		public DateTime createdAt;
		public List<string> members = new List<string>();
		public List<ClanMessage> messages = new List<ClanMessage>();

		// The clan dungeon (the clan ship's boss): its hit points for the current level and who hit it.
		public int dungeonGoal;
		public int dungeonHP;
		public DateTime dungeonStart;
		public DateTime dungeonEnd;
		public Dictionary<string, int> contributions = new Dictionary<string, int>();
	}

	public class TournamentEntry
	{
		public string playerId;
		public int stage;
		public int bracket = 1;
		public DateTime joinedAt;
		public bool claimed;
	}

	public class Tournament
	{
		public string id;
		public string type;
		public string prizeType;
		public DateTime start;
		public DateTime end;
		public Dictionary<string, TournamentEntry> entries = new Dictionary<string, TournamentEntry>();
	}

	public class Announcement
	{
		public int id;
		public string category;
		public DateTime timestamp;
		public string title = string.Empty;
		public string description = string.Empty;
		public string image = string.Empty;
		public string reward = string.Empty;
		public string clanCode;
		public string name;
		public string role;
	}

	public class GlobalEvent
	{
		public Dictionary<string, int> playerCounts = new Dictionary<string, int>();
		public Dictionary<string, DateTime> lastTaskContribution = new Dictionary<string, DateTime>();
		public HashSet<string> claimed = new HashSet<string>();
		public int globalCount;
	}

	// All the server keeps, written to GameServer.json in the game's data folder and read at its next start.
	public class SavedState
	{
		public Dictionary<string, Player> players;
		public List<string> crashReports;
		public Dictionary<string, string> infoFiles;
		public Dictionary<string, Clan> clans;
		public long nextMessageId;
		public Dictionary<string, Tournament> tournaments;
		public List<Announcement> announcements;
		public GlobalEvent globalEvent;
		public int nextAnnouncementId;
		public TimeSpan clockShift;
	}
}
