public enum ClanRole
{
    MemberRecruit,
    Member,
    Elder,
    CoLeader,
    CoLeaderAdmin,
    Leader,
    MinRange = MemberRecruit,
    MaxRange = Leader
}

public enum ClanMessageType
{
    None,
    Message,
    Join,
    Leave,
    Promote,
    Demote,
    Kick,
    SystemMessage,
    MakeItRain,
    LevelUp
}

public enum ClanIconID
{
    INVALID = -1,
    None,
    ClanIcon1,
    ClanIcon2,
    ClanIcon3,
    ClanIcon4,
    ClanIcon5,
    ClanIcon6,
    ClanIcon7,
    ClanIcon8,
    ClanIcon9,
    ClanIcon10
}
