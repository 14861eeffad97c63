/*
 * Turns player states into steps on the base StateHandler's action queue. Attacking plays a sword
 * sound, a pooled swipe effect and the next attack animation. Cheering runs a four-part animation
 * sequence with a slash sound, and anything else plays Idle. Animation steps return true and
 * report completion through FinishedWaitingForAction when the clip ends; effect and sound steps
 * return false. SetSlash reskins the swipe effect per equipment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DungeonPlayerAnimationStateHandler : StateHandler
{
    public sealed class States
    {
        public const string Idle = "idle";
        public const string Attacking = "attacking";
        public const string Cheering = "cheering";
    }
    /// <summary>
    /// Cheering ranks above attacking, which ranks above idle. GetPriorityOfState maps null or
    /// unlisted states to 0.
    /// </summary>
    private static Dictionary<string, int> priorities = new Dictionary<string, int>
    {
        { States.Idle, 0 },
        { States.Attacking, 1 },
        { States.Cheering, 2 }
    };
    public LWFSprite playerSprite;
    public LWFQueue swipesQueue;
    private int attackCount;
    public Action<string> OnCallbackTriggered;
    /// <summary>
    /// ShouldInterrupt is true when there is no state, an empty one, attacking or idle, so cheering
    /// is the only listed state it protects.
    /// </summary>
    private string[] interruptableStates = { null, string.Empty, States.Attacking, States.Idle };
    private PlayerAnimations[] attackAnimations =
    {
        PlayerAnimations.Attack01,
        PlayerAnimations.Attack02,
        PlayerAnimations.Attack03,
        PlayerAnimations.Attack04,
        PlayerAnimations.Attack05,
        PlayerAnimations.Attack06
    };

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Always asks to interrupt. interruptIfSame decides whether that request holds when the state
    /// is unchanged.
    /// </summary>
    public void DoState(string state, bool interruptIfSame = true)
    {
        SetNextState(state, true, interruptIfSame);
    }
	public override void SetNextState(string nextState, bool shouldInterrupt = false)
	{
		base.SetNextState(nextState, shouldInterrupt);
	}

	/// <summary>
	/// With interruptSameState false, interruption is requested only when the state changes.
	/// Example: asking for attacking while already attacking passes false to the base, even if
	/// shouldInterrupt is true.
	/// </summary>
	public void SetNextState(string nextState, bool shouldInterrupt = false, bool interruptSameState = true)
    {
        if (interruptSameState)
        {
            base.SetNextState(nextState, shouldInterrupt);
        }
        else
        {
            var interruptEvenIfTheStatesAreTheSame = shouldInterrupt && CurrentState != nextState;
            base.SetNextState(nextState, interruptEvenIfTheStatesAreTheSame);
        }
    }

    public bool ShouldInterrupt()
    {
        return Array.Exists(interruptableStates, element => element == CurrentState);
    }

    private void ScheduleAnimation(PlayerAnimations animation)
    {

        actionQueue.Enqueue(() =>
        {
            playerSprite.PlayAnimation(animation.ToString(), LWFAnimationClipType.PlayOnce, 0, null, PlayerAnimationFinishedHandler);
            return true;
        });
    }

    private void ScheduleFunction(Action func, bool needToWaitToFinishBeforeMovingOn = false)
    {
        actionQueue.Enqueue(() =>
        {
            func();
            return needToWaitToFinishBeforeMovingOn;
        });
    }

    private void SchedulePlayEffect(PlayerAnimations animation)
    {
        actionQueue.Enqueue(() =>
        {
            PlaySwipeEffect(animation, new Vector3());
            return false;
        });
    }

    /// <summary>
    /// A null from the pool skips the effect.
    /// </summary>
    void PlaySwipeEffect(PlayerAnimations animation, Vector3 offset = new Vector3())
    {
        var swipeAnimation = swipesQueue.GetRecycled();
        if (swipeAnimation != null)
        {
            swipeAnimation.transform.position = transform.position + offset;
            swipeAnimation.PlayAnimation(animation.ToString(), LWFAnimationClipType.PlayOnce, false);
        }
	}

	protected override void CreateActionQueue(string action)
	{
		switch (action)
		{
			case States.Attacking:
				AudioSource source = Singleton<AudioController>.instance.PlaySound(SoundEnum.SwordClink, AudioGroupEnum.DungeonSoundEffects, 1);
				// Each swing gets a random pitch between 1.1 and 1.7, so repeated clinks vary.
				source.pitch = UnityEngine.Random.Range(1.1f, 1.7f);
                source.volume = 0.7f;
				
				PlayerAnimations animation = attackAnimations [attackCount];
				// Cycles through indexes 0 to 5. After Attack06 at index 5, (5 + 1) % 6 wraps back
				// to Attack01. The swipe effect is queued before the animation.
				attackCount = (attackCount + 1) % attackAnimations.Length;
				SchedulePlayEffect(animation);
				ScheduleAnimation(animation);
				break;

			case States.Cheering:
				ScheduleAnimation(PlayerAnimations.CheerInitStart);
				ScheduleFunction(() =>
				{
                    Singleton<AudioController>.instance.PlaySound(SoundEnum.HeroSlash, AudioGroupEnum.DungeonSoundEffects, 1).pitch = 1.2f;
				});
				ScheduleAnimation(PlayerAnimations.CheerInitCont);
				ScheduleAnimation(PlayerAnimations.CheerIdleLoop);
				ScheduleAnimation(PlayerAnimations.CheerEnd);
				break;

			// Any unlisted state, null included, falls back to Idle.
			case States.Idle:
			default:
				ScheduleAnimation(PlayerAnimations.Idle);
				break;
		}
    }

    protected override int GetPriorityOfState(string state)
    {
        if (state != null && priorities.ContainsKey(state))
            return priorities[state];

        return 0;
    }

    private void PlayerAnimationFinishedHandler()
    {
        FinishedWaitingForAction();
    }
    /// <summary>
    /// Plays and pauses Attack01 on a pooled swipe, copies PlayerPNGs/Slash/&lt;id&gt; over the
    /// texture of its shared material, then returns the swipe to the pool. Because the material is
    /// shared, every object using that texture shows the new slash. The image must have as many
    /// pixels as the texture.
    /// </summary>
    public void SetSlash(EquipmentID iID)
    {
        var swipeAnimation = swipesQueue.GetRecycled();

        swipeAnimation.sprite.PlayAnimation(PlayerAnimations.Attack01.ToString(), LWFAnimationClipType.PlayOnce, 0, null, null);
        swipeAnimation.sprite.Pause();

        var originTexture = swipeAnimation.sprite.GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture as Texture2D;

        var changingTexture = Resources.Load("PlayerPNGs/Slash/" + iID, typeof(Texture2D)) as Texture2D;

        originTexture.SetPixels32(changingTexture.GetPixels32());

        Resources.UnloadAsset(changingTexture);
        originTexture.Apply();
        swipeAnimation.Recycle();
    }
}
