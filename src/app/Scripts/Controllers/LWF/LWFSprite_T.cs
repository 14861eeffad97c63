/*
 * Lets callers name animations with values of T instead of strings. Each T is turned into its name
 * string for lookup, play and queueing, and the base class's string callbacks are forwarded to
 * T-typed delegates of the same names, which hide the base ones.
 */
using System;
using UnityEngine;

public class LWFSprite<T> : LWFSprite where T : IConvertible, IFormattable, IComparable {
	public T defaultAnimation;

	public new Action<T> animationStartDelegate = null;
	public new Action<T> animationCompleteDelegate = null;
	public new Action<T> animationEventDelegate = null;

	public T currentAnimation {
		get { return this.currentAnimationClip != null ? currentAnimationClip.animInfo.animation.GetEnum<T>() : default(T); }
	}

	public virtual LWFAnimationInfo GetLWFAnimationInfo(T anim) {
		return base.GetLWFAnimationInfo(anim.GetEnumString());
	}

	/// <summary>
	/// The forwarders are attached after base.Initialize, so callbacks from its whole-movie opening
	/// clip don't reach the typed delegates. PlayAnimation then replaces that clip, because
	/// PlayClips clears the queue and the current clip. An unknown defaultAnimation is only logged,
	/// and the whole-movie clip keeps playing.
	/// </summary>
	public override void Initialize() {
		// load the LWF object
		base.Initialize();

		base.animationStartDelegate += (anim) => { if (animationStartDelegate != null) { animationStartDelegate(anim.GetEnum<T>()); } };
		base.animationCompleteDelegate += (anim) => { if (animationCompleteDelegate != null) { animationCompleteDelegate(anim.GetEnum<T>()); } };
		base.animationEventDelegate += (anim) => { if (animationEventDelegate != null) { animationEventDelegate(anim.GetEnum<T>()); } };
		
		if (playOnStart) {
			if (loopedOnStart) {
				PlayAnimation(defaultAnimation, LWFAnimationClipType.Loop);
			} else {
				PlayAnimation(defaultAnimation, LWFAnimationClipType.PlayOnce);
			}
		}
	}

	/// <summary>
	/// Checks without logging, unlike GetLWFAnimationInfo, which logs a missing name.
	/// </summary>
	public bool AnimationInfoExists(T anim) {
		var id = GetAnimationID();
		var animString = anim.GetEnumString();
		return allAnimations.ContainsKey(id) && allAnimations[id].ContainsKey(animString);
	}

	// Functions that take enum
	public virtual void PlayAnimation(T anim, LWFAnimationClipType animType = LWFAnimationClipType.PlayOnce, int offset = 0, System.Action onAnimStart = null, System.Action onAnimEnd = null) {
		PlayAnimation(anim.GetEnumString(), animType, offset, onAnimStart, onAnimEnd);
	}
	
	public virtual void QueueAnimation(T anim, LWFAnimationClipType animType = LWFAnimationClipType.PlayOnce, int offset = 0, System.Action onAnimStart = null, System.Action onAnimEnd = null) {
		QueueAnimation(anim.GetEnumString(), animType, offset, onAnimStart, onAnimEnd);
	}

	public virtual void SetDefaultAnimation(T anim) {
		defaultAnimation = anim;
	}
}
