/*
 * Singleton that keeps every Helper keyed by HelperID and drives events that span helpers. Helpers
 * register themselves in their own Awake. On game load each helper is shown only if HelperModel
 * reports it unlocked, and upgrade events play a spawn animation with a tint, particles and a
 * flash. For the helper QTE, a ready Helper QTE starts on one side, and each tap sends the
 * projectile to a random unlocked helper on the alternate side while damaging the current monster.
 * This repeats until the bounce count reaches the talent limit, then StopHelperQTE raises
 * HelperQTEEndDelegate. The HelperBoost active skill adds a damage bonus and sets every helper's
 * attack speed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HelperController : Singleton<HelperController>
{
	public GameObject helperLWFBaseGO;
	/// <summary>
	/// Registering an ID again overwrites the entry, so the last registered Helper wins.
	/// </summary>
	private Dictionary<HelperID, Helper> allHelpers = new Dictionary<HelperID, Helper>(GHComparers.HelperIDComparer);

	/// <summary>
	/// At most one flash coroutine per helper; a new upgrade stops the running one first.
	/// </summary>
	private Dictionary<HelperID, Coroutine> helperCoroutineUpgradeDict = new Dictionary<HelperID, Coroutine>(GHComparers.HelperIDComparer);

	public System.Action<List<HelperID>> HelperQTEStartDelegate;
	/// <summary>
	/// Raised by StopHelperQTE; every Helper subscribes its EndQTEHandler in Awake.
	/// </summary>
	public System.Action HelperQTEEndDelegate;

	public Transform projectileParent { get; private set; }

	void Awake()
	{
		if (helperLWFBaseGO == null)
		{
			GHDebug.LogError("FIX HELPER LINK ISSUE! It's the base 'Helpers' game object in scene");
		}
		else
		{
			Vector3 newPosition = helperLWFBaseGO.transform.localPosition;
			// Only the local z is changed, to -2; x and y keep their scene values.
			newPosition.z = -2f;
			helperLWFBaseGO.transform.localPosition = newPosition;
		}

		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		Singleton<HelperModel>.instance.HelperUpgradeDelegate += HelperUpgradeHandler;
		Singleton<QTEController>.instance.OnQTEReady += HelperQTEReady;
		Singleton<QTEController>.instance.OnQTEExpired += HelperQTEExpired;
		Singleton<ActiveSkillModel>.instance.skillStatusChangedDelegate += OnActiveSkillStatusChanged;

		// Every helper projectile is parented here, which is where ClearAllProjectiles looks for
		// them.
		projectileParent = new GameObject().transform;
		projectileParent.gameObject.name = "Projectiles";
	}

	void Start()
	{
		Singleton<BackgroundModel>.instance.AdjustToGround(helperLWFBaseGO);
	}

	void OnDestroy()
	{
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
		Singleton<HelperModel>.instance.HelperUpgradeDelegate -= HelperUpgradeHandler;
		Singleton<QTEController>.instance.OnQTEReady -= HelperQTEReady;
		Singleton<QTEController>.instance.OnQTEExpired -= HelperQTEExpired;
		Singleton<ActiveSkillModel>.instance.skillStatusChangedDelegate -= OnActiveSkillStatusChanged;
	}

	private void GameLoadedHandler()
	{
		// Hiding a helper also stops its attack loop, since its OnDisable cancels SlowUpdate.
		foreach (var k in allHelpers)
		{
			HelperInfo hInfo = Singleton<HelperModel>.instance.GetHelperInfo(k.Key);

			if (hInfo != null && hInfo.isUnlocked)
			{
				k.Value.gameObject.SetActive(true);
			}
			else
			{
				k.Value.gameObject.SetActive(false);
			}
		}
	}
	#region Helper Upgrade
	private void HelperUpgradeHandler(HelperInfo helperInfo)
	{
		Helper helper = GetHelper(helperInfo.ID);
		if (helper != null)
		{
			// This plays on unlock (object still inactive) or when level minus one equals an
			// evolve level; e.g. if helperEvolveLevel1 were 10, reaching level 11 triggers it.
			if (!helper.gameObject.activeSelf || // unlock helper
			    (helperInfo.level > 0 &&
			 	(helperInfo.level-1 == ServerVarsModel.helperEvolveLevel1 || helperInfo.level - 1 == ServerVarsModel.helperEvolveLevel2))) // evolve helper
			{
				RecyclableLWFWrapper recycledLwf = spawnLwfQueue.GetRecycled();
				recycledLwf.transform.position = helper.transform.position + (Vector3.forward * -2);
				recycledLwf.transform.localScale = new Vector3 (0.5f, 1f);
				recycledLwf.sprite.PlayAnimation(GHTool.GetEnumString(PlayerAnimations.HelperSpawnStart), LWFAnimationClipType.PlayOnce, 0, 
				                                 null, 
				                                 () => { helper.gameObject.SetActive(true); });
				recycledLwf.sprite.QueueAnimation(GHTool.GetEnumString(PlayerAnimations.HelperSpawnEnd), LWFAnimationClipType.PlayOnce, 0, 
				                                  null, 
				                                  () => {recycledLwf.Recycle();});

				// Starts as an identity multiplier: unlock stays untinted, while each evolve level
				// gets its own tint.
				LWF.ColorTransform colorTransform = new LWF.ColorTransform(1, 1, 1, 1, 0, 0, 0, 0);
				if (!helper.gameObject.activeSelf)
				{ 
					//unlock base
					colorTransform.multi.red = 1f;
					colorTransform.multi.green = 1f;
					colorTransform.multi.blue = 1f;
					colorTransform.multi.alpha = 1f;
				}
				else if (helperInfo.level - 1 == ServerVarsModel.helperEvolveLevel1)
				{
					colorTransform.multi.red = 0.54f;
					colorTransform.multi.green = 0.53f;
					colorTransform.multi.blue = 0.79f;
					colorTransform.multi.alpha = 1f;
				}
				else if (helperInfo.level -1 == ServerVarsModel.helperEvolveLevel2)
				{
					colorTransform.multi.red = 1f;
					colorTransform.multi.green = 0.8745098f;
					colorTransform.multi.blue = 0;
					colorTransform.multi.alpha = 1f;
				}
					
				recycledLwf.sprite.SetColorTransform(colorTransform);
			}

			// Still inactive at unlock because activation waits for the clip callback, so unlock
			// plays longer particles, frees the platform and skips the flash.
			if(!helper.gameObject.activeSelf)
			{
				helperUpgradePS.transform.position = helper.transform.position - (Vector3.up * 0.1f) + (Vector3.forward * -2);
				helperUpgradePS.startLifetime = 1.5f;
				helperUpgradePS.Play();

				Singleton<BackgroundController>.instance.SetPlatformAvailable(helper.platformPosition);
				return ;
			}

			if (helperCoroutineUpgradeDict.ContainsKey(helper.helperID))
			{
				if (helperCoroutineUpgradeDict[helper.helperID] != null)
				{
					StopCoroutine(helperCoroutineUpgradeDict[helper.helperID]);
				}
				helperCoroutineUpgradeDict.Remove(helper.helperID);
			}

			Coroutine co = StartCoroutine(HelperFlash(helper.helperID, helper.helperSprite));
				
			helperUpgradePS.transform.position = helper.transform.position - (Vector3.up * 0.1f) + (Vector3.forward * -2);
			helperUpgradePS.startLifetime = 0.75f;
			helperUpgradePS.Play();

			// The key was removed above if present, so Add never meets a duplicate.
			helperCoroutineUpgradeDict.Add(helper.helperID, co);
		}
	}

	private IEnumerator HelperFlash(HelperID id, HelperLWFSprite helperLwf)
	{

		LWF.CombinedMeshRenderer.CombinedMeshComponent combinedMesh = helperLwf.GetComponentInChildren<LWF.CombinedMeshRenderer.CombinedMeshComponent>();
		if (combinedMesh != null)
		{
			combinedMesh.SetAdditionalColor(Color.white);
		}
		else
		{
			GHDebug.LogError(helperLwf + " does not have Combined Mesh Component");
		}

		if (combinedMesh != null)
		{
			float colorFadeTime = 0.3f;
			float timer = 0;
			timer = 0f;
			while (timer < colorFadeTime)
			{
				// Lerps RGB from white toward black at alpha 0 over 0.3 s; e.g. at 0.15 s the
				// color is (0.5, 0.5, 0.5, 0).
				combinedMesh.SetAdditionalColor(Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.clear, timer / colorFadeTime));
				yield return null;
				timer += Time.deltaTime;
			}
			// The final clear is set explicitly, since the loop's last frame may stop short of t =
			// 1.
			combinedMesh.SetAdditionalColor(Color.clear);
		}

	}
	#endregion

	#region Helper QTE
	public GameObject helperQTEProjectile;
	public GameObject helperQTEIndicatorPS;
	public GameObject helperQTETravelPS;
	public GameObject helperQTEExplosionPS;

	public void HelperQTEReady(QTEType type) 
	{
		if (type == QTEType.Helper)
		{
			InitHelperQTE();
		}
	}

	public void HelperQTEExpired(QTEType type)
	{
		if (type == QTEType.Helper)
		{
			StopHelperQTE();
		}
	}

	void OnActiveSkillStatusChanged(ActiveSkillID skill, SkillStatus status)
	{
		if (skill == ActiveSkillID.HelperBoost)
		{
			if (status == SkillStatus.Active)
			{
				// The same skill amount becomes a damage bonus and the attack speed, which
				// SetAttackSpeed then clamps.
				double skillAmount = Singleton<ActiveSkillModel>.instance.GetCurrentSkillAmount(ActiveSkillID.HelperBoost);
				//Bonus
				Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllHelperDamage, skillAmount, "active_skill_helper_boost", true);
				foreach (KeyValuePair<HelperID, Helper> kvp in allHelpers)
				{
					kvp.Value.SetAttackSpeed((float)skillAmount);
				}
			}
			else
			{
				//Bonus
				Singleton<BonusModel>.instance.RemoveBonus("active_skill_helper_boost", true);
				foreach (KeyValuePair<HelperID, Helper> kvp in allHelpers)
				{
					// Any status other than Active returns every helper to attack speed 1.
					kvp.Value.SetAttackSpeed(1f);
				}
			}

			//Talent
			if (Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.HelperDmgSkillBoost) > 0)
			{
				// Walks the IDs 0 to Count-1 by casting the index, and checks each for presence
				// before use.
				for (int i = 0 ; i < allHelpers.Count ; i ++)
				{
					if (allHelpers.ContainsKey((HelperID) i))
					{
						allHelpers[(HelperID) i].HelperSkillActivate(status == SkillStatus.Active);
					}
				}
			}
		}
	}

	public LWFQueue spawnLwfQueue;
	public ParticleSystem helperUpgradePS;


	/// <summary>
	/// isLeft flips on every bounce and keeps its value between QTEs; numBounces counts taps in the
	/// current QTE.
	/// </summary>
	bool isLeft = false;
	int numBounces = 0;
	public void InitHelperQTE()
	{
		List<HelperID> leftHelpers = Singleton<HelperModel>.instance.GetUnlockedHelpersOnSide(isLeft);
		List<HelperID> rightHelpers = Singleton<HelperModel>.instance.GetUnlockedHelpersOnSide(!isLeft);

		// Bounces alternate sides, so the QTE starts only when both sides have an unlocked helper.
		if (leftHelpers.Count > 0 && rightHelpers.Count > 0)
		{
			numBounces = 0;
			helperQTEExplosionPS.SetActive(false);
			HelperID helperToActivateQTE = leftHelpers[UnityEngine.Random.Range(0, leftHelpers.Count)];
			helperQTEProjectile.transform.position = allHelpers[helperToActivateQTE].QTEPSTap.transform.position;
			helperQTEProjectile.SetActive(true);
			helperQTEIndicatorPS.SetActive(true);
			allHelpers[helperToActivateQTE].StartQTEHandler();
		}
	}

	public void HelperQTETapped(Vector3 currentPosition)
	{
		helperQTEExplosionPS.SetActive(false);
		Singleton<QTEController>.instance.RefreshExpire(QTEType.Helper);
		StartCoroutine(HelperQTEAnim(currentPosition));
		// StartCoroutine runs HelperQTEAnim up to its first yield before this increment, so that
		// run sees the count from before this tap.
		numBounces ++;
	}

	private IEnumerator HelperQTEAnim(Vector3 currentPosition)
	{
		// With a HelperCountQTE amount of 0, taps seen at counts 0, 1 and 2 bounce on, and the
		// fourth tap (count 3) is the last shot.
		bool isLastShot = numBounces >= (Singleton<SkillTreeModel>.instance.GetCurrentTalentAmount(TalentID.HelperCountQTE) + 3);
		isLeft = !isLeft;
		// Get next helper to take hit
		List<HelperID> unlockedHelpers = Singleton<HelperModel>.instance.GetUnlockedHelpersOnSide(isLeft);
		HelperID helperToActivateQTE = unlockedHelpers[UnityEngine.Random.Range(0, unlockedHelpers.Count)];
		Helper nextHelper = allHelpers[helperToActivateQTE];

		helperQTEProjectile.transform.position = currentPosition;
		helperQTETravelPS.SetActive(true);
		helperQTEIndicatorPS.SetActive(false);
		// The last shot flies to a fixed point instead of to a helper; the move takes 0.14 s.
		LeanTween.move(helperQTEProjectile, isLastShot?  Vector3.up * 2.75f : nextHelper.QTEPSTap.transform.position, 0.14f);
		helperQTEProjectile.transform.up = nextHelper.QTEPSTap.transform.position - currentPosition;

		// Damage lands halfway through the move: the DPS of all helpers times the HelperDmgQTE
		// amount, as Doom damage.
		yield return new WaitForSeconds(0.07f);
		Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(
			Singleton<HelperModel>.instance.GetAllHelperDPS() * Singleton<SkillTreeModel>.instance.GetCurrentTalentAmount(TalentID.HelperDmgQTE), DamageType.Doom);

		if (!isLastShot)
		{
			helperQTEExplosionPS.SetActive(true);
			helperQTEExplosionPS.transform.position = helperQTEProjectile.transform.position;
			helperQTEExplosionPS.GetComponent<ParticleSystem>().Play();
		}

		// After the second wait the 0.14 s move has finished, so the next helper's turn starts or
		// the QTE ends.
		yield return new WaitForSeconds(0.07f);

		if (!isLastShot)
		{
			helperQTEIndicatorPS.SetActive(true);
			nextHelper.StartQTEHandler();
		}
		else
		{
			helperQTEExplosionPS.SetActive(true);
			helperQTEExplosionPS.transform.position = helperQTEProjectile.transform.position;
			StopHelperQTE();
			numBounces = 0;
			// The projectile stays visible 0.1 s after StopHelperQTE before being hidden.
			yield return new WaitForSeconds(0.1f);
			helperQTEProjectile.SetActive(false);
		}



	}

	public void StopHelperQTE()
	{
		helperQTEProjectile.SetActive(false);
		if (HelperQTEEndDelegate != null)
		{
			HelperQTEEndDelegate();
		}
	}
	#endregion

	public void RegisterHero(HelperID helperID, Helper helperScript)
	{
		allHelpers[helperID] = helperScript;
	}

	public Helper GetHelper(HelperID helperID)
	{
		if (allHelpers.ContainsKey(helperID))
		{
			return allHelpers[helperID];
		}

		return null;
	}

	public void ClearAllProjectiles()
	{
		// Only active projectiles are found, since GetComponentsInChildren is called without
		// includeInactive.
		foreach (HelperProjectile projectile in projectileParent.GetComponentsInChildren<HelperProjectile>())
		{
			Destroy(projectile.gameObject);
		}
	}
}
