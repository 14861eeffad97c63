public enum AudioGroupEnum
{
    SoundEffects,
    Helpers,
    Special,
    DungeonSoundEffects
}

public enum AudioLevel
{
}
