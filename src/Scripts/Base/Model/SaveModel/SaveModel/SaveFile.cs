/*
 * Builds, checks and restores one save string. TypedSaveFile collects a child dictionary from
 * every class implementing ISavable<T>, reflects over them to call their SaveToSaveDict and
 * LoadFromSaveDict methods, and packs the result into compressed JSON in saveString. The
 * serialization hooks hash and obscure that string into playerData before the file is written,
 * then compare it back after reading and empty the save on a mismatch. Load must run before Save,
 * because only LoadSaveString fills the reflected maps through SetupSavables.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;

using CodeStage.AntiCheat.ObscuredTypes;
using FullSerializer;
using UnityEngine;

[System.Serializable]
[fsObject(Processor = typeof(SaveFileProcessor))]
public class SaveFile
{
    /// <summary>
    /// One serializer shared by every save file, used for the inner saveString JSON.
    /// </summary>
    protected static readonly fsSerializer serializer = new fsSerializer();

    /// <summary>
    /// Goes up by one per Save; -1 marks a save emptied by InvalidateSave.
    /// </summary>
    public int saveCount = 0;

    /// <summary>
    /// Compressed JSON of every savable's child dictionary; LoadSaveString skips parsing when it is
    /// empty.
    /// </summary>
    public string saveString = string.Empty;

    /// <summary>
    /// Obscured SHA-256 hash of saveString, rebuilt just before serialization and checked just
    /// after deserialization.
    /// </summary>
    public string playerData = string.Empty;

    /// <summary>
    /// Keyed by savable class, holding the value of its static instance property; null entries are
    /// skipped on save and load.
    /// </summary>
    protected Dictionary<Type, System.Object> instances;

    protected Dictionary<Type, MethodInfo> getSaveDictMethods;

    protected Dictionary<Type, MethodInfo> loadSaveDictMethods;

    public void Save()
    {
        // The string is rebuilt before the count rises, so a failed build still counts as a save
        // but keeps the previous string.
        saveString = GetSaveString();
        saveCount++;
    }

    public bool Load()
    {
        bool result = true;
        // Exceptions rethrown by LoadSaveString are turned into a false result here instead of
        // reaching the caller.
        try
        {
            LoadSaveString();
        }
        catch (System.Exception e)
        {
            GHDebug.LogError("LoadSaveString failed!");
            GHDebug.LogError(e.ToString() + ": " + e.Message);
            result = false;
        }

        return result;
    }

    /// <summary>
    /// An untyped SaveFile has no savables, so it always produces an empty string.
    /// </summary>
    protected virtual string GetSaveString()
    {
        return string.Empty;
    }

    public virtual void LoadSaveString()
    {
    }

    protected virtual void SetupSavables()
    {
    }

    /// <summary>
    /// Prepares for save by hashing and obscuring the save string into the player data.
    /// This method is called from the OnSerializing callback
    /// </summary>
    internal void PrepareForSave()
    {
        playerData = CryptoController.HashSHA256(saveString);
        // The same EncryptDecrypt call is used in PrepareForLoad to turn this back into the plain
        // hash.
        playerData = ObscuredString.EncryptDecrypt(playerData);
    }

    /// <summary>
    /// Prepares for loading the JSON string 
    /// by compairing the player data with the JSON to see if the data was tampered
    /// </summary>
    internal void PrepareForLoad()
    {
        try
        {
            playerData = ObscuredString.EncryptDecrypt(playerData);

            // This amounts to skipping the check only when both isTestMode and loadFromTestSave
            // are set.
            if (!GameModel.isTestMode || (GameModel.isTestMode && !GameModel.loadFromTestSave))
            {
                // If even one character of saveString changed after writing, its hash no longer
                // equals the stored one and the save is emptied.
                if (!playerData.Equals(CryptoController.HashSHA256(saveString)))
                {
                    GHDebug.LogError("Save file hash check failed!!");
                    InvalidateSave();
                }
            }
        }
        catch (System.Exception e)
        {
            GHDebug.LogError("Decryption fail! Save file tempered!");
            GHTool.LogErrorInTestMode(e.ToString() + ": " + e.Message);
            // A failure to reverse or compare the hash also empties the save rather than loading
            // unchecked data.
            InvalidateSave();
        }
    }

    protected void InvalidateSave()
    {
        // -1 also matches what SaveModel.GetSaveCount reports when there is no file.
        saveCount = -1;
        saveString = string.Empty;
    }

    //method to mark which method should get called before serialization
    [System.Runtime.Serialization.OnSerializingAttribute]
    internal void OnSerializing(System.Runtime.Serialization.StreamingContext context)
    {
        //Call the method to prepare for save
        PrepareForSave();
    }

    //method to make which method should get called after deserialization
    [System.Runtime.Serialization.OnDeserializedAttribute]
    internal void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
    {
        //Call the method to prepare for load
        PrepareForLoad();
    }
}

public class TypedSaveFile<ISavableDerivedType> : SaveFile where ISavableDerivedType : ISavable<ISavableDerivedType>
{
    protected override string GetSaveString()
    {
        SaveDict<ISavableDerivedType> saveDict = new SaveDict<ISavableDerivedType>();
        try
        {
            foreach (Type savableType in instances.Keys)
            {
                if (instances[savableType] != null)
                {
                    SaveDict<ISavableDerivedType> childDict = new SaveDict<ISavableDerivedType>();
                    // MethodInfo.Invoke wraps any exception thrown by the savable in a
                    // TargetInvocationException, which the catch below unwraps.
                    getSaveDictMethods[savableType].Invoke(instances[savableType], new object[] { childDict });
                    // Each child is stored under the class's short Name, which is also the key
                    // LoadSaveString looks up.
                    saveDict.Add(savableType.Name, childDict);
                }
            }
        }
        catch (System.Exception e)
        {
            if (e.InnerException != null)
            {
                e = e.InnerException;
            }
            Singleton<ExceptionHandlerScript>.instance.HandleException(e.Message, e.StackTrace, LogType.Exception);
            // On failure the previous saveString is returned, so the last good data is written
            // again instead of nothing.
            return saveString;
        }

        fsData json;
        serializer.TrySerialize(saveDict, out json);
        return fsJsonPrinter.CompressedJson(json);
    }

    public override void LoadSaveString()
    {
        try
        {
            // The maps are rebuilt on every load, so this must come before the loop over
            // instances.
            SetupSavables();

            SaveDict<ISavableDerivedType> saveDict = new SaveDict<ISavableDerivedType>();
            if (saveString != null && saveString.Length > 0)
            {
                fsData json = fsJsonParser.Parse(saveString);
                // Any failure or warning throws here, ending the load through the catch below.
                serializer.TryDeserialize(json, ref saveDict).AssertSuccessWithoutWarnings();
                // The dictionary is flagged non-empty only when it came from saved text.
                saveDict.isEmpty = false;
            }

            foreach (Type savableType in instances.Keys)
            {
                if (instances[savableType] != null)
                {
                    // A savable with no entry in the save receives an empty child dictionary, so
                    // new savables still get initialized.
                    SaveDict<ISavableDerivedType> childDict = saveDict.GetValueOrEmpty<SaveDict<ISavableDerivedType>>(savableType.Name);
                    loadSaveDictMethods[savableType].Invoke(instances[savableType], new object[] { childDict });
                }
            }
        }
        catch (System.Exception e)
        {
            if (e.InnerException != null)
            {
                e = e.InnerException;
            }
            Singleton<ExceptionHandlerScript>.instance.HandleException(e.Message, e.StackTrace, LogType.Exception);
            GHDebug.LogError("Failed to load save file: " + e.Message);
            // A bare throw rethrows the original caught exception, not the unwrapped inner one
            // assigned to e.
            throw;
        }
    }

    protected override void SetupSavables()
    {
        instances = new Dictionary<Type, System.Object>();
        getSaveDictMethods = new Dictionary<Type, MethodInfo>();
        loadSaveDictMethods = new Dictionary<Type, MethodInfo>();

        Type iSavableType = typeof(ISavable<ISavableDerivedType>);
        Assembly assembly = iSavableType.Assembly;
        // Only classes in the assembly that declares ISavable<T> are found.
        IEnumerable<Type> savableTypes = assembly.GetTypes().Where(t => iSavableType.IsAssignableFrom(t) && t.IsClass);

        foreach (Type savableType in savableTypes)
        {
            // FlattenHierarchy lets the lookup find a static instance property inherited from a
            // base class.
            instances.Add(savableType, savableType.GetProperty("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy).GetValue(null, null));
            getSaveDictMethods.Add(savableType, savableType.GetMethod("SaveToSaveDict", new Type[] { typeof(SaveDict<ISavableDerivedType>) }));
            loadSaveDictMethods.Add(savableType, savableType.GetMethod("LoadFromSaveDict", new Type[] { typeof(SaveDict<ISavableDerivedType>) }));
        }
    }
}
