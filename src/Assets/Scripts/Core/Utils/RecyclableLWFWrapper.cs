using UnityEngine;

/// <summary>
/// A recyclable LWF animation: plays an animation on its sprite and, unless told otherwise,
/// goes back to its queue when the animation has finished
/// </summary>
public class RecyclableLWFWrapper : Recyclable
{
	public LWFSprite sprite;

	public bool recycleOnAnimationFinished = true;

	public void PlayAnimation(string animation, LWFAnimationClipType clipType, bool resetScale = true)
	{
		if (resetScale)
		{
			transform.localScale = Vector3.one;
		}

		sprite.PlayAnimation(animation, clipType, 0, null, AnimationFinishedHandler);
	}

	public override void Recycle()
	{
		if (isRecycled)
		{
			return;
		}

		base.Recycle();

		if (sprite != null)
		{
			sprite.Stop();
		}
	}

	private void AnimationFinishedHandler()
	{
		if (recycleOnAnimationFinished)
		{
			Recycle();
		}
	}
}
