// Stand-in for the game's server: artifacts, equipment, pets, the skill tree and helper weapons, handed out from the
// game's InfoDocs tables and kept per player in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		// The backpack's size: ServerVarsModel.maxEquipmentSlots, which ServerVarsInfo does not carry.
		private const int maxEquipmentSlots = 40;
		// Eggs waiting at most: PetModel.MAX_NUMBER_OF_EGGS.
		private const int maxEggs = 2;
		// SkillTreeModel.MAX_TALENTS: a talent's levels run from 0 to 20 (columns C0..C20 and A0..A20).
		private const int maxTalents = 20;

		private void AddItemRoutes()
		{
			routes["/artifact/list"] = ArtifactList;
			routes["/artifact/purchase"] = ArtifactPurchase;
			routes["/artifact/upgrade"] = ArtifactUpgrade;
			routes["/artifact/salvage"] = ArtifactSalvage;
			routes["/equipment/collect"] = EquipmentCollect;
			routes["/equipment/feed"] = EquipmentFeed;
			routes["/equipment/customize"] = EquipmentCustomize;
			routes["/equipment/list"] = EquipmentList;
			routes["/equipment/look_list"] = EquipmentLookList;
			routes["/pet/collect"] = PetCollect;
			routes["/pet/list"] = PetList;
			routes["/skilltree/list"] = SkillTreeList;
			routes["/skilltree/update_skills"] = SkillTreeUpdate;
			routes["/skilltree/reset"] = SkillTreeReset;
			routes["/skilltree/debug/add_points"] = SkillTreeAddPoints;
			routes["/skilltree/collect"] = SkillTreeCollect;
			routes["/helper_weapons/list"] = HelperWeaponList;
		}

		// ---------------------------------------------------------------------------
		// Diamonds: the game sends its local counts with its diamond spends (GetPlayer keeps the last), the server keeps its own.

		/// <summary>
		/// The player's diamonds as the server counts them: its own counts and the local ones the game sent last.
		/// </summary>
		private static int Diamonds(Player iPlayer)
		{
			return iPlayer.diamondReceivedLocal + iPlayer.diamondReceivedAchievement - iPlayer.diamondSpentLocal
				+ iPlayer.diamondReceivedServer + iPlayer.diamondReceivedFairy - iPlayer.diamondSpentServer;
		}

		/// <summary>
		/// A diamond spend the server counts, refused when the player's diamonds do not cover it.
		/// </summary>
		private static void SpendDiamonds(Player iPlayer, int iCost)
		{
			if (Diamonds(iPlayer) < iCost)
				throw new ServerError(409, "Not enough diamonds");
			iPlayer.diamondSpentServer += iCost;
		}

		private static void AddDiamondFields(Player iPlayer, Dictionary<string, object> iAnswer)
		{
			iAnswer["diamond_received_server"] = iPlayer.diamondReceivedServer;
			iAnswer["diamond_spent_server"] = iPlayer.diamondSpentServer;
			iAnswer["diamond_received_fairy"] = iPlayer.diamondReceivedFairy;
			iAnswer["diamond_max_fairy"] = fairyDiamondsMax;
		}

		private static List<int> IntList(object iValue)
		{
			List<int> result = new List<int>();
			List<object> list = iValue as List<object>;
			if (list != null)
				foreach (object item in list)
					result.Add(Convert.ToInt32(item, CultureInfo.InvariantCulture));
			return result;
		}

		private static List<int> SalvageList(Request iRequest)
		{
			return IntList(ParseJsonString(iRequest.GetString("salvage_list")));
		}

		// ---------------------------------------------------------------------------
		// Artifacts: the next one costs floor(n * artifactCostBase^n) relics, n the count owned after it
		// (ArtifactModel.RefreshNextArtifactCost); a level costs round(CostCoef * level^CostExpo) (ArtifactInfo).

		// The game holds the artifact variables as floats: the server computes with the same values.
		private double ArtifactCostBase()
		{
			return (float)Var("artifactCostBase", 1.31);
		}

		private double NextArtifactCost(Player iPlayer)
		{
			int n = iPlayer.artifacts.Count + 1;
			return Math.Floor(n * Math.Pow(ArtifactCostBase(), n));
		}

		private static Dictionary<string, object> ArtifactFields(OwnedArtifact iArtifact)
		{
			return new Dictionary<string, object> {
				{ "artifact_id", iArtifact.id },
				{ "level", iArtifact.level },
				{ "relics_spent", iArtifact.relicsSpent }
			};
		}

		private Dictionary<string, object> ArtifactList(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			return new Dictionary<string, object> {
				{ "artifact_list", player.artifacts.Values.Select(a => (object)ArtifactFields(a)).ToList() },
				{ "relics", player.relics }
			};
		}

		private Dictionary<string, object> ArtifactPurchase(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			List<string> left = Table("ArtifactInfo").Select(r => Cell(r, "ArtifactID")).Where(id => id.Length > 0 && !player.artifacts.ContainsKey(id)).ToList();
			if (left.Count == 0)
				throw new ServerError(406, "No more artifacts");
			double cost = NextArtifactCost(player);
			if (player.relics < cost)
				throw new ServerError(409, "Not enough relics");
			player.relics -= cost;
			OwnedArtifact artifact = new OwnedArtifact { id = Pick(left), level = 1 };
			player.artifacts[artifact.id] = artifact;
			return new Dictionary<string, object> {
				{ "artifact", ArtifactFields(artifact) },
				{ "relics", player.relics }
			};
		}

		private Dictionary<string, object> ArtifactUpgrade(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Dictionary<string, object> upgrades = iRequest.data.ContainsKey("artifact_upgrades") ? iRequest.data["artifact_upgrades"] as Dictionary<string, object> : null;
			if (upgrades == null)
				throw new ServerError(400, "No upgrades");
			double total = 0;
			Dictionary<string, double> costs = new Dictionary<string, double>();
			foreach (KeyValuePair<string, object> kvp in upgrades)
			{
				OwnedArtifact artifact;
				if (!player.artifacts.TryGetValue(kvp.Key, out artifact))
					throw new ServerError(406, "Artifact not owned: " + kvp.Key);
				Dictionary<string, string> row = FindRow("ArtifactInfo", "ArtifactID", kvp.Key);
				int count = Convert.ToInt32(kvp.Value, CultureInfo.InvariantCulture);
				int maxLevel = (int)CellNumber(row, "MaxLevel");
				if (count <= 0 || (maxLevel > 0 && artifact.level + count > maxLevel))
					throw new ServerError(406, "Artifact level out of range: " + kvp.Key);
				double cost = 0;
				for (int i = 1; i <= count; i++)
					cost += Math.Round(CellNumber(row, "CostCoef") * Math.Pow(artifact.level + i, CellNumber(row, "CostExpo")));
				costs[kvp.Key] = cost;
				total += cost;
			}
			if (player.relics < total)
				throw new ServerError(409, "Not enough relics");
			player.relics -= total;
			List<object> list = new List<object>();
			foreach (KeyValuePair<string, object> kvp in upgrades)
			{
				OwnedArtifact artifact = player.artifacts[kvp.Key];
				artifact.level += Convert.ToInt32(kvp.Value, CultureInfo.InvariantCulture);
				artifact.relicsSpent += costs[kvp.Key];
				list.Add(ArtifactFields(artifact));
			}
			return new Dictionary<string, object> {
				{ "artifact_upgrades", list },
				{ "relics", player.relics }
			};
		}

		/// <summary>
		/// Salvage: costs diamonds and gives back the relics of the last purchase and of the artifact's levels, with the
		/// formulas of ArtifactModel.GetSalvageCost and GetSalvageAmount.
		/// </summary>
		private Dictionary<string, object> ArtifactSalvage(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			OwnedArtifact artifact;
			if (!player.artifacts.TryGetValue(iRequest.GetString("artifact_id"), out artifact))
				throw new ServerError(406, "Artifact not owned");
			int n = player.artifacts.Count;
			double b = ArtifactCostBase();
			double totalRelicsSpent = (n * Math.Pow(b, n) + (n + 1) * Math.Pow(b, n + 1)) * (float)Var("artifactSalvageCostBaseScale", 10);
			int cost = Math.Min(Convert.ToInt32(Math.Pow((float)Var("artifactSalvagePowerBase", 3.2), Math.Log(totalRelicsSpent, (float)Var("artifactSalvageLogBase", 8)))) + (int)Var("minimumSalvageCost", 43), (int)Var("maximumSalvageCost", 5000));
			SpendDiamonds(player, cost);
			double relics = Math.Floor(n * Math.Pow(b, n)) + artifact.relicsSpent;
			player.relics += relics;
			player.artifacts.Remove(artifact.id);
			Dictionary<string, object> answer = new Dictionary<string, object> {
				{ "salvage_relics_received", relics },
				{ "relics", player.relics }
			};
			AddDiamondFields(player, answer);
			return answer;
		}

		// ---------------------------------------------------------------------------
		// Equipment: one drop every equipmentCollectionInterval stages from equipmentStartCollectionStage; its level is the
		// number of drop stages reached; rare and legendary rows are equipmentRareToCommonModifier and
		// equipmentLegendaryToCommonModifier times rarer than common ones. Salvaged equipment gives its rarity in diamonds
		// (EquipmentInfo.GetDiamondsForFeeding).

		private int EquipmentLevel(int iStage)
		{
			int start = (int)Var("equipmentStartCollectionStage", 56);
			return Math.Max(1, (iStage - start) / (int)Var("equipmentCollectionInterval", 20) + 1);
		}

		private Dictionary<string, string> RandomEquipmentRow(int iRarity)
		{
			List<Dictionary<string, string>> rows = Table("EquipmentInfo").Where(r => Cell(r, "EquipmentID").Length > 0).ToList();
			List<Dictionary<string, string>> ofRarity = rows.Where(r => (int)CellNumber(r, "Rarity", 1) == iRarity).ToList();
			if (iRarity > 0 && ofRarity.Count > 0)
				return Pick(ofRarity);
			double[] weights = rows.Select(r => {
				int rarity = (int)CellNumber(r, "Rarity", 1);
				return 1.0 / (rarity == 3 ? Var("equipmentLegendaryToCommonModifier", 10) : rarity == 2 ? Var("equipmentRareToCommonModifier", 3) : 1);
			}).ToArray();
			double roll = random.NextDouble() * weights.Sum();
			for (int i = 0; i < rows.Count; i++)
			{
				roll -= weights[i];
				if (roll < 0)
					return rows[i];
			}
			return rows[rows.Count - 1];
		}

		private int EquipmentRarity(string iEquipmentId)
		{
			return (int)CellNumber(FindRow("EquipmentInfo", "EquipmentID", iEquipmentId), "Rarity", 1);
		}

		/// <summary>
		/// Puts a new piece in the backpack: in the first free slot, or, when the backpack is full, in the slot of the next
		/// piece of the game's salvage list, which is sold for diamonds.
		/// </summary>
		private OwnedEquipment AddEquipment(Player iPlayer, Dictionary<string, string> iRow, int iLevel, List<int> iSalvage, List<int> iSalvaged, ref int ioDiamonds)
		{
			int slot = -1;
			if (iPlayer.equipment.Count >= maxEquipmentSlots)
			{
				while (iSalvage.Count > 0 && slot < 0)
				{
					int candidate = iSalvage[0];
					iSalvage.RemoveAt(0);
					OwnedEquipment sold;
					if (iPlayer.equipment.TryGetValue(candidate, out sold))
					{
						int diamonds = EquipmentRarity(sold.equipmentId);
						iPlayer.diamondReceivedServer += diamonds;
						ioDiamonds += diamonds;
						iPlayer.equipment.Remove(candidate);
						iSalvaged.Add(candidate);
						slot = candidate;
					}
				}
			}
			if (slot < 0)
			{
				slot = 0;
				while (iPlayer.equipment.ContainsKey(slot))
					slot++;
			}
			string id = Cell(iRow, "EquipmentID");
			OwnedEquipment piece = new OwnedEquipment { slot = slot, equipmentId = id, level = iLevel, lookId = id };
			iPlayer.equipment[slot] = piece;
			iPlayer.equipmentLooks.Add(id);
			iPlayer.totalEquipmentCollected++;
			return piece;
		}

		private Dictionary<string, object> EquipmentCollect(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			int stage = iRequest.GetInt("stage");
			player.maxStage = Math.Max(player.maxStage, stage);
			int start = (int)Var("equipmentStartCollectionStage", 56);
			int interval = (int)Var("equipmentCollectionInterval", 20);
			int last = Math.Max(player.maxEquipmentStage, start - 1);
			List<int> salvage = SalvageList(iRequest);
			List<int> salvaged = new List<int>();
			int diamonds = 0;
			List<object> reward = new List<object>();
			for (int dropStage = start; dropStage <= stage; dropStage += interval)
			{
				if (dropStage <= last)
					continue;
				OwnedEquipment piece = AddEquipment(player, RandomEquipmentRow(0), EquipmentLevel(dropStage), salvage, salvaged, ref diamonds);
				reward.Add(new Dictionary<string, object> { { "equipment_id", piece.equipmentId }, { "slot", piece.slot }, { "level", piece.level } });
			}
			player.maxEquipmentStage = Math.Max(player.maxEquipmentStage, stage);
			return new Dictionary<string, object> {
				{ "reward", reward },
				{ "salvage_list", salvaged },
				{ "diamonds_received", diamonds },
				{ "last_collected", player.maxEquipmentStage },
				{ "total_equipment_collected", player.totalEquipmentCollected }
			};
		}

		private Dictionary<string, object> EquipmentFeed(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			int slot = iRequest.GetInt("slot", -1);
			OwnedEquipment piece;
			if (!player.equipment.TryGetValue(slot, out piece))
				throw new ServerError(404, "No equipment in slot " + slot);
			int diamonds = EquipmentRarity(piece.equipmentId);
			player.equipment.Remove(slot);
			player.diamondReceivedServer += diamonds;
			Dictionary<string, object> answer = new Dictionary<string, object> {
				{ "equipment_id", slot },
				{ "diamonds_added", diamonds }
			};
			AddDiamondFields(player, answer);
			return answer;
		}

		/// <summary>
		/// Changes the look of a piece to a look the player owns (or a category's default look).
		/// </summary>
		private Dictionary<string, object> EquipmentCustomize(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			OwnedEquipment piece;
			if (!player.equipment.TryGetValue(iRequest.GetInt("slot", -1), out piece))
				throw new ServerError(404, "No equipment in that slot");
			string look = iRequest.GetString("look_id");
			if (!player.equipmentLooks.Contains(look) && !look.EndsWith("Default"))
				throw new ServerError(406, "Look not owned");
			piece.lookId = look;
			return new Dictionary<string, object> { { "slot", piece.slot }, { "look_id", piece.lookId } };
		}

		private Dictionary<string, object> EquipmentList(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			return new Dictionary<string, object> {
				{ "equipment_list", player.equipment.Values.Select(e => (object)new Dictionary<string, object> {
					{ "equipment_id", e.equipmentId }, { "slot", e.slot }, { "level", e.level }, { "look_id", e.lookId } }).ToList() },
				{ "max_equipment_stage", player.maxEquipmentStage },
				{ "total_equipment_collected", player.totalEquipmentCollected }
			};
		}

		private Dictionary<string, object> EquipmentLookList(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			return new Dictionary<string, object> { { "equipment_look_list", player.equipmentLooks.ToList() } };
		}

		// ---------------------------------------------------------------------------
		// Pets: an egg every hoursToCollectEgg hours, two at most, each a random pet of PetInfo one level up.

		private string RandomPet()
		{
			return Pick(Table("PetInfo").Select(r => Cell(r, "PetID")).Where(id => id.Length > 0).ToList());
		}

		private Dictionary<string, object> GivePet(Player iPlayer, string iPetId, int iLevels)
		{
			int level;
			iPlayer.petLevels.TryGetValue(iPetId, out level);
			iPlayer.petLevels[iPetId] = level + iLevels;
			return new Dictionary<string, object> { { "id", iPetId }, { "level", iLevels } };
		}

		private Dictionary<string, object> PetCollect(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			DateTime now = Now();
			double hours = Var("hoursToCollectEgg", 4);
			DateTime from = player.petLastCollect;
			if (iRequest.Has("first_collect") && from == DateTime.MinValue)
				from = ParseTime(iRequest.GetString("first_collect"), now);
			int eggs = from == DateTime.MinValue ? maxEggs : Math.Min(maxEggs, (int)Math.Floor((now - from).TotalHours / hours));
			if (eggs <= 0)
				return new Dictionary<string, object> { { "did_collect", false }, { "last_collected", FormatTime(player.petLastCollect) } };
			List<object> reward = new List<object>();
			for (int i = 0; i < eggs; i++)
				reward.Add(GivePet(player, RandomPet(), 1));
			player.petLastCollect = eggs >= maxEggs || from == DateTime.MinValue ? now : from.AddHours(hours * eggs);
			return new Dictionary<string, object> {
				{ "did_collect", true },
				{ "reward", reward },
				{ "last_collected", FormatTime(player.petLastCollect) }
			};
		}

		private Dictionary<string, object> PetList(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			return new Dictionary<string, object> {
				{ "list", player.petLevels.Where(p => p.Value > 0).Select(p => (object)new Dictionary<string, object> { { "pet_id", p.Key }, { "level", p.Value } }).ToList() }
			};
		}

		// ---------------------------------------------------------------------------
		// Skill tree: a talent's level L costs the cell C<L> of SkillTreeInfo ("-" past the last level) and needs its Req
		// talent learnt; points come one at skillPointsStageMin then one every skillPointsStageDelta stages, and with
		// prestiges; a reset costs spent * 5 + MAX_TALENTS diamonds (SkillTreeModel.GetCurrentResetCost).

		private Dictionary<string, object> SkillPointFields(Player iPlayer)
		{
			return new Dictionary<string, object> {
				{ "skill_points_received", iPlayer.skillPointsReceived },
				{ "skill_points_spent", iPlayer.skillPointsSpent },
				{ "skill_points_stage_collected", iPlayer.skillPointsStageCollected }
			};
		}

		private static Dictionary<string, object> SkillFields(string iId, int iLevel)
		{
			return new Dictionary<string, object> { { "skill_id", iId }, { "level", iLevel } };
		}

		private Dictionary<string, object> SkillTreeList(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			Dictionary<string, object> answer = SkillPointFields(player);
			answer["player_skills"] = player.skillLevels.Select(s => (object)SkillFields(s.Key, s.Value)).ToList();
			return answer;
		}

		private Dictionary<string, object> SkillTreeUpdate(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			List<object> skillList = iRequest.data.ContainsKey("skill_list") ? iRequest.data["skill_list"] as List<object> : null;
			if (skillList == null)
				throw new ServerError(400, "No skills");
			Dictionary<string, int> levels = new Dictionary<string, int>(player.skillLevels);
			int cost = 0;
			foreach (object item in skillList)
			{
				Dictionary<string, object> skill = item as Dictionary<string, object>;
				string id = skill == null ? string.Empty : Convert.ToString(skill["skill_id"], CultureInfo.InvariantCulture);
				Dictionary<string, string> row = FindRow("SkillTreeInfo", "Attributes", id);
				if (row == null)
					throw new ServerError(404, "Unknown skill " + id);
				int level;
				levels.TryGetValue(id, out level);
				int count = Convert.ToInt32(skill["levels"], CultureInfo.InvariantCulture);
				for (int i = 0; i < count; i++, level++)
				{
					int levelCost;
					if (level >= maxTalents || !int.TryParse(Cell(row, "C" + level), out levelCost) || levelCost < 0)
						throw new ServerError(406, "Skill " + id + " is at its last level");
					cost += levelCost;
				}
				levels[id] = level;
			}
			foreach (KeyValuePair<string, int> kvp in levels)
			{
				string req = Cell(FindRow("SkillTreeInfo", "Attributes", kvp.Key), "Req");
				int reqLevel;
				if (kvp.Value > 0 && req.Length > 0 && req != "None" && (!levels.TryGetValue(req, out reqLevel) || reqLevel <= 0))
					throw new ServerError(406, "Skill " + kvp.Key + " needs " + req);
			}
			if (player.skillPointsReceived - player.skillPointsSpent < cost)
				throw new ServerError(409, "Not enough skill points");
			player.skillPointsSpent += cost;
			player.skillLevels = levels;
			Dictionary<string, object> answer = SkillPointFields(player);
			answer["skills"] = levels.Select(s => (object)SkillFields(s.Key, s.Value)).ToList();
			return answer;
		}

		private Dictionary<string, object> SkillTreeReset(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			int cost = player.skillPointsSpent * 5 + maxTalents;
			SpendDiamonds(player, cost);
			player.skillPointsSpent = 0;
			player.skillLevels.Clear();
			Dictionary<string, object> answer = SkillPointFields(player);
			AddDiamondFields(player, answer);
			return answer;
		}

		private Dictionary<string, object> SkillTreeAddPoints(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			if (!player.isDeveloper)
				throw new ServerError(403, "Developers only");
			player.skillPointsReceived += iRequest.GetInt("points");
			return SkillPointFields(player);
		}

		private Dictionary<string, object> SkillTreeCollect(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			int stage = iRequest.GetInt("stage");
			player.maxStage = Math.Max(player.maxStage, stage);
			int min = (int)Var("skillPointsStageMin", 51);
			int earned = stage >= min ? (stage - min) / (int)Var("skillPointsStageDelta", 500) + 1 : 0;
			if (earned <= player.skillPointsStageCollected)
				throw new ServerError(406, "No skill point to collect");
			player.skillPointsStageCollected++;
			player.skillPointsReceived++;
			return SkillPointFields(player);
		}

		// ---------------------------------------------------------------------------
		// Helper weapons: one level per weapon received, for a random helper of HelperInfo that is in the game.

		private string RandomHelper()
		{
			return Pick(Table("HelperInfo").Where(r => Cell(r, "HelperID").Length > 0 && Cell(r, "IsInGame") != "0").Select(r => Cell(r, "HelperID")).ToList());
		}

		private Dictionary<string, object> HelperWeaponList(Request iRequest)
		{
			Player player = GetPlayer(iRequest);
			return new Dictionary<string, object> {
				{ "helper_weapons", player.helperWeapons.Select(w => (object)new Dictionary<string, object> { { "HelperID", w.Key }, { "Level", w.Value } }).ToList() }
			};
		}
	}
}
