/*
 * Downloads changed server info documents into a local gamedata folder. Run fetches each known
 * file's hash and URL and queues an updater for every file whose local text hashes differently. A
 * coroutine then sends one request at a time and stops at the first failure. A body is kept only
 * if its Md5 matches the server hash, and it is then encrypted, written under an Md5-derived name,
 * and its hash is saved in PlayerPrefs. UpdateLocalizationUpdate does the same for one file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;

public class InfoDocsUpdater
{
	private static string folderPath
	{
		get;
		set;
	}
	
	private static string infoDocPathFormat
	{
		get;
		set;
	}

	private class InfoDocUpdater
	{
		public string name { get; private set; }
		private string url;
		private string serverHash;
		
		private string encryptedName;
		
		public InfoDocUpdater(string name, string serverHash, string url)
		{
			this.name = name;
			// The query string carries the seconds since startup, so the request URL differs from
			// one run to the next.
			this.url = url + "?time=" + Time.time;
			this.serverHash = serverHash;
			// The Md5 of the name serves both as the PlayerPrefs key and as the file name filled
			// into infoDocPathFormat.
			this.encryptedName = GHEncryption.Md5Sum(name);
		}
		
		public bool NeedsUpdate()
		{
			string localHash = PlayerPrefs.GetString(this.encryptedName);
			localHash = GHEncryption.Md5Sum(InfoDocs.LoadAsText(this.name));
			if(string.IsNullOrEmpty(this.serverHash) || this.serverHash.Length < 1) {
				Debug.LogError(this.name + " is NOT on Amazon S3!!");
			}
			
			// Any mismatch counts as stale, and an empty server hash never equals an Md5 string,
			// so it always yields true.
			return localHash != this.serverHash;
		}
		
		public void Update(Action<bool> callback = null)
		{
			HTTPRequest request = new HTTPRequest(new Uri(this.url), (origRequest, response) => {
				// A reply counts only if it succeeded and its text hashes to the expected value,
				// which rejects truncated or changed downloads.
				bool success = (response != null && response.IsSuccess
				                && GHEncryption.Md5Sum(response.DataAsText) == this.serverHash);
				if (success) {
					try {
						string encryptedData = GHEncryption.SimpleEncrypt(response.DataAsText);
						string path = string.Format(infoDocPathFormat, this.encryptedName);
						// FileMode.Create replaces any earlier copy of the file.
						Stream stream = File.Open (path, FileMode.Create, FileAccess.Write);
						using (StreamWriter writer = new StreamWriter (stream)) {
							writer.Write (encryptedData);
							writer.Flush ();
						}
						// The hash is recorded only after the write completes, so a failed write
						// leaves no stored hash for the new data.
						this.OnUpdated ();
					} catch (IOException e) {
						Debug.LogError(this.name + " could not be written: " + e.Message);
						success = false;
					} catch (UnauthorizedAccessException e) {
						Debug.LogError(this.name + " could not be written: " + e.Message);
						success = false;
					}
				}
				if (callback != null) {
					callback (success);
				}
			});
			request.Send ();
		}
		
		private void OnUpdated()
		{
			PlayerPrefs.SetString(this.encryptedName, this.serverHash);
			PlayerPrefs.Save();
			GHDebug.Log(string.Format("{0} info file downloaded", this.name), null);
		}
	}
	static InfoDocsUpdater ()
	{
		folderPath = SaveModel.GetDocumentPath () + "gamedata/";
		if (!Directory.Exists (folderPath)) {
			Directory.CreateDirectory (folderPath);
		}
		
		// For example, the hashed name is placed into {0}, which gives gamedata/<md5>.fadat.
		infoDocPathFormat = folderPath + "{0}.fadat";
	}

	/// <summary>
	/// Deletes the local copies of the server info files
	/// </summary>
	public static void ClearFiles ()
	{
		// Paths are built the same way as encryptedName, so these are exactly the files that
		// Update writes.
		foreach (string infoFile in GHConst.SERVER_INFO_FILES) {
			string path = string.Format (infoDocPathFormat, GHEncryption.Md5Sum (infoFile));
			if (File.Exists (path)) {
				File.Delete (path);
			}
		}
	}

	public static void Run (Action callback)
	{
		ServerAPI.InfoFilesVersion ((response) => {
			List<InfoDocUpdater> allUpdaters = new List<InfoDocUpdater> ();
			// If the version request fails, the list stays empty and the callback still runs
			// through the coroutine.
			if (response.IsSuccess) {
				foreach (string h in GHConst.SERVER_INFO_FILES) {
					var details = response.GetServerResponse (h);
					// A file that is missing from the response is skipped instead of being queued.
					if (details == null) {
						continue;
					}
					InfoDocUpdater updater = new InfoDocUpdater (h,
				                                          	details.GetString ("hash", string.Empty),
				                                          	details.GetString ("url", string.Empty));
					if (updater.NeedsUpdate ()) {
						allUpdaters.Add (updater);
					}
				}
			}
			GHTool.RunCoroutine (_RunUpdaters (allUpdaters, callback));
		});
	}
	
	private static IEnumerator<float> _RunUpdaters (List<InfoDocUpdater> allUpdaters, Action callback)
	{
		// The updaters run strictly one after another, never in parallel.
		for (int i = 0; i < allUpdaters.Count; i++) {
			bool completed = false;
			bool hasError = false;
			allUpdaters [i].Update ((isSuccess) => {
				completed = true;
				hasError = !isSuccess;
			});
			// The loop yields once per frame until the response callback sets completed.
			while (!completed) {
				yield return 0;
			}
			// After the first failure, the remaining updaters are skipped, but the callback below
			// still fires.
			if (hasError) {
				break;
			}
		}
		if (callback != null) {
			callback ();
		}
	}
	
	public static void UpdateLocalizationUpdate (Action callback)
	{
		ServerAPI.InfoFilesVersion ((response) => {
			List<InfoDocUpdater> allUpdaters = new List<InfoDocUpdater> ();
			if (response.IsSuccess) {
				// Only this file is checked here, regardless of the other entries in
				// SERVER_INFO_FILES.
				string localizationInfoFileName = "LocalizationUpdateInfo";
				ServerResponse details = response.GetServerResponse(localizationInfoFileName);
				if(details != null) {
					InfoDocUpdater updater = new InfoDocUpdater(localizationInfoFileName, 
						details.GetString("hash", string.Empty),
						details.GetString("url", string.Empty));
					if(updater.NeedsUpdate()) {
						allUpdaters.Add(updater);	
					}
				}
			}
			GHTool.RunCoroutine (_RunUpdaters (allUpdaters, callback));
		});
	}
}
