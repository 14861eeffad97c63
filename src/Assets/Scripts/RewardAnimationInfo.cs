using System;

public class RewardAnimationInfo
{
	public RewardAnimationInfo()
	{
	}

	public RewardAnimationInfo(RewardAnimationType rewardAnimationType, string name = null, string imageName = null, Action psEndedAction = null, int rewardValue = 2)
	{
		this.SetupRewardAnimationInfo(rewardAnimationType, name, imageName, psEndedAction, rewardValue);
	}

	protected void SetupRewardAnimationInfo(RewardAnimationType rewardAnimationType, string name, string imageName, Action psEndedAction, int rewardValue = 2)
	{
		this.rewardAnimationType = rewardAnimationType;
		this.name = name;
		this.imageName = imageName;
		this.psEndedAction = psEndedAction;
		this.rewardValue = rewardValue;
	}

	public RewardAnimationType rewardAnimationType { get; private set; }

	public string name { get; private set; }

	public string imageName { get; private set; }

	public Action psEndedAction { get; private set; }

	public int rewardValue { get; private set; }
}

public class DiamondRewardAnimationInfo : RewardAnimationInfo
{
	public DiamondRewardAnimationInfo(int numDiamonds, Action psEndedAction = null)
	{
		string diamondName = numDiamonds + " " + LocalizationModel.GetLocalizedString("DIAMONDS");
		this.SetupRewardAnimationInfo(RewardAnimationType.Diamond, diamondName, null, psEndedAction);
	}
}
public class GoldRewardAnimationInfo : RewardAnimationInfo
{
	public GoldRewardAnimationInfo(double goldAmount, Action psEndedAction = null)
	{
		string goldName = GHTool.ShowDoubleInShortString(goldAmount) + " " + LocalizationModel.GetLocalizedString("GOLD");
		this.SetupRewardAnimationInfo(RewardAnimationType.Gold, goldName, "goldReward", psEndedAction);
	}
}
public class RelicRewardAnimationInfo : RewardAnimationInfo
{
	public RelicRewardAnimationInfo(int numRelics, Action psEndedAction = null)
	{
		string relicName = numRelics + " " + LocalizationModel.GetLocalizedString("RELICS");
		this.SetupRewardAnimationInfo(RewardAnimationType.Relic, relicName, null, psEndedAction);
	}
}
public class HelperWeaponRewardAnimationInfo : RewardAnimationInfo
{
	public HelperWeaponRewardAnimationInfo(HelperID helperID, Action psEndedAction = null)
	{
		string helperName = LocalizationModel.GetLocalizedString("HELPERNAME_" + helperID);
		this.SetupRewardAnimationInfo(RewardAnimationType.HelperWeapon, helperName, helperID.ToString(), psEndedAction);
	}
}
