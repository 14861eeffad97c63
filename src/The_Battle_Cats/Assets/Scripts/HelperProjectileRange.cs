/*
 * A ranged helper projectile that flies either in a straight tween or along a single arc that
 * Update computes each frame. When lookAtDestinaton is set, the straight mode aims the sprite once
 * at launch, while the arc mode re-aims it every frame along its motion. Hits and timeouts stop
 * the trail, play the explosion and hide the sprite. CompleteAttack is then delayed by
 * requeueTime, matching the magic variant.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HelperProjectileRange : HelperProjectile
{
    public bool useCurve = false;
    public bool lookAtDestinaton = true;
    public float amp = 0;
    /// <summary>
    /// The arc offset applied on the last frame. It is removed before lerping so only the current
    /// offset is ever added.
    /// </summary>
    private float yCurve;
    private Vector3 lastPos;

    protected override void Update()
    {
        if (!hasCollided)
        {
            destroyTimer += Time.deltaTime;
            if (useCurve)
            {
                Vector3 newPos = transform.position;
                // Moves the remaining distance in proportion to frame time over time left, so x
                // reaches the target as the timer reaches travelTime.
                newPos.x = Mathf.Lerp(newPos.x, targetPosition.x, Time.deltaTime/ (travelTime - destroyTimer));
                newPos.y = Mathf.Lerp(newPos.y - yCurve, targetPosition.y, Time.deltaTime / (travelTime - destroyTimer));
                // A half sine over the whole flight gives one arch that is zero at start and end.
                // With amp 2 and travelTime 1, at 0.5 s the offset is sin 90° × 2 = 2.
                yCurve = Mathf.Sin(destroyTimer / travelTime * 180f * Mathf.Deg2Rad) * amp;
                newPos.y += yCurve;
                newPos.z = 3f;
                transform.position = newPos;
                if (lookAtDestinaton)
                {
                    // Aims along the step from the previous frame to this one; lastPos is seeded
                    // in DoAttack.
                    Quaternion targetRot = Quaternion.LookRotation(gameObject.transform.position - lastPos, Vector3.back);
                    targetRot.x = 0f;
                    targetRot.y = 0f;
                    projectileSprite.transform.rotation = targetRot;
                    lastPos = newPos;
                }
                
            }
          
            
            // A timeout deals no damage, but it shows the same explosion as a hit.
            if (destroyTimer >= travelTime)
            {
                if (projectileSprite != null)
                {
                    projectileSprite.gameObject.SetActive(false);
                }
                if (explosionPS != null)
                {
                    explosionPS.Play();
                }
                if (trailPS != null)
                {
                    trailPS.Stop();
                }
              
                Invoke("CompleteAttack", requeueTime);
                hasCollided = true;
            }
        }
    }

    public override void DoAttack(double damage, Queue<HelperProjectile> requeueTo)
    {
        this.damage = damage;
        this.destroyTimer = 0f;
        this.projectileQueue = requeueTo;
        this.hasCollided = false;

        if (explosionPS != null)
        {
            explosionPS.Stop();
        }
        if(trailPS != null)
        {
            trailPS.Play();
        }
        if(creationPS != null)
        {
            creationPS.Play();
        }

        if (projectileSprite != null)
        {
            // A fixed aim is set only for straight flight; curved flight is re-aimed per frame in
            // Update.
            if(lookAtDestinaton && !useCurve)
            {
                Quaternion targetRot = Quaternion.LookRotation(targetPosition - gameObject.transform.position, Vector3.back);
                targetRot.x = 0f;
                targetRot.y = 0f;
                projectileSprite.transform.rotation = targetRot;
            }
            else
            {
                projectileSprite.transform.rotation = initialTransform.rotation;
            }
         
            // The launch point is reset to initialTransform only inside this sprite check.
            transform.position = new Vector3(initialTransform.position.x, initialTransform.position.y, 3f);
            projectileSprite.gameObject.SetActive(true);
        }

        // Seeds the heading so the first curve frame aims from the launch point.
        lastPos = transform.position;
        yCurve = 0;


        // Curve mode moves only through Update, so a tween here would fight it.
        if (!useCurve)
        {
            GHTool.Move(gameObject, gameObject.transform.position, targetPosition, travelTime, 0f, LeanTweenType.linear, null, null);
        }

        Singleton<AudioController>.instance.PlaySound(SoundEnum.ArrowLaunch, AudioGroupEnum.Helpers, 1f);
    }

    protected override void OnTriggerEnter(Collider hitCollider)
    {
        if (hitCollider.tag == "enemy" && !hasCollided)
        {
            hasCollided = true;          
            DoDamageToMonster();         
            if (explosionPS != null)
            {
                explosionPS.Play();
            }
            if(trailPS != null)
            {
                trailPS.Stop();
            }
            if (projectileSprite != null)
            {
                projectileSprite.gameObject.SetActive(false);
            }
            Invoke("CompleteAttack", requeueTime);
        }
    }
}
