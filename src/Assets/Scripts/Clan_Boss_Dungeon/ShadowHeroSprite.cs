/*
 * Plays the linked shadow hero sprite's AttackLoop animation on Start.
 */
using UnityEngine;

public class ShadowHeroSprite : MonoBehaviour
{
	public ShadowHeroLWFSprite shadowHeroLWFSprite;

	void Start()
	{
		shadowHeroLWFSprite.PlayAnimation(ShadowHeroAnimations.AttackLoop);
	}
}
