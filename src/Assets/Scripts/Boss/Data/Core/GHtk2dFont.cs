/// <summary>
/// Font choices for titan, stage, battle and boss text, including Asian variants.
/// </summary>
public enum GHtk2dFont
{
    TitanOrange,
    TitanRed,
    TitanWhite,
    RedOutline,
    StageRed,
    StagePurple,
    StageGreen,
    StageBlue,
    Battle,
    BattleAsian,
    BigBoss,
    BigBossAsian,
    MiniBoss,
    MiniBossAsian,
    Gold10XAsian
}
