/*
 * Holds build-wide static settings and, as a global savable, persists three things: the ids of
 * ignored startup messages, the app version the save was written with, and a production flag.
 * Loading restores these and shows an unrecoverable error panel when the flag is false. It logs
 * the version when it differs from the running one. Half a second later it may wipe the save, if
 * the server asks to wipe beta saves older than its wipe version. Saving writes the running
 * appVersion, so the next load compares against it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class GameModel : Singleton<GameModel>, ISavable<ISavableGlobal>, ISavableGlobal {
	public static string gameName = "Tap Titans 2";
	public static string bundleIdentifier = "com.example.taptitans2";
	public static string savedAppVersion = string.Empty;
	public static string appVersion = "1.4.0"; 
	public static int bundleVersion { get {
		// Each dot-separated part is weighted by a power of ten counted from the right. "1.4.0"
		// gives 1×100 + 4×10 + 0 = 140, plus 16 makes 156.
		var versionParts = appVersion.Split('.');
		var ret = 0;
		for (var i = 0; i < versionParts.Length; ++i) {
			var pow = (int)Mathf.Pow(10, versionParts.Length - i - 1);
			ret += int.Parse(versionParts[i]) * pow;
		}

		return ret + 16;
	} }
	public static double majorAppVersion { get {
		return GHTool.GetMajorAppVersion(appVersion);
	} }
	
	public static bool isBetaBuild = false;
	public static bool loadFromTestSave = false;
	public static bool isTestMode = false;
	
	// Deprecated (we have different projects for differnt stores Amazon & Google)
	// However we still need to keep track of this in case generic build is made
	public static bool isAmazonAppStore = false;
	
	public static DeviceType deviceType = DeviceType.android;
	
	List<string> ignoredStartUpMessageIds;
	public void AddIgnoredStartupMessage(string id) {
		// The list is assigned only in LoadFromSaveDict, so adding assumes a load has already run.
		// Duplicate ids are ignored.
		if (!ignoredStartUpMessageIds.Contains(id)) {
			ignoredStartUpMessageIds.Add(id);
		}
	}
	public bool StartupMessageIgnored(string id) {
		// Before any load the list is null and every id counts as not ignored.
		if (ignoredStartUpMessageIds == null) {
			return false;
		}
		
		return ignoredStartUpMessageIds.Contains(id);
	}

	void CheckBetaWipeSoon() {
		if (ServerVarsModel.needToWipeBeta ) {
			CheckIfNeedToWipeSaveFiles(savedAppVersion, ServerVarsModel.wipeVersion);
		}
	}

	static bool saveFileIsProduction = false;
	public static string installedVersion = string.Empty;

	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict) {
		saveDict.Add("ignoredMessageIds", ignoredStartUpMessageIds);
		saveDict.Add("savedAppVersion", appVersion);

		// The first global save, when SaveModel reports no earlier save count, marks the file as
		// production. Later saves keep the value read at load.
		if (SaveModel.instance.GetSaveCount(typeof(ISavableGlobal)) <= 0) {
			saveFileIsProduction = true;
			saveDict.Add("production", saveFileIsProduction);
		} else {
			saveDict.Add("production", saveFileIsProduction);
		}
	}

	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict) {
		bool compareResult = true;
		ignoredStartUpMessageIds = saveDict.GetValueOrEmpty<List<string>>("ignoredMessageIds");
		savedAppVersion = GHTool.GetStringFromDict("savedAppVersion", saveDict);
		if (saveDict.ContainsKey("production")) {
			saveFileIsProduction = saveDict.GetValueOrDefault<bool>("production");
			// compareResult starts true, so it stays true only for a save flagged production, and
			// a false flag shows the error panel. A save without the key skips the check entirely.
			compareResult = saveFileIsProduction == compareResult;
			if (!compareResult) {
				PanelModel.instance.CreateUnrecoverableErrorPanel("Error", "Your save file may be corrupted. Please contact support@studio.example with the following information:\n\nGAME: " + GameModel.gameName + "\nERROR CODE: 12\nNAME: " + (saveFileIsProduction ? " production" : " staging") + "\nSUPPORT: " + AccountModel.instance.supportCode);
			}
		}

		if (savedAppVersion != appVersion) {
			AnalyticsModel.instance.LogCurrentVersion();
		}
		
		// Invoke runs CheckBetaWipeSoon by name after 0.5 s, so ServerVarsModel's wipe flag is
		// read then rather than during load.
		Invoke("CheckBetaWipeSoon", 0.5f);
	}

	void CheckIfNeedToWipeSaveFiles(string savedVersionString, string serverVersionString) {
		// Null or one-character versions are ignored. A saved 1.3.0 against server 1.4.0 compares
		// as -1 and wipes and restarts; equal or newer saves stay. A string System.Version cannot
		// parse throws into the empty catch.
		if (savedVersionString == null || savedVersionString.Length < 2) {
			return;
		}
	
		try {
			Version serverVersion = new Version(serverVersionString);
			Version savedVersion = new Version(savedVersionString);
			
			int result = savedVersion.CompareTo(serverVersion);
			if (result == -1) {
				Debug.LogError("Wiping beta save file! client version:" + savedVersion + ", server:" + serverVersionString);
				
				SaveModel.WipeAndRestart();
			}
		}
		catch (Exception) {} // version numbers were not proper format, leave it
	}
}
