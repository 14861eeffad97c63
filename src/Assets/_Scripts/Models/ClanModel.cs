using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Model for get clan information and manage each clan data
/// such as member, score and other.
/// </summary>
public class Clan : IComparer<Clan>
{

    private int _memberCount = 0;
    private Dictionary<string, ClanMember> _clanMembers = new Dictionary<string, ClanMember>();

    public Clan()
    {
    }

    /// <summary>
    /// Builds a clan from a server response, and any missing field takes the default given here.
    /// The member list is filled only when a clanMembers key is present. Otherwise the empty
    /// dictionary from the field initializer is kept, so _clanMembers is never null after this
    /// constructor.
    /// </summary>
    public Clan(ServerResponse clanData)
    {
        clanID = clanData.GetString("clan_code", string.Empty);
        name = clanData.GetString("name", string.Empty);
        description = clanData.GetString("description", string.Empty);
        SetScore(clanData.GetValueOrDefault<float>("score", 0f));
        rank = clanData.GetValueOrDefault<int>("rank", 0);
        countryCode = clanData.GetString("country_code", string.Empty);
        isPrivateClan = clanData.GetValueOrEmpty<bool>("private");
        passCode = clanData.GetString("clan_password", string.Empty);
        stageRequirement = clanData.GetValueOrEmpty<int>("min_stage");
        MemberCount = clanData.GetValueOrEmpty<int>("members_count");
        leaderName = clanData.GetString("leader_name", string.Empty);
        clanIconID = clanData.GetValueOrDefault<ClanIconID>("clan_icon", ClanIconID.ClanIcon1);

        if (clanData.ContainsKey("clanMembers"))
        {
            _clanMembers = new Dictionary<string, ClanMember>();
            foreach (ServerResponse member in clanData.GetServerResponseList("clanMembers"))
            {
                var newMember = new ClanMember(member);
                // Dictionary.Add throws on a repeated key, so the response must list each playerID
                // only once.
                _clanMembers.Add(newMember.playerID, newMember);
            }
        }
    }

    /// <summary>
    /// Unique clan identity number.
    /// 6 digit long with english alphabet and number.
    /// </summary>
    public string clanID {
        get;
        set;
    }   


    public ClanIconID clanIconID {
        get;
        set;
    }
    
    /// <summary>
    /// Name of the clan.
    /// </summary>
    public string name {
        get;
        set;
    }

    /// <summary>
    /// Clan description.
    /// </summary>
    public string description {
        get;
        set;
    }

    /// <summary>
    /// Clan score.
    /// </summary>
    public float score {
        get;
        private set;
    }

    /// <summary>
    /// Clan global rank.
    /// </summary>
    public int rank { get; set; }

    /// <summary>
    /// Clan member count.
    /// </summary>
    public int MemberCount {
        // A loaded, non-empty member list wins over the stored count. With no list or an empty
        // one, the stored value is returned, e.g. members_count 25 and no clanMembers key gives
        // 25.
        get
        {
            if (clanMembers != null && clanMembers.Count > 0)
                return clanMembers.Count;
            else
                return _memberCount;
        }
        set
        {
            _memberCount = value;
        }
    }

    /// <summary>
    /// Clan leader name if they not change name after joined clan.
    /// </summary>
    public string leaderName {
        get;
        set;
    }

    /// <summary>
    /// Country abbreviation.
    /// ex. US, KR, HK, SW ...
    /// </summary>
    public string countryCode {
        get;
        set;
    }

    /// <summary>
    /// Global clan does not have country code.
    /// </summary>
    public bool isGlobalClan
    {
        get
        {
            // A null and an empty country code both count as global.
            return string.IsNullOrEmpty(countryCode);
        }
    }

    /// <summary>
    /// True if the clan is private and need passcode to enter.
    /// </summary>
    public bool isPrivateClan {
        get;
        set;
    }

    /// <summary>
    /// Passcode to match while trying to join private clan.
    /// </summary>
    public string passCode {
        get;
        set;
    }

