/*
 * Holds the projectile template and the timing fields the attack loop shares.
 */
using UnityEngine;

public partial class Helper
{
	public HelperProjectile helperProjectile;

	protected float lastUpdateTime = 0;
	protected float nextAttackTimer = 0f;
	protected float lastAttackTime = 0;




	
}
