/*
 * Binds the generic LWF sprite to the chest animation set and adds no members.
 */
using UnityEngine;

public class ChestLWFSprite : LWFSprite<ChestAnimations> {

}