    /// <summary>
    /// Proper stage to join clan.
    /// </summary>
    public int stageRequirement {
        get;
        set;
    }

    /// <summary>
    /// Clan member data.
    /// If null, there is no clan member data in this object.
    /// </summary>
    public Dictionary<string, ClanMember> clanMembers
    {
        // Every read returns a new dictionary, so adding or removing entries on the result leaves
        // this clan unchanged. Use AddMember, RemoveMember or SetMembers for that. Each read also
        // costs a full copy.
        get 
        {
            if (_clanMembers == null)
            {
                return null;
            }
            return new Dictionary<string, ClanMember> (_clanMembers);
        }
    }

    /// <summary>
    /// Total dungeon contribution amount.
    /// </summary>
    public int dungeonTotalContributions
    {
        get;
        set;
    }

    /// <summary>
    /// Required dungeon contribution amount.
    /// </summary>
    public int dungeonRequiredAmount
    {
        get;
        set;
    }

    /// <summary>
    /// Next dungeon bonus.
    /// </summary>
    public float dungeonNextBonus
    {
        get;
        set;
    }

    /// <summary>
    /// Current clan dungeon contribution bonus.
    /// </summary>
    public float dungeonBonus
    {
        get;
        set;
    }

    public DateTime lastInfoUpdatedTimestamp
    {
        get;
        set;
    }

    public DateTime lastMemberListUpdatedTimestamp
    {
        get;
        set;
    }
    

    /// <summary>
    /// Set score.
    /// </summary>
    /// <param name="_score">float type score.</param>
    public void SetScore(float _score) {
        score = _score;
    }

    /// <summary>
    /// Add member when new user joins this dictionary.
    /// </summary>
    /// <param name="member">ClanMember data object.</param>
    public void AddMember(ClanMember member)
    {
        // A playerID already present keeps its old entry, yet the count-change notice still fires.
        if (_clanMembers != null)
        {
            if (!_clanMembers.ContainsKey(member.playerID)) {
                _clanMembers.Add(member.playerID, member);
            }

            Singleton<ClanModel>.instance.NumberOfClanMembersChanged(this);

        }
        else
        {
            Debug.LogError("Clan Members should never be null");
        }
    }

    /// <summary>
    /// Modify member's own game information.
    /// </summary>
    /// <param name="member">ClanMember data object.</param>
    public void ModifyMember(ClanMember member) {
        if (_clanMembers != null)
        {
            // Only an existing member is replaced, and an unknown playerID is not added. The cache
            // is still marked invalid and listeners are notified either way.
            if (_clanMembers.ContainsKey(member.playerID)) {
                _clanMembers[member.playerID] = member;
            }

            Singleton<ClanModel>.instance.clanMemberCacheInvalid = true;
            Singleton<ClanModel>.instance.NumberOfClanMembersChanged(this);
        }
        else
        {
            Debug.LogError("Clan Members should never be null");
        }
    }

    /// <summary>
    /// Remove member from this clan.
    /// Triggered when user leave, kicked or expelled.
    /// </summary>
    /// <param name="member">Clan member object.</param>
    public void RemoveMember(ClanMember member) {
        if(_clanMembers != null)
        {
            // Removing an absent member leaves the dictionary as it was, but the notices below
            // still fire.
            if (_clanMembers.ContainsKey(member.playerID)) {
                _clanMembers.Remove(member.playerID);
            }

            Singleton<ClanModel>.instance.clanMemberCacheInvalid = true;
            Singleton<ClanModel>.instance.NumberOfClanMembersChanged(this);
            if (Singleton<ClanModel>.instance.ClanChangedDelegate != null)
                Singleton<ClanModel>.instance.ClanChangedDelegate(this);
        }
        else
        {
            Debug.LogError("Clan Members should never be null");
        }
    }

