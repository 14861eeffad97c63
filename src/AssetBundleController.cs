using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Loaded asset bundle keeps track of when an AssetBundle is loaded via its bundleID, assetBundle object, and reference count.
/// </summary>
public class LoadedAssetBundle
{
	public string bundleID;
	public AssetBundle assetBundle;
	public int refCount;

	public LoadedAssetBundle(string bundleID, AssetBundle assetBundle)
	{
		this.bundleID = bundleID;
		this.assetBundle = assetBundle;
		this.refCount = 1;
	}

	public void Ref()
	{
		this.refCount++;
	}

	public void Unref()
	{
		this.refCount--;
	}
}

/// <summary>
/// Loading operation is used to represent the current downloading load of a specific bundleID.
/// </summary>
public class LoadingOperation
{
	public string bundleID;
	public System.Action<AssetBundle> callback;
	public System.Action<float> progress;
	public int count;

	public LoadingOperation(string bundleID, System.Action<AssetBundle> callback, System.Action<float> progress = null)
	{
		this.bundleID = bundleID;
		this.callback = callback;
		this.count = 1;
		this.progress = progress;
	}
}

/// <summary>
/// Unloading operation is used to represent the delayed unloading of an AssetBundle that has been unrefed to 0.
/// </summary>
public class UnloadingOperation
{
	public string bundleID;
	public bool unloadLoadedAssets;
	public float unloadTime;
	public Coroutine unloadCoroutine;

	public UnloadingOperation(string bundleID, bool unloadLoadedAssets = false, float unloadTime = 0)
	{
		this.bundleID = bundleID;
		this.unloadLoadedAssets = unloadLoadedAssets;
		this.unloadTime = unloadTime;
	}
}

/// <summary>
/// Asset bundle controller for managing download, loading, and unloading AssetBundles.
/// </summary>
public class AssetBundleController : Singleton<AssetBundleController>
{
	private Dictionary<string, LoadedAssetBundle> loadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
	private Dictionary<string, LoadingOperation> loadingOperations = new Dictionary<string, LoadingOperation>();
	private Dictionary<string, UnloadingOperation> unloadingOperations = new Dictionary<string, UnloadingOperation>();

	public static bool IsBundleCached(string bundleID)
	{
		AssetBundleInfo bundleInfo = AssetBundleModel.GetAssetBundleInfo(bundleID);
		if (bundleInfo != null)
		{
			string bundleURL = AssetBundleModel.GetBundleURL(bundleID);
			return UnityEngine.Caching.IsVersionCached(bundleURL, bundleInfo.bundleVersion);
		}
		return false;
	}

	public T LoadAsset<T>(string bundleID, string assetName)
	{
		T asset = default(T);
		AssetBundle loadedBundle = LoadAssetBundleFromCache(bundleID);
		object loadedAsset = loadedBundle ? loadedBundle.LoadAsset(assetName, typeof(T)) : null;
		if (loadedAsset != null)
		{
			asset = (T)loadedAsset;
		}
		else
		{
			Debug.LogError(assetName + " does not exist");
		}
		return asset;
	}

	public void LoadAssetAsync<T>(string bundleID, string assetName, System.Action<T> callback)
	{
		DownloadAssetBundle(bundleID,
			(AssetBundle assetBundle) =>
			{
				StartCoroutine(this._LoadAssetAsync<T>(assetBundle, assetName, callback));
			});
	}

	private IEnumerator _LoadAssetAsync<T>(AssetBundle assetBundle, string assetName, System.Action<T> callback)
	{
		T asset = default(T);
		if (assetBundle)
		{
			AssetBundleRequest request = assetBundle.LoadAssetAsync(assetName, typeof(T));
			yield return request;
			if (request.asset != null)
			{
				object obj = request.asset;
				asset = (T)obj;
			}
		}
		if (callback != null)
		{
			callback(asset);
		}
		yield return null;
	}

	public AssetBundle LoadAssetBundleFromCache(string bundleID)
	{
		AssetBundle result = null;
		StartCoroutine(DownloadOrLoadBundleFromCache(bundleID, (AssetBundle assetBundle) => { result = assetBundle; }, null, false));
		return result;
	}

	public void DownloadAssetBundle(string bundleID, System.Action<AssetBundle> callback, System.Action<float> progress = null)
	{
		StartCoroutine(DownloadOrLoadBundleFromCache(bundleID, callback, progress));
	}

