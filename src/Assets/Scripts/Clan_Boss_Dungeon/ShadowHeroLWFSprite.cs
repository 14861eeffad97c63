/*
 * Binds the LWF sprite base to the shadow hero animations.
 */
using UnityEngine;

public class ShadowHeroLWFSprite : LWFSprite<ShadowHeroAnimations>
{
}
