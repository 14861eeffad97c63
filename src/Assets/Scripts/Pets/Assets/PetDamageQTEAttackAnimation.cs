/*
 * Plays a damage-attack effect once, starting from Start: four lightning trails shoot outward from
 * the center toward the diagonal corners while a circle grows and then fades. The circle coroutine
 * waits only a sixth of lightningTime, so both run nearly together; there are no particle systems
 * and no wait for the trails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PetDamageQTEAttackAnimation : MonoBehaviour
{
	public tk2dSprite circleSprite;
	public Vector3 circleSpriteEndScale;
	public TrailRenderer lightning1;
	public TrailRenderer lightning2;
	public TrailRenderer lightning3;
	public TrailRenderer lightning4;

	public float scaleTime = 0.5f;
	public float fadeTime = 0.2f;
	public float lightningDistance = 10.0f;
	public float lightningTime = 0.25f;
	
	// Use this for initialization
	void Start ()
	{
		circleSprite.scale = Vector3.zero;
		StartCoroutine(ScaleCircle());
		StartCoroutine(MoveLightning());
	}

	IEnumerator MoveLightning()
	{
		lightning1.gameObject.SetActive(true);
		lightning2.gameObject.SetActive(true);
		lightning3.gameObject.SetActive(true);
		lightning4.gameObject.SetActive(true);
		
		float moveTimer = 0.0f;
		while (moveTimer < lightningTime)
		{
			moveTimer += Time.deltaTime;
			yield return null;
			// Here t = moveTimer / lightningTime, so each trail moves outward, not inward; a
			// diagonal of (1, 1) scaled by the default 10 ends about 14.1 units from the center,
			// jittered by up to ±12 degrees each frame. Vector3.Lerp clamps t above 1 on the last
			// frame.
			lightning1.transform.localPosition = Vector3.Lerp(Vector3.zero, Quaternion.AngleAxis (Random.Range(-12.0f, 12.0f), Vector3.forward) * (lightningDistance * new Vector3(1.0f, 1.0f , 0.0f)), moveTimer / lightningTime);
			lightning2.transform.localPosition= Vector3.Lerp(Vector3.zero, Quaternion.AngleAxis (Random.Range(-12.0f, 12.0f), Vector3.forward) * (lightningDistance * new Vector3(1.0f, -1.0f , 0.0f)), moveTimer / lightningTime);
			lightning3.transform.localPosition = Vector3.Lerp(Vector3.zero, Quaternion.AngleAxis (Random.Range(-12.0f, 12.0f), Vector3.forward) * (lightningDistance * new Vector3(-1.0f, 1.0f , 0.0f)), moveTimer / lightningTime);
			lightning4.transform.localPosition = Vector3.Lerp(Vector3.zero, Quaternion.AngleAxis (Random.Range(-12.0f, 12.0f), Vector3.forward) * (lightningDistance * new Vector3(-1.0f, -1.0f , 0.0f)), moveTimer / lightningTime);
		}
	}
	
	IEnumerator ScaleCircle()
	{
		// With the default 0.25 s, growth starts after about 0.042 s, while the lightning is still
		// moving.
		yield return new WaitForSeconds(lightningTime / 6);
		float scaleTimer = 0.0f;
		while (scaleTimer < scaleTime)
		{
			scaleTimer += Time.deltaTime;
			yield return null;
			circleSprite.scale = Vector3.Lerp(Vector3.zero, circleSpriteEndScale, scaleTimer / scaleTime);
		}
		scaleTimer = 0.0f;
		while (scaleTimer < fadeTime)
		{
			scaleTimer += Time.deltaTime;
			yield return null;
			// Alpha falls from full to 0 over fadeTime after the circle reaches its end scale.
			circleSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - scaleTimer / fadeTime);
		}
	}
}
