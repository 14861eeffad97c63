// Stand-in for the game's server: the shop of the day, chests, the daily reward, the daily achievement and the fairies'
// rewards. Rewards go out as RewardModel.ProcessRewards reads them: a "rewards" list of {item_type, data}.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		// Prices of the shop's single items, which the game's tables do not carry (only the chests' are in ShopDisplayInfo).
		private const int shopEquipmentCostPerRarity = 100;
		private const int shopPetCost = 200;
		private const int shopRelicsCost = 150;
		private const int shopSkillPointCost = 300;
		private const int dailyAchievementDiamonds = 10;
		// The most diamonds the fairies' videos give a player (diamond_max_fairy), which the game's tables do not carry.
		private const int fairyDiamondsMax = 50;

		// Perks by the names of RewardModel.ConvertServerToPerkID, and those a fat fairy brings (FairyController).
		private static readonly string[] rewardPerks = { "make_it_rain", "doom", "mana_potion", "power_of_swipe", "double_damage" };
		private static readonly string[] fatFairyPerks = { "doom", "make_it_rain_clan", "make_it_rain", "power_of_swipe", "double_damage" };
		private static readonly string[] shopItemTypes = { "equipment", "pet", "relics", "skill_point" };

		private void AddRewardRoutes()
		{
			routes["/shop/list"] = ShopList;
			routes["/shop/purchase"] = ShopPurchase;
			routes["/shop/purchase_egg"] = ShopPurchaseEgg;
			routes["/rewards/collect"] = RewardsCollect;
			routes["/rewards/collect_chest"] = RewardsCollectChest;
			routes["/rewards/daily_achievement"] = RewardsDailyAchievement;
			routes["/fairy/fat_fairy_reward"] = FatFairyReward;
			routes["/fairy/add_diamond_received"] = FairyAddDiamondReceived;
		}

		// ---------------------------------------------------------------------------
		// Reward items

		private static Dictionary<string, object> RewardItem(string iType, Dictionary<string, object> iData)
		{
			return new Dictionary<string, object> { { "item_type", iType }, { "data", iData } };
		}

		private Dictionary<string, object> EquipmentReward(Player iPlayer, Dictionary<string, string> iRow, int iLevel, List<int> iSalvage, ref int ioDiamonds)
		{
			OwnedEquipment piece = AddEquipment(iPlayer, iRow, iLevel, iSalvage, new List<int>(), ref ioDiamonds);
			return RewardItem("equipment", new Dictionary<string, object> { { "id", piece.equipmentId }, { "slot", piece.slot }, { "level", piece.level } });
		}

		private Dictionary<string, object> PerkReward(Player iPlayer, string iPerk, int iCount)
		{
			int received;
			iPlayer.perksReceived.TryGetValue(iPerk, out received);
			iPlayer.perksReceived[iPerk] = received + iCount;
			return RewardItem("perk", new Dictionary<string, object> { { "perk_type", iPerk }, { "count", iCount } });
		}

		private Dictionary<string, object> WeaponReward(Player iPlayer)
		{
			string helper = RandomHelper();
			int level;
			iPlayer.helperWeapons.TryGetValue(helper, out level);
			iPlayer.helperWeapons[helper] = level + 1;
			return RewardItem("weapon", new Dictionary<string, object> { { "id", helper } });
		}

		private static Dictionary<string, object> ChestTokenReward(Player iPlayer, int iChange)
		{
			int old = iPlayer.chestTokens;
			iPlayer.chestTokens += iChange;
			return RewardItem("chest_tokens", new Dictionary<string, object> { { "old_value", old }, { "new_value", iPlayer.chestTokens } });
		}

		/// <summary>
		/// A chest's contents by its ShopDisplayInfo row: legendary and rare equipment, skill points, pets of level 5 and 1,
		/// helper weapons, and as much equipment of any rarity as makes up totalItems.
		/// </summary>
		private List<object> ChestRewards(Player iPlayer, Dictionary<string, string> iChest, List<int> iSalvage)
		{
			List<object> rewards = new List<object>();
			int level = EquipmentLevel(iPlayer.maxStage);
			int diamonds = 0;
			int legendary = (int)CellNumber(iChest, "equipmentLegendary");
			int rare = (int)CellNumber(iChest, "equipmentRare");
			int skillPoints = (int)CellNumber(iChest, "skillPoints");
			int pets5 = (int)CellNumber(iChest, "petsLvl5");
			int pets1 = (int)CellNumber(iChest, "petsLvl1");
			int weapons = (int)CellNumber(iChest, "weapons");
			int extra = Math.Max(0, (int)CellNumber(iChest, "totalItems") - legendary - rare - skillPoints - pets5 - pets1 - weapons);
			for (int i = 0; i < legendary; i++)
				rewards.Add(EquipmentReward(iPlayer, RandomEquipmentRow(3), level, iSalvage, ref diamonds));
			for (int i = 0; i < rare; i++)
				rewards.Add(EquipmentReward(iPlayer, RandomEquipmentRow(2), level, iSalvage, ref diamonds));
			for (int i = 0; i < extra; i++)
				rewards.Add(EquipmentReward(iPlayer, RandomEquipmentRow(0), level, iSalvage, ref diamonds));
			if (skillPoints > 0)
			{
				iPlayer.skillPointsReceived += skillPoints;
				rewards.Add(RewardItem("skill_point", new Dictionary<string, object> { { "count", skillPoints } }));
			}
			for (int i = 0; i < pets5; i++)
				rewards.Add(RewardItem("pet", GivePet(iPlayer, RandomPet(), 5)));
			for (int i = 0; i < pets1; i++)
				rewards.Add(RewardItem("pet", GivePet(iPlayer, RandomPet(), 1)));
			for (int i = 0; i < weapons; i++)
				rewards.Add(WeaponReward(iPlayer));
			if (diamonds > 0)
				rewards.Add(RewardItem("equipment_salvage_diamonds", new Dictionary<string, object> { { "count", diamonds } }));
			return rewards;
		}

		// ---------------------------------------------------------------------------
		// Shop: six offers a day (until the player's local midnight): the three chests of the day (one ShopDisplayInfo row
		// of each chestType), then three single items; each can be bought once.

		private void RefreshShop(Player iPlayer, int iOffsetMinutes)
		{
			DateTime now = Now();
			if (now < iPlayer.shopExpire && iPlayer.shop.Count > 0)
				return;
			iPlayer.shopExpire = now.AddMinutes(iOffsetMinutes).Date.AddDays(1).AddMinutes(-iOffsetMinutes);
			iPlayer.shop.Clear();
			for (int type = 0; type < 3; type++)
			{
				List<Dictionary<string, string>> chests = Table("ShopDisplayInfo").Where(r => (int)CellNumber(r, "chestType", -1) == type).ToList();
				Dictionary<string, string> chest = chests.Count > 0 ? Pick(chests) : null;
				iPlayer.shopChestIds[type] = Cell(chest, "chestID");
				string crate = "crate" + (type + 1);
				iPlayer.shop.Add(new ShopSlot { itemType = crate, item = crate, cost = (int)CellNumber(chest, "cost"), countLeft = chest != null ? 1 : 0 });
			}
			foreach (string kind in shopItemTypes.OrderBy(k => random.Next()).Take(3))
			{
				ShopSlot slot = new ShopSlot { itemType = kind, countLeft = 1 };
				if (kind == "equipment")
				{
					Dictionary<string, string> row = RandomEquipmentRow(0);
					slot.item = Cell(row, "EquipmentID");
					slot.level = EquipmentLevel(iPlayer.maxStage);
					slot.cost = shopEquipmentCostPerRarity * (int)CellNumber(row, "Rarity", 1);
				}
				else if (kind == "pet")
				{
					slot.item = RandomPet();
					slot.level = 1;
					slot.cost = shopPetCost;
				}
				else if (kind == "relics")
				{
					slot.item = "relics";
					slot.level = Math.Max(10, RelicsForStage(iPlayer.maxStage));
					slot.cost = shopRelicsCost;
				}
				else
				{
					slot.item = "skill_point";
					slot.level = 1;
					slot.cost = shopSkillPointCost;
				}
				iPlayer.shop.Add(slot);
			}
		}

		private Dictionary<string, object> ShopFields(Player iPlayer)
		{
			Dictionary<string, object> list = new Dictionary<string, object>();
			for (int i = 0; i < 3; i++)
				list["chest_id_" + (i + 1)] = iPlayer.shopChestIds[i];
			for (int i = 0; i < iPlayer.shop.Count; i++)
			{
				list["item:" + i] = iPlayer.shop[i].item;
				list["item_type:" + i] = iPlayer.shop[i].itemType;
				list["item_level:" + i] = iPlayer.shop[i].level;
				list["shop_cost:" + i] = iPlayer.shop[i].cost;
				list["shop_count_left:" + i] = iPlayer.shop[i].countLeft;
			}
			list["shop_expire_time"] = FormatTime(iPlayer.shopExpire);
			return list;
		}

		private Dictionary<string, object> ShopList(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			RefreshShop(player, iRequest.GetInt("time_offset_minutes"));
			return new Dictionary<string, object> { { "list", ShopFields(player) } };
		}

		private Dictionary<string, object> ShopPurchase(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			string shopId = iRequest.GetString("shop_id");
			ShopSlot slot = Now() < player.shopExpire ? player.shop.FirstOrDefault(s => s.item == shopId) : null;
			if (slot == null)
				throw new ServerError(404, "Not in today's shop: " + shopId);
			if (slot.countLeft <= 0)
				throw new ServerError(406, "Sold out");
			SpendDiamonds(player, slot.cost);
			slot.countLeft--;
			List<int> salvage = SalvageList(iRequest);
			List<object> rewards = new List<object>();
			if (slot.itemType.StartsWith("crate"))
			{
				int type = slot.itemType[slot.itemType.Length - 1] - '1';
				rewards = ChestRewards(player, FindRow("ShopDisplayInfo", "chestID", player.shopChestIds[type]), salvage);
			}
			else if (slot.itemType == "equipment")
			{
				int diamonds = 0;
				rewards.Add(EquipmentReward(player, FindRow("EquipmentInfo", "EquipmentID", slot.item), (int)slot.level, salvage, ref diamonds));
				if (diamonds > 0)
					rewards.Add(RewardItem("equipment_salvage_diamonds", new Dictionary<string, object> { { "count", diamonds } }));
			}
			else if (slot.itemType == "pet")
			{
				rewards.Add(RewardItem("pet", GivePet(player, slot.item, (int)slot.level)));
			}
			else if (slot.itemType == "relics")
			{
				player.relics += slot.level;
				rewards.Add(RewardItem("relics", new Dictionary<string, object> { { "count", slot.level } }));
			}
			else
			{
				player.skillPointsReceived += (int)slot.level;
				rewards.Add(RewardItem("skill_point", new Dictionary<string, object> { { "count", (int)slot.level } }));
			}
			Dictionary<string, object> answer = new Dictionary<string, object> {
				{ "did_purchase", true },
				{ "rewards", rewards },
				{ "list", ShopFields(player) }
			};
			AddDiamondFields(player, answer);
			return answer;
		}

		/// <summary>
		/// The golden egg: a random pet one level up for goldenEggDiamondCost diamonds.
		/// </summary>
		private Dictionary<string, object> ShopPurchaseEgg(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			int cost = (int)Var("goldenEggDiamondCost", 500);
			SpendDiamonds(player, cost);
			Dictionary<string, object> answer = new Dictionary<string, object> {
				{ "did_purchase", true },
				{ "rewards", new List<object> { RewardItem("pet", GivePet(player, RandomPet(), 1)) } }
			};
			AddDiamondFields(player, answer);
			return answer;
		}

		// ---------------------------------------------------------------------------
		// Daily reward: one a UTC day, day after day through the DailyRewardsInfo table; a missed day starts it over.

		private List<object> DailyRewards(Player iPlayer, string iType, int iCount, List<int> iSalvage)
		{
			List<object> rewards = new List<object>();
			int diamonds = 0;
			switch (iType)
			{
				case "DIAMONDS":
					iPlayer.diamondReceivedServer += iCount;
					rewards.Add(RewardItem("diamonds", new Dictionary<string, object> { { "count", iCount } }));
					break;
				case "MONSTER_GOLD":
					rewards.Add(RewardItem("monster_gold", new Dictionary<string, object> { { "count", iCount } }));
					break;
				case "EGG":
					for (int i = 0; i < iCount; i++)
						rewards.Add(RewardItem("pet", GivePet(iPlayer, RandomPet(), 1)));
					break;
				case "PERK":
					rewards.Add(PerkReward(iPlayer, Pick(rewardPerks), iCount));
					break;
				case "MAKE_IT_RAIN":
					rewards.Add(PerkReward(iPlayer, "make_it_rain", iCount));
					break;
				case "HELPER_WEAPON":
					for (int i = 0; i < iCount; i++)
						rewards.Add(WeaponReward(iPlayer));
					break;
				case "CHEST_TOKEN":
					rewards.Add(ChestTokenReward(iPlayer, iCount));
					break;
				case "EQUIPMENT":
					for (int i = 0; i < iCount; i++)
						rewards.Add(EquipmentReward(iPlayer, RandomEquipmentRow(0), EquipmentLevel(iPlayer.maxStage), iSalvage, ref diamonds));
					if (diamonds > 0)
						rewards.Add(RewardItem("equipment_salvage_diamonds", new Dictionary<string, object> { { "count", diamonds } }));
					break;
				case "SKILL_POINT":
					iPlayer.skillPointsReceived += iCount;
					rewards.Add(RewardItem("skill_point", new Dictionary<string, object> { { "count", iCount } }));
					break;
			}
			return rewards;
		}

		private Dictionary<string, object> RewardsCollect(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			DateTime now = Now();
			Dictionary<string, object> answer = new Dictionary<string, object>();
			if (player.dailyRewardLastCollect.Date == now.Date)
			{
				answer["did_collect"] = false;
			}
			else
			{
				int days = Math.Max(1, Table("DailyRewardsInfo").Count);
				player.dailyRewardDay = player.dailyRewardLastCollect.Date.AddDays(1) == now.Date ? player.dailyRewardDay % days + 1 : 1;
				player.dailyRewardLastCollect = now;
				Dictionary<string, string> row = FindRow("DailyRewardsInfo", "Day", player.dailyRewardDay.ToString());
				answer["did_collect"] = true;
				answer["rewards"] = DailyRewards(player, Cell(row, "RewardType"), (int)CellNumber(row, "Count"), SalvageList(iRequest));
			}
			answer["last_collected"] = FormatTime(player.dailyRewardLastCollect);
			answer["num_days"] = player.dailyRewardDay;
			AddDiamondFields(player, answer);
			return answer;
		}

		/// <summary>
		/// dailyRewardChestTokenCost tokens open the chest of the day's first kind (the shop's first chest).
		/// </summary>
		private Dictionary<string, object> RewardsCollectChest(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			int cost = (int)Var("dailyRewardChestTokenCost", 15);
			if (player.chestTokens < cost)
				throw new ServerError(409, "Not enough chest tokens");
			Dictionary<string, string> chest = FindRow("ShopDisplayInfo", "chestID", player.shopChestIds[0] ?? string.Empty)
				?? Table("ShopDisplayInfo").FirstOrDefault(r => (int)CellNumber(r, "chestType", -1) == 0);
			List<object> rewards = new List<object> { ChestTokenReward(player, -cost) };
			if (chest != null)
				rewards.AddRange(ChestRewards(player, chest, SalvageList(iRequest)));
			return new Dictionary<string, object> {
				{ "did_collect", true },
				{ "chest_type", Cell(chest, "chestID") },
				{ "rewards", rewards }
			};
		}

		/// <summary>
		/// The daily achievement pays once a UTC day; the answer carries the server's diamond count, which the game
		/// compares with its own to see what was added.
		/// </summary>
		private Dictionary<string, object> RewardsDailyAchievement(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			DateTime now = Now();
			if (player.dailyAchievementLastCollect.Date != now.Date)
			{
				player.dailyAchievementLastCollect = now;
				player.diamondReceivedServer += dailyAchievementDiamonds;
			}
			Dictionary<string, object> answer = new Dictionary<string, object> { { "daily_expire_time", FormatTime(now.Date.AddDays(1)) } };
			AddDiamondFields(player, answer);
			return answer;
		}

		// ---------------------------------------------------------------------------
		// Fairies

		/// <summary>
		/// A fat fairy brings a random perk, once every fatFairyRewardTime minutes; the answer carries the perk's received
		/// count, which PerkModel.LoadFromServer takes.
		/// </summary>
		private Dictionary<string, object> FatFairyReward(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			DateTime now = Now();
			if ((now - player.fatFairyLastReward).TotalMinutes < Var("fatFairyRewardTime", 1440))
				throw new ServerError(409, "Fat fairy already rewarded");
			player.fatFairyLastReward = now;
			string perk = Pick(fatFairyPerks);
			PerkReward(player, perk, 1);
			return new Dictionary<string, object> {
				{ "reward", perk },
				{ perk + "_received", player.perksReceived[perk] },
				{ "fat_fairy_last_reward", FormatTime(now) }
			};
		}

		/// <summary>
		/// The diamonds of a fairy's video: at most fairyVideoDiamondCount at a time, and no more than fairyDiamondsMax in all.
		/// </summary>
		private Dictionary<string, object> FairyAddDiamondReceived(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			int diamonds = Math.Min(Math.Min(iRequest.GetInt("fairy_diamonds_added"), (int)Var("fairyVideoDiamondCount", 5)), fairyDiamondsMax - player.diamondReceivedFairy);
			if (diamonds <= 0)
				throw new ServerError(406, "No diamonds to add");
			player.diamondReceivedFairy += diamonds;
			return new Dictionary<string, object> {
				{ "diamonds_added", diamonds },
				{ "diamond_received_fairy", player.diamondReceivedFairy }
			};
		}
	}
}
