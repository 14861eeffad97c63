/*
 * A reusable helper projectile. DoAttack resets its state, stores the damage and the queue to
 * return to, and tweens the object toward targetPosition over travelTime. From then on one of two
 * paths ends the flight. If an enemy trigger is hit first, damage is dealt and the projectile
 * completes at once. If Update finds travelTime has passed, the sprite is hidden and completion is
 * scheduled requeueTime seconds later. The shared hasCollided flag lets only the first of these
 * paths run. Completion deactivates the object and returns it to the queue for reuse, or destroys
 * it when there is no queue. Subclasses override the launch and end steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HelperProjectile : MonoBehaviour
{ 
    public tk2dSprite projectileSprite;
    public ParticleSystem trailPS;
    public ParticleSystem creationPS;
    public ParticleSystem explosionPS;

    public Transform initialTransform;

    public bool isCrit;
    public Vector3 helperParentPosition;

    protected HelperType projectileType;
    public Vector3 targetPosition = Vector3.zero;
    protected double damage;
    public float travelTime = 5f;
    public float requeueTime = 3f;

    protected Queue<HelperProjectile> projectileQueue;

    protected bool hasCollided;

    protected float destroyTimer;

    protected virtual void Awake()
    {
        // Keeps the target on the z = 3 plane that the subclasses also pin projectile positions
        // to.
        targetPosition.z = 3f;

        // Low settings deactivate the particle objects. Each field is null-checked because a
        // prefab may leave it unassigned.
        if (Singleton<OptionsController>.instance.lowSettingsMode)
        {
            //Turn off ps for low settings mode
            if (trailPS != null)
            {
                trailPS.gameObject.SetActive(false);
            }
            if (explosionPS != null)
            {
                explosionPS.gameObject.SetActive(false);
            }
            if(creationPS != null)
            {
                creationPS.gameObject.SetActive(false);
            }
        }
    }

    protected virtual void Update()
    {
        if(!hasCollided)
        {
            // Counts seconds since DoAttack set the timer to zero.
            destroyTimer += Time.deltaTime;

            if (destroyTimer >= travelTime)
            {
                if (projectileSprite != null)
                {
                    projectileSprite.gameObject.SetActive(false);
                }
                // The object is returned requeueTime seconds after the timeout, so the defaults (5
                // and 3) give 8 s from launch. Setting hasCollided stops both this branch and a
                // later trigger hit from running again.
                Invoke("CompleteAttack", requeueTime);
                hasCollided = true;
            }
        }
    }

    protected virtual void OnTriggerEnter(Collider hitCollider)
    {
        if (!hasCollided && hitCollider.tag == "enemy")
        {
            // Set before damage is dealt, so a second overlap in the same flight does nothing.
            hasCollided = true;
            DoDamageToMonster();
            CompleteAttack();
        }
    }

    protected virtual void DoDamageToMonster()
    {
        DamageType damageType = DamageType.Helper;

        if (isCrit)
        {
            // A crit overwrites the stored damage field, so 100 with a talent amount of 1.5
            // becomes 150. The next DoAttack replaces it.
            damage = damage * Singleton<SkillTreeModel>.instance.GetCurrentTalentAmount(TalentID.HelperDmgSkillBoost);
            Singleton<MonsterController>.instance.ShowCustomDamageText(damage, helperParentPosition);
        }
        Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(damage, damageType);
    }

    /// <summary>
    /// Must be called on every launch, since this is the only place the timer and flag are reset.
    /// Passing a null queue makes completion destroy the object.
    /// </summary>
    public virtual void DoAttack(double damage, Queue<HelperProjectile> requeueTo)
    {
        this.damage = damage;
        this.destroyTimer = 0f;
        this.projectileQueue = requeueTo;
        this.hasCollided = false;

        GHTool.Move(gameObject, gameObject.transform.position, targetPosition, travelTime, 0f, LeanTweenType.linear, null, null);
    }   

    protected virtual void CompleteAttack()
    {
        if (projectileQueue != null)
        {
            // The tween is stopped before the object is deactivated and queued, so a reused
            // projectile does not resume an old move.
            GHTool.StopAnimation(gameObject);
            gameObject.SetActive(false);
            projectileQueue.Enqueue(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
