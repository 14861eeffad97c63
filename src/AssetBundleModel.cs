/*
 * Reads each row of the "AssetBundleInfo" info doc into an AssetBundleInfo keyed by bundle ID when
 * the singleton wakes. Lookups are answered through static methods that reach into the singleton
 * instance. GetBundleURL joins a row's relative bundleURL either to a remote base with a lowercase
 * platform folder or to the streaming assets path, depending on IsPlatformSupported. Unknown IDs
 * produce null or an empty string, so lookups return nothing useful until InitializeModel has
 * filled the table.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class AssetBundleInfo
{
	public string bundleID;
	public string bundleURL;
	public int bundleVersion;
	public uint bundleCRC;

	public AssetBundleInfo()
	{
	}

	public AssetBundleInfo(string bundleID, string bundleURL, int bundleVersion, uint bundleCRC)
	{
		this.bundleID = bundleID;
		this.bundleURL = bundleURL;
		this.bundleVersion = bundleVersion;
		this.bundleCRC = bundleCRC;
	}
}

/// <summary>
/// Model which parses and stores any AssetBundleInfo.
/// </summary>
public class AssetBundleModel : Singleton<AssetBundleModel>
{
	/// <summary>
	/// Keyed by bundle ID. A later row with the same ID replaces the earlier one.
	/// </summary>
	private Dictionary<string, AssetBundleInfo> allBundleInfos = new Dictionary<string, AssetBundleInfo>();

	public static AssetBundleInfo GetAssetBundleInfo(string bundleID)
	{
		AssetBundleInfo info = null;
		// Returns null instead of throwing when the ID is not in the table.
		if (Singleton<AssetBundleModel>.instance.allBundleInfos.ContainsKey(bundleID))
		{
			info = Singleton<AssetBundleModel>.instance.allBundleInfos[bundleID];
		}
		return info;
	}

	public static string[] GetAllAssetBundleIDs()
	{
		// The array follows the dictionary's key enumeration order, which is not a guaranteed
		// order.
		string[] allIDs = new string[instance.allBundleInfos.Count];
		instance.allBundleInfos.Keys.CopyTo(allIDs, 0);
		return allIDs;
	}

	/// <summary>
	/// Determines if the current platform is supported for AssetBundles.
	/// </summary>
	public static bool IsPlatformSupported()
	{
		return IsPlatformSupported(GHTool.GetCurrentPlatform());
	}

	public static bool IsPlatformSupported(RuntimePlatform platform)
	{
		switch (platform)
		{
			case RuntimePlatform.Android:
				return false;
			case RuntimePlatform.IPhonePlayer:
				return false;
			default:
				return false;
		}
	}

	/// <summary>
	/// Gets the current platform path.
	/// </summary>
	public static string GetPlatformPath()
	{
		return GetPlatformPath(GHTool.GetCurrentPlatform());
	}

	public static string GetPlatformPath(RuntimePlatform platform)
	{
		// Any platform not listed gets an empty folder name.
		switch (platform)
		{
			case RuntimePlatform.Android:
				return "Android";
			case RuntimePlatform.IPhonePlayer:
				return "iOS";
			default:
				return string.Empty;
		}
	}

	public static string GetBundleURL(string bundleID)
	{
		// An unknown ID yields an empty string rather than null.
		string bundleURL = string.Empty;
		AssetBundleInfo bundleInfo = GetAssetBundleInfo(bundleID);
		if (bundleInfo != null)
		{
			if (IsPlatformSupported())
			{
				bundleURL = "https://bundles.example/assetbundles/" + GetPlatformPath().ToLowerInvariant() + "/" + bundleInfo.bundleURL;
			}
			else
			{
				bundleURL = Application.streamingAssetsPath + "/" + bundleInfo.bundleURL;
			}
		}
		return bundleURL;
	}

	public static void InitializeModel()
	{
		InfoDoc assetBundleInfoDoc = InfoDocs.GetInfoDoc("AssetBundleInfo");
		for (int i = 0; i < assetBundleInfoDoc.GetRowCount(); i++)
		{
			string bundleID;
			// Columns are checked in order, and the first one that fails to parse logs an error
			// and skips the whole row. A partly valid row therefore never reaches the table.
			if (assetBundleInfoDoc.TryGetCell<string>(i, "BundleID", out bundleID, false) == false)
			{
				Debug.LogError("Parsing failed at " + assetBundleInfoDoc.GetCellString(i, "BundleID"));
				continue;
			}

			string bundleURL;
			if (assetBundleInfoDoc.TryGetCell<string>(i, "BundleURL", out bundleURL, false) == false)
			{
				Debug.LogError("bundleURL parsing failed at " + bundleID);
				continue;
			}

			int bundleVersion;
			if (assetBundleInfoDoc.TryGetCell<int>(i, "BundleVersion", out bundleVersion, false) == false)
			{
				Debug.LogError("bundleVersion parsing failed at " + bundleID);
				continue;
			}

			uint bundleCRC;
			string bundleCRCString;
			// The CRC is read as a string and parsed separately to get a uint. A cell that does
			// not parse as a uint rejects the row.
			if (assetBundleInfoDoc.TryGetCell<string>(i, "BundleCRC", out bundleCRCString, false) == false || uint.TryParse(bundleCRCString, out bundleCRC) == false)
			{
				Debug.LogError("bundleCRC parsing failed at " + bundleID);
				continue;
			}

			Singleton<AssetBundleModel>.instance.allBundleInfos[bundleID] = new AssetBundleInfo(bundleID, bundleURL, bundleVersion, bundleCRC);
		}
	}

	protected void Awake()
	{
		// Lookups made before this runs find an empty table.
		InitializeModel();
	}
}
