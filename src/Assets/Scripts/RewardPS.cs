/*
 * Plays one reward popup as a chain of coroutines. A white silhouette flashes in and shakes until
 * the player taps; it is then replaced by the real icon and caption and bobs until a later tap,
 * after which it collapses into a flash and fires the end callbacks. Taps arrive through
 * DarkScreenClickedHandler, which only sets the shouldReveal and shouldEnd flags that the shake
 * and bobbing loops poll. While isBobbingUpAndDown is set, Update moves the pieces and records
 * when bobbing began, so taps in the first 1.25 seconds are ignored.
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;

public partial class RewardPS : MonoBehaviour
{
	/// <summary>
	/// Each value's int is used as an index into spriteCollections, so the inspector array must
	/// follow this order.
	/// </summary>
	protected enum SpriteCollection
	{
		HUD,
		ArtifactIconCollection,
		EquipmentIconCollection,
		PetIconCollection,
		PerkCollection,
		RewardAnimationCollection,
	}

	public tk2dSprite whiteImageSprite;
	public tk2dSprite border;
	public tk2dSprite backgroundCircleSprite;
	public tk2dSprite flashCircleSprite;
	public tk2dSprite backgroundGlowSprite;
	public TextMeshPro itemNameText;
	public ParticleSystem inwardCircles;
	public ParticleSystem outwardCircles;
	public ParticleSystem outwardCircles2;
	public ParticleSystem outwardCircles3;
	public tk2dSpriteCollectionData[] spriteCollections;
	/// <summary>
	/// Set by DoRewardPSAnimation before the coroutine starts, and read through every phase,
	/// including the end callbacks.
	/// </summary>
	private RewardAnimationInfo info;

	public Action RewardPSEndedDelegate;

	private bool isBobbingUpAndDown;
	private bool shouldReveal;
	private bool shouldEnd;
	/// <summary>
	/// A value of -1 means bobbing has not started; Update replaces it with Time.time on its first
	/// bobbing frame.
	/// </summary>
	private float startedBobbingTime;

	public static readonly float SECONDS_DELAY_BEFORE_CLICKS_END_ANIMATION = 1.25f;

	private Action animationFinishedCallback;

	private void Start()
	{
		isBobbingUpAndDown = false;
		shouldReveal = false;
		shouldEnd = false;
		startedBobbingTime = -1;
	}

	/// <summary>
	/// Entry point: stores the info and starts the full sequence. The popup then waits on taps
	/// routed to DarkScreenClickedHandler.
	/// </summary>
	public void DoRewardPSAnimation(RewardAnimationInfo rewardAnimationInfo)
	{
		this.info = rewardAnimationInfo;
		StartCoroutine(PlayRewardPSAnimation());
	}

	protected IEnumerator PlayRewardPSAnimation()
	{
		tk2dSpriteCollectionData spriteCollection;
		Vector3 imageScale;
		bool useBorder;
		bool useBackgroundCircle;
		bool shouldCrop;
		Color backgroundCircleColor;
		string whiteSpriteName;
		// All the per-type values are filled from the reward type before any phase runs. Only
		// whiteSpriteName is used before the reveal.
		this.SetTypeSpecificData(info.rewardAnimationType, out spriteCollection, out imageScale, out useBorder, out useBackgroundCircle, out shouldCrop, out backgroundCircleColor, out whiteSpriteName);

		Singleton<AudioController>.instance.PlaySound(SoundEnum.BladeSlice2, AudioGroupEnum.Special);
		yield return this.PlayInitialFlash(whiteSpriteName);
		yield return this.PlayShakeImage();
		yield return this.PlayFlashAndRevealImage(spriteCollection, imageScale, useBorder, useBackgroundCircle, shouldCrop, backgroundCircleColor);
		yield return this.PlayBobbingAnimation();
		yield return this.PlayEndFlash();
	}

	#region ShakeAnimation
	protected IEnumerator PlayInitialFlash(string whiteSpriteName)
	{
		// Jumps to 14x scale while hidden. After a short wait it is shown, then shrinks to 1x
		// while fading to full white over 0.2 seconds.
		GHTool.ScaleTo(whiteImageSprite.gameObject, new Vector3(14, 14, 1), 0, 0, LeanTweenType.linear);

		whiteImageSprite.SetSprite(spriteCollections[(int)SpriteCollection.RewardAnimationCollection], whiteSpriteName);
		

		yield return new WaitForSeconds(0.01f);
		backgroundGlowSprite.gameObject.SetActive(true);
		whiteImageSprite.gameObject.SetActive(true);

		GHTool.ScaleTo(whiteImageSprite.gameObject, new Vector3(1, 1, 1), 0.2f, 0, LeanTweenType.linear);
		GHTool.FadeTo(whiteImageSprite.gameObject, new Color(1, 1, 1, 1), 0.2f);
	}
	protected IEnumerator PlayShakeImage()
	{
		WaitForSeconds waitTime = new WaitForSeconds(0.03f);
		Vector3 originalPosition = whiteImageSprite.transform.position;
		// Each 0.03 s tick sets a random local offset of up to 0.2 units in X and Y. The loop
		// exits only once a tap sets shouldReveal, and the saved world position is then restored.
		while (!shouldReveal)
		{
			Vector3 shake = UnityEngine.Random.insideUnitSphere;
			shake.z = 0;
			GHTool.MoveToLocal(whiteImageSprite.gameObject, shake * 0.2f, 0, 0, LeanTweenType.linear);
			yield return waitTime;
		}
		GHTool.MoveTo(whiteImageSprite.gameObject, originalPosition, 0, 0, LeanTweenType.linear);
	}
	#endregion ShakeAnimation

	#region FlashAndReveal
	protected IEnumerator PlayFlashAndRevealImage(tk2dSpriteCollectionData spriteCollection, Vector3 imageScale, bool useBorder, bool useBackground, bool shouldCrop, Color backgroundCircleColor)
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.Sparkle, AudioGroupEnum.Special);

		inwardCircles.gameObject.SetActive(false);
		// A rewardValue of 1, 2 or 3 picks one outward particle system; any other value shows
		// none.
		if (info.rewardValue == 1)
		{
			outwardCircles.gameObject.SetActive(true);
		}
		else if (info.rewardValue == 2)
		{
			outwardCircles2.gameObject.SetActive(true);
		}
		else if (info.rewardValue == 3)
		{
			outwardCircles3.gameObject.SetActive(true);
		}

		GHTool.ScaleTo(whiteImageSprite.gameObject, new Vector3(1, 1, 1), 0, 0, LeanTweenType.linear); // this line fixes a weird bug where if GHTool.FadeTo at the bottom plays before this is changed to 1, it jumps to 1 to 13

		yield return new WaitForSeconds(.01f);

		// Swaps the silhouette for the real icon and applies the type's scale. After a short wait,
		// the border, background tint and caption are shown.
		whiteImageSprite.SetSprite(spriteCollection, info.imageName);
		GHTool.ScaleTo(whiteImageSprite.gameObject, imageScale, 0, 0, LeanTweenType.linear);

		yield return new WaitForSeconds(.01f);

		if (useBorder)
		{
			border.gameObject.SetActive(true);
		}
		if (useBackground)
		{
			backgroundCircleSprite.gameObject.SetActive(true);
			backgroundCircleSprite.color = backgroundCircleColor;
		}

		// The font is set for the current language before the caption text is assigned.
		Singleton<LocalizationModel>.instance.SetFont(itemNameText, LocalizationModel.currentLanguage);
		itemNameText.text = info.name;
		itemNameText.gameObject.SetActive(true);

		yield return new WaitForSeconds(.01f);

		// Cropping is the last step, after another short wait once the sprite and scale are in
		// place.
		if (shouldCrop)
		{
			whiteImageSprite.GetComponent<CircleCropScript>().CropSprite();
		}
	}
	#endregion FlashAndReveal

	#region BobbingAnimation
	protected IEnumerator PlayBobbingAnimation()
	{
		WaitForSeconds waitTime = new WaitForSeconds(0.1f);
		isBobbingUpAndDown = true;
		// The actual motion happens in Update; this loop only keeps the flag raised until
		// shouldEnd is set.
		while (!shouldEnd)
		{
			yield return waitTime;
		}
		isBobbingUpAndDown = false;
	}
	#endregion BobbingAnimation

	#region EndAnimation
	protected IEnumerator PlayEndFlash()
	{
		backgroundGlowSprite.gameObject.SetActive(false);
		outwardCircles.gameObject.SetActive(false);
		outwardCircles2.gameObject.SetActive(false);
		outwardCircles3.gameObject.SetActive(false);

		itemNameText.gameObject.SetActive(false);
		whiteImageSprite.gameObject.SetActive(false);
		border.gameObject.SetActive(false);
		backgroundCircleSprite.gameObject.SetActive(false);

		flashCircleSprite.gameObject.SetActive(true);
		// Stretches the flash circle to a wide bar, then to a thin line twice as wide while
		// fading, and then hides it.
		GHTool.ScaleTo(flashCircleSprite.gameObject, new Vector3(30, 1.5f, 1), 0.1f, 0, LeanTweenType.linear);
		yield return new WaitForSeconds(0.1f);
		GHTool.ScaleTo(flashCircleSprite.gameObject, new Vector3(60, 0.1f, 1), 0.1f, 0, LeanTweenType.linear);
		GHTool.FadeTo(flashCircleSprite.gameObject, new Color(1, 1, 1, 1), 0.1f);
		yield return new WaitForSeconds(0.15f);

		flashCircleSprite.gameObject.SetActive(false);

		// The info's own callback runs before the component-level delegate.
		if (info.psEndedAction != null)
		{
			info.psEndedAction();
		}
		if (RewardPSEndedDelegate != null)
		{
			RewardPSEndedDelegate();
		}
	}
	#endregion EndAnimation

	void Update()
	{
		if (isBobbingUpAndDown)
		{
			float time = Time.time;
			// All four pieces share the same 0.125-unit sine offset at 4 radians per second. The
			// caption sits 1.5 units lower and keeps its current x.
			GHTool.MoveToLocal(whiteImageSprite.gameObject, new Vector3(0, 0.125f * Mathf.Sin(time * 4), -0.2f), 0, 0, LeanTweenType.linear);
			GHTool.MoveToLocal(border.gameObject, new Vector3(0, 0.125f * Mathf.Sin(time * 4), 0), 0, 0, LeanTweenType.linear);
			GHTool.MoveToLocal(backgroundCircleSprite.gameObject, new Vector3(0, 0.125f * Mathf.Sin(time * 4), -0.1f), 0, 0, LeanTweenType.linear);
			GHTool.MoveToLocal(itemNameText.gameObject, new Vector3(itemNameText.transform.localPosition.x, -1.5f + 0.125f * Mathf.Sin(time * 4), -0.1f), 0, 0, LeanTweenType.linear);
			if (startedBobbingTime == -1)
			{
				startedBobbingTime = time;
			}
		}
	}

	/// <summary>
	/// The first tap ends the shake. Later taps end the popup only while it is bobbing and at least
	/// 1.25 s after bobbing began; taps during the reveal, or taps that come too early, are
	/// dropped.
	/// </summary>
	public void DarkScreenClickedHandler()
	{
		if (!shouldReveal)
		{
			shouldReveal = true;
		}
		else if (isBobbingUpAndDown)
		{
			float time = Time.time;
			float timeElapsedSinceBobbingBegan = time - startedBobbingTime;
			if (startedBobbingTime != -1 && timeElapsedSinceBobbingBegan >= RewardPS.SECONDS_DELAY_BEFORE_CLICKS_END_ANIMATION)
			{
				shouldEnd = true;
			}
		}
	}
}
