/*
 * Plays a chest-opening sequence: art and scale are chosen by chest name, then it optionally grows
 * in, shakes, and pops the lid open with a glow. After that it either bobs the lid indefinitely or
 * fades everything out and destroys itself. OpenChest stores the grow, fade and fadeTime options
 * in fields and starts the coroutine by name. animationFinishedDelegate fires only on the fading
 * path, right before destruction.
 */
using System;
using UnityEngine;
using System.Collections;

public class ChestPrefabScript : MonoBehaviour {
	
	public Action animationFinishedDelegate = null;
	
	public tk2dSprite chestTop;
	public tk2dSprite chestBot;
	public tk2dSprite chestInterior;
	public tk2dSprite chestGlow;

	public ParticleSystem[] systems;

	public GameObject chestGlowParent;

	private bool growIn = false;
	private bool fadeAfterOpening = false;
	
	Vector3 closedPosition = new Vector3(0, 3.7f, -0.6f);
	Vector3 openPosition = new Vector3(0, 5.2f, -0.1f);
	
	public float smallScale = 0.4f;
	public float growTime = 0.2f;
	
	public float fadeTime = 1f;
	
	public void InitChest(string itemServerName){
		// Any other name keeps the prefab's current sprites and scale; the glow is hidden in every
		// case.
		if(itemServerName == "crate1") {
			chestTop.SetSprite("WoodChestTop");
			chestBot.SetSprite("WoodChestBot");
			transform.localScale = Vector3.one * 0.8f;
		}else if(itemServerName == "crate2") {
			chestTop.SetSprite("SilverChestTop");
			chestBot.SetSprite("SilverChestBot");
			transform.localScale = Vector3.one * 0.9f;
		}else if(itemServerName == "crate3") {
			chestTop.SetSprite("GoldChestTop");
			chestBot.SetSprite("GoldChestBot");
			transform.localScale = Vector3.one * 1.05f;
		}

		chestGlowParent.SetActive(false);
	}
	
	public void Dim(Color dimColor){
		chestTop.color = dimColor;
		chestBot.color = dimColor;
	}
	public void OpenChest(string itemServerName, bool growIn, bool fadeAfterOpening, float fadeTime = -1){
		InitChest(itemServerName);
		
		this.fadeAfterOpening = fadeAfterOpening;
		this.growIn = growIn;
		
		// -1 means keep the current fadeTime, so an explicit fade time of -1 cannot be requested.
		if(fadeTime != -1) {
			this.fadeTime = fadeTime;
		}
		
		StartCoroutine("OpenChestAnimation");
	}
	
	IEnumerator OpenChestAnimation(){
        Vector3 orgLocalPos = transform.localPosition;
		
		if(growIn){
			transform.localScale = Vector3.one * smallScale;
			LeanTween.scale( gameObject, Vector3.one, growTime );
		}
		
		yield return new WaitForSeconds(0.4f);
		
		chestTop.transform.localPosition = closedPosition;
		
		chestGlowParent.gameObject.SetActive(false);
		chestInterior.gameObject.SetActive(false);
		chestInterior.transform.localScale = Vector3.zero;

		// shake the chest
		float timer = 0;
		// Each frame offsets the chest by up to 0.05 units from its start position for 0.9
		// seconds; it is left at the last random offset rather than returned to orgLocalPos.
		while(timer < 0.9f){
			gameObject.transform.localPosition = orgLocalPos + (Vector3)(UnityEngine.Random.insideUnitCircle * 0.05f);
			timer += Time.deltaTime;
			yield return null;
		}
		
		
		
		LeanTween.moveLocal( chestTop.gameObject, openPosition, 0.1f );
		LeanTween.scale( chestTop.gameObject, new Vector3(1, 0.7f, 1), 0.1f );
		LeanTween.scale( chestInterior.gameObject, Vector3.one, 0.1f );
		
		chestInterior.gameObject.SetActive(true);
		chestGlowParent.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(1.5f);
		
		// Created once and reused for every bob cycle; each wait lasts 4 seconds while each lid
		// tween takes 2.
		WaitForSeconds twoSecWaitYield = new WaitForSeconds(4.0f);
		
		while(true){
			
			
			// The loop exits only when fadeAfterOpening is true at a check; otherwise the lid
			// keeps dipping 0.05 units and returning, one full cycle every 8 seconds.
			if(fadeAfterOpening){
				break;
			}else{
				LeanTween.moveLocal( chestTop.gameObject, openPosition - Vector3.up * 0.05f, 2 );
		        
		        yield return twoSecWaitYield;
		        
		        LeanTween.moveLocal( chestTop.gameObject, openPosition, 2 );
		        
		        yield return twoSecWaitYield;
			}
		}

		foreach(var s in systems) {
			s.gameObject.SetActive(false);
		}

		float frac = 0;
		
		while(frac < 1) {
			chestTop.color = Color.Lerp(Color.white, Color.clear, frac);
			chestBot.color = Color.Lerp(Color.white, Color.clear, frac);
			chestInterior.color = Color.Lerp(Color.white, Color.clear, frac);
			chestGlow.color = Color.Lerp(Color.white, Color.clear, frac);
			// Each frame adds its share of fadeTime; with fadeTime 1 at 60 frames per second,
			// about 60 frames carry frac from 0 to 1.
			frac += Time.deltaTime / fadeTime;
			yield return null;
		}
		
		// just to make sure
		chestTop.color = Color.clear;
		chestBot.color = Color.clear;
		chestInterior.color = Color.clear;
		chestGlow.color = Color.clear;
		
		if(animationFinishedDelegate != null) {
			animationFinishedDelegate();
		}
		
		Destroy(gameObject);
	}
}
