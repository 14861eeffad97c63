/*
 * Runs one helper's automatic attack loop. On enable, SlowUpdate repeats every updateTime seconds
 * and counts nextAttackTimer down, scaled by attackSpeed. When the timer runs out, Attack plays
 * the attack-start animation. When that animation completes, AnimationCompleteHandler spawns a
 * projectile, taken from the allProjectiles pool when one is queued. Its damage is current DPS
 * times the seconds since the last shot. The helper registers itself with HelperController in
 * Awake and listens for save-loaded, game-loaded and QTE-end events. A tap during its QTE turn
 * sets isActivated, which multiplies projectile damage until EndActivatedQTE runs.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Helper : MonoBehaviour 
{
	/// <summary>
	/// Filled from HelperModel on save load, or lazily by the projectile methods, which log an
	/// error and return when it is still null.
	/// </summary>
	public HelperInfo helperInfo { get; private set; }
	public HelperLWFSprite helperSprite { get; private set; }
	public HelperID helperID { get; protected set; }

	/// <summary>
	/// Passed to BackgroundController.SetPlatformAvailable by the controller when this helper is
	/// unlocked.
	/// </summary>
	public PlatformPosition platformPosition = PlatformPosition.All;
	/// <summary>
	/// Pool of projectiles: CreateProjectile dequeues from it before instantiating, and every
	/// projectile receives this queue through DoAttack.
	/// </summary>
	protected Queue<HelperProjectile> allProjectiles = new Queue<HelperProjectile>();


	/// <summary>
	/// Seconds between SlowUpdate calls; read only when OnEnable starts the repeating invoke.
	/// </summary>
	protected float updateTime = 0.1f;
	/// <summary>
	/// Scales how fast the attack timer drains; SetAttackSpeed clamps it to the server maximum and
	/// applies it to animation speed too.
	/// </summary>
	protected float attackSpeed = 1f;
	/// <summary>
	/// Seconds of countdown per attack at attackSpeed 1; at attackSpeed 2 this 2-second timer
	/// drains in about 1 second.
	/// </summary>
	public float attackTime = 2f;
	/// <summary>
	/// Captured before any QTE or skill-boost scaling so both can tween back to it.
	/// </summary>
	private Vector3 orgScale;

	protected virtual void Awake()
	{
		orgScale = transform.localScale;
		helperSprite = GetComponent<HelperLWFSprite>();
		if (helperSprite != null)
		{
			helperID = helperSprite.helperID;
			Singleton<HelperController>.instance.RegisterHero(helperID, this);
		}
		
		// Each subscription here is matched by a removal in OnDestroy, so the singletons stop
		// calling this helper once it is destroyed.
		helperSprite.animationCompleteDelegate += AnimationCompleteHandler;
		Singleton<GameController>.instance.SaveFileLoadedDelegate += SaveLoadedHandler;
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		Singleton<HelperController>.instance.HelperQTEEndDelegate += EndQTEHandler;

		touchButton = GetComponent<TouchableButton>();
		touchButton.OnClick += HandleTouchButton;

		touchBox = GetComponent<BoxCollider>();
		// The tap collider stays off until StartQTEHandler enables it for this helper's QTE turn.
		touchBox.enabled = false;

		// The "HelpPS" child is looked up only when nothing was assigned, and it starts hidden.
		if (QTEPSTap == null)
		{
			QTEPSTap = transform.FindChild("HelpPS").gameObject;
			QTEPSTap.gameObject.SetActive(false);
		}
	}

	protected virtual void OnDestroy()
	{
		helperSprite.animationCompleteDelegate -= AnimationCompleteHandler;
		Singleton<GameController>.instance.SaveFileLoadedDelegate -= SaveLoadedHandler;
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
		Singleton<HelperController>.instance.HelperQTEEndDelegate -= EndQTEHandler;
	}

	private void SaveLoadedHandler()
	{
		helperInfo = Singleton<HelperModel>.instance.GetHelperInfo(helperID);

	}

	private void GameLoadedHandler()
	{
		helperSprite.PlayAnimation(HelperAnimation.Idle, true);
		if (QTEPSTap)
		{
			QTEPSTap.SetActive(false);
		}
		touchBox.enabled = false;
	}

	void OnEnable()
	{
		touchBox.enabled = false;
		// Resetting lastAttackTime here means time spent disabled is not counted into the first
		// shot's damage.
		ResetTimer();
		// Cancelling first keeps a re-enable from running two repeating invokes.
		CancelInvoke("SlowUpdate");
		InvokeRepeating("SlowUpdate", 0.0f, updateTime);
	}

	void OnDisable()
	{
		CancelInvoke("SlowUpdate");
	}

	protected virtual void SlowUpdate()
	{
		if (nextAttackTimer > 0)
		{
			// Elapsed time since the previous tick, scaled; e.g. a 0.1 s tick at attackSpeed 1.5
			// removes 0.15.
			nextAttackTimer -= (Time.time - lastUpdateTime) * attackSpeed;
		}

		// A separate check, so a timer already at or below zero attacks on the same tick.
		if (nextAttackTimer <= 0)
		{
			Attack();
		}
		lastUpdateTime = Time.time;
	}

	protected virtual void Attack()
	{
		nextAttackTimer = attackTime;

		helperSprite.PlayAnimation(HelperAnimation.AttackStart, false);
		// The projectile is not spawned here but by AnimationCompleteHandler once AttackStart
		// finishes.
		helperSprite.QueueAnimation(HelperAnimation.AttackEnd);
	}

	protected virtual void ResetTimer()
	{
		lastUpdateTime = Time.time;
		lastAttackTime = Time.time;
		nextAttackTimer = attackTime;
	}

	
	protected virtual void AnimationCompleteHandler(string completedAnimation)
	{
		// This is a substring match, so any completed clip whose name contains AttackStart's name
		// fires a shot.
		if (completedAnimation.Contains(GHTool.GetEnumString(HelperAnimation.AttackStart)))
		{
			CreateProjectile();
		}
	}

	public void CreateCustomProjectile(GameObject customProjectile)
	{
		HelperProjectile projectile = null;

		Vector3 spawnPosition = helperProjectile.transform.position;
		if (helperInfo == null)
		{
			helperInfo = Singleton<HelperModel>.instance.GetHelperInfo(helperID);
		}
		if (helperInfo == null)
		{
			Debug.LogError("Could not get HelperInfo for: " + GHTool.GetEnumString(helperID));
			return;
		}
		
		// Unlike CreateProjectile, this does not reset lastAttackTime, so the next regular shot
		// still counts the full elapsed time.
		double dmg = helperInfo.currentDPS * (Time.time - lastAttackTime);
		if (customProjectile != null)
		{
			// Always a fresh instance rather than a pooled one, yet it is still handed
			// allProjectiles in DoAttack.
			GameObject go = Instantiate(customProjectile.gameObject, spawnPosition, Quaternion.identity);
			projectile = go.GetComponent<HelperProjectile>();
			go.transform.SetParent(Singleton<HelperController>.instance.projectileParent);	
		}
		

		if (projectile != null)
		{
			projectile.transform.position = spawnPosition;
			projectile.gameObject.SetActive(true);
			// While activated by a QTE tap, damage is multiplied by the HelperDmgQTE talent
			// amount; otherwise by 1.
			projectile.DoAttack( dmg * (isActivated ? Singleton<SkillTreeModel>.instance.GetCurrentTalentAmount(TalentID.HelperDmgQTE) : 1), allProjectiles);
		}
	}

	protected void CreateProjectile()
	{
		HelperProjectile projectile = null;

		Vector3 spawnPosition = new Vector3(helperProjectile.transform.position.x, helperProjectile.transform.position.y, 3f);
		if (helperInfo == null)
		{
			helperInfo = Singleton<HelperModel>.instance.GetHelperInfo(helperID);
		}
		if (helperInfo == null)
		{
			Debug.LogError("Could not get HelperInfo for: " + GHTool.GetEnumString(helperID));
			return;
		}

		// For example, currentDPS 50 with 2 s since the last shot gives 100 damage; the reset
		// below makes the next shot count only new time.
		double dmg = helperInfo.currentDPS * (Time.time - lastAttackTime);
		lastAttackTime = Time.time;

		if (allProjectiles.Count > 0)
		{
			projectile = allProjectiles.Dequeue();
		}
		else
		{
			GameObject go = Instantiate(helperProjectile.gameObject, spawnPosition, helperProjectile.transform.rotation);
			projectile = go.GetComponent<HelperProjectile>();
			go.transform.SetParent(Singleton<HelperController>.instance.projectileParent);	
		}

		if (projectile != null)
		{
			projectile.initialTransform = helperProjectile.transform;
			projectile.transform.position = new Vector3(helperProjectile.transform.position.x, helperProjectile.transform.position.y, 3f);
			projectile.gameObject.SetActive(true);
			projectile.DoAttack( dmg * (isActivated? Singleton<SkillTreeModel>.instance.GetCurrentTalentAmount(TalentID.HelperDmgQTE) : 1), allProjectiles);

			// A crit needs HelperBoost active, at least one HelperDmgSkillBoost talent level, and
			// a 10% roll.
			projectile.isCrit = 
				(Singleton<ActiveSkillModel>.instance.GetSkillInfo(ActiveSkillID.HelperBoost).status == SkillStatus.Active && 
				 Random.value > 0.9f && Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.HelperDmgSkillBoost) > 0);
			projectile.helperParentPosition = this.transform.position;
		}
		
	}

	public void SetAttackSpeed(float _attackSpeed)
	{
		attackSpeed = _attackSpeed;
		if (attackSpeed > ServerVarsModel.maxhelperAttackSpeedPerSec)
		{
			attackSpeed = ServerVarsModel.maxhelperAttackSpeedPerSec;
		}
		// Animation speed follows the clamped value, so attack clips keep pace with the faster
		// timer.
		helperSprite.SetAnimationSpeed(attackSpeed);
	}


	public void StartQTEHandler()
	{
		touchBox.enabled = true;
		playingQTE = true;
		// Clearing tappedOn lets exactly one tap through in HandleTouchButton.
		tappedOn = false;
	}

	public void EndQTEHandler()
	{
		// The guard leaves helpers that are not in a QTE turn untouched when the controller
		// broadcasts the end.
		if (playingQTE)
		{
			touchBox.enabled = false;
			playingQTE = false;
		}

	}

	TouchableButton touchButton;
	BoxCollider touchBox;
	bool playingQTE;
	bool tappedOn;
	bool isActivated;

	void HandleTouchButton()
	{
		if (playingQTE && !tappedOn)
		{
			touchBox.enabled = false;
			// Cancelling pending end calls restarts the activation window from this tap.
			CancelInvoke("EndQTEHandler");
			CancelInvoke("EndActivatedQTE");
			Invoke("EndActivatedQTE", ServerVarsModel.helperQTEDuration);
			// The shrink sound has its own fixed 10 s delay, independent of helperQTEDuration.
			Invoke("PlayShrinkSound", 10f);//play shrink back sfx
			Singleton<AudioController>.instance.PlaySound(SoundEnum.HelperGrowQTE, AudioGroupEnum.SoundEffects, 1f);
			// The controller sends the bounce on from this helper's QTE effect position.
			Singleton<HelperController>.instance.HelperQTETapped(QTEPSTap.transform.position);
			tappedOn = true;
			// playingQTE stays true so a later EndQTEHandler call still clears the collider and
			// flag.
			playingQTE = true;
			isActivated = true;
		}
	}

	private void EndActivatedQTE()
	{
		EndQTEHandler();
		isActivated = false;
		GHTool.ScaleTo(gameObject, orgScale, 0.5f, 0f, LeanTweenType.linear);
	}

	private void PlayShrinkSound()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.HelperShrinkQTE, AudioGroupEnum.SoundEffects, 1f);
	}


	public GameObject QTEPSTap;

	public void HelperSkillActivate(bool isActivate)
	{
		// Cancelling running tweens keeps an earlier scale tween from fighting this one.
		LeanTween.cancel(gameObject);
		GHTool.ScaleTo(gameObject, isActivate ?  Vector3.one*1.4f : orgScale, 0.9f, 0f, LeanTweenType.linear);
	}
}
