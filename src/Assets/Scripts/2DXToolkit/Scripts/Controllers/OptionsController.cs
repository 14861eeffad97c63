/*
 * Holds the player's option settings as properties set only inside this class, and changes them
 * through its toggle and cycle methods. Those methods also pass the new value on to audio,
 * frame-rate, fairy, background or game-restart code. The eight values are written to and read
 * from a SaveDict under fixed keys, and the server save and load paths reuse those two methods
 * through a temporary SaveDict. The two delegates fire only from the notification toggle, the
 * rounding toggle and an actual change of upgrade amount.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The values are saved as ints, and UpgradeMax is -1, apart from the three positive values, so it
/// round-trips through the same int slot.
/// </summary>
public enum UpgradeAmount
{
    Upgrade1    = 1,
    Upgrade10   = 10,
    Upgrade100  = 100,
    UpgradeMax  = -1
};

public class OptionsController : Singleton<OptionsController>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave
{
    //PUBLIC VARIABLES
    #region - PUBLIC VARIABLES
    public System.Action UpgradeAmountChangedDelegate;
    public System.Action<bool> NotificationOptionChangedDelegate;
    #endregion
    //----------------------------

    //PROPERTIES
    #region - PROPERTIES

    public int optionVolume
    {
        get;
        private set;
    }
    public int optionMusic
    {
        get;
        private set;
    }
    public bool optionNotification
    {
        get;
        private set;
    }
    public UpgradeAmount upgradeAmount
    {
        get;
        private set;
    }
    
    public bool roundUpgrades
    {
        get;
        private set;
    }
    
    public bool showScientific
    {
        get;
        private set;
    }
    
    public bool lowSettingsMode
    {
        get;
        private set;
    }

    public bool lockBackground
    {
        get;
        private set;
    }

    #endregion
    //----------------------------

    #region - ISavable
    public void SaveToSaveDict (SaveDict<ISavableGlobal> writeToThis)
    {
        // These keys must match the ones read in LoadFromSaveDict; rounding is stored under
        // "roundedUpgrade", not the property name, and the enum is cast so UpgradeMax is written
        // as -1.
        writeToThis.Add("optionVolume",         optionVolume);
        writeToThis.Add("optionMusic",          optionMusic);
        writeToThis.Add("optionNotification",   optionNotification);
        writeToThis.Add("upgradeAmount",        (int)upgradeAmount);
        writeToThis.Add("roundedUpgrade",       roundUpgrades);
        writeToThis.Add("showScientific",       showScientific);
        writeToThis.Add("lowSettingsMode",      lowSettingsMode);
        writeToThis.Add("lockBackground",       lockBackground);
    }

    public void LoadFromSaveDict (SaveDict<ISavableGlobal> readFromThis)
    {
        // A missing key falls back to its default: notifications on, volume and music at 2,
        // Upgrade10, and every other flag off. Properties are assigned directly, so no delegate
        // fires and no audio or frame-rate change happens here.
        optionNotification  = readFromThis.GetValueOrDefault("optionNotification",  true);
        optionVolume        = readFromThis.GetValueOrDefault("optionVolume",        2);
        optionMusic         = readFromThis.GetValueOrDefault("optionMusic",         2);
        // An int outside UpgradeAmount still casts, and ChangeUpgradeAmount then matches no branch
        // and leaves it unchanged.
        upgradeAmount       = (UpgradeAmount)readFromThis.GetValueOrDefault("upgradeAmount",  (int)UpgradeAmount.Upgrade10);
        roundUpgrades       = readFromThis.GetValueOrDefault("roundedUpgrade",      false);
        showScientific      = readFromThis.GetValueOrDefault("showScientific",      false);
        lowSettingsMode     = readFromThis.GetValueOrDefault("lowSettingsMode",     false);
        lockBackground      = readFromThis.GetValueOrDefault("lockBackground",      false);
    }

    #endregion

    #region - IServerSave

    public void SaveToServer (Dictionary<string, object> saveDict)
    {
        // Fills a fresh SaveDict so the keys and casts match the local save. Each entry is then
        // copied with the indexer, which overwrites a key already in the caller's dictionary
        // instead of throwing.
        SaveDict<ISavableGlobal> dict = new SaveDict<ISavableGlobal>();
        SaveToSaveDict(dict);
        foreach (var item in dict)
        {
            saveDict[item.Key] = item.Value;
        }
    }

    public void LoadFromServer (Dictionary<string, object> saveDict)
    {
        // Wrapping the server data lets the defaults in LoadFromSaveDict cover any key it lacks.
        SaveDict<ISavableGlobal> dict = new SaveDict<ISavableGlobal>(saveDict);
        LoadFromSaveDict(dict);
    }

    public void SyncToServer (Dictionary<string, object> saveDict) {}

    #endregion

    //PUBLIC METHODS
    #region - PUBLIC METHODS
    public int ChangeSFXVolume()
    {
        // Cycles through as many levels as SoundLevel has names and wraps to 0; with four names, 3
        // becomes (3+1)%4 = 0. The level is sent to AudioController before it is returned.
        optionVolume = (optionVolume+1)%System.Enum.GetNames(typeof(SoundLevel)).Length;
        Singleton<AudioController>.instance.SetEffectsVolume (optionVolume);
        return optionVolume;
    }

    public int ChangeGameMusicVolume()
    {
        optionMusic = (optionMusic+1)%System.Enum.GetNames(typeof(SoundLevel)).Length;
        Singleton<AudioController>.instance.SetMusicVolume (optionMusic);
        return optionMusic;
    }

    public bool ToggleLocalNotifications ()
    {
        optionNotification = !optionNotification;
        
        if(NotificationOptionChangedDelegate != null)
        {
            NotificationOptionChangedDelegate(optionNotification);
        }

        return optionNotification;
    }

    public bool ToggleFairy ()
    {
        // The fairy setting is stored on FairyController, so it is not among the keys saved here.
        Singleton<FairyController>.instance.optionFairyVideoOn = !Singleton<FairyController>.instance.optionFairyVideoOn;
        return Singleton<FairyController>.instance.optionFairyVideoOn;
    }

    public bool ToggleRoundUpgrades()
    {
        roundUpgrades = !roundUpgrades;
        if (UpgradeAmountChangedDelegate != null)
        {
            UpgradeAmountChangedDelegate();
        }

        return roundUpgrades;
    }

    public void ToggleScientific()
    {
        showScientific = !showScientific;
        // A change of number format takes effect through a full game restart.
        Singleton<GameController>.instance.RestartGame();
    }

    public void ToggleQualitySettingsSettings(bool changeSettings = false)
    {
        // With the default false this only reapplies the current mode's frame rate; true flips the
        // mode first.
        if (changeSettings)
            Singleton<OptionsController>.instance.lowSettingsMode = !Singleton<OptionsController>.instance.lowSettingsMode;
        
        // vSync is turned off because Unity ignores Application.targetFrameRate while vSyncCount
        // is nonzero.
        QualitySettings.vSyncCount = 0;
        if (Singleton<OptionsController>.instance.lowSettingsMode)
        {
            Application.targetFrameRate = 30;
        }
        else
        {
            Application.targetFrameRate = 60;
        }
    }
    
    public void ToggleLockStageBackgrounds()
    {
        // Does nothing until background locking is unlocked; otherwise the flag flips before
        // BackgroundModel is told.
        if (Singleton<PlayerModel>.instance.hasUnlockedBackgroundLocking)
        {
            lockBackground = !lockBackground;
            Singleton<BackgroundModel>.instance.LockBackground();
        }
    }
    
    public UpgradeAmount ChangeUpgradeAmount()
    {
        // Steps 1 → 10 → 100 → Max → 1 through SetNumUpgrades, so the delegate fires once per
        // call.
        if (upgradeAmount == UpgradeAmount.Upgrade1)
        {
            SetNumUpgrades(UpgradeAmount.Upgrade10);
        }
        else if (upgradeAmount == UpgradeAmount.Upgrade10)
        {
            SetNumUpgrades(UpgradeAmount.Upgrade100);
        }
        else if (upgradeAmount == UpgradeAmount.Upgrade100)
        {
            SetNumUpgrades(UpgradeAmount.UpgradeMax);
        }
        else if (upgradeAmount == UpgradeAmount.UpgradeMax)
        {
            SetNumUpgrades(UpgradeAmount.Upgrade1);
        }
        
        Debug.Log("upgrade amount set to: " + upgradeAmount);

        return upgradeAmount;
    }

    public void SetNumUpgrades(UpgradeAmount _upgradeAmount)
    {
        bool notifyUpgradeChange = false;
        if (upgradeAmount != _upgradeAmount)
        {
            notifyUpgradeChange = true;
        }
                
        // Assigned before the delegate runs so listeners read the new amount; setting the same
        // value again sends nothing.
        upgradeAmount = _upgradeAmount;
        
        if (notifyUpgradeChange && UpgradeAmountChangedDelegate != null)
        {
            UpgradeAmountChangedDelegate();
        }
    }
    #endregion
    //----------------------------
}