    /// <summary>
    /// Set clan member with new dictionary.
    /// </summary>
    /// <param name="newMembers">Clan member object.</param>
    public void SetMembers(Dictionary<string, ClanMember> newMembers) {
        if(newMembers == null)
        {
            Debug.LogError("Trying to set members to be null!");
            return;
        }

        // The caller's dictionary is stored as it is, so later changes the caller makes to it show
        // up here without any notice.
        _clanMembers = newMembers;
        Singleton<ClanModel>.instance.NumberOfClanMembersChanged(this);
        
        if (Singleton<ClanModel>.instance.ClanChangedDelegate != null)
            Singleton<ClanModel>.instance.ClanChangedDelegate(this);
    }

    /// <summary>
    /// Compare this Clan with right Clan to compare and get information.
    /// e.g. SortClans(Clan.Compare)
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public int Compare(Clan left, Clan right)
    {
        // Scores are cut to int before subtracting, so 3.7 and 3.2 compare equal (3 - 3 = 0).
        return (int)left.score - (int)right.score;
    }

    /// <summary>
    /// Get top 10 dictionary by score.
    /// If there is no member, this returns empty list.
    /// </summary>
    /// <returns></returns>
    public List<string> GetTopTen()    {
        // Picks the highest remaining score up to ten times, skipping codes already chosen.
        // Because the test is strictly greater, a tie goes to whichever member the dictionary
        // enumerates first. E.g. 12 members give 10 codes and 4 members give 4.
        var topTen = new List<string>();

        int topTenCount = clanMembers.Count >= 10 ? 10 : clanMembers.Count;
        string topTenMemberCode = string.Empty;
        float topTenScore = -1;

        for (int i=0; i < topTenCount; i++)
        {
            topTenMemberCode = string.Empty;
            topTenScore = -1;
            foreach(var member in clanMembers)
            {
                var score = member.Value.score;
                var memberCode = member.Key;
                if(!topTen.Contains(memberCode) && score > topTenScore)
                {
                    topTenMemberCode = memberCode;
                    topTenScore = score;
                }
            }
            topTen.Add(topTenMemberCode);
        }
        return topTen;
    }

    public ClanMember GetMember(string iPlayerID)
    {
        if (clanMembers.ContainsKey(iPlayerID))
            return clanMembers[iPlayerID];
        else
            return null;
    }

    public void ModifyEquipment(string iPlayerCode, EquipmentCategory iCategory, EquipmentID iLook) {
        if (_clanMembers != null)
        {
            if (clanMembers.ContainsKey(iPlayerCode) && clanMembers[iPlayerCode].equipment != null)
            {
                // An existing category is overwritten and a missing one is added. A member without
                // an equipment map is left unchanged.
                if(clanMembers[iPlayerCode].equipment.ContainsKey(iCategory))
                    clanMembers[iPlayerCode].equipment[iCategory] = iLook;
                else
                    clanMembers[iPlayerCode].equipment.Add(iCategory, iLook);
            }
        }
        
        else
        {
            Debug.LogError("Clan Members should never be null");
        }
    }

    public Dictionary<EquipmentCategory, EquipmentID> GetEquipment(string iPlayerCode)
    {
        // Starts from the default look for all five categories, then overlays what the member has.
        // An unknown player or a null equipment map yields only the defaults.
        var result = new Dictionary<EquipmentCategory, EquipmentID>();

        result.Add(EquipmentCategory.Aura,  EquipmentID.AuraDefault);
        result.Add(EquipmentCategory.Hat,   EquipmentID.HatDefault);
        result.Add(EquipmentCategory.Slash, EquipmentID.SlashDefault);
        result.Add(EquipmentCategory.Suit,  EquipmentID.SuitDefault);
        result.Add(EquipmentCategory.Weapon,EquipmentID.WeaponDefault);

        if (clanMembers.ContainsKey(iPlayerCode) && clanMembers[iPlayerCode].equipment != null)
        {
            foreach (var item in clanMembers[iPlayerCode].equipment)
                result[item.Key] = item.Value;
        }
        return result;
    }
}
