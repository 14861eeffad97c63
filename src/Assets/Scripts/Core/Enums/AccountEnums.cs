public enum AccountStatus
{
    None,
    Verifying,
    Created
}

public enum CheaterState
{
    Non,
    Flagged
}

public enum DeviceType
{
    android,
    iOS,
    Apple = iOS
}
