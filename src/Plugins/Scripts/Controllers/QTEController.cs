/*
 * Times quick-time events for each type with coroutines. A cooldown runs, then OnQTEReady fires
 * and an expire timer starts. When that ends, OnQTEExpired fires and a new cooldown starts, so the
 * cycle repeats. allCooldowns and allExpires hold the running coroutine for each type, so a type
 * has at most one of each and it can be stopped. Cooldowns start for unlocked types on game load,
 * or when a skill tree change unlocks a type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QTEController : Singleton<QTEController>
{
	private const float QTE_CHECK_FREQ = 1f;

	public Action<QTEType> OnQTEReady;
	public Action<QTEType> OnQTEExpired;
	private Dictionary<QTEType, QTEInfo> allQTEsRef;
	private Dictionary<QTEType, IEnumerator> allCooldowns = new Dictionary<QTEType, IEnumerator>(GHComparers.QTETypeComparer);
	private Dictionary<QTEType, IEnumerator> allExpires = new Dictionary<QTEType, IEnumerator>(GHComparers.QTETypeComparer);

	private void Awake()
	{
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		Singleton<SkillTreeModel>.instance.SkillTreeSkillChangedDelegate += SkillTreeChangedHandler;
	}

	private void GameLoadedHandler()
	{
		foreach (var qte in Singleton<QTEModel>.instance.allQTEInfo)
		{
			if (Singleton<QTEModel>.instance.IsQTEUnlocked(qte.Key))
			{
				ScheduleCooldown(qte.Key);
			}
		}
	}

	private void SkillTreeChangedHandler(TalentID talent)
	{
		QTEType type = Singleton<QTEModel>.instance.GetQTETypeFromTalent(talent);
		if (type != QTEType.None && Singleton<QTEModel>.instance.IsQTEUnlocked(type))
		{
			if (!allCooldowns.ContainsKey(type))
			{
				ScheduleCooldown(type);
			}
		}
	}
	
	private void HandleQTECooldownFinished(QTEType type)
	{
		// Removing the finished cooldown's entry first is needed; otherwise ScheduleCooldown's
		// duplicate check would block the retry below.
		CancelCooldown(type);

		// A PetBoss event becomes ready only during a boss battle; otherwise it rechecks after a
		// one-second cooldown without firing OnQTEReady.
		if (type == QTEType.PetBoss)
		{
			if (!Singleton<StageLogicController>.instance.isBossBattle)
			{
				ScheduleCooldown(type, 1f);
				return;
			}
		}

		if (OnQTEReady != null)
		{
			OnQTEReady(type);
		}

		ScheduleExpire(type);
	}

	private void HandleQTEExpiredFinished(QTEType type)
	{
		// The expire entry is dropped before the next cooldown is scheduled. The cooldown is
		// scheduled before listeners hear of the expiry.
		CancelExpire(type);
		ScheduleCooldown(type);

		if (OnQTEExpired != null)
		{
			OnQTEExpired(type);
		}
	}
	
	private void ScheduleCooldown(QTEType type, float overrideTime = -1)
	{
		if (allCooldowns.ContainsKey(type))
		{
			return;
		}

		// The cooldown is randomized by up to ± randomness as a fraction: cooldown 60 with
		// randomness 0.2 gives 48 to 72 seconds. An override is used only when it is positive.
		float cdTime = Singleton<QTEModel>.instance.allQTEInfo[type].cooldownTime * (1 + Singleton<QTEModel>.instance.allQTEInfo[type].randomness * UnityEngine.Random.Range(-1f, 1f));

		IEnumerator coroutine = QTECooldownTimer(type, overrideTime > 0 ? overrideTime : cdTime);
		allCooldowns.Add(type, coroutine);
		StartCoroutine(coroutine);
	}

	private void CancelCooldown(QTEType type)
	{
		if (!allCooldowns.ContainsKey(type))
		{
			return;
		}

		StopCoroutine(allCooldowns[type]);
		allCooldowns.Remove(type);
	}

	private void ScheduleExpire(QTEType type, float overrideTime = -1)
	{
		if (allExpires.ContainsKey(type))
		{
			return;
		}

		IEnumerator coroutine = QTEExpireTimer(type, overrideTime > 0 ? overrideTime : Singleton<QTEModel>.instance.allQTEInfo[type].expireTime);
		allExpires.Add(type, coroutine);
		StartCoroutine(coroutine);
	}

	private void CancelExpire(QTEType type)
	{
		if (!allExpires.ContainsKey(type))
		{
			return;
		}

		StopCoroutine(allExpires[type]);
		allExpires.Remove(type);
	}

	/// <summary>
	/// Restarts the full expire time only when an expire timer is already running; otherwise it
	/// does nothing.
	/// </summary>
	public void RefreshExpire(QTEType type)
	{
		if (!allExpires.ContainsKey(type))
		{
			return;
		}

		CancelExpire(type);
		ScheduleExpire(type);
	}

	IEnumerator QTECooldownTimer(QTEType type, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		HandleQTECooldownFinished(type);
	}

	IEnumerator QTEExpireTimer(QTEType type, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		HandleQTEExpiredFinished(type);
	}
}
