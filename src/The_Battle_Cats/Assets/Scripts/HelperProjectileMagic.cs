/*
 * A magic helper projectile that flies either in a straight tween from initialTransform or along a
 * sine wave that Update computes each frame. At launch the creation and trail particles start and
 * any running explosion is stopped. On a hit or a timeout the trail stops, the explosion plays and
 * the sprite hides. The object then stays active for requeueTime before CompleteAttack returns it
 * to the pool, so the particles keep playing in the meantime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HelperProjectileMagic : HelperProjectile
{
    /// <summary>
    /// Number of full sine periods the wave completes over travelTime.
    /// </summary>
    public float cycles = 1;
    public bool lookAtDestinaton = false;
    public bool useWave = false;

    /// <summary>
    /// Peak vertical offset of the wave from the straight line.
    /// </summary>
    public float amp = 0;

    /// <summary>
    /// The wave offset added on the last frame. It is subtracted again before lerping so the
    /// offsets do not pile up.
    /// </summary>
    private float yCurve;
    /// <summary>
    /// Position on the previous wave frame, used to aim the sprite along its motion.
    /// </summary>
    private Vector3 lastPos;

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
        if (explosionPS != null)
        {
            explosionPS.Stop();
        }
        if (trailPS != null)
        {
            trailPS.Play();
        }

        // In wave mode no tween is started and the position is left as it is; Update moves the
        // object instead.
        if (!useWave)
        {
            transform.position = new Vector3(initialTransform.position.x, initialTransform.position.y, 3f);
            GHTool.Move(gameObject, gameObject.transform.position, targetPosition, travelTime, 0f, LeanTweenType.linear, null, null);
            if (lookAtDestinaton)
            {
                // Faces the target with Vector3.back as up. Only the z and w components are kept,
                // so the sprite turns only within the screen plane.
                Quaternion targetRot = Quaternion.LookRotation(targetPosition - gameObject.transform.position, Vector3.back);
                targetRot.x = 0f;
                targetRot.y = 0f;
                projectileSprite.transform.rotation = targetRot;
            }
            else
            {
                projectileSprite.transform.rotation = initialTransform.rotation;
            }
        }       
        // Cleared so the first wave frame subtracts no stale offset.
        yCurve = 0;

        if (projectileSprite != null)
        {
            projectileSprite.gameObject.SetActive(true);
        }

        Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicLaunch, AudioGroupEnum.Helpers, 1f);
    }

    protected override void Update()
    {
        if (!hasCollided)
        {
            destroyTimer += Time.deltaTime;
            if (useWave)
            {
                Vector3 newPos = transform.position;
                // The lerp fraction is the frame time over the time left. With 0.5 s left and a
                // 0.1 s frame, the object covers 20% of the remaining gap, so it arrives as the
                // timer reaches travelTime. Mathf.Lerp clamps the fraction to 0..1.
                newPos.x = Mathf.Lerp(newPos.x, targetPosition.x, Time.deltaTime / (travelTime - destroyTimer));
                // The old offset is removed to recover the baseline y, the baseline is moved
                // toward the target, and then the new offset is added.
                newPos.y = Mathf.Lerp(newPos.y - yCurve, targetPosition.y, Time.deltaTime / (travelTime - destroyTimer));
                // The phase is the elapsed fraction times 360·cycles degrees. With cycles = 1, a
                // quarter of the way gives sin 90° = amp, and halfway gives 0.
                yCurve = Mathf.Sin(destroyTimer / travelTime * (360f * cycles) * Mathf.Deg2Rad) * amp;
                newPos.y += yCurve;
                newPos.z = 3f;
                transform.position = newPos;
                if (lookAtDestinaton)
                {
                    Quaternion targetRot = Quaternion.LookRotation(gameObject.transform.position - lastPos, Vector3.back);
                    targetRot.x = 0f;
                    targetRot.y = 0f;
                    projectileSprite.transform.rotation = targetRot;
                    lastPos = newPos;
                }
            }


            // The timeout path plays the same effects as a hit but deals no damage.
            if (destroyTimer >= travelTime)
            {
                if (projectileSprite != null)
                {
                    projectileSprite.gameObject.SetActive(false);
                }
                if(explosionPS != null)
                {
                    explosionPS.Play();
                }
                if(trailPS != null)
                {
                    trailPS.Stop();
                }
                Invoke("CompleteAttack", requeueTime);
                hasCollided = true;
            }
        }
    }

    protected override void OnTriggerEnter(Collider hitCollider)
    {
        if (hitCollider.tag == "enemy" && !hasCollided)
        {
            hasCollided = true;
            if (trailPS != null)
            {
                trailPS.Stop();
            }
            DoDamageToMonster();
            if (explosionPS != null)
            {
                explosionPS.Play();
            }
            if (projectileSprite != null)
            {
                projectileSprite.gameObject.SetActive(false);
            }            
            // A hit also delays the return to the pool by requeueTime instead of completing at
            // once as the base class does.
            Invoke("CompleteAttack", requeueTime);
        }
    }
}
