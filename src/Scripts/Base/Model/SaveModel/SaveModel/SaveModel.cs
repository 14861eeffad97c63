/*
 * Keeps one SaveFile per savable kind (ISavableGlobal and ISavableSystem) and moves them between
 * memory and encrypted files in the platform's document folder. LoadMethod reads each file, or its
 * .bak copy, into a fresh typed SaveFile and then calls Load on it so every savable receives its
 * data. Saving runs on a repeating timer and on request. Each Save rebuilds the file's string,
 * serializes the whole SaveFile, encrypts it and writes it, with a backup copy at most every
 * fifteen minutes. A short cool-down, kept in saveTimer, turns bursts of save requests into one
 * deferred save. Test mode adds plain-text save and load paths, and the class can also upload the
 * current save strings or delete all files.
 */
using System;
using System.IO;
using System.Collections.Generic;

using MiniJSON;
using FullSerializer;
using UnityEngine;

public class SaveModel : Singleton<SaveModel>
{
    /// <summary>
    /// Null until LoadMethod runs; SaveMethod does nothing while it is null.
    /// </summary>
    public Dictionary<Type, SaveFile> allSaveFiles;

    /// <summary>
    /// Seconds left in the cool-down; WriteSaveFile sets it to MIN_SAVE_INTERVAL and Update counts
    /// it down.
    /// </summary>
    public float saveTimer = 0;

    /// <summary>
    /// Fixes which kinds are saved and loaded, and their order.
    /// </summary>
    private static List<Type> derivedISavableTypeList = new List<Type>() { typeof(ISavableGlobal), typeof(ISavableSystem) };

    private static fsSerializer _serializer = new fsSerializer();

    /// <summary>
    /// Static so WipeAndRestart can stop every later save, including the timer and deferred ones.
    /// </summary>
    private static bool canSave = true;

    /// <summary>
    /// Time of the last .bak copy per file name; it is held only in memory, so the first write of a
    /// session always makes a backup.
    /// </summary>
    private static Dictionary<string, System.DateTime> lastBackupTime = new Dictionary<string, System.DateTime>();

    /// <summary>
    /// 15 * 60 = 900 seconds between backup copies of the same file.
    /// </summary>
    private static double BACKUP_TIME = 15 * 60;
    private static float MIN_SAVE_INTERVAL = 3;

    //factory method
    public SaveFile GetTypedSaveFile(Type type)
    {
        // Only the two listed kinds get typed files; any other type gets a base SaveFile whose
        // save string is always empty.
        if (type == typeof(ISavableGlobal))
        {
            return new TypedSaveFile<ISavableGlobal>();
        }
        else if (type == typeof(ISavableSystem))
        {
            return new TypedSaveFile<ISavableSystem>();
        }

        if (GameModel.isTestMode)
        {
            GHDebug.Log("Returned a non typed save dict");
        }

        return new SaveFile();
    }

    public static fsSerializer serializer
    {
        get
        {
            return _serializer;
        }
    }

    private void Awake()
    {
        float saveSeconds = ServerVarsModel.minutesToAutoSave * 60;
        // The first autosave happens after one full interval, not at start; the interval is read
        // only once, here.
        InvokeRepeating("SaveLoop", saveSeconds, saveSeconds);

    }


    public static void AllowSaving(bool enabled)
    {
        canSave = enabled;
    }

    private void Update()
    {
        if (saveTimer > 0)
        {
            saveTimer -= Time.deltaTime;
        }
    }

    public List<Type> GetDerivedSavableTypes()
    {
        // Returns a copy so callers cannot change the static list.
        return new List<Type>(derivedISavableTypeList);
    }

    public int GetSaveCount(Type saveType)
    {
        if (allSaveFiles.ContainsKey(saveType))
        {
            return allSaveFiles[saveType].saveCount;
        }
        else
        {
            return -1;
        }
    }

    //save the save dict in memory into corresponding files
    private void SaveLoop()
    {
        Save(false);
    }

    public void Save(bool forceSave = false)
    {
        //if save timer is ticking count down
        if (!forceSave && saveTimer > 0)
        {
            CancelInvoke("DeferredSave");
            Invoke("DeferredSave", MIN_SAVE_INTERVAL);
            return;
        }

        // forceSave only skips the cool-down; WipeAndRestart's block through canSave still holds.
        if (canSave)
        {
            SaveMethod();
        }
    }

    private void DeferredSave()
    {
        Save(false);
    }

