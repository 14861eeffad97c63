/*
 * Spreads the activation of heavy scene objects over frames behind a loading bar. Awake hides them
 * all and arranges for the loading scene to be destroyed 0.1 s after the game reports it has
 * loaded. StartLoad turns them back on one per frame, reports weighted progress, then calls the
 * completion callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DelayLoadedItem {
	public GameObject gameObject;
	public float weight;
}

public class LoadingController : Singleton<LoadingController> {

	public DelayLoadedItem[] allDelayLoadedItems;

	void Awake() {
		Singleton<GameController>.instance.GameLoadedDelegate += () => {
			if (Singleton<LoadingScene>.instance != null) {
				GHTool.ScheduleCallback(() => {
					Singleton<LoadingScene>.instance.DestroyLoadingScene();
				}, 0.1f);
			}
		};

		for (int i = 0; i < allDelayLoadedItems.Length; i++) {
			var item = allDelayLoadedItems[i];
			if (item != null) {
				item.gameObject.SetActive(false);
			}
		}
	}

	public void StartLoad(Action onLoadComplete = null) {
		base.StartCoroutine("_StartLoad", onLoadComplete);
	}

	IEnumerator _StartLoad(Action onLoadComplete = null) {
		LoadItem loadItem = null;

	 	// The extra weight of 1 keeps item progress below 1 until the final update. For example,
	 	// items weighing 2 and 1 give a total of 4, so progress goes 0.5, then 0.75, then 1.
	 	const float kLwfMaxWeight = 1.0f;

		float totalWeight = kLwfMaxWeight;
		float loadedWeight = 0.0f;

		// calculate total weight
		for (int i = 0; i < allDelayLoadedItems.Length; i++) {
			var item = allDelayLoadedItems[i];
			if (item != null) {
				totalWeight += item.weight;
			}
		}

		if (Singleton<LoadingScene>.instance != null) {
			loadItem = Singleton<LoadingScene>.instance.AddLoadItem(totalWeight);
		}

		for (int i = 0; i < allDelayLoadedItems.Length; i++) {
			var item = allDelayLoadedItems[i];
			if (item != null) {
				item.gameObject.SetActive(true);
				loadedWeight += item.weight;
				if (loadItem != null) {
					loadItem.UpdateProgress( loadedWeight / totalWeight );
				}
				// Yielding after each item spreads activation over frames; null entries are
				// skipped without a wait.
				yield return null;
			}
		}

		if (loadItem != null) {
			loadItem.UpdateProgress((1.0f));
		}

		if (onLoadComplete != null) {
			onLoadComplete();
		}
	}
}