	private IEnumerator DownloadOrLoadBundleFromCache(string bundleID, System.Action<AssetBundle> callback, System.Action<float> progress = null, bool loadAsync = true)
	{
		AssetBundle assetBundle = null;
		AssetBundleInfo bundleInfo = AssetBundleModel.GetAssetBundleInfo(bundleID);
		if (bundleInfo == null)
		{
			Debug.LogError(bundleID + " does not exist");
			if (callback != null)
			{
				callback.Invoke(assetBundle);
			}
			yield break;
		}

		//1. Check if we've already loaded the bundle and return it immediately if so
		if (loadedAssetBundles.ContainsKey(bundleID))
		{
			LoadedAssetBundle loadedAsset = loadedAssetBundles[bundleID];
			if (loadedAsset != null && loadedAsset.assetBundle != null)
			{
				loadedAsset.Ref();
				if (progress != null) { progress(1f); }
				if (callback != null) { callback.Invoke(loadedAsset.assetBundle); }
				yield break;
			}
			else
			{
				//Clean this up just in case
				loadedAssetBundles.Remove(bundleID);
			}
		}

		//2. Check if we're already loading the bundle. Rather than loading it again, take the same operation and use its count and callback/progress callback.
		LoadingOperation loadingOp = null;
		if (loadingOperations.ContainsKey(bundleID))
		{
			loadingOp = loadingOperations[bundleID];
			loadingOp.count++;
			loadingOp.callback += callback;
			loadingOp.progress += progress;
			yield break;
		}

		//3. If we've neither already loaded it nor are loading it, create a new LoadingOperation which coordinates all the LoadAsset requestors.
		loadingOp = new LoadingOperation(bundleID, callback, progress);
		loadingOperations[bundleID] = loadingOp;

		string url = AssetBundleModel.GetBundleURL(bundleID);

		if (url.Contains(Application.streamingAssetsPath) && !AssetBundleController.IsBundleCached(bundleID))
		{
			WWW www = WWW.LoadFromCacheOrDownload(url, bundleInfo.bundleVersion, bundleInfo.bundleCRC);
			if (loadAsync)
			{
				yield return www;
			}
			else
			{
				while (!www.isDone) { }
			}
			assetBundle = www.assetBundle;
			www.Dispose();
		}
		else
		{
			//UnityWebRequest.GetAssetBundle is the new way to load AssetBundles.
			UnityWebRequest www = UnityWebRequest.GetAssetBundle(url, (uint)bundleInfo.bundleVersion, bundleInfo.bundleCRC);
			www.Send();

			while (!www.isDone)
			{
				if (loadAsync)
				{
					if (loadingOp.progress != null)
					{
						loadingOp.progress(www.downloadProgress);
					}
					yield return null;
				}
			}

			if (www.error == null)
			{
				assetBundle = DownloadHandlerAssetBundle.GetContent(www);
			}
			else
			{
				Debug.LogError(www.error);
			}
			www.Dispose();
		}

		//4. Create the LoadedAssetBundle object with the final reference count (may have changed) and return
		if (assetBundle)
		{
			LoadedAssetBundle loadedAsset = new LoadedAssetBundle(bundleID, assetBundle);
			loadedAsset.refCount = loadingOp.count;
			loadedAssetBundles[bundleID] = loadedAsset;
		}
		else
		{
			Debug.LogError("Failed to load asset bundle: " + bundleID);
		}
		loadingOperations.Remove(bundleID);

		if (loadingOp.progress != null) { loadingOp.progress(1f); }
		if (loadingOp.callback != null) { loadingOp.callback.Invoke(assetBundle); }
	}

	public void UnloadAssetBundle(AssetBundle assetBundle, bool unloadLoadedAssets = false, bool forceUnloadImmediately = false)
	{
		if (assetBundle == null)
		{
			return;
		}

		foreach (LoadedAssetBundle loadedAssetBundle in loadedAssetBundles.Values)
		{
			if (loadedAssetBundle != null && assetBundle == loadedAssetBundle.assetBundle)
			{
				UnloadAssetBundle(loadedAssetBundle.bundleID, unloadLoadedAssets, forceUnloadImmediately);
				return;
			}
		}
		//If we didn't find it within the loaded asset bundles, we'll still try to unload it manually.
		assetBundle.Unload(unloadLoadedAssets);
	}

