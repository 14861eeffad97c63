using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioController : Singleton<AudioController>
{
    //volume of each SoundLevel (Mute, Low, Medium, High)
    private static readonly float[] LEVEL_VOLUMES = new float[] { 0f, 0.33f, 0.66f, 1f };
    //voices each group may play at once, the oldest one-shot is taken over past that
    private const int MAX_SOURCES_PER_GROUP = 8;
    private const float UNSOLO_FADE_TIME = 1f;

    public float effectsVolume { get; private set; }
    public float musicVolume { get; private set; }
    public bool isSpecialSolo { get; private set; }
    public bool isDungeonSound { get; private set; }
    public bool isMusicPlaying { get; private set; }
    public MusicEnum currentMusic { get; private set; }

    private AudioSource musicSource;
    private Dictionary<AudioGroupEnum, List<AudioSource>> groupSources = new Dictionary<AudioGroupEnum, List<AudioSource>>();
    private Dictionary<AudioSource, SoundEnum> sourceSounds = new Dictionary<AudioSource, SoundEnum>();
    //volume each source was asked to play at, before the group volume
    private Dictionary<AudioSource, float> sourceVolumes = new Dictionary<AudioSource, float>();
    //the mixer: how loud each group is heard (0 is silent)
    private Dictionary<AudioGroupEnum, float> groupMixerVolumes = new Dictionary<AudioGroupEnum, float>();
    private float musicMixerVolume = 1f;

    void Awake()
    {
        effectsVolume = LEVEL_VOLUMES[(int)SoundLevel.Medium];
        musicVolume = LEVEL_VOLUMES[(int)SoundLevel.Medium];

        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;

        Singleton<GameController>.instance.SaveFileLoadedDelegate += SaveFileLoadedHandler;
        Singleton<GameController>.instance.GameLoadedDelegate += MainGameSoundOn;

        //first asked for once the game is already up
        if (GameController.isGameLoaded)
        {
            SaveFileLoadedHandler();
            MainGameSoundOn();
        }
    }

    void OnDestroy()
    {
        Singleton<GameController>.instance.SaveFileLoadedDelegate -= SaveFileLoadedHandler;
        Singleton<GameController>.instance.GameLoadedDelegate -= MainGameSoundOn;
    }

    private void SaveFileLoadedHandler()
    {
        SetEffectsVolume(Singleton<OptionsController>.instance.optionVolume);
        SetMusicVolume(Singleton<OptionsController>.instance.optionMusic);
    }

    #region Sounds
    public AudioSource PlaySound(SoundEnum iSound, AudioGroupEnum iGroup = AudioGroupEnum.SoundEffects, float iVolume = 1f)
    {
        AudioSource source = GetFreeSource(iGroup);
        sourceSounds[source] = iSound;
        source.loop = false;
        source.pitch = 1f;
        sourceVolumes[source] = iVolume;
        source.volume = iVolume * GetGroupVolume(iGroup);
        source.mute = GetGroupVolume(iGroup) <= 0f;
        source.Play();
        return source;
    }

    public AudioSource PlayRandomSound(SoundEnum[] iSounds, AudioGroupEnum iGroup = AudioGroupEnum.SoundEffects, float iVolume = 1f)
    {
        return PlaySound(iSounds[Random.Range(0, iSounds.Length)], iGroup, iVolume);
    }

    public void FadeOutSound(AudioSource iSource, float iDuration, bool iStopAtEnd = false)
    {
        if (iSource == null)
            return;

        StartCoroutine(FadeOutRoutine(iSource, iDuration, iStopAtEnd));
    }

    IEnumerator FadeOutRoutine(AudioSource iSource, float iDuration, bool iStopAtEnd)
    {
        float startVolume = iSource.volume;
        float timer = 0f;
        while (timer < iDuration)
        {
            timer += Time.deltaTime;
            iSource.volume = Mathf.Lerp(startVolume, 0f, timer / iDuration);
            yield return null;
        }
        iSource.volume = 0f;

        if (iStopAtEnd)
        {
            iSource.Stop();
            iSource.loop = false;
            iSource.volume = startVolume;
        }
    }

    private AudioSource GetFreeSource(AudioGroupEnum iGroup)
    {
        if (!groupSources.ContainsKey(iGroup))
        {
            groupSources[iGroup] = new List<AudioSource>();
        }
        List<AudioSource> sources = groupSources[iGroup];

        for (int i = 0; i < sources.Count; i++)
        {
            if (!sources[i].isPlaying)
            {
                sources.Add(sources[i]);
                sources.RemoveAt(i);
                return sources[sources.Count - 1];
            }
        }

        if (sources.Count < MAX_SOURCES_PER_GROUP)
        {
            AudioSource newSource = gameObject.AddComponent<AudioSource>();
            sources.Add(newSource);
            return newSource;
        }

        //all busy: take the oldest that does not loop, the list is kept oldest first
        for (int i = 0; i < sources.Count; i++)
        {
            if (!sources[i].loop)
            {
                AudioSource taken = sources[i];
                taken.Stop();
                sources.RemoveAt(i);
                sources.Add(taken);
                return taken;
            }
        }

        AudioSource extraSource = gameObject.AddComponent<AudioSource>();
        sources.Add(extraSource);
        return extraSource;
    }
    #endregion

    #region Music
    private void PlayMusic(MusicEnum iMusic)
    {
        if (isMusicPlaying && currentMusic == iMusic)
            return;

        currentMusic = iMusic;
        isMusicPlaying = true;
        musicSource.loop = true;
        ApplyMusicVolume();
        musicSource.Play();
    }

    public void StopMusic(MusicEnum iMusic)
    {
        if (isMusicPlaying && currentMusic == iMusic)
        {
            musicSource.Stop();
            isMusicPlaying = false;
        }
    }
    #endregion

    #region Volumes and mixer
    public void SetEffectsVolume(int iSoundLevel)
    {
        effectsVolume = LEVEL_VOLUMES[iSoundLevel];
        ApplyGroupVolumes();
    }

    public void SetMusicVolume(int iSoundLevel)
    {
        musicVolume = LEVEL_VOLUMES[iSoundLevel];
        ApplyMusicVolume();
    }

    //how loud a group is heard: the effects option times the mixer
    public float GetGroupVolume(AudioGroupEnum iGroup)
    {
        return effectsVolume * GetMixerVolume(iGroup);
    }

    //only the special group is heard, for the big reward and prestige animations
    public void SoloSpecialMixer()
    {
        StopCoroutine("UnSoloFadeRoutine");
        isSpecialSolo = true;
        foreach (AudioGroupEnum group in System.Enum.GetValues(typeof(AudioGroupEnum)))
        {
            groupMixerVolumes[group] = (group == AudioGroupEnum.Special) ? 1f : 0f;
        }
        musicMixerVolume = 0f;
        ApplyGroupVolumes();
        ApplyMusicVolume();
    }

    //the other groups come back in over a short time
    public void UnSoloSpecialFade()
    {
        isSpecialSolo = false;
        StopCoroutine("UnSoloFadeRoutine");
        StartCoroutine("UnSoloFadeRoutine");
    }

    IEnumerator UnSoloFadeRoutine()
    {
        Dictionary<AudioGroupEnum, float> startVolumes = new Dictionary<AudioGroupEnum, float>();
        foreach (AudioGroupEnum group in System.Enum.GetValues(typeof(AudioGroupEnum)))
        {
            startVolumes[group] = GetMixerVolume(group);
        }
        float startMusic = musicMixerVolume;

        float timer = 0f;
        while (timer < UNSOLO_FADE_TIME)
        {
            timer += Time.deltaTime;
            float t = Mathf.Clamp01(timer / UNSOLO_FADE_TIME);
            foreach (KeyValuePair<AudioGroupEnum, float> pair in startVolumes)
            {
                groupMixerVolumes[pair.Key] = Mathf.Lerp(pair.Value, GetSnapshotVolume(pair.Key), t);
            }
            musicMixerVolume = Mathf.Lerp(startMusic, 1f, t);
            ApplyGroupVolumes();
            ApplyMusicVolume();
            yield return null;
        }
    }

    //the clan dungeon (and the intro) is heard, the main game is not
    public void DungeonSoundOn()
    {
        isDungeonSound = true;
        SetSnapshot();
        PlayMusic(MusicEnum.ClanDungeonMusic);
    }

    public void MainGameSoundOn()
    {
        isDungeonSound = false;
        SetSnapshot();
        PlayMusic(MusicEnum.MainMusic);
    }

    private void SetSnapshot()
    {
        if (isSpecialSolo)
            return;

        StopCoroutine("UnSoloFadeRoutine");
        foreach (AudioGroupEnum group in System.Enum.GetValues(typeof(AudioGroupEnum)))
        {
            groupMixerVolumes[group] = GetSnapshotVolume(group);
        }
        musicMixerVolume = 1f;
        ApplyGroupVolumes();
        ApplyMusicVolume();
    }

    private float GetSnapshotVolume(AudioGroupEnum iGroup)
    {
        if (iGroup == AudioGroupEnum.DungeonSoundEffects)
            return isDungeonSound ? 1f : 0f;
        if (iGroup == AudioGroupEnum.Special)
            return 1f;
        return isDungeonSound ? 0f : 1f;
    }

    private float GetMixerVolume(AudioGroupEnum iGroup)
    {
        if (!groupMixerVolumes.ContainsKey(iGroup))
        {
            groupMixerVolumes[iGroup] = GetSnapshotVolume(iGroup);
        }
        return groupMixerVolumes[iGroup];
    }

    private void ApplyGroupVolumes()
    {
        foreach (KeyValuePair<AudioGroupEnum, List<AudioSource>> pair in groupSources)
        {
            float groupVolume = GetGroupVolume(pair.Key);
            bool mute = groupVolume <= 0f;
            for (int i = 0; i < pair.Value.Count; i++)
            {
                pair.Value[i].mute = mute;
                float requested;
                if (sourceVolumes.TryGetValue(pair.Value[i], out requested))
                    pair.Value[i].volume = requested * groupVolume;
            }
        }
    }

    private void ApplyMusicVolume()
    {
        musicSource.volume = musicVolume * musicMixerVolume;
        musicSource.mute = musicSource.volume <= 0f;
    }
    #endregion
}
