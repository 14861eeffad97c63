public enum AvatarID
{
    None,
    Avatar1,
    Avatar2,
    Avatar3,
    Avatar4,
    Avatar5,
    Avatar6,
    Avatar7,
    Avatar8,
    Avatar9,
    Avatar10
}

public enum AvatarUnlockType
{
    Default,
    ClanCrate,
    Reward
}
