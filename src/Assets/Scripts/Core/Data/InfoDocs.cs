using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Finds the game data tables by name: the copy InfoDocsUpdater downloaded, else the one shipped under Resources/InfoDocs.
/// </summary>
public static class InfoDocs
{
	private class CachedInfoDoc
	{
		public InfoDoc infoDoc;
		public DateTime downloadedFileTime;
	}

	private static Dictionary<string, CachedInfoDoc> cachedInfoDocs = new Dictionary<string, CachedInfoDoc>();

	/// <summary>
	/// The parsed table. It is parsed again when its downloaded copy has changed since (InfoDocsUpdater wrote or cleared it).
	/// </summary>
	public static InfoDoc GetInfoDoc(string iName)
	{
		DateTime downloadedFileTime = GetDownloadedFileTime(iName);
		CachedInfoDoc cached;
		if (cachedInfoDocs.TryGetValue(iName, out cached) && cached.downloadedFileTime == downloadedFileTime) {
			return cached.infoDoc;
		}

		string text = LoadAsText(iName);
		if (text == null) {
			GHDebug.LogError("InfoDoc " + iName + " not found");
			return null;
		}

		cached = new CachedInfoDoc();
		cached.infoDoc = new InfoDoc(text);
		cached.downloadedFileTime = downloadedFileTime;
		cachedInfoDocs[iName] = cached;
		return cached.infoDoc;
	}

	/// <summary>
	/// The table's text: the downloaded copy when there is one, else the shipped one. Null when neither exists.
	/// </summary>
	public static string LoadAsText(string iName)
	{
		string path = GetDownloadedFilePath(iName);
		if (File.Exists(path)) {
			return GHEncryption.SimpleDecrypt(File.ReadAllText(path));
		}

		TextAsset textAsset = Resources.Load("InfoDocs/" + iName) as TextAsset;
		if (textAsset == null) {
			return null;
		}
		return textAsset.text;
	}

	private static string GetDownloadedFilePath(string iName)
	{
		return SaveModel.GetDocumentPath() + "gamedata/" + GHEncryption.Md5Sum(iName) + ".fadat";
	}

	private static DateTime GetDownloadedFileTime(string iName)
	{
		string path = GetDownloadedFilePath(iName);
		if (File.Exists(path)) {
			return File.GetLastWriteTimeUtc(path);
		}
		return DateTime.MinValue;
	}
}