    private void SaveMethod()
    {
        if (allSaveFiles == null)
        {
            return;
        }

        foreach (Type iSavableDerivedType in derivedISavableTypeList)
        {
            if (allSaveFiles.ContainsKey(iSavableDerivedType))
            {
                // The string is rebuilt in memory first, and then the whole SaveFile is written.
                allSaveFiles[iSavableDerivedType].Save();
                WriteSaveFile(allSaveFiles[iSavableDerivedType], GetSaveFileName(iSavableDerivedType));
            }
        }
    }

    public bool LoadMethod()
    {
        // Stays true only if no kind could be read from disk, whether its file was missing or
        // unreadable; one successful read makes it false.
        bool failedLoadAsOldSave = true; //the player has save file but can't load properly from it, automatically say that has old failed save

        allSaveFiles = new Dictionary<Type, SaveFile>();
        foreach (Type iSavableDerivedType in derivedISavableTypeList)
        {
            // A fresh typed file is passed as the target that ReadSaveFile deserializes into.
            SaveFile saveFile = ReadSaveFile(GetSaveFileName(iSavableDerivedType), GetTypedSaveFile(iSavableDerivedType), iSavableDerivedType);
            if (saveFile == null)
            {
                // An unreadable or missing file is replaced by an empty typed file, so every kind
                // always has an entry.
                saveFile = GetTypedSaveFile(iSavableDerivedType);
            }
            else
            {
                failedLoadAsOldSave = false;
            }
            allSaveFiles.Add(iSavableDerivedType, saveFile);

            //load to set it up
            allSaveFiles[iSavableDerivedType].Load();
        }

        return failedLoadAsOldSave;

    }


    /// <summary>
    /// Writes save as test file.
    /// </summary>
    /// <param name="iSavableDerivedType">I savable derived type.</param>
    public void WriteTestFile(Type iSavableDerivedType)
    {
        // On desktop and in the editor the document path is empty, so this is a path relative to
        // the working directory.
        string path = GetDocumentPath() + iSavableDerivedType.ToString() + "test.txt";
        // This writes the plain in-memory string from the last Save, not the encrypted file.
        string saveString = GetSaveString(iSavableDerivedType);

        System.IO.File.WriteAllText(path, saveString);
    }

