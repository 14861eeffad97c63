/*
 * Launches a physics-driven helper projectile with an upward and a sideways impulse. It damages
 * the first enemy-tagged trigger it enters, freezes there while its explosion shows, and destroys
 * itself after requeueTime seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[RequireComponent(typeof(Rigidbody))]
public class HelperProjectileSpecial : HelperProjectile {
	public Rigidbody rbd;
	public bool removeTrailOnExplode = true;
	public float upwardForce = 1f;
	public float sidewayForce = 1f;
	public float hideTime = .5f;
	public override void DoAttack(double damage, Queue<HelperProjectile> requeueTo){
		this.damage = damage;
		destroyTimer = 0;
		projectileQueue = requeueTo;
		hasCollided = false;
		if(creationPS != null)
			creationPS.Play();
		if(projectileSprite != null)
			projectileSprite.gameObject.SetActive(true);
		// The sideways push points toward x = 0: at x = 2 it is -sidewayForce, and at x = 0 or
		// below it is +sidewayForce.
		rbd.AddForce(Vector3.up * upwardForce + Vector3.right * (transform.position.x > 0? -1:1) * sidewayForce, ForceMode.Impulse);
	}
	protected override void OnTriggerEnter (Collider hitCollider){
		if(hitCollider.tag == "enemy"){
			// Turning kinematic stops the body at the hit point.
			rbd.isKinematic = true;
			hasCollided = true;
			DoDamageToMonster();
			if(explosionPS != null){
				if(removeTrailOnExplode){
					Invoke("HideTrail", hideTime);
				}
				explosionPS.gameObject.SetActive(true);
				
			}
			if(projectileSprite != null)
				projectileSprite.gameObject.SetActive(false);
			Invoke("CompleteAttack", requeueTime);
		}
	}
	/// <summary>
	/// Stops the trail and its child systems with looping off, so particles already emitted finish.
	/// </summary>
	void HideTrail(){
		trailPS.Stop();
		ParticleSystem[] particleSystems = trailPS.transform.GetComponentsInChildren<ParticleSystem>();
		for(int i=0;i<particleSystems.Length;i++){
			particleSystems[i].loop = false;
			particleSystems[i].Stop();
		}
	}

	protected override void CompleteAttack(){
		Destroy(gameObject);
	}
	
}
