public enum DamageType
{
    Tap,
    TapCrit,
    Helper,
    Pet,
    Splash,
    Doom,
    ActiveSkillHeavenlyStrike,
    ActiveSkillShadowClone,
    ActiveSkillFireGolem,
    ActiveSkillMegaCoin
}
