public enum SoundEnum
{
    /// <summary>
    /// none is 0, so an unset field reads as none; values follow declared order from here.
    /// </summary>
    none,
    TapButton1,                        /// equipment
    TapButton2,                        /// equipment
    CollectCoin,                       /// gold
    CollectCoin2,                      /// gold
    Hit1,                              /// boss hit
    Hit2,                              /// boss hit
    BossSpawned,                       /// boss spawned
    BossDeath,                         /// boss death
    Swing,                             /// hero attack
    MonsterNoise1,                     /// monster
    MonsterNoise2,                     /// monster
    MonsterNoise3,                     /// monster???
    MonsterNoise4,                     /// monster???
    MonsterNoise5,                     /// monster???
    Slice3,                            /// ??? done slashing boss
    Unavailable,                       /// pet button
    HalfMonsterSlash,                  /// monster dies
    ChargeAttack,
    ArrowLaunch,                       /// helper
    MagicLaunch,                       /// helper
    MonsterDeath,                      /// monster???
    BladeSlice1,                       /// equipment
    BladeSlice2,                       /// equipment
    BladeSlice3,                       /// equipment
    MagicSlice1,                       /// equipment
    MagicSlice2,                       /// equipment
    MagicSlice3,                       /// equipment
    MonsterTapHit,                     /// monster hit
    BurstCharge,                       /// charge level up active skill burst damage
    HeroSlash,                         /// hero attack
    FairyTap,                          /// round complete
    HeroSpawn,                         /// new hero
    HeroLevelUp,                       /// Fairy and tap level up happens
    CollectRelic,                      /// collect an artifact relic sound
    Upgrade,                           /// Upgrade, purchase anything with gold
    ActiveSkillActivated,              /// activate active skill
    DiamondSound,                      /// newly added,
    Fart,                              /// play with pet
    Bark,                              /// play with pet
    /// <summary>
    /// soundPrestige breaks the naming pattern; refer to it as spelled.
    /// </summary>
    soundPrestige,
    RewardSoundBG,                     /// when offline gold pop ups appear
    RewardExplosion,
    Sparkle,
    HelperGrowQTE,
    HelperShrinkQTE,
    LightningAttack,
    /// <summary>
    /// BladeSlice4 and 5 are 47 and 48, not next to BladeSlice1 to 3 (22 to 24), so stepping on
    /// from BladeSlice3 by value does not reach them.
    /// </summary>
    BladeSlice4,
    BladeSlice5,
    HeavenlyStrike1,
    HeavenlyStrike2,
    ChestOpen,
    ClanShipEnter,
    CrateLaunch,
    ClanCrateOpen,
    FairyTap2,
    HeavyChestImpact,
    BigCoin,
    FireSwordStart,
    FireSwordLoop,
    FireSwordSwipe,
    ManaRegen,
    Doom,
    MakeItRain,
    PetChirp2,
    PetTapQTEComplete,
    PetQTEMashFinisher,
    ElectricLoop,
    ElectricStart,
    PetFlyUpQTE,
    ClanShipLoop,
    SwordClink,
    CymbalRoll,
    IntroRainLoop,
    Intro,
    Shing,
    LowBoom,
    /// <summary>
    /// FairyEnter is last; adding after it keeps every earlier value unchanged.
    /// </summary>
    FairyEnter
}
