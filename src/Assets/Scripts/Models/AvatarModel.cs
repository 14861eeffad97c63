using System.Collections.Generic;

public class AvatarModel : Singleton<AvatarModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave
{
    public System.Action AvatarModelLoadedDelegate;
    public System.Action<AvatarID> AvatarUnlockedDelegate;
    public System.Action<AvatarID> AvatarChangedDelegate;
    public System.Action<int> AvatarsSeenDelegate;

    //AvatarInfo data: how each avatar is unlocked, in the order they are shown
    private List<AvatarID> allAvatarIDs = new List<AvatarID>();
    private Dictionary<AvatarID, AvatarUnlockType> avatarUnlockTypes = new Dictionary<AvatarID, AvatarUnlockType>(GHComparers.AvatarIDComparer);
    private Dictionary<AvatarID, int> avatarUnlockAmounts = new Dictionary<AvatarID, int>(GHComparers.AvatarIDComparer);

    //SAVED
    private HashSet<AvatarID> unlockedAvatars = new HashSet<AvatarID>(GHComparers.AvatarIDComparer);
    private HashSet<AvatarID> seenAvatars = new HashSet<AvatarID>(GHComparers.AvatarIDComparer);
    private int cratesSent = 0;
    private AvatarID _currentAvatar = AvatarID.Avatar1;

    public AvatarID currentAvatar
    {
        get
        {
            return _currentAvatar;
        }
        set
        {
            if (_currentAvatar != value)
            {
                _currentAvatar = value;
                if (AvatarChangedDelegate != null)
                {
                    AvatarChangedDelegate(_currentAvatar);
                }
            }
        }
    }

    void Awake()
    {
        ParseAvatarInfo();
        InitModel();
    }

    private void ParseAvatarInfo()
    {
        InfoDoc infoDoc = InfoDocs.GetInfoDoc("AvatarInfo");
        for (int row = 0; infoDoc != null && row < infoDoc.GetRowCount(); row++)
        {
            AvatarID ID;
            if (!infoDoc.TryGetCell<AvatarID>(row, "AvatarID", out ID) || ID == AvatarID.None)
            {
                continue;
            }
            allAvatarIDs.Add(ID);
            avatarUnlockTypes[ID] = infoDoc.TryGetCellOrDefault(row, "UnlockType", AvatarUnlockType.Default);
            avatarUnlockAmounts[ID] = infoDoc.TryGetCellOrDefault(row, "UnlockAmount", 0);
        }
    }

    private void InitModel()
    {
        unlockedAvatars = new HashSet<AvatarID>(GHComparers.AvatarIDComparer);
        seenAvatars = new HashSet<AvatarID>(GHComparers.AvatarIDComparer);
        cratesSent = 0;
        _currentAvatar = AvatarID.Avatar1;

        //the avatars every player has from the start count as seen
        foreach (AvatarID ID in allAvatarIDs)
        {
            if (avatarUnlockTypes[ID] == AvatarUnlockType.Default)
            {
                unlockedAvatars.Add(ID);
                seenAvatars.Add(ID);
            }
        }
    }

    #region Sprites and texts
    public static string GetAvatarSpriteString(AvatarID iAvatarID)
    {
        if (iAvatarID == AvatarID.None)
        {
            iAvatarID = AvatarID.Avatar1;
        }
        return GHTool.GetEnumString(iAvatarID);
    }

    public string GetCurrentAvatarSpriteString()
    {
        return GetAvatarSpriteString(currentAvatar);
    }

    public string GetAvatarUnlockedByString(AvatarID iAvatarID)
    {
        if (!avatarUnlockTypes.ContainsKey(iAvatarID))
        {
            return string.Empty;
        }
        string text = LocalizationModel.GetLocalizedString("AVATAR_UNLOCKED_BY_" + GHTool.GetEnumString(avatarUnlockTypes[iAvatarID]));
        return GHTool.Format(text, avatarUnlockAmounts[iAvatarID]);
    }
    #endregion

    #region Unlocking
    public List<AvatarID> GetAllUnlockedAvatarIDsList()
    {
        List<AvatarID> list = new List<AvatarID>();
        foreach (AvatarID ID in allAvatarIDs)
        {
            if (unlockedAvatars.Contains(ID))
            {
                list.Add(ID);
            }
        }
        return list;
    }

    public void UnlockAvatar(AvatarID iAvatarID)
    {
        if (iAvatarID == AvatarID.None || unlockedAvatars.Contains(iAvatarID))
        {
            return;
        }

        unlockedAvatars.Add(iAvatarID);
        if (AvatarUnlockedDelegate != null)
        {
            AvatarUnlockedDelegate(iAvatarID);
        }
    }

    //crate avatars unlock with the number of clan crates the player has sent
    public void UnlockCrateAvatars(bool iCrateSent)
    {
        if (iCrateSent)
        {
            cratesSent++;
        }

        foreach (AvatarID ID in allAvatarIDs)
        {
            if (avatarUnlockTypes[ID] == AvatarUnlockType.ClanCrate && cratesSent >= avatarUnlockAmounts[ID])
            {
                UnlockAvatar(ID);
            }
        }
    }
    #endregion

    #region New avatars
    public int GetNumberOfNewAvatars()
    {
        int count = 0;
        foreach (AvatarID ID in unlockedAvatars)
        {
            if (!seenAvatars.Contains(ID))
            {
                count++;
            }
        }
        return count;
    }

    public bool HasNewAvatars()
    {
        return GetNumberOfNewAvatars() > 0;
    }

    public void MarkAvatarsAsSeen()
    {
        int numberSeen = GetNumberOfNewAvatars();
        seenAvatars.UnionWith(unlockedAvatars);

        if (numberSeen > 0 && AvatarsSeenDelegate != null)
        {
            AvatarsSeenDelegate(numberSeen);
        }
    }
    #endregion

    #region ISavable
    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict["unlockedAvatars"] = new HashSet<AvatarID>(unlockedAvatars);
        saveDict["seenAvatars"] = new HashSet<AvatarID>(seenAvatars);
        saveDict["cratesSent"] = cratesSent;
        saveDict["currentAvatar"] = currentAvatar;
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        InitModel();
        unlockedAvatars.UnionWith(saveDict.GetValueOrDefault<HashSet<AvatarID>>("unlockedAvatars", new HashSet<AvatarID>()));
        seenAvatars.UnionWith(saveDict.GetValueOrDefault<HashSet<AvatarID>>("seenAvatars", new HashSet<AvatarID>()));
        cratesSent = saveDict.GetValueOrDefault<int>("cratesSent", 0);
        currentAvatar = saveDict.GetValueOrDefault<AvatarID>("currentAvatar", AvatarID.Avatar1);

        if (AvatarModelLoadedDelegate != null)
        {
            AvatarModelLoadedDelegate();
        }
    }
    #endregion

    #region IServerSave
    public void SaveToServer(Dictionary<string, object> saveDict)
    {
        SaveDict<ISavableGlobal> dict = new SaveDict<ISavableGlobal>();
        SaveToSaveDict(dict);
        foreach (var item in dict)
        {
            saveDict[item.Key] = item.Value;
        }
    }

    public void LoadFromServer(Dictionary<string, object> saveDict)
    {
        SaveDict<ISavableGlobal> dict = new SaveDict<ISavableGlobal>(saveDict);
        LoadFromSaveDict(dict);
    }

    public void SyncToServer(Dictionary<string, object> saveDict) {}
    #endregion
}
