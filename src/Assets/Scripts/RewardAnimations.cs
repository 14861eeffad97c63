/*
 * Builds the caption and image name that each reward popup shows, with one subclass per reward
 * kind, plus a value type for the chest-token counter animation. Most subclasses build a localized
 * caption in their constructor body and pass it to SetupRewardAnimationInfo; the perk and avatar
 * ones pass it straight to a base constructor. Every kind except the skill point uses the enum's
 * string form, or a fixed name, as the image name. TokenRewardAnimationInfo checks its counts when
 * built and falls back to -1 counts when a non-rising change arrives without a chest string.
 */
using System;

public class EquipmentRewardAnimationInfo : RewardAnimationInfo
{
	public EquipmentRewardAnimationInfo(EquipmentID equipmentID, Action psEndedAction = null)
	{
		EquipmentInfo equipmentInfo = Singleton<EquipmentModel>.instance.GetEquipmentInfo(equipmentID);
		// A missing equipment record is treated as rarity 2, so it still gets the rare label.
		int rarity = (equipmentInfo == null) ? 2 : equipmentInfo.rarity;

		// Only rarities 2 and 3 get a colored label. Any other rarity leaves this empty, so the
		// caption then begins with the bare newline.
		string rarityString = string.Empty;
		if (rarity == 2)
		{
			rarityString = GHTool.Format("<#5F8EED>" + GHTool.Format(LocalizationModel.GetLocalizedString("RARE"), string.Empty) + "</color>");
		}
		else if (rarity == 3)
		{
			rarityString = GHTool.Format("<#F9D224>" + GHTool.Format(LocalizationModel.GetLocalizedString("LEGENDARY"), string.Empty) + "</color>");
		}

		string equipmentName = rarityString + "\n" + LocalizationModel.GetLocalizedString(GHTool.GetEnumString(equipmentID));

		this.SetupRewardAnimationInfo(RewardAnimationType.Equipment, equipmentName, GHTool.GetEnumString(equipmentID), psEndedAction, rarity);
	}
}
public class PetRewardAnimationInfo : RewardAnimationInfo
{
	public PetRewardAnimationInfo(PetID petID, int level, Action psEndedAction = null)
	{
		string petString = GHTool.GetEnumString(petID);

		// The {0} placeholder in the LEVEL_SHORT text is replaced by the level; for example, level
		// 5 puts "5" there. The result follows the pet's name after a space.
		string levelString = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "{0}", level + "");
		string petName = LocalizationModel.GetLocalizedString("PET_NAME_" + petString) + " " + levelString;

		this.SetupRewardAnimationInfo(RewardAnimationType.Pet, petName, petString, psEndedAction);
	}
}
public class SkillPointRewardAnimationInfo : RewardAnimationInfo
{
	public SkillPointRewardAnimationInfo(int numSkillPoints, Action psEndedAction = null)
	{
		// A count of 1 uses the singular text. Any other count, such as 3, fills {0} of
		// NUM_SKILL_POINTS with "3". No image name is passed.
		string skillPointName = numSkillPoints == 1 ? LocalizationModel.GetLocalizedString("SKILL_POINT") :
														GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("NUM_SKILL_POINTS"), "{0}", numSkillPoints.ToString());
		this.SetupRewardAnimationInfo(RewardAnimationType.SkillPoint, skillPointName, null, psEndedAction);
	}
}
public class PerkRewardAnimationInfo : RewardAnimationInfo
{
	/// <summary>
	/// The count is prefixed as plain text, so numPerks 1 gives "1 " followed by the localized perk
	/// title.
	/// </summary>
	public PerkRewardAnimationInfo(PerkID perkID, int numPerks, Action psEndedAction = null) :
	base(RewardAnimationType.Perk, numPerks + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_" + GHTool.GetEnumString(perkID)), GHTool.GetEnumString(perkID), psEndedAction)
	{
	}
}
public class AvatarRewardAnimationInfo : RewardAnimationInfo
{
	public AvatarRewardAnimationInfo(AvatarID avatarID, Action psEndedAction = null) :
	base(RewardAnimationType.Avatar, LocalizationModel.GetLocalizedString("AVATAR"), GHTool.GetEnumString(avatarID), psEndedAction)
	{
	}
}
public class TitanPointRewardAnimationInfo : RewardAnimationInfo
{
	public TitanPointRewardAnimationInfo(int numTitanPoints, Action psEndedAction = null)
	{
		// Unlike the skill point caption, the count here is filled in through GHTool.Format rather
		// than a literal {0} replacement.
		string titanPointName = numTitanPoints == 1
			? LocalizationModel.GetLocalizedString("TITAN_POINT")
			: GHTool.Format(LocalizationModel.GetLocalizedString("NUM_TITAN_POINTS"), numTitanPoints.ToString());
		string titanPointIcon = "titanPoint";
		this.SetupRewardAnimationInfo(RewardAnimationType.TitanPoint, titanPointName, titanPointIcon, psEndedAction);
	}
}

public struct TokenRewardAnimationInfo
{
	public int oldCount;
	public int newCount;
	public string chestString;

	public TokenRewardAnimationInfo(int oldCount, int newCount, string chestString = "")
	{
		if (oldCount < 0)
		{
			GHDebug.LogError("oldCount for TokenRewardAnimationInfo should be greater than 0. oldCount = " + oldCount);
		}
		if (newCount < 0)
		{
			GHDebug.LogError("newCount for TokenRewardAnimationInfo should be greater than 0. newCount = " + newCount);
		}

		// A count that does not rise needs a chest string. Without one, every field is set to the
		// -1 or empty marker instead of the given values. Negative counts are only logged, and
		// they are still stored when this check passes.
		if (newCount <= oldCount && chestString == string.Empty)
		{
			GHDebug.LogError("CHEST STRING ARGUMENT NEEDED. " + newCount + " <= " + oldCount);
			this.oldCount = -1;
			this.newCount = -1;
			this.chestString = string.Empty;
		}
		else
		{
			this.oldCount = oldCount;
			this.newCount = newCount;
			this.chestString = chestString;
		}
	}
}