	/// <summary>
	/// Unloads the asset bundle from memory.
	/// </summary>
	/// <param name="bundleID">Bundle ID.</param>
	/// <param name="unloadLoadedAssets">Unloads all of the AssetObjects loaded from the AssetBundle. Leave this param false to unload the AssetBundle container itself, keeping the loaded assets in memory (available in scene).</param>
	/// <param name="forceUnloadImmediately">If set to <c>true</c> the bundle is unloaded immediately. Otherwise the unload is delayed so that an immediate reload can be avoided.</param>
	public void UnloadAssetBundle(string bundleID, bool unloadLoadedAssets = false, bool forceUnloadImmediately = false)
	{
		//Create or update UnloadingOperation so that we wait some time (can be 0, that's fine) before unloading the Bundle to decide whether we need to reload it again right away.
		UnloadingOperation unloadingOp = null;
		if (unloadingOperations.ContainsKey(bundleID) && unloadingOperations[bundleID] != null)
		{
			unloadingOp = unloadingOperations[bundleID];
			unloadingOp.unloadLoadedAssets = unloadingOp.unloadLoadedAssets || unloadLoadedAssets;
			unloadingOp.unloadTime = forceUnloadImmediately ? 0 : unloadingOp.unloadTime;
		}
		else
		{
			unloadingOp = new UnloadingOperation(bundleID, unloadLoadedAssets, forceUnloadImmediately ? 0 : Time.time + 10);
			unloadingOperations[bundleID] = unloadingOp;
		}

		//This BundleID is already queued for unloading. Since the unloadTime will have updated for this call, we'll cancel the previous request.
		if (unloadingOp.unloadCoroutine != null)
		{
			StopCoroutine(unloadingOp.unloadCoroutine);
		}

		//Call our subroutine to unload this bundle
		unloadingOp.unloadCoroutine = StartCoroutine(_UnloadAssetBundle(unloadingOp));
	}

	private IEnumerator _UnloadAssetBundle(UnloadingOperation unloadingOp)
	{
		if (unloadingOp == null) { yield break; }

		yield return new WaitForSeconds(unloadingOp.unloadTime - Time.time);

		UnloadBundleFromMemory(unloadingOp);
	}

	private void UnloadBundleFromMemory(UnloadingOperation unloadingOp)
	{
		if (unloadingOp == null) { return; }

		string bundleID = unloadingOp.bundleID;
		if (loadedAssetBundles.ContainsKey(bundleID))
		{
			LoadedAssetBundle loadedAssetBundle = loadedAssetBundles[bundleID];
			if (loadedAssetBundle != null && loadedAssetBundle.assetBundle != null)
			{
				loadedAssetBundle.assetBundle.Unload(unloadingOp.unloadLoadedAssets);
			}
			loadedAssetBundles.Remove(bundleID);
		}
		unloadingOperations.Remove(bundleID);
	}

	void OnDestroy()
	{
		//This will unload all AssetBundles from memory, but leave loaded Objects in memory (referenced by GameObjects). DO NOT use Resources.UnloadUnusedAssets() to unload leftovers as it can unload leftover loaded asset objects (and crash) which were NOT instantiated by GameObjects.
		foreach (LoadedAssetBundle loadedBundle in loadedAssetBundles.Values)
		{
			if (loadedBundle != null && loadedBundle.assetBundle != null)
			{
				loadedBundle.assetBundle.Unload(false);
			}
		}
	}

	//Get the download size for each asset bundle in bytes
	public void GetAssetBundleDownloadSize(string bundleID, System.Action<long> callback)
	{
		StartCoroutine(_GetAssetBundleDownloadSize(bundleID, callback));
	}

	private IEnumerator _GetAssetBundleDownloadSize(string bundleID, System.Action<long> callback)
	{
		AssetBundleInfo bundleInfo = AssetBundleModel.GetAssetBundleInfo(bundleID);
		if (bundleInfo == null)
		{
			Debug.LogError(bundleID + " does not exist");
			if (callback != null)
			{
				callback.Invoke(0);
			}
			yield break;
		}

		long contentLength = 0;
		string url = AssetBundleModel.GetBundleURL(bundleID);
		if (!url.Contains(Application.streamingAssetsPath))
		{
			UnityWebRequest www = UnityWebRequest.Head(url);
			www.Send();
			while (!www.isDone)
			{
				yield return null;
			}
			string contentLengthResult = www.GetResponseHeader("Content-Length");
			long.TryParse(contentLengthResult, out contentLength);
			www.Dispose();
		}
		if (callback != null) callback.Invoke(contentLength);
	}
}
