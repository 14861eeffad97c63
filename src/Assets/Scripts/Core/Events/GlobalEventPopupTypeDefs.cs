/// <summary>
/// Global event kinds and task kinds both set None to -1, so their first real member is 0. The
/// struct bundles one reward result for an event task.
/// </summary>
public enum GlobalEventType
{
    None = -1,
    Valentines,
    DarkLord
}

public enum GlobalEventTaskType
{
    None = -1,
    ChestersonDefeated,
    SpecificClanMessage,
    ClanCratesSentReceived
}

public struct GlobalEventsRewardCallback
{
    public GlobalEventType eventType;
    public GlobalEventTaskType taskType;
    public bool isSuccess;
    public RewardAnimationType rewardType;
    public double amount;
}
