/*
 * Holds one weighted loading task's progress, and each progress update asks the loading screen,
 * when one exists, to redraw its bar.
 */
using UnityEngine;

public class LoadItem{
	public float progress {get; private set;}
	public float weight {get; private set;}

	public LoadItem(float weight) {
		progress = 0.0f;
		this.weight = weight;
	}

	public void UpdateProgress(float newProgress) {
		progress = newProgress;
		if (Singleton<LoadingScene>.instance != null) {
			Singleton<LoadingScene>.instance.UpdateLoadingBar();
		}
	}
}
