/*
 * Sets up a background at start: it places the ground at z -20, shows each platform by
 * BackgroundModel's unlock flags, and in low settings mode turns off child animations and
 * particles. SetPlatformAvailable later raises a newly unlocked platform with a tween and particle
 * burst.
 */
using UnityEngine;
using System.Collections;


public class BackgroundScript : MonoBehaviour
{

	#region Attribute Members
	public GameObject[] platforms;
	public GameObject ground;
	#endregion


	#region public functions
	public void Start()
	{
		ground.transform.position = new Vector3(ground.transform.position.x, ground.transform.position.y, -20);
		for (int i = 0; i < platforms.Length; i++)
		{
			// Element i is read as PlatformPosition i, so the array must follow the enum order.
			platforms[i].SetActive(BackgroundModel.instance.platformUnlockedDict[(PlatformPosition)i]);
		}

		//LowSettings: Disable animscript
		if (OptionsController.instance.lowSettingsMode)
		{
			GHAnimScript[] animScript = GetComponentsInChildren<GHAnimScript>();
			for (int i = 0; i < animScript.Length; i++) {
				animScript[i].enabled = false;
			}
			ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < particleSystems.Length; i++) {
				particleSystems[i].gameObject.SetActive(false);
			}
		}
	}

	public void SetPlatformAvailable(PlatformPosition position, ParticleSystem ps)
	{
		if (position != PlatformPosition.All && !BackgroundModel.instance.platformUnlockedDict[position])
		{
			// Shifts z by 0.5 per position index, so position 2 moves by 1.0.
			platforms[(int)position].transform.position = platforms[(int)position].transform.position + ((int)position)*Vector3.forward*0.5f;
			StartCoroutine(PlatformRiseAnim(platforms[(int)position], ps));
		}
		else
		{
			for (int i = 0; i < platforms.Length; i++)
			{
				platforms[i].SetActive(true);
			}
		}
	}

	IEnumerator PlatformRiseAnim(GameObject platform, ParticleSystem ps)
	{
		platform.SetActive(true);
		var platformOriginalPos = platform.transform.position;
		float platformHeight = platform.GetComponent<tk2dSprite>().GetBounds().size.y/2.0f;
		// platformHeight is half the sprite height, so the platform drops by its full height
		// before the 0.2 second tween lifts it back.
		platform.transform.position -= Vector3.up*platformHeight*2.0f;
		ps.transform.position = platformOriginalPos - Vector3.up*platformHeight - Vector3.forward*0.5f;
		ps.Play();
		LeanTween.move(platform, platformOriginalPos, 0.2f).setEase(LeanTweenType.easeInCubic);
		yield return new WaitForSeconds(0.5f);
	}
	#endregion
}
