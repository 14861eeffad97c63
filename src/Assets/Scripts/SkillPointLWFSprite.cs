/*
 * LWF sprite typed to skill point animations, with no added behaviour.
 */
using UnityEngine;

public class SkillPointLWFSprite : LWFSprite<SkillPointAnimations> {}
