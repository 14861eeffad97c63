/*
 * Drives the startup loading screen: it checks the package identifier, clears cached info docs
 * after a version change, refreshes info docs, downloads every uncached asset bundle one at a
 * time, and then loads PlayScene. The bar is a weighted average of LoadItem entries that
 * AddLoadItem creates and LoadItem.UpdateProgress reports back into. The object survives the scene
 * load, so code running in PlayScene can keep adding items. It fills the upper half of the bar
 * after `_LoadPlayScene` sets the offset to 0.5.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadingScene : Singleton<LoadingScene> {
	
	public GameObject loadingBarFill;
	public TextMesh progressText;
	public TextMesh loadingText;
	
	/// <summary>
	/// Fraction of the bar shown, from 0 to 1; UpdateLoadingBar only lets it grow until
	/// ResetLoadingBar zeroes it.
	/// </summary>
	float currentProgress = 0.0f;
	/// <summary>
	/// Part of the bar treated as already done; load items fill only the rest, from this value up
	/// to 1.
	/// </summary>
	float progressOffset = 0.0f;

	void Awake() {
		// On a mismatch, the rest of Awake is skipped, including DontDestroyOnLoad and the bar
		// reset.
		if (CheckIdentifier() == false)
			return;

		string lastVersion = PlayerPrefs.GetString("last_version");
		if (lastVersion != GameModel.appVersion) {
			// info docs will be downloaded again after game restart
			InfoDocsUpdater.ClearFiles();
		}

		PlayerPrefs.SetString("last_version", GameModel.appVersion);
		PlayerPrefs.Save();

		ServerAPI.Init ("no_ad_id", string.Empty, string.Empty);

		GHTool.ResizeAllCameras();
		ResetLoadingBar();

		// Keeps this object alive through the PlayScene load; DestroyLoadingScene removes it.
		DontDestroyOnLoad(gameObject);
	}

	void Start() {
		progressText.text = string.Empty;

		loadingText.text = LocalizationModel.GetLocalizedString("LOADING");

		InfoDocsUpdater.Run(() => {
			StartCoroutine(UpdateAssetBundles());
		});
	}

	/// <summary>
	/// Sizes are queried first so that every bundle's LoadItem, weighted by its byte size, exists
	/// before any download moves the bar.
	/// </summary>
	IEnumerator UpdateAssetBundles()
	{
		AssetBundleModel.InitializeModel();

		bool allBundledUpdated = true;

		List<string> outdatedBundleID = new List<string>();
		string[] bundleIDs = AssetBundleModel.GetAllAssetBundleIDs();
		foreach (string bundleID in bundleIDs) {
			if (AssetBundleController.IsBundleCached(bundleID) == false) {
				outdatedBundleID.Add(bundleID);
			}
		}

		// This local dictionary, keyed by bundle ID, hides the field of the same name; the
		// LoadItem objects are still added to the field list through AddLoadItem.
		Dictionary<string, LoadItem> allLoadItems = new Dictionary<string, LoadItem>(outdatedBundleID.Count);

		// Get total size to be downloaded
		for (int i=0; i<outdatedBundleID.Count; i++) {
			bool completed = false;
			// Declared inside the loop, so each callback captures its own bundle ID.
			string bundleID = outdatedBundleID[i];
			Singleton<AssetBundleController>.instance.GetAssetBundleDownloadSize(bundleID, (long bundleSize) => {
				allLoadItems[bundleID] = AddLoadItem(bundleSize);
				completed = true;
			});
			// Waits frame by frame, so sizes are fetched one bundle at a time.
			while (!completed)
				yield return null;
		}

		int assetDownloaded = 0;

		string downloadingAssetString = LocalizationModel.GetLocalizedString("DOWNLOADING_ASSETS");
		// Download all required bundles
		for (int i=0; i<outdatedBundleID.Count; i++)
		{
			progressText.text = GHTool.Format(downloadingAssetString, assetDownloaded, outdatedBundleID.Count);

			string bundleID = outdatedBundleID[i];

			AssetBundleInfo bundleInfo = AssetBundleModel.GetAssetBundleInfo(bundleID);
			// A bundle with no info is skipped, so its LoadItem stays at 0 and holds back that
			// share of the bar.
			if (bundleInfo != null)
			{
				bool completed = false;
				LoadItem loadItem = allLoadItems[bundleID];
				Singleton<AssetBundleController>.instance.DownloadAssetBundle(bundleInfo.bundleID, (AssetBundle assetBundle) => {
					Singleton<AssetBundleController>.instance.UnloadAssetBundle(assetBundle, false, false);
					// Success is judged by whether the bundle ended up in the cache, not by the
					// callback firing; any failure makes the coroutine show the error panel
					// instead of loading PlayScene.
					if (AssetBundleController.IsBundleCached(bundleInfo.bundleID))
					{
						Debug.Log("Downloaded: " + bundleInfo.bundleID);
						assetDownloaded++;
					}
					else
					{
						allBundledUpdated = false;
						Debug.LogError("Failed to download asset: " + bundleInfo.bundleID);
					}
					completed = true;
					loadItem.UpdateProgress(1.0f);
				}, (float progress) => {
                    loadItem.UpdateProgress(progress);
                });
				// wait for download to finish
				while (!completed)
					yield return null;
				progressText.text = GHTool.Format(downloadingAssetString, assetDownloaded, outdatedBundleID.Count);
			}
		}

		if (allBundledUpdated)
			LoadPlayScene();
		else
			ShowErrorPanel("DOWNLOAD_ASSETS_FAILED");
	}

	public void LoadPlayScene() {
		StartCoroutine("_LoadPlayScene");
	}

	/// <summary>
	/// Scene loading drives the bar directly from 0 to 0.5. Afterwards the offset makes later load
	/// items fill 0.5 to 1.
	/// </summary>
	IEnumerator _LoadPlayScene(){
		ResetLoadingBar();
		progressText.text = string.Empty;

		var loadOp = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("PlayScene");
		while (!loadOp.isDone) {
			// For example, a load progress of 0.6 gives 0.3. Plain assignment is enough because
			// ResetLoadingBar has just zeroed the value.
			currentProgress = 0.5f * loadOp.progress;
			loadingBarFill.transform.localScale = new Vector3(currentProgress, 1, 1);
			yield return null;
		}
		progressOffset = 0.5f;
	}

	List<LoadItem> allLoadItems;
	public LoadItem AddLoadItem(float weight) {
		LoadItem loadItem = new LoadItem(weight);
		allLoadItems.Add(loadItem);
		UpdateLoadingBar();
		return loadItem;
	}

	/// <summary>
	/// Weighted average of item progress, mapped onto the part of the bar above the offset. For
	/// example, weights 100 and 300 at progress 1 and 0.5 give 250/400 = 0.625. With offset 0.5
	/// that becomes 0.5 + 0.5 * 0.625 = 0.8125.
	/// </summary>
	public void UpdateLoadingBar() {
		float totalProgress = 0.0f;
		float totalWeight = 0.0f;
		for (int i=0; i<allLoadItems.Count; i++) {
			if (allLoadItems[i] != null) {
				LoadItem loadItem = allLoadItems[i];
				totalProgress += loadItem.progress * loadItem.weight;
				totalWeight += loadItem.weight;
			}
		}
		// With no weight, p is 0; the Max below then keeps whatever the bar already shows.
		float p = totalWeight <= 0 ? 0.0f : progressOffset + (1-progressOffset) * (totalProgress / totalWeight);
		currentProgress = Mathf.Max(currentProgress, p);
		loadingBarFill.transform.localScale = new Vector3(currentProgress, 1, 1);
	}

	public void ResetLoadingBar() {
		allLoadItems = new List<LoadItem>();
		currentProgress = 0.0f;
		progressOffset = 0.0f;
		UpdateLoadingBar();
	}

	private bool CheckIdentifier() {
		if (!GHPlugin.GetAndroidBundleIdentifier().Equals(GameModel.bundleIdentifier)) {
			GHPlugin.ShowNativeDialog("Error", "Sorry, this version is not valid. Please go to the Play Store to download the game.", "OK", true);
			return false;
		}
		return true;
	}

	public void DestroyLoadingScene(){
		Destroy(gameObject);
		Resources.UnloadUnusedAssets();
	}

    #region Error
    /// <summary>
    /// Scene index 0 is loaded after this object is destroyed, so the startup flow runs again with
    /// a new loading screen.
    /// </summary>
    private void ReloadScene()
    {
        DestroyLoadingScene();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    private void ShowErrorPanel(string description)
    {
        // The confirm button, relabelled RETRY below, reloads the scene; the small close button is
        // hidden.
        PanelScript panel = Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", description, (source) =>
        {
            ReloadScene();
        }, null);
        panel.bigCloseButtonNeedToDestroyPanel = false;
        panel.ShowSmallCloseButton(false);
        panel.SetYesButtonText("RETRY");
    }
    #endregion
}
