/*
 * Runs a melee helper attack: stores the damage and return queue, clears timer and collision
 * flags, plays the creation effect, shows the sprite, moves the object linearly to targetPosition,
 * then plays a slash sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HelperProjectileMelee : HelperProjectile
{
    public override void DoAttack(double damage, Queue<HelperProjectile> requeueTo)
    {
        this.damage = damage;
        this.destroyTimer = 0f;
        this.projectileQueue = requeueTo;
        this.hasCollided = false;

        if(creationPS != null)
        {
            creationPS.Play();
        }        

        if (projectileSprite != null)
        {
            projectileSprite.gameObject.SetActive(true);
        }

        // Zero delay, so the move starts at once and lasts travelTime.
        GHTool.Move(gameObject, gameObject.transform.position, targetPosition, travelTime, 0f, LeanTweenType.linear, null, null);

        AudioSource audioSource = Singleton<AudioController>.instance.PlaySound(SoundEnum.HeroSlash, AudioGroupEnum.Helpers, 1f);
        // Volume is lowered to 0.7 after PlaySound returns the source.
        audioSource.volume = 0.7f;
    }
}
