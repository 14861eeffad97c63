public class GlobalEventTaskInfo {
	public string globalEventTaskServerID = string.Empty;
	public GlobalEventTaskType globalEventTaskType = GlobalEventTaskType.None;
	public string stringRequirement = string.Empty;
	/// <summary>
	/// -1 means no number requirement, so Init falls back to stringRequirement.
	/// </summary>
	public double numberRequirement = -1;
	// These are the rewards for these tasks
	public RewardAnimationType rewardType; // (Where rewards are daimonds or some other currency)
	public double rewardAmount;
}