    /// <summary>
    /// Gets the save string for the dedicated type.
    /// </summary>
    /// <returns>The save string.</returns>
    /// <param name="iSavableDerivedType">I savable derived type.</param>
    public string GetSaveString(Type iSavableDerivedType)
    {
        if (allSaveFiles.ContainsKey(iSavableDerivedType))
        {
            return allSaveFiles[iSavableDerivedType].saveString;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Loads the test save.
    /// </summary>
    /// <param name="iSavableDerivedType">I savable derived type.</param>
    /// <returns><c>true</c>, if test save was loaded corrected, <c>false</c> otherwise.</returns>
    public bool LoadTestSave(Type iSavableDerivedType)
    {
        bool failedLoadAsOldSave = true;

        SaveFile saveFile = GetTypedSaveFile(iSavableDerivedType);
        string path = GetDocumentPath() + iSavableDerivedType.ToString() + "test.txt";

        //try to load save….
        if (System.IO.File.Exists(path))
        {
            string saveString = System.IO.File.ReadAllText(path);

            saveFile.saveString = saveString;

            // True when the test file is missing or empty.
            failedLoadAsOldSave = System.String.IsNullOrEmpty(saveString);
        }
        // The indexer replaces any entry already there, unlike Add in LoadMethod, but it needs
        // allSaveFiles to exist.
        allSaveFiles[iSavableDerivedType] = saveFile;

        //load to set it up
        allSaveFiles[iSavableDerivedType].Load();

        //return false means has save file
        return failedLoadAsOldSave;
    }

    public void UploadSaveToServer(string description, string panelMessage = null)
    {
        Dictionary<string, string> saves = new Dictionary<string, string>();
        List<Type> derivedTypeList = Singleton<SaveModel>.instance.GetDerivedSavableTypes();
        for (int i = 0; i < derivedTypeList.Count; i++)
        {
            // Keyed by the type's full name; values are the plain strings as of the last Save.
            saves.Add(derivedTypeList[i].ToString(), Singleton<SaveModel>.instance.GetSaveString(derivedTypeList[i]));
        }

        ServerAPI.UploadSave(description, saves, UploadSaveHandler, panelMessage);
    }

    private void UploadSaveHandler(ServerResponse result)
    {
        if (result.IsSuccess)
        {
            if (result.Sender != null)
            {
                string panelMesasge = result.Sender as string;
                // An alert is shown only when the response's Sender is a non-empty string.
                if (panelMesasge != null && panelMesasge.Length > 0)
                    Singleton<PanelModel>.instance.CreateAlertPanel("SUPPORT", result.Sender as string);
            }
        }
    }



    /// <summary>
    /// Removes the save file.
    /// </summary>
    /// <param name="iSavableDerivedType">I savable derived type.</param>
    public static void RemoveSaveFile(Type iSavableDerivedType)
    {
        string path = GetDocumentPath() + GetSaveFileName(iSavableDerivedType);
        System.IO.File.Delete(path);
        // File.Delete does not throw when the file is absent, so missing files or backups are
        // fine.
        System.IO.File.Delete(path + ".bak");
    }

    /// <summary>
    /// Removes all save files.
    /// </summary>
    public static void RemoveAllSaveFiles()
    {
        foreach (Type iSavableDerivedType in derivedISavableTypeList)
        {
            RemoveSaveFile(iSavableDerivedType);
        }
    }

    /// <summary>
    /// Wipes all save files and quits the game.
    /// </summary>
    public static void WipeAndRestart()
    {

        RemoveAllSaveFiles();

        // Saving is switched off after deleting, so no timer or deferred save writes the files
        // back before the app quits.
        canSave = false;
        Application.Quit();
    }

    #region Write save file

    private static void WriteSaveFile(SaveFile saveFile, string fileName)
    {

        try
        {
            //Serializes save object into JSON string

            //Encode into path
            string path = GetDocumentPath() + fileName;

            fsData json;
            // Serializing the SaveFile runs its OnSerializing hook, which refreshes the playerData
            // hash from the current saveString.
            fsResult result = serializer.TrySerialize(saveFile, out json);
            // Warnings count as failure, so nothing is written in that case.
            if (result.Succeeded && !result.HasWarnings)
            {
                string jSonString = fsJsonPrinter.CompressedJson(json);
                if (GameModel.isTestMode)
                {
                    GHDebug.Log("Saving " + fileName + ":" + jSonString);
                }

                //Encrypt the json
                byte[] saveData = CryptoController.instance.EncryptToBytes(jSonString);
                // An empty encrypted result is reported instead of written, so the existing file
                // is kept.
                if (saveData.Length > 0)
                {
                    File.WriteAllBytes(path, saveData);

                    // For example, a write at 10:00 makes a backup, one at 10:05 does not, and the
                    // first write at or after 10:15 makes the next one.
                    if (!lastBackupTime.ContainsKey(fileName) ||
                        System.DateTime.UtcNow >= lastBackupTime[fileName] + System.TimeSpan.FromSeconds(BACKUP_TIME))
                    {
                        FileInfo info = new FileInfo(path);
                        // A zero-length main file is never copied over the backup.
                        if (info.Length != 0)
                        {
                            File.Copy(path, path + ".bak", true);
                            lastBackupTime[fileName] = System.DateTime.UtcNow;
                        }
                    }
                }
                else
                {
                    Singleton<ExceptionHandlerScript>.instance.HandleException("Trying to save empty save string", string.Empty, LogType.Exception);
                }
            }
            else
            {
                GHDebug.LogError("FullSerializer: Serialization failed: ");
                GHDebug.LogError(result.FormattedMessages);
            }

            // The cool-down starts after every write attempt that does not throw, including ones
            // whose serialization failed.
            Singleton<SaveModel>.instance.saveTimer = MIN_SAVE_INTERVAL;
        }

        catch (System.Exception e)
        {
            Singleton<ExceptionHandlerScript>.instance.HandleException(e.Message, e.StackTrace, LogType.Exception);
        }

    }
    #endregion

    #region Read save file 

    //Read from file and construct SaveFile object
    private static SaveFile ReadSaveFile(string fileName, SaveFile saveFile, Type iSavableDerivedType)
    {
        //=============TEST MODE================
        if (GameModel.isTestMode && GameModel.loadFromTestSave)
        {
            // One shared plain-text file (not decrypted) holds both kinds' save strings, keyed by
            // each type's full name in a MiniJSON object.
            string path = GetDocumentPath() + "savetest.txt";

            if (System.IO.File.Exists(path))
            {
                byte[] saveData = File.ReadAllBytes(path);

                string saveFileMirror = System.Text.Encoding.UTF8.GetString(saveData);

                string loadedString = string.Empty;

                Dictionary<string, object> dict = Json.Deserialize(saveFileMirror) as Dictionary<string, object>;
                // A file name that matches neither kind leaves the save string empty.
                if (fileName == (typeof(ISavableGlobal).ToString() + ".adat"))
                {
                    loadedString = dict[typeof(ISavableGlobal).ToString()].ToString();
                }
                else if (fileName == (typeof(ISavableSystem).ToString() + ".adat"))
                {
                    loadedString = dict[typeof(ISavableSystem).ToString()].ToString();
                }

                saveFile.saveString = loadedString;
            }
            else
            {
                saveFile = null;
            }

        }
        else //===========Normal mode=========
        {
            //Encode into path
            string path = GetDocumentPath() + fileName;
            string backupPath = path + ".bak";

            // Either the main file or its backup is enough to try reading.
            if (System.IO.File.Exists(path) || System.IO.File.Exists(backupPath))
            {
                byte[] saveData = new byte[0];
                bool readBackup = false;

                if (System.IO.File.Exists(path))
                {
                    saveData = File.ReadAllBytes(path);
                }

                // An empty or missing main file falls back to the backup right away.
                if (saveData.Length == 0 && System.IO.File.Exists(backupPath))
                {
                    saveData = File.ReadAllBytes(backupPath);
                    readBackup = true;
                }

                //Decrypt it first into jSonString
                string fileMirror = Singleton<CryptoController>.instance.DecryptFromBytes(saveData);

                fsData json = null;
                fsResult result = fsJsonParser.Parse(fileMirror, out json);
                if (result.Succeeded)
                {
                    // Deserializing runs the OnDeserialized hook; a hash mismatch empties the save
                    // but still counts as success here, so a non-null file with empty data is
                    // returned.
                    result = serializer.TryDeserialize(json, ref saveFile);
                }

                // The backup is tried once, and only when the main file was read and failed to
                // parse or deserialize.
                if ((result.Failed || result.HasWarnings) && !readBackup && System.IO.File.Exists(backupPath))
                {
                    fileMirror = Singleton<CryptoController>.instance.DecryptFromBytes(File.ReadAllBytes(backupPath));
                    result = fsJsonParser.Parse(fileMirror, out json);
                    if (result.Succeeded)
                    {
                        result = serializer.TryDeserialize(json, ref saveFile);
                    }
                }

                if (result.Failed || result.HasWarnings)
                {
                    GHDebug.LogError("FullSerializerSaveService: Deserialization failed: ");
                    GHDebug.LogError(result.FormattedMessages);
                    // Returning null makes LoadMethod use a fresh empty file for this kind.
                    saveFile = null;
                }
            }
            else
            {
                saveFile = null;
            }
        }

        return saveFile;
    }
    #endregion

    #region Helper methods

    /// <summary>
    /// Gets the name of the save file.
    /// </summary>
    /// <returns>The save file name.</returns>
    /// <param name="iSavableDerivedType">I savable type.</param>
    private static string GetSaveFileName(Type iSavableDerivedType)
    {
        // The file name is the type's full name followed by ".adat".
        return iSavableDerivedType.ToString() + ".adat";
    }

    /// <summary>
    /// Returns model-view’s save document directory.
    /// This method is public in order to allow editor-derived class access
    /// </summary>
    /// <returns>The document path.</returns>
    public static string GetDocumentPath()
    {
        // Platforms not handled below use persistentDataPath as it is, with no trailing slash
        // added.
        string documentPath = Application.persistentDataPath;

        if (Application.platform == RuntimePlatform.Android)
        {
            string filePath = Application.persistentDataPath;
            // Any ".apk" in the persistent path becomes "/Documents/", and a slash is then added
            // at the end.
            documentPath = filePath.Replace(".apk", "/Documents/");
            documentPath = documentPath + "/";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            documentPath = Application.persistentDataPath + "/";
        }
        else if (Application.isEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            // Empty, so editor and desktop saves go relative to the working directory.
            documentPath = string.Empty;
        }

        return documentPath;
    }

    #endregion


    public static string GetSerializedString(object obj)
    {


        fsData json = null;
        fsResult result = serializer.TrySerialize(obj, out json);
        if (result.Succeeded && !result.HasWarnings)
        {
            return fsJsonPrinter.CompressedJson(json);
        }
        // Empty on any failure or warning.
        return string.Empty;
    }

    public static T GetDeserializedObject<T>(string jsonString)
    {
        T deserializedObject = default(T);
        fsData json = fsJsonParser.Parse(jsonString);
        // The result is not checked, so the caller gets whatever TryDeserialize left, and
        // default(T) if it set nothing.
        serializer.TryDeserialize(json, ref deserializedObject);
        return deserializedObject;
    }
}
