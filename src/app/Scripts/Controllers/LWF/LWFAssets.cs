/*
 * Loads an asset of type T from the place its editor path points to. Paths under
 * Assets/BundledAssets go to the "lwf" bundle through AssetBundleController. Any other path is
 * turned into a Resources-relative name and read from Resources, either at once or through a
 * coroutine that hands the result to a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LWFAsset {
	public string assetPath = string.Empty;

	public T LoadAsset<T>() {

		if (assetPath.Contains("Assets/BundledAssets")) {
			return Singleton<AssetBundleController>.instance.LoadAsset<T>("lwf", assetPath);
		} else {
			T result = default(T);
			var getAssetPath = GetResourcesPath();
			var asset = Resources.Load(getAssetPath);
			
			if (asset != null) {
				// When Resources finds nothing at the path, the caller gets default(T), which is
				// null for Unity object types.
				result = (T)(object)asset;
			}
			
			return result;
		}		
	}

	public void LoadAssetAsync<T>(Action<T> callback) {
		if (assetPath.Contains("Assets/BundledAssets")) {
			Singleton<AssetBundleController>.instance.LoadAssetAsync<T>("lwf", assetPath, delegate(T result) {
				if (callback != null) {
					callback(result);
				}
			});
		} else {
			GHTool.RunCoroutine(_LoadAssetAsync(GetResourcesPath(), callback));
		}
	}

	/// <summary>
	/// Polls the request once per coroutine step and, once it is done, passes the loaded asset to
	/// the callback, or default(T) if nothing loaded.
	/// </summary>
	static IEnumerator<float> _LoadAssetAsync<T>(string assetPath, Action<T> callback) {
		T asset = default(T);

		ResourceRequest request = Resources.LoadAsync(assetPath, typeof(T));
		while(!request.isDone){
			yield return 0f;
		}

		if (request.asset != null) {
			asset = (T)(object)request.asset;
		}

		if (callback != null) {
			callback(asset);
		}
	}

	/// <summary>
	/// The path must contain "Resources/" and a file extension. For example,
	/// "Assets/Resources/Anim/hero.bytes" keeps "Resources/Anim/hero.bytes" from the last
	/// "Resources/", drops that prefix, then drops everything from the last dot, giving
	/// "Anim/hero".
	/// </summary>
	string GetResourcesPath() {
		if (string.IsNullOrEmpty(assetPath)) {
			return string.Empty;
		}
		
		var result = assetPath.Substring(assetPath.LastIndexOf("Resources/"));
		result = result.Replace("Resources/", string.Empty); // remove Assets//Resources/
		result = result.Remove(result.LastIndexOf('.')); // remove file extension
		
		return result;
	}
}
