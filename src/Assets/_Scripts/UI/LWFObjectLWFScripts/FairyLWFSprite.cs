/*
 * Specializes LWFSprite for FairyAnimations and adds no members.
 */
using UnityEngine;

public class FairyLWFSprite : LWFSprite<FairyAnimations>
{
    

}
