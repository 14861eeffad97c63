/*
 * Applies a server reward response to the local game models, then queues the popups that show it.
 * ProcessRewards maps each entry's item_type to a RewardID and updates the matching model at once
 * for most kinds. It collects one RewardAnimationInfo per popup, plus at most one token animation.
 * Reward diamonds, salvage diamonds and monster gold are only summed in the loop; AnimateRewards
 * grants them when the queued animations finish, or right away when nothing was queued. The two
 * Convert methods turn server strings into enums and return None for any string they do not
 * recognize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardModel : Singleton<RewardModel>
{
	public Action<ShopItemInfo> ShopItemRefreshedDelegate;

	#region Rewarding

	/// <summary>
	/// Reads id, slot and level (default 1) from the equipment entry. It replaces whatever sits in
	/// that backpack slot with the new item, counts it toward the EquipmentCollected achievement
	/// and notifies UpdatedBackpack listeners. Returns the popup info, or null with a logged error
	/// when the id is None.
	/// </summary>
	static RewardAnimationInfo RewardEquipment(ServerResponse equipmentResponse) //Returning null if not rewarded
	{
		EquipmentID id = equipmentResponse.GetValueOrEmpty<EquipmentID>("id");
		int slot = equipmentResponse.GetValueOrEmpty<int>("slot");
		RewardAnimationInfo equipmentRewardAnimationInfo = null;
		if (id != EquipmentID.None)
		{
			Singleton<EquipmentModel>.instance.RemoveFromBackpack(slot); //Remove unused equipment
			int level = equipmentResponse.GetValueOrDefault<int>("level", 1);
			EquipmentInfo equipmentInfo = new EquipmentInfo(id, slot, level, id);
			Singleton<EquipmentModel>.instance.AddToBackpack(equipmentInfo);
			Singleton<AchievementModel>.instance.AddProgress(AchievementType.EquipmentCollected, 1);
			// The delegate is checked for null because invoking an unassigned Action would throw.
			if (Singleton<EquipmentModel>.instance.UpdatedBackpack != null)
				Singleton<EquipmentModel>.instance.UpdatedBackpack(EquipmentAction.Add, equipmentInfo);

			equipmentRewardAnimationInfo = new EquipmentRewardAnimationInfo(id);
		}
		else
		{
			Debug.LogError("Reward Reponse was null, equipment not rewarded");
		}
		return equipmentRewardAnimationInfo;
	}

	/// <summary>
	/// Uses exact, case-sensitive matches. Anything else, including an empty item_type, gives
	/// RewardID.None, which ProcessRewards only logs.
	/// </summary>
	public static RewardID ConvertServerToReward(string val)
	{
		if (val == "pet")
		{
			return RewardID.Pet;
		}
		else if (val == "relics")
		{
			return RewardID.Relics;
		}
		else if (val == "equipment")
		{
			return RewardID.Equipment;
		}
		else if (val == "weapon")
		{
			return RewardID.HelperWeapon;
		}
		else if (val == "perk")
		{
			return RewardID.Perk;
		}
		else if (val == "skill_point")
		{
			return RewardID.SkillPoint;
		}
		else if (val == "chest_tokens")
		{
			return RewardID.ChestToken;
		}
		else if (val == "equipment_salvage_diamonds")
		{
			return RewardID.EquipmentSalvageDiamonds;
		}
		else if (val == "diamonds")
		{
			return RewardID.Diamonds;
		}
		else if (val == "monster_gold")
		{
			return RewardID.MonsterGold;
		}
		else if (val == "avatar")
		{
			return RewardID.Avatar;
		}
		else if (val == "titan_points")
		{
			return RewardID.TitanPoints;
		}

		return RewardID.None;
	}

	/// <summary>
	/// Uses the same exact-match rule as ConvertServerToReward. An unknown perk_type yields
	/// PerkID.None, which is still passed to AddPerkCredit.
	/// </summary>
	public static PerkID ConvertServerToPerkID(string val)
	{
		if (val == "make_it_rain")
		{
			return PerkID.MakeItRain;
		}
		else if (val == "make_it_rain_clan")
		{
			return PerkID.ClanMakeItRain;
		}
		else if (val == "doom")
		{
			return PerkID.Doom;
		}
		else if (val == "mana_potion")
		{
			return PerkID.ManaPotion;
		}
		else if (val == "power_of_swipe")
		{
			return PerkID.PowerOfSwipe;
		}
		else if (val == "double_damage")
		{
			return PerkID.DoubleDamage;
		}
		return PerkID.None;
	}

	public void ProcessRewards(ServerResponse response)
	{
		List<RewardAnimationInfo> rewardAnimations = new List<RewardAnimationInfo>();
		int totalRewardDiamonds = 0;
		int totalEquipmentSalvagedDiamond = 0;
		double totalMonsterGoldAmount = 0;
		// Holds at most one token animation. If several chest-token entries qualify, the last one
		// wins.
		TokenRewardAnimationInfo? tokenAnimation = default(TokenRewardAnimationInfo?);

		// A response without a rewards list does nothing at all, not even the deferred currency
		// grants.
		List<ServerResponse> rewardsList = response.GetServerResponseList("rewards");
		if (rewardsList == null)
		{
			return;
		}

		for (var i = 0; i < rewardsList.Count; i++)
		{
			var rewardType = ConvertServerToReward(rewardsList[i].GetString("item_type", string.Empty));
			var reward = rewardsList[i].GetServerResponse("data");

			switch (rewardType)
			{
				case RewardID.EquipmentSalvageDiamonds:
					// Salvage diamonds get no popup of their own. The total is granted later,
					// together with a notification.
					totalEquipmentSalvagedDiamond += reward.GetValueOrDefault<int>("count", 0);
					break;
				case RewardID.Diamonds:
					// Each diamond entry gets its own popup, but the diamonds themselves are added
					// once, as a total, after the animations.
					int rewardDiamond = reward.GetValueOrDefault<int>("count", 0);
					totalRewardDiamonds += rewardDiamond;
					rewardAnimations.Add(new DiamondRewardAnimationInfo(rewardDiamond));
					break;
				case RewardID.Equipment:
					rewardAnimations.Add(RewardEquipment(reward));
					break;
				case RewardID.HelperWeapon:
					HelperID helperID = reward.GetValueOrEmpty<HelperID>("id");
					Singleton<HelperModel>.instance.AddHelperWeapon(helperID);
					rewardAnimations.Add(new HelperWeaponRewardAnimationInfo(helperID));
					break;
				case RewardID.Pet:
					PetID petID = reward.GetValueOrEmpty<PetID>("id");
					int petLevel = reward.GetValueOrEmpty<int>("level");
					Singleton<PetModel>.instance.AddPetLevel(petID, petLevel);
					rewardAnimations.Add(new PetRewardAnimationInfo(petID, petLevel));
					break;
				case RewardID.Relics:
					int numRelics = reward.GetValueOrEmpty<int>("count");
					Singleton<PlayerModel>.instance.AddRelics(numRelics);
					rewardAnimations.Add(new RelicRewardAnimationInfo(numRelics));
					break;
				case RewardID.SkillPoint:
					int numSkillPoints = reward.GetValueOrEmpty<int>("count");
					Singleton<PlayerModel>.instance.AddSkillPoints(numSkillPoints);
					// A count of 3 is credited at once but queued as three single-point popups.
					for (int p = 0; p < numSkillPoints; p++)
					{
						rewardAnimations.Add(new SkillPointRewardAnimationInfo(1)); // Needed because server may send one skill point multiple (ex: x3)
					}
					break;
				case RewardID.Perk:
					PerkID perkID = ConvertServerToPerkID(reward.GetString("perk_type", string.Empty));
					int perkCount = reward.GetValueOrEmpty<int>("count");
					Singleton<PerkModel>.instance.AddPerkCredit(perkID, perkCount);
					for (int o = 0; o < perkCount; o++)
					{
						rewardAnimations.Add(new PerkRewardAnimationInfo(perkID, 1)); // Needed because server may send one perk multiple (ex: x3)
					}
					break;
				case RewardID.Avatar:
					AvatarID avatarID = reward.GetValueOrEmpty<AvatarID>("avatar_id");
					Singleton<AvatarModel>.instance.UnlockAvatar(avatarID);
					rewardAnimations.Add(new AvatarRewardAnimationInfo(avatarID));
					break;
				case RewardID.MonsterGold:
					// The count is scaled by the current base monster gold; for example, count 3
					// with base gold 100 gives 300. That amount is added to the total for the
					// later coin fly-in.
					double monsterGoldAmount = reward.GetValueOrDefault<int>("count", 0) * Singleton<MonsterModel>.instance.GetMonsterBaseGold();
					totalMonsterGoldAmount += monsterGoldAmount;
					rewardAnimations.Add(new GoldRewardAnimationInfo(monsterGoldAmount));
					break;
				case RewardID.ChestToken:
					int newTokenCount = reward.GetValueOrEmpty<int>("new_value");
					int oldTokenCount = reward.GetValueOrEmpty<int>("old_value");
					// A decrease is ignored entirely: the tokens are not set and no animation is
					// made.
					if (newTokenCount >= oldTokenCount)
					{
						Singleton<ChestTokenModel>.instance.SetNumberOfTokens(newTokenCount, oldTokenCount);

						// The counter animation is only shown while the new count is below the
						// daily chest cost. When new equals old, no chest string is passed, so the
						// struct's constructor logs an error and stores -1 counts.
						if (newTokenCount < ServerVarsModel.dailyRewardChestTokenCost)
						{
							tokenAnimation = new TokenRewardAnimationInfo(oldTokenCount, newTokenCount);
						}
					}
					break;
				case RewardID.TitanPoints:
					int numTitanPoints = reward.GetValueOrEmpty<int>("count");
					Singleton<PlayerModel>.instance.AddTitanPoints(numTitanPoints);
					rewardAnimations.Add(new TitanPointRewardAnimationInfo(numTitanPoints));
					break;
				case RewardID.None:
					Debug.LogError("Shop Item reward should not be none");
					break;
			}
		}

		// Called once after all entries, with the popups in the order the entries arrived.
		AnimateRewards(rewardAnimations, tokenAnimation, totalRewardDiamonds, totalEquipmentSalvagedDiamond, totalMonsterGoldAmount);
	}

	/// <summary>
	/// Chooses which queued animation carries the currency callback. With both popups and a token
	/// animation, the popups are queued first and the callback rides on the token animation queued
	/// after them. With only one kind, that kind carries the callback; with neither, currency is
	/// granted right away.
	/// </summary>
	private void AnimateRewards(List<RewardAnimationInfo> multiRewardsList, TokenRewardAnimationInfo? tokenAnimation, int totalRewardDiamonds, int totalEquipmentSalvagedDiamonds, double totalMonsterGoldAmount)
	{
		if (multiRewardsList != null && multiRewardsList.Count > 0 && tokenAnimation != null)
		{
			Singleton<RewardAnimationController>.instance.QueueMultiRewardAnimation(multiRewardsList);
			Singleton<RewardAnimationController>.instance.QueueTokenAnimation(tokenAnimation.Value, () =>
			{
				RewardCoinsAndDiamondsAfterAnimation(totalRewardDiamonds, totalEquipmentSalvagedDiamonds, totalMonsterGoldAmount);
			});
		}
		else if (multiRewardsList != null && multiRewardsList.Count > 0)
		{
			Singleton<RewardAnimationController>.instance.QueueMultiRewardAnimation(multiRewardsList, () =>
			{
				RewardCoinsAndDiamondsAfterAnimation(totalRewardDiamonds, totalEquipmentSalvagedDiamonds, totalMonsterGoldAmount);
			});
		}
		else if (tokenAnimation != null)
		{
			Singleton<RewardAnimationController>.instance.QueueTokenAnimation(tokenAnimation.Value, () =>
			{
				RewardCoinsAndDiamondsAfterAnimation(totalRewardDiamonds, totalEquipmentSalvagedDiamonds, totalMonsterGoldAmount);
			});
		}
		else
		{
			RewardCoinsAndDiamondsAfterAnimation(totalRewardDiamonds, totalEquipmentSalvagedDiamonds, totalMonsterGoldAmount);
		}
	}

	/// <summary>
	/// Grants reward diamonds, then salvage diamonds, then monster gold. Each step does nothing for
	/// a total of zero or less.
	/// </summary>
	private void RewardCoinsAndDiamondsAfterAnimation(int totalRewardDiamonds, int totalEquipmentSalvagedDiamonds, double goldAmount)
	{
		RewardDiamondRewardAnimation(totalRewardDiamonds);
		RewardSalvageDiamondsAnimation(totalEquipmentSalvagedDiamonds);
		RewardMonsterGoldAnimation(goldAmount);
	}

	private void RewardSalvageDiamondsAnimation(int totalEquipmentSalvagedDiamonds)
	{
		if (totalEquipmentSalvagedDiamonds > 0)
		{
			Singleton<PlayerModel>.instance.AddDiamondsWithAnimation(totalEquipmentSalvagedDiamonds, DiamondTransactionType.Server);
			// Shows the salvage total with an inline sprite tag for 5 seconds, then logs the gain
			// as coming from selling equipment.
			Singleton<NotificationModel>.instance.ShowNotification(string.Format(LocalizationModel.GetLocalizedString("DIAMONDS_FOR_SELLING_EQUIPMENT"),
				totalEquipmentSalvagedDiamonds + " <sprite=\"textSprites\" index=0>"),
				5f);

			Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, totalEquipmentSalvagedDiamonds, GHTool.GetEnumString(DiamondSourceType.SellEquipment), "AutoShop");
		}
	}

	private void RewardDiamondRewardAnimation(int totalRewardDiamonds)
	{
		if (totalRewardDiamonds > 0)
		{
			Singleton<PlayerModel>.instance.AddDiamondsWithAnimation(totalRewardDiamonds, DiamondTransactionType.Server);
			Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, totalRewardDiamonds, GHTool.GetEnumString(DiamondSourceType.Unknown), "Reward");
		}
	}

	private void RewardMonsterGoldAnimation(double goldAmount)
	{
		if (goldAmount > 0)
		{
			// Unlike the diamonds, gold goes through CoinsQueue, starting at the world origin.
			CoinsQueue.FlyInGame(goldAmount, Vector3.zero);
		}
	}
	#endregion
}
