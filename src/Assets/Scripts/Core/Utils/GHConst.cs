public static class GHConst
{
	/// <summary>
	/// The info docs that the server may send newer versions of (see InfoDocsUpdater)
	/// </summary>
	public static readonly string[] SERVER_INFO_FILES = new string[]
	{
		"ActiveSkillInfo",
		"ArtifactInfo",
		"AssetBundleInfo",
		"BackgroundCycleInfo",
		"BackgroundInfo",
		"DailyRewardsInfo",
		"DungeonMonsterBrakeInfo",
		"DungeonMonsterReference",
		"DungeonMonsterSetUp",
		"EquipmentInfo",
		"GlobalEventInfo",
		"GlobalEventTasksInfo",
		"HelperImprovementsInfo",
		"HelperInfo",
		"HelperSkillInfo",
		"LocalizationInfo",
		"NewPrizeInfoDoc",
		"PerkInfo",
		"PetInfo",
		"ServerVarsInfo",
		"ShopDisplayInfo",
		"SkillTreeInfo",
		"TournamentBucketInfo",
	};
}
