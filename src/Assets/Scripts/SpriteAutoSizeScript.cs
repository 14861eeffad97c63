using UnityEngine;

[ExecuteInEditMode]
public class SpriteAutoSizeScript : MonoBehaviour
{
	/// <summary>
	/// Falls back to the HUD camera in Awake when left empty.
	/// </summary>
	public Camera cameraToMatch; // The reference camera
	public tk2dSprite sprite; // The spriet to match
	public bool matchWidth = false; // Should this sprite match the reference camera's width?
	public bool matchHeight = false; // Should this sprite match the reference camera's height?

	private Vector3 currentScale = Vector3.zero; // Store the sprite's localscale. might not be necessary.

	private void Awake ()
	{
		// Store the initial scale of our sprite.
		if (sprite != null)
		{
			currentScale = sprite.scale;
		}

		// If we don't have a camera assigned, use the HUD camera.
		if (cameraToMatch == null)
		{
			cameraToMatch = Singleton<HUD>.instance.HUDCamera;
		}

		UpdateSize ();
	}

	/// <summary>
	/// Only Awake calls this, so later camera size or aspect changes are not picked up.
	/// </summary>
	private void UpdateSize ()
	{
		if (cameraToMatch != null && sprite != null)
		{
			float spriteWidth = 0f;
			float spriteHeight = 0f;

			// This is the total height of the camera in world space, at the current orthographic size.
			spriteHeight = cameraToMatch.orthographicSize * 2;

			// This is the real current width of the camera. Divide by ten for real world width (to scale our sprite with).
			spriteWidth = spriteHeight * cameraToMatch.aspect;

			float halfTargetHeight = sprite.Collection.halfTargetHeight;
			// Example: orthographicSize 5 and aspect 1.6 give 10 by 16, then 1 by 1.6 before
			// multiplying by halfTargetHeight.
			spriteHeight /= 10;
			spriteWidth /= 10;

			// Match camera width if desired.
			if (matchWidth)
			{
				// An axis that is not matched keeps the sprite's current scale.
				currentScale.x = spriteWidth * halfTargetHeight;
			}
			else { currentScale.x = sprite.scale.x; }

			// Match camera height if desired.
			if (matchHeight)
			{
				currentScale.y = spriteHeight * halfTargetHeight;
			}
			else { currentScale.y = sprite.scale.y; }

			sprite.scale = currentScale;
		}
	}
}
