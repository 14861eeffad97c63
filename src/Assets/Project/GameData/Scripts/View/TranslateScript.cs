/*
 * Moves its object through a list of translation steps each time it is enabled, optionally
 * looping. A normal step tweens by the X/Y offset from the current position over translateTime. A
 * randomShake step jumps to a random offset within plus or minus the distances around the position
 * recorded at Start. Each step then waits translateTime plus delayTilNextTranslate. The coroutine
 * runs under the tag "Translate" and is killed on disable, on destroy and by DisableTranslation.
 */
using UnityEngine;
using System.Collections;
using MovementEffects;
using System.Collections.Generic;
using System;

public class TranslateScript : MonoBehaviour 
{
	[System.Serializable]
	public struct Translation {
		public bool randomShake;
		public float translateTime;
		public float translateDist_X;
		public float translateDist_Y;
		public float delayTilNextTranslate;
	}

	public bool repeat;
	public bool isLocal;
	public bool isResetOnRepeat;
	public Translation[] translations;

	/// <summary>
	/// Recorded once at Start in world space; shake offsets and the reset on repeat are measured
	/// from it, not from the current position.
	/// </summary>
	private Vector3 startingPos;

	void Start()
	{
		startingPos = this.transform.position;
	}

	void OnEnable()
	{
		Timing.KillCoroutines("Translate");
		// Killing before running restarts the sequence from the first step on every enable instead
		// of stacking coroutines.
		Timing.RunCoroutine(this.Translate(), "Translate");
	}

	IEnumerator<float> Translate()
	{
		// An empty list returns at once, which also keeps repeat from looping forever without
		// yielding.
		if (translations.Length == 0) yield break;
		do{

			foreach(Translation currTranslation in translations){

				if(!currTranslation.randomShake){
					// Uses Unity's destroyed-object comparison, so no step touches the object once
					// it has been destroyed while the coroutine is running.
					if(this != null)
					{
						if (isLocal) {
							// Offsets are taken from the position at the moment the step starts,
							// so consecutive steps add up.
							LeanTween.moveLocal(this.gameObject, this.transform.localPosition + Vector3.up * currTranslation.translateDist_Y + Vector3.right * currTranslation.translateDist_X, currTranslation.translateTime);
						} else {
							LeanTween.move(this.gameObject, this.transform.position + Vector3.up * currTranslation.translateDist_Y + Vector3.right * currTranslation.translateDist_X, currTranslation.translateTime);
						}
					}
				}else{

					if(this != null)
					{
						if (isLocal) {
							// In local mode, startingPos is converted into the parent's space so
							// the shake centres on the same world point.
							gameObject.transform.localPosition = (transform.parent != null ? transform.parent.InverseTransformPoint(startingPos) : startingPos) + Vector3.up * UnityEngine.Random.Range(-currTranslation.translateDist_Y, currTranslation.translateDist_Y) + Vector3.right * UnityEngine.Random.Range(-currTranslation.translateDist_X, currTranslation.translateDist_X);
						} else {
							gameObject.transform.position = startingPos + Vector3.up * UnityEngine.Random.Range(-currTranslation.translateDist_Y, currTranslation.translateDist_Y) + Vector3.right * UnityEngine.Random.Range(-currTranslation.translateDist_X, currTranslation.translateDist_X);
						}
					}
				}

				// Both waits also apply to shake steps, where translateTime is just a hold time.
				yield return Timing.WaitForSeconds(currTranslation.translateTime);
				yield return Timing.WaitForSeconds(currTranslation.delayTilNextTranslate);
				// Runs only when repeat is set, and it writes the world position even when isLocal
				// is set.
				if(repeat && isResetOnRepeat){
					if(this != null)
					{
						gameObject.transform.position = startingPos;
					}
				}
			}
		} while(repeat);
	}

	public void DisableTranslation()
	{
		Timing.KillCoroutines("Translate");
	}

	void OnDisable()
	{
		Timing.KillCoroutines("Translate");
	}

	void OnDestroy()
	{
		Timing.KillCoroutines ("Translate");
	}
}
