/*
 * Runs one on-screen button for a single active skill. It mirrors the skill's Ready, Active and
 * OnCooldown status from ActiveSkillModel, shows the current mana cost, and spends mana to
 * activate the skill when pressed while Ready. Awake subscribes to game, skill, bonus, mana and
 * menu-bar events, and Init reads the model to choose a state method. Each ButtonOn* method
 * records buttonStatus and hands the circular filler a callback to the next state when its timer
 * ends: Active leads to cooldown, and cooldown leads to Ready. Mana changes are reapplied only
 * while buttonStatus is Ready.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem))]
[RequireComponent(typeof(tk2dUITweenItem))]
public class ActiveSkillButton : MonoBehaviour
{
	private void Awake()
	{
		Singleton<GameController>.instance.GameLoadedDelegate += this.Init;
		Singleton<GameController>.instance.GameResumeDelegate += this.Resume;
		Singleton<SkillTreeModel>.instance.SkillTreeSkillChangedDelegate += this.SkillTreeChanged;
		Singleton<ActiveSkillModel>.instance.skillStatusChangedDelegate += this.ActiveSkillStatusChangedHandler;
		Singleton<ActiveSkillModel>.instance.skillLevelChangedDelegate += this.ActiveSkillLevelChangedHandler;
		Singleton<BonusModel>.instance.bonusUpdatedDelegate += this.BonusUpdatedHandler;
		Singleton<PlayerModel>.instance.ManaChangedDelegate += this.ManaChangedHandler;
		this.button.OnRelease += new Action(this.ActiveSkillButtonPressed);
		Singleton<MenuBar>.instance.ClosedScrollListDelegate += this.ClosedScrollListHandler;
	}

	private void OnDestroy()
	{
		Singleton<GameController>.instance.GameLoadedDelegate -= this.Init;
		Singleton<GameController>.instance.GameResumeDelegate -= this.Resume;
		Singleton<SkillTreeModel>.instance.SkillTreeSkillChangedDelegate -= this.SkillTreeChanged;
		Singleton<ActiveSkillModel>.instance.skillStatusChangedDelegate -= this.ActiveSkillStatusChangedHandler;
		Singleton<ActiveSkillModel>.instance.skillLevelChangedDelegate -= this.ActiveSkillLevelChangedHandler;
		Singleton<BonusModel>.instance.bonusUpdatedDelegate -= this.BonusUpdatedHandler;
		Singleton<PlayerModel>.instance.ManaChangedDelegate -= this.ManaChangedHandler;
		Singleton<MenuBar>.instance.ClosedScrollListDelegate -= this.ClosedScrollListHandler;
	}

	private void SkillTreeChanged(TalentID talentID)
	{
		// Only the talent that boosts this button's own skill counts. For example, CloneSkillBoost
		// reaching level 1 shows the ring on the ShadowClone button and on no other.
		if ((talentID == TalentID.BurstSkillBoost && this.activeSkillID == ActiveSkillID.BurstDamage) || (talentID == TalentID.CritSkillBoost && this.activeSkillID == ActiveSkillID.CritBoost) || (talentID == TalentID.MidasSkillBoost && this.activeSkillID == ActiveSkillID.HandOfMidas) || (talentID == TalentID.FireTapSkillBoost && this.activeSkillID == ActiveSkillID.TapBoost) || (talentID == TalentID.HelperDmgSkillBoost && this.activeSkillID == ActiveSkillID.HelperBoost) || (talentID == TalentID.CloneSkillBoost && this.activeSkillID == ActiveSkillID.ShadowClone))
		{
			this.ring.SetActive(Singleton<SkillTreeModel>.instance.GetTalentLevel(talentID) > 0);
		}
	}

	private void Resume(float val)
	{
		// Init runs 0.1 seconds after resume rather than at once. The float argument is not used.
		GHTool.ScheduleCallback(delegate()
		{
			this.Init();
		}, 0.1f);
	}

	private void Init()
	{
		// Missing references are filled lazily: the filler from a child named CircularFill, the
		// other two from this GameObject.
		if (this.circSkillFiller == null)
		{
			Transform transform = base.transform.FindChild("CircularFill");
			if (transform != null)
			{
				this.circSkillFiller = transform.GetComponent<CircleSkillFiller>();
			}
		}
		if (this.button == null)
		{
			this.button = base.GetComponent<tk2dUIItem>();
		}
		if (this.buttonCollider == null)
		{
			this.buttonCollider = base.GetComponent<BoxCollider>();
		}
		// Without a skill ID or any of the three components, Init leaves the button as it is.
		if (this.activeSkillID == ActiveSkillID.None || this.button == null || this.buttonCollider == null || this.circSkillFiller == null)
		{
			return;
		}
		if (Singleton<ActiveSkillModel>.instance.GetSkillInfo(this.activeSkillID) != null)
		{
			// A skill counts as unlocked at level 1 or above. A locked skill hides the filler and
			// disables the collider, so the button cannot be hit.
			this.isUnlocked = (Singleton<ActiveSkillModel>.instance.GetSkillInfo(this.activeSkillID).level >= 1);
			this.circSkillFiller.gameObject.SetActive(this.isUnlocked);
			this.buttonCollider.enabled = this.isUnlocked;
			SkillStatus status = Singleton<ActiveSkillModel>.instance.GetSkillInfo(this.activeSkillID).status;
			this.buttonStatus = status;
			this.RefreshManaText();
			// State methods run only when the filler is active in the hierarchy, so a locked skill
			// records the model's status without starting any timer display.
			if (status == SkillStatus.OnCooldown)
			{
				if (this.circSkillFiller.gameObject.activeInHierarchy)
				{
					this.ButtonOnCooldown();
				}
			}
			else if (status == SkillStatus.Active)
			{
				if (this.circSkillFiller.gameObject.activeInHierarchy)
				{
					this.ButtonOnActive();
				}
			}
			else if (status == SkillStatus.Ready && this.circSkillFiller.gameObject.activeInHierarchy)
			{
				this.ButtonOnReady();
			}
		}
		else
		{
			Debug.LogError("Active Skill is null");
		}
	}

	private void ActiveSkillStatusChangedHandler(ActiveSkillID skillID, SkillStatus status)
	{
		if (skillID != this.activeSkillID)
		{
			return;
		}
		if (this.isUnlocked && skillID == this.activeSkillID)
		{
			if (status == SkillStatus.Active)
			{
				this.ButtonOnActive();
			}
			else if (status == SkillStatus.OnCooldown)
			{
				this.ButtonOnCooldown();
			}
			else if (status == SkillStatus.Ready)
			{
				this.ButtonOnReady();
			}
			// After any state change, the mana check is redone so that a Ready button reflects
			// whether the player can pay.
			this.ManaChangedHandler(Singleton<PlayerModel>.instance.currentMana);
		}
		// The first status event seen with a level above 0 unlocks a button that was locked. The
		// state branch above was skipped for this event because isUnlocked was still false.
		if (!this.isUnlocked && Singleton<ActiveSkillModel>.instance.GetSkillLevel(skillID) > 0)
		{
			this.isUnlocked = true;
			this.circSkillFiller.gameObject.SetActive(true);
			this.circSkillFiller.SetIsUsable(Singleton<PlayerModel>.instance.CheckEnoughMana(Singleton<ActiveSkillModel>.instance.GetCurrentManaCost(this.activeSkillID)));
			this.button.enabled = true;
			this.buttonCollider.enabled = true;
		}
	}

	private void ActiveSkillLevelChangedHandler(ActiveSkillID skillID, int level)
	{
		this.RefreshManaText();
	}

	private void RefreshManaText()
	{
		int skillLevel = Singleton<ActiveSkillModel>.instance.GetSkillLevel(this.activeSkillID);
		// The cost is cast to int before display, so 37.8 shows as 37.
		this.manaText.text = (int)Singleton<ActiveSkillModel>.instance.GetManaCost(this.activeSkillID, skillLevel) + string.Empty;
	}

	private void BonusUpdatedHandler(BonusType bonusType, double amount)
	{
		// Only the six skill-mana bonus types can change the displayed cost.
		if (bonusType == BonusType.TapBoostSkillMana || bonusType == BonusType.ShadowCloneSkillMana || bonusType == BonusType.CritBoostSkillMana || bonusType == BonusType.HelperBoostSkillMana || bonusType == BonusType.BurstDamageSkillMana || bonusType == BonusType.HandOfMidasSkillMana)
		{
			this.RefreshManaText();
		}
	}

	private void ActiveSkillButtonPressed()
	{
		float currentManaCost = Singleton<ActiveSkillModel>.instance.GetCurrentManaCost(this.activeSkillID);
		// Mana is spent only when the skill is Ready. If UseMana returns false, the unavailable
		// sound plays and the skill is left alone.
		if (Singleton<ActiveSkillModel>.instance.GetSkillInfo(this.activeSkillID).status == SkillStatus.Ready)
		{
			if (Singleton<PlayerModel>.instance.UseMana(currentManaCost))
			{
				Singleton<AudioController>.instance.PlaySound(SoundEnum.ActiveSkillActivated, AudioGroupEnum.SoundEffects, 1f);
				Singleton<ActiveSkillModel>.instance.ActivateSkill(this.activeSkillID, false);
			}
			else
			{
				Singleton<AudioController>.instance.PlaySound(SoundEnum.Unavailable, AudioGroupEnum.SoundEffects, 1f);
			}
		}
		else
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.Unavailable, AudioGroupEnum.SoundEffects, 1f);
		}
	}

	private void ResetNoManaMSGShown()
	{
		this.manaMSGShown = false;
	}

	private void ButtonOnCooldown()
	{
		this.button.enabled = false;
		this.circSkillFiller.SetIsUsable(false);
		ActiveSkillInfo skillInfo = Singleton<ActiveSkillModel>.instance.GetSkillInfo(this.activeSkillID);
		// The starting fraction is (cooldown - cooldownTimer) / cooldown. With cooldown 60 and
		// cooldownTimer 45 it is 15/60 = 0.25. When the filler finishes, it calls ButtonOnReady.
		this.circSkillFiller.OnCooldown(skillInfo.cooldown, (skillInfo.cooldown - skillInfo.cooldownTimer) / skillInfo.cooldown, new Action(this.ButtonOnReady));
		this.buttonStatus = SkillStatus.OnCooldown;
		this.manaText.gameObject.SetActive(false);
	}

	private void ButtonOnActive()
	{
		this.button.enabled = false;
		this.circSkillFiller.SetIsUsable(true);
		ActiveSkillInfo skillInfo = Singleton<ActiveSkillModel>.instance.GetSkillInfo(this.activeSkillID);
		float duration = skillInfo.GetDuration(false);
		// The same fraction is used for the active phase. With duration 30 and activeTimer 10 it
		// is 20/30 ≈ 0.67. When the filler finishes, it switches to the cooldown display.
		this.circSkillFiller.OnActive(duration, (duration - skillInfo.activeTimer) / duration, new Action(this.ButtonOnCooldown));
		this.buttonStatus = SkillStatus.Active;
		this.manaText.gameObject.SetActive(false);
	}

	private void ButtonOnReady()
	{
		this.button.enabled = true;
		this.circSkillFiller.gameObject.SetActive(true);
		// The filler shows as usable only if current mana covers the cost. The button itself is
		// enabled here and stays enabled until the next mana change sets it from the same check.
		this.circSkillFiller.SetIsUsable(Singleton<PlayerModel>.instance.CheckEnoughMana(Singleton<ActiveSkillModel>.instance.GetCurrentManaCost(this.activeSkillID)));
		this.circSkillFiller.OnReady();
		this.buttonStatus = SkillStatus.Ready;
		this.manaText.gameObject.SetActive(true);
	}

	private void ManaChangedHandler(double manaVal)
	{
		// Outside Ready the filler shows a timer, so mana changes are ignored.
		if (this.buttonStatus == SkillStatus.Ready)
		{
			bool flag = Singleton<PlayerModel>.instance.CheckEnoughMana(Singleton<ActiveSkillModel>.instance.GetCurrentManaCost(this.activeSkillID));
			this.circSkillFiller.SetIsUsable(flag);
			this.button.enabled = flag;
			this.manaText.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Greys out and disables the button without changing buttonStatus. A later mana change while
	/// Ready can therefore enable it again.
	/// </summary>
	public void SetUnusable()
	{
		this.circSkillFiller.SetIsUsable(false);
		this.button.enabled = false;
		this.manaText.gameObject.SetActive(true);
	}

	private void ClosedScrollListHandler(Tab tab)
	{
		// Any pending hide is cancelled first, so a quick switch back to a showing tab is not
		// undone by an earlier delayed hide.
		base.StopCoroutine("DelayHideManaCost");
		// The mana cost stays visible with the menu closed or on the player tab. Any other tab
		// hides it after 0.3 seconds.
		if (tab == Tab.Closed || tab == Tab.TabPlayer)
		{
			this.manaParent.SetActive(true);
		}
		else
		{
			base.StartCoroutine("DelayHideManaCost");
		}
	}

	private IEnumerator DelayHideManaCost()
	{
		yield return new WaitForSeconds(0.3f);
		this.manaParent.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Set per button. None makes Init return without touching the view.
	/// </summary>
	public ActiveSkillID activeSkillID;

	public CircleSkillFiller circSkillFiller;

	public tk2dUIItem button;

	public GameObject manaParent;

	public tk2dTextMesh manaText;

	public BoxCollider buttonCollider;

	public GameObject ring;

	private bool handlersRegistered;

	/// <summary>
	/// Becomes true once the skill reaches level 1. Status changes update the display only while
	/// this is true.
	/// </summary>
	private bool isUnlocked;

	/// <summary>
	/// The last state applied to the view. ManaChangedHandler reads it to decide whether to act.
	/// </summary>
	private SkillStatus buttonStatus;

	private bool manaMSGShown;
}
