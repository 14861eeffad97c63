/*
 * Plays a configurable sequence of tweens on this GameObject or on other targets. OnEnable starts
 * one coroutine, tagged with the instance ID. The coroutine walks animationOperations in order.
 * For each entry it starts a LeanTween move, scale, local rotation or colour tween, then waits
 * that entry's animationTime before starting the next. The sequence can repeat and can snap the
 * transform back to values cached in Awake. OnDisable and OnDestroy cancel the tweens and kill the
 * coroutine by the same tag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

public class GHAnimScript : MonoBehaviour
{
	public bool repeatingAnimation;
	public bool resetAfterAnimation;
	public GHAnimation.GHAnimationOperation[] animationOperations;

	private Vector3 initialPosition;
	private Quaternion initialRotation;
	private Vector3 initialScale;

	/// <summary>
	/// Cache initial position of attched GameObject, before OnEnable runs the first animation
	/// </summary>
	private void Awake()
	{
		// Position is always cached because the random-shake translation offsets from it. Rotation
		// and scale are cached only when resetAfterAnimation is set at Awake.
		initialPosition = transform.position;
		if(resetAfterAnimation)
		{
			initialRotation = transform.localRotation;
			initialScale = transform.localScale;
        }
    }

	/// <summary>
	/// Start animation by running the animation coroutine
	/// </summary>
	private void OnEnable()
	{
		// Get rid of any ongoing tweens.
		LeanTween.cancel(gameObject);

        // The instance ID string is the coroutine tag, so killing by it first ensures that
        // re-enabling never leaves two sequences running, and OnDisable/OnDestroy can find this
        // one.
        Timing.KillCoroutines(gameObject.GetInstanceID().ToString());
		Timing.RunCoroutine(AnimationCoroutine(), gameObject.GetInstanceID().ToString());
    }

	/// <summary>
	/// Coroutine that runs animations one by one based on the list of animation ops, waiting for time to pass.
	/// </summary>
	/// <returns>The coroutine.</returns>
	private IEnumerator<float> AnimationCoroutine()
	{
		float currentTimeToWait;
        // do-while plays the list at least once; it repeats only while repeatingAnimation holds
        // and the component still exists.
        do
        {
            for (int i = 0; i < animationOperations.Length; i++)
            {
                // Cancelling every tween on the target first means a new step cuts off any
                // unfinished tween on that object, including the previous step's.
                switch (animationOperations[i].animationType)
                {
                    case GHAnimation.GHAnimationType.ColorChange:
                        if (animationOperations[i].colorOp.targetGO != null)
                        {
                            LeanTween.cancel(animationOperations[i].colorOp.targetGO);
                        }
                        Color(animationOperations[i].colorOp);
                        break;
                    case GHAnimation.GHAnimationType.Rotating:
                        if (animationOperations[i].rotateOp.targetGO != null)
                        {
                            LeanTween.cancel(animationOperations[i].rotateOp.targetGO);
                        }
                        Rotate(animationOperations[i].rotateOp);
                        break;
                    case GHAnimation.GHAnimationType.Scaling:
                        if (animationOperations[i].scaleOp.targetGO != null)
                        {
                            LeanTween.cancel(animationOperations[i].scaleOp.targetGO);
                        }
                        Scale(animationOperations[i].scaleOp);
                        break;
                    case GHAnimation.GHAnimationType.Translation:
                        if (animationOperations[i].translationOp.targetGO != null)
                        {
                            LeanTween.cancel(animationOperations[i].translationOp.targetGO);
                        }
                        Translate(animationOperations[i].translationOp);
                        break;
                }

                // The wait is animationTime, not the tween's own duration. With animationTime 0.5
                // and scaleTime 1, the next step starts halfway through the scale.
                currentTimeToWait = animationOperations[i].animationTime;
                
                yield return Timing.WaitForSeconds(currentTimeToWait);
            }

            // Unity's overloaded equality makes this false once the component is destroyed, so a
            // destroyed object's transform is not touched.
            if (resetAfterAnimation && this != null)
            {
                transform.position = initialPosition;
                transform.localRotation = initialRotation;
                transform.localScale = initialScale;
            }

        } while (repeatingAnimation && this != null);
	}

	/// <summary>
	/// Starts a translation animation
	/// </summary>
	/// <param name="translationOp"></param>
	private void Translate(GHAnimation.GHTranslation translationOp)
	{
		// A null target falls back to this GameObject.
		if (this != null)
		{
	        if (translationOp.targetGO == null)
	        {
	            translationOp.targetGO = gameObject;
	        }


	        // Normal mode tweens relative to the target's current world position, e.g. X=1, Y=2
	        // moves it by (1, 2, 0) over translateTime.
	        if(!translationOp.randomShake)
	        {
				LeanTween.move(translationOp.targetGO,translationOp.targetGO.transform.position+Vector3.up*translationOp.translateDist_Y + Vector3.right*translationOp.translateDist_X,translationOp.translateTime);
	        }
	        else
			translationOp.targetGO.transform.position = initialPosition+new Vector3(Random.Range(-translationOp.translateDist_X,translationOp.translateDist_X),Random.Range(-translationOp.translateDist_Y,translationOp.translateDist_Y));
		}
	}

	private void Scale(GHAnimation.GHScale scaleOp)
	{
		if (this != null)
		{
	        if (scaleOp.targetGO == null)
	        {
	            scaleOp.targetGO = gameObject;
	        }


	        // scaleTo is an absolute uniform scale: 1.5 tweens to (1.5, 1.5, 1.5) whatever the
	        // current scale.
	        LeanTween.scale(scaleOp.targetGO, Vector3.one * scaleOp.scaleTo, scaleOp.scaleTime);
		}
    }

	/// <summary>
	/// Switch between two colors of a sprite
	/// </summary>
	private void Color(GHAnimation.GHColor colorSwitch)
	{
		if (this != null)
		{
	        if (colorSwitch.targetGO == null)
	        {
	            colorSwitch.targetGO = gameObject;
	        }


	        // tk2dSprite targets get a value tween that writes sprite.color each frame, starting
	        // from the colour read here; other objects use LeanTween.color.
	        tk2dSprite sprite = colorSwitch.targetGO.GetComponent<tk2dSprite>();

	        if (sprite != null)
	        {
	            Color currentColor = sprite.color;

	            LeanTween.value(colorSwitch.targetGO,(val)=>sprite.color = val,currentColor,colorSwitch.colorTo,colorSwitch.colorTime);
	        }
	        else
	        {
				LeanTween.color(colorSwitch.targetGO,colorSwitch.colorTo,colorSwitch.colorTime);
	        }
		}
    }

	/// <summary>
	/// Starts a rotate operation
	/// </summary>
	/// <param name="rotateOp"></param>
	private void Rotate(GHAnimation.GHRotate rotateOp)
	{
		if (this != null)
		{
	        if (rotateOp.targetGO == null)
	        {
	            rotateOp.targetGO = gameObject;
	        }

			// Angles are absolute local Euler targets, not offsets added to the current rotation.
			LeanTween.rotateLocal(rotateOp.targetGO,new Vector3(rotateOp.rotateAngle_x,rotateOp.rotateAngle_y,rotateOp.rotateAngle_z),rotateOp.rotateTime);
		}
    }

	private void OnDisable()
	{
		StopTweens();

        Timing.KillCoroutines(gameObject.GetInstanceID().ToString());
    }
    
	private void OnDestroy()
    {
		StopTweens();

		Timing.KillCoroutines(gameObject.GetInstanceID().ToString());
	}

    /// <summary>
    /// Cancels tweens only on targets assigned in the operations. A target left null is not
    /// cancelled here.
    /// </summary>
    private void StopTweens()
	{
		for (int i = 0; i < animationOperations.Length; i++)
		{
			if (animationOperations[i].translationOp.targetGO != null)
			{
				LeanTween.cancel(animationOperations[i].translationOp.targetGO);
			}
			if (animationOperations[i].rotateOp.targetGO != null)
			{
				LeanTween.cancel(animationOperations[i].rotateOp.targetGO);
			}
			if (animationOperations[i].scaleOp.targetGO != null)
			{
				LeanTween.cancel(animationOperations[i].scaleOp.targetGO);
			}
			if (animationOperations[i].colorOp.targetGO != null)
			{
				LeanTween.cancel(animationOperations[i].colorOp.targetGO);
			}
		}
	}
}
