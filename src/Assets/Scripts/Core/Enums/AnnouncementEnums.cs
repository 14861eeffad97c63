public enum AnnouncementCategory
{
    None,
    News,
    Clan
}

public enum AnnouncementListType
{
    News,
    Clan
}

public enum AnnouncementTab
{
    None = -1,
    News,
    Clan
}
