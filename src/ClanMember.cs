/*
 * Holds one player's clan profile, parsed from a server data dictionary read by keys such as
 * "player_code" and "max_stage". It also keeps an equipment map with one entry per category, which
 * starts from five defaults and is overwritten by any entries in the "equipment" list. Both data
 * constructors set the update timestamp to DateTime.MinValue, and Compare and CompareTo both order
 * members by stageCount, highest first.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System;

public class ClanMember : IComparer<ClanMember>, IComparable<ClanMember> {
	public string playerID;
	public string playerName;
	public PetID highestPetID;
	public int currentStage;
	public double stageCount;
	public float score;
	public int totalQuestCount;
	public int weeklyQuestCount;
	public int rank;
	public int artifactCount;
	public string clanCode;
	public string clanName;
	public ClanIconID clanIconID;
	public ClanRole clanRole;
	public AvatarID avatarID;
	public string lastUsed;
	public int totalTournamentsCount;
	public int highestTournamentRank;
	public string countryCode;
	public int clanCratesShared;
	public double titanPoints;
	/// <summary>
	/// Built with a comparer from GHComparers for its keys. InitEquipment must run once per
	/// instance, because Dictionary.Add throws ArgumentException for a key that is already present.
	/// </summary>
	public Dictionary<EquipmentCategory, EquipmentID> equipment = new Dictionary<EquipmentCategory, EquipmentID>( GHComparers.EquipmentCategoryComparer );
	
	
	/// <summary>
	/// Every constructor sets this to DateTime.MinValue, so a real time only appears once other
	/// code stamps it.
	/// </summary>
	public DateTime lastInfoUpdatedTimestamp;	// This is when I last got data for this player.
	
	
	public ClanMember() {
		lastInfoUpdatedTimestamp = DateTime.MinValue;
		
		InitEquipment();
	}
	
	/// <summary>
	/// Chains to the dictionary constructor, so parsing lives in one place.
	/// </summary>
	public ClanMember( ServerResponse response ) : this( response.GetData() ) {
	}
	
	public ClanMember( Dictionary<string, object> data ) {
		playerID = GHTool.GetValueOrDefault<string>( "player_code", data );
		playerName = GHTool.GetValueOrDefault<string>( "name", data );
		highestPetID = GHTool.GetValueOrDefault<PetID>( "highest_pet_id", data );
		currentStage = GHTool.GetValueOrDefault<int>( "stage", data );
		// stageCount comes from "max_stage" and drives both comparers, while currentStage comes
		// from the separate "stage" key.
		stageCount = GHTool.GetValueOrEmpty<double>( "max_stage", data );
		score = GHTool.GetValueOrEmpty<float>( "score", data );
		totalQuestCount = GHTool.GetValueOrDefault<int>( "total_clan_quests", data );
		weeklyQuestCount = GHTool.GetValueOrDefault<int>( "weekly_dungeon_count", data );
		rank = GHTool.GetValueOrEmpty<int>( "rank", data );
		artifactCount = GHTool.GetValueOrEmpty<int>( "artifacts", data );
		clanCode = GHTool.GetValueOrDefault<string>( "clan_code", data );
		clanName = GHTool.GetValueOrDefault<string>( "clan_name", data );
		clanIconID = GHTool.GetValueOrDefault<ClanIconID>( "clan_icon", data );
		clanRole = GHTool.GetValueOrDefault<ClanRole>( "role", data );
		avatarID = GHTool.GetValueOrDefault<AvatarID>( "current_avatar", data );
		clanCratesShared = GHTool.GetValueOrDefault<int>( "crates_shared", data );
		// lastUsed is the only field given an explicit fallback, string.Empty.
		lastUsed = GHTool.GetValueOrDefault<string>( "last_used", data, string.Empty );
		totalTournamentsCount = GHTool.GetValueOrDefault<int>( "total_tournaments", data );
		highestTournamentRank = GHTool.GetValueOrDefault<int>( "highest_tournament", data );
		titanPoints = GHTool.GetValueOrDefault<double>( "titan_points", data );
		countryCode = GHTool.GetValueOrDefault<string>( "country_code", data );
		lastInfoUpdatedTimestamp = DateTime.MinValue;
		
		// Defaults go in before the server list, so any category the server omits keeps its
		// default look.
		InitEquipment();
		
		List<object> tmpEquipment = GHTool.GetValueOrEmpty<List<object>>( "equipment", data );
		
		// Entries that are not dictionaries are skipped. When two entries share a category, the
		// later one wins because the indexer overwrites.
		for ( int i = 0 ; i < tmpEquipment.Count ; i++ ) {
			Dictionary<string,object> equipData = tmpEquipment[i] as Dictionary<string,object>;
			if ( equipData != null ) {
				EquipmentCategory cat = GHTool.GetValueOrDefault<EquipmentCategory>( "EquipmentCategory", equipData );
				EquipmentID id = GHTool.GetValueOrDefault<EquipmentID>( "LookID", equipData );
				
				equipment[cat] = id;
			}
		}
	}
	
	private void InitEquipment() {
		equipment.Add( EquipmentCategory.Aura, EquipmentID.AuraDefault );
		equipment.Add( EquipmentCategory.Hat, EquipmentID.HatDefault );
		equipment.Add( EquipmentCategory.Slash, EquipmentID.SlashDefault );
		equipment.Add( EquipmentCategory.Suit, EquipmentID.SuitDefault );
		equipment.Add( EquipmentCategory.Weapon, EquipmentID.WeaponDefault );
	}
	
	/// <summary>
	/// Positive when right has the higher stageCount, so sorting gives descending order: left 120
	/// and right 150 give 30, and left sorts after right. The double difference is truncated to
	/// int, so a gap of 0.4 yields 0 and the two compare as equal.
	/// </summary>
	public int Compare(ClanMember left, ClanMember right) {
		return (int) (right.stageCount - left.stageCount);
	}
	
	/// <summary>
	/// Same ordering as Compare, with this as left.
	/// </summary>
	public int CompareTo(ClanMember other) {
		return (int) (other.stageCount - this.stageCount);
	}
}
