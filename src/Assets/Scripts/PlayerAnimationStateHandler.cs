/*
 * Drives the player character's animation as a state handler. A requested state either runs at
 * once as a special effect (shadow clone, Ifrit, orbs, power-up, critical swipe) or goes to the
 * base class, which calls CreateActionQueue to turn the state into a sequence of queued steps.
 * Each step is a lambda on actionQueue. Steps that return true are paired with a later
 * FinishedWaitingForAction call, from an animation-finished callback or a frame-wait coroutine;
 * steps that return false register no such call. The player sprite and the front and back FX
 * wrappers play the same clip names together. Helper visuals are borrowed from the LWFQueue pools
 * and given back with Recycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerAnimationStateHandler : StateHandler
{
    /// <summary>
    /// String keys used both as state names for the base handler and as cases in DoSpecialState and
    /// CreateActionQueue. The values must stay equal to the literals in DoSpecialState's switch.
    /// </summary>
    public sealed class States
    {
        public const string Idle = "idle";
        public const string IdleRest1 = "idle_rest_1";
        public const string IdleRest2 = "idle_rest_2";
        public const string IdleStand = "idle_stand";
        public const string IdleStandLoop = "idle_stand_loop";
        public const string Attacking = "attacking";
        public const string HeavenlyStrike = "heavenly_strike";
        public const string HeavenlyStrikeUpgraded = "heavenly_strike_up";
        public const string Prestige = "prestige";
        public const string PowerUpIdle = "power_up_idle";
        public const string FrenzyAttack = "frenzy_attack";
        public const string Doom = "doom";

        public const string CriticalAttack = "critical_attack";

        public const string StartShadowClone = "start_shadow";
        public const string EndShadowClone = "end_shadow";

        public const string StartGolemHelper = "start_golem";
        public const string EndGolemHelper = "end_golem";
        public const string GolemPlayerAttack = "golem_player_attack";

        public const string StartFireOrb = "start_fire_orb";
        public const string EndFireOrb = "end_fire_orb";

        public const string StartWaterOrb = "start_water_orb";
        public const string EndWaterOrb = "end_water_orb";

        public const string StartPowerUp = "start_power_up";
        public const string EndPowerUp = "end_power_up";

        public const string TestEverything = "test_everything";
    }

    /// <summary>
    /// Strings passed to OnCallbackTriggered. shadow_clone_end and golem_attack are raised as
    /// literals in the handlers rather than through these constants.
    /// </summary>
    public sealed class CallbackActions
    {
        public const string ShadowCloneBegin = "shadow_clone_begin";
        public const string ShadowCloneEnd = "shadow_clone_end";
        public const string HeavenlyStrikeAttack = "heavenly_strike_attack";
        public const string HeavenlyStrikeAttackEnh = "heavenly_strike_enhanced";
        public const string Prestige = "prestige";
        public const string GolemAttack = "golem_attack";
    }

    /* Outlets */
    public LWFSprite playerSprite;
    /// <summary>
    /// Front and back FX wrappers taken once in Start. Every ScheduleAnimation step plays the
    /// player's clip on them too, so they mirror the player sprite.
    /// </summary>
    RecyclableLWFWrapper fxFrontSprite;
    RecyclableLWFWrapper fxBackSprite;
    
    public LWFQueue        fxFrontQueue;
    public LWFQueue        fxBackQueue;
    
    /// <summary>
    /// Ifrit helper wrappers, held from HandleGolemHelper(true) until IfritAnimationEndFinished
    /// recycles them and sets them to null.
    /// </summary>
    RecyclableLWFWrapper ifritFront;
    RecyclableLWFWrapper ifritBack;

    /* Not auto creating for now */
    public LWFSprite shadowCloneSprite;
    /// <summary>
    /// Swipe wrapper kept for the whole shadow clone. Its recycleOnAnimationFinished is turned off
    /// so it survives the start, loop and end clips; it is returned only in
    /// ShadowCloneAnimationEndFinished.
    /// </summary>
    public RecyclableLWFWrapper shadowCloneSwipes;
    /// <summary>
    /// Index 0 holds the wrapper from the front queue and index 1 the one from the back queue. The
    /// water array uses the same layout.
    /// </summary>
    RecyclableLWFWrapper[] fireOrbSprites = new RecyclableLWFWrapper[2];
    RecyclableLWFWrapper[] waterOrbSprites = new RecyclableLWFWrapper[2];
    /// <summary>
    /// Order of the regular attack cycle. Its length sets where attackCount wraps.
    /// </summary>
    public static PlayerAnimations[] attackAnimations = new PlayerAnimations[] {
        PlayerAnimations.Attack01,
        PlayerAnimations.Attack02,
        PlayerAnimations.Attack03,
        PlayerAnimations.Attack04,
        PlayerAnimations.Attack05,
        PlayerAnimations.Attack06,
    };
    
    /// <summary>
    /// Indexed with attackCount like the attack list, so it needs at least as many entries as
    /// attackAnimations to keep the index in range.
    /// </summary>
    PlayerAnimations[] critAnimations = new PlayerAnimations[] {
        PlayerAnimations.Crit01,
        PlayerAnimations.Crit02,
        PlayerAnimations.Crit03,
        PlayerAnimations.Crit04,
        PlayerAnimations.Crit05,
        PlayerAnimations.Crit06,
    };
    /// <summary>
    /// Index of the next attack to play. It stays in 0..5 because it starts at 0 and wraps by
    /// attackAnimations.Length.
    /// </summary>
    int attackCount = 0;
    /// <summary>
    /// Toggled between 0 and 1 on each Ifrit attack to alternate sides.
    /// </summary>
    int ifritAttackCount;
    
    /* Holds the current pet or wings LWF that we want to display */
    public LWFTrackObject powerUpObject;

    public LWFQueue swipesQueue;
	
    /// <summary>
    /// Listener for the CallbackActions strings. Every raise checks for null first, so it may stay
    /// unset.
    /// </summary>
    public Action<string> OnCallbackTriggered;

    /// <summary>
    /// Doom effect sprite from the last Doom sequence. Prestige destroys its object if it still
    /// exists.
    /// </summary>
    LWFSprite doomLWF;

    /// <summary>
    /// Priority per state, handed to the base handler through GetPriorityOfState: idles 0–5,
    /// attacks 100–101, heavenly strikes 299–300, doom and prestige 399–400, test 500. States not
    /// listed, including all the special states, get 0.
    /// </summary>
    static Dictionary<string, int> priorities = new Dictionary<string,int>
    {
        { States.Idle,                            0 },
        { States.IdleRest1,                       1 },
        { States.IdleRest2,                       2 },
        { States.IdleStand,                       3 },
        { States.IdleStandLoop,                   4 },
        { States.PowerUpIdle,                     5 },
        
        { States.Attacking,                     100 },
        { States.FrenzyAttack,                  101 },
        
        { States.HeavenlyStrikeUpgraded,        299 },
        { States.HeavenlyStrike,                300 },

        { States.Doom,                          399 },
        { States.Prestige,                      400 },

        { States.TestEverything,                500 },
    };

    /// <summary>
    /// States that ShouldInterrupt treats as interruptable. Null and the empty string are listed so
    /// an unset CurrentState also counts.
    /// </summary>
    private string[] interruptableStates = {
    	null,
    	String.Empty,
    	States.Attacking,
		States.Idle
	};

    /* Accessors */
    public bool ShadowCloneEnabled 
    { 
        // Reads the clone object's active flag. It is set in HandleShadowClone(true) and cleared
        // only after the end clip finishes, so it stays true while the exit plays.
        get { return shadowCloneSprite.gameObject.activeSelf; }
    }
    
    public bool PowerUpEnabled
    {
        get { return powerUpObject.gameObject.activeSelf; }
    }
    
    /// <summary>
    /// True only between the Ifrit enter clip finishing on the front wrapper and the exit clip
    /// starting. It gates HandleGolemAttack.
    /// </summary>
    public bool IfritEnabled { get; private set; }
    
    /* MonoBehavior */
    protected override void Start()
	{
        // Clone and power-up start hidden, so their enabled flags read false until their start
        // states arrive.
        IfritEnabled = false;
		shadowCloneSprite.gameObject.SetActive(false);
        powerUpObject.gameObject.SetActive(false);
        
        // These two wrappers stay out of the pools for the life of this handler. A null means the
        // pool had none, and then nothing is stopped or positioned.
        fxFrontSprite = fxFrontQueue.GetRecycled();
        fxBackSprite  = fxBackQueue.GetRecycled();
        
        if (fxFrontSprite != null)
        {
            fxFrontSprite.sprite.Stop();
            fxFrontSprite.transform.position = fxFrontQueue.transform.position;
        }
        
        if (fxBackSprite != null)
        {
            fxBackSprite.sprite.Stop();
            fxBackSprite.transform.position = fxBackQueue.transform.position;
        }

        BackgroundModel.instance.AdjustToGround(gameObject);
		
		// Runs after the fields above are set.
		base.Start();
	}

	/// <summary>
	/// Requests a state with interruption on. With interruptIfSame false, a request for the state
	/// that is already current does not interrupt it.
	/// </summary>
	public void DoState(string state, bool interruptIfSame = true)
	{
		SetNextState(state, true, interruptIfSame);
	}

	public override void SetNextState(string nextState, bool shouldInterrupt = false)
	{
		// Special states are handled here and never reach the base handler.
		if (!DoSpecialState(nextState)) base.SetNextState(nextState, shouldInterrupt);
	}

	public void SetNextState(string nextState, bool shouldInterrupt = false, bool interruptSameState = true)
	{
		if (!DoSpecialState(nextState))
        {
			if (interruptSameState) 
            {
				base.SetNextState(nextState, shouldInterrupt);
            }
			else 
            {
				// Example: CurrentState is attacking and attacking is requested with
				// interruptSameState false, so shouldInterrupt becomes false. Requesting idle
				// instead keeps the caller's value.
				shouldInterrupt = shouldInterrupt && CurrentState != nextState;
				base.SetNextState(nextState, shouldInterrupt);
			}
        }
	}
    
    public bool ShouldInterrupt()
    {
    	// Compares string values. Returns true when CurrentState is null, empty, attacking or
    	// idle.
    	return Array.Exists(interruptableStates, element => element == CurrentState);
    }
    
    /// <summary>
    /// Returns true when the state is one of the immediate toggles below. These run now and skip
    /// the action queue and the priorities. The literals match the States constants.
    /// </summary>
    bool DoSpecialState(string state)
    {
        switch (state)
        {
            case "start_shadow": 
            	HandleShadowClone(true);
            	return true;
            case "end_shadow":   
            	HandleShadowClone(false);
            	return true;
            
            case "start_golem":
            	HandleGolemHelper(true);
            	return true;
            case "end_golem":
            	HandleGolemHelper(false);
            	return true;
            case "golem_player_attack":
            	HandleGolemAttack();
            	return true;

			case "critical_attack":
				HandleCriticalAttack();
				return true;

            case "start_fire_orb":
                HandleFireOrb(true);
                return true;
            case "end_fire_orb":
                HandleFireOrb(false);
				return true;

            case "start_water_orb":
                HandleWaterOrb(true);
                return true;
            case "end_water_orb":
                HandleWaterOrb(false);
                    return true;

            case "start_power_up":
                    HandlePowerUp(true);
                    return true;
            case "end_power_up":
                    HandlePowerUp(false);
                    return true;
        }
        return false;
    }
    
    void HandlePowerUp(bool enabled)
    {
        if(enabled)
        {
            powerUpObject.gameObject.SetActive(true);
        }
        else
        {
            powerUpObject.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Adds a crit swipe and a camera shake at once, outside the action queue. It uses attackCount,
    /// which already points past the last queued attack: if Attack01 was queued last, attackCount
    /// is 1 and Crit02 plays.
    /// </summary>
    void HandleCriticalAttack()
    {
		// Could dynamically update based on attack animation, but no need currently: all animations start on init
    	PlaySwipeEffect(critAnimations[attackCount], Vector3.up * 0.6f);
    
		// Mathf.Lerp clamps its t to 0..1, so a crit chance of 0.04 or more gives the 0.2 top.
		// Example: critChance 0.02 gives t 0.5 and a base of 0.15, and the random factor then
		// yields 0.1425 to 0.1575.
		float intensity = Mathf.Lerp(0.1f, 0.2f, PlayerModel.instance.critChance / 0.04f) * UnityEngine.Random.Range(0.95f, 1.05f);
		MainCamera.instance.ShakeCamera(intensity, 0.05f, false);
    }
    
    void HandleShadowClone(bool enable)
    {
        if (enable)
        {
            shadowCloneSprite.gameObject.SetActive(true);
            // When the start clip finishes, ShadowCloneAnimationStartFinished switches to the loop
            // and raises ShadowCloneBegin.
            shadowCloneSprite.PlayAnimation(PlayerAnimations.ShadowCloneStart.ToString(), LWFAnimationClipType.PlayOnce, 0, null, ShadowCloneAnimationStartFinished);

            // These locals hide the persistent fields. A second pair of wrappers is taken for the
            // start burst and played only if both pools supplied one.
            RecyclableLWFWrapper fxFrontSprite = fxFrontQueue.GetRecycled(),
                                 fxBackSprite  = fxBackQueue.GetRecycled();
            if (fxFrontSprite != null && fxBackSprite != null)
            {
                fxFrontSprite.transform.position = fxFrontQueue.transform.position;
                fxBackSprite.transform.position = fxBackQueue.transform.position;

                fxFrontSprite.PlayAnimation(PlayerAnimations.ShadowCloneStart.ToString(), LWFAnimationClipType.PlayOnce, true);
                fxBackSprite.PlayAnimation(PlayerAnimations.ShadowCloneStart.ToString(), LWFAnimationClipType.PlayOnce, true);
            }

            // Overwrites any earlier swipe wrapper held in this field.
            shadowCloneSwipes = swipesQueue.GetRecycled();
            if (shadowCloneSwipes != null)
            {
                shadowCloneSwipes.recycleOnAnimationFinished = false;

                shadowCloneSwipes.transform.position = shadowCloneSprite.transform.position;
                shadowCloneSwipes.PlayAnimation(PlayerAnimations.ShadowCloneStart.ToString(), LWFAnimationClipType.PlayOnce, false);
            }
        }
        else 
        {
            // When the end clip finishes, ShadowCloneAnimationEndFinished hides the clone and
            // returns the swipe wrapper.
            shadowCloneSprite.PlayAnimation(PlayerAnimations.ShadowCloneEnd.ToString(), LWFAnimationClipType.PlayOnce, 0, null, ShadowCloneAnimationEndFinished);

            RecyclableLWFWrapper fxFrontSprite = fxFrontQueue.GetRecycled(),
                                 fxBackSprite = fxBackQueue.GetRecycled();
            if (fxFrontSprite != null && fxBackSprite != null)
            {
                fxFrontSprite.transform.position = fxFrontQueue.transform.position;
                fxBackSprite.transform.position = fxBackQueue.transform.position;

                fxFrontSprite.PlayAnimation(PlayerAnimations.ShadowCloneEnd.ToString(), LWFAnimationClipType.PlayOnce, true);
                fxBackSprite.PlayAnimation(PlayerAnimations.ShadowCloneEnd.ToString(), LWFAnimationClipType.PlayOnce, true);
            }

            if (shadowCloneSwipes != null)
            {
                shadowCloneSwipes.PlayAnimation(PlayerAnimations.ShadowCloneEnd.ToString(), LWFAnimationClipType.PlayOnce, false);
            }
            // Raised as soon as the exit starts, before the end clip finishes, so
            // ShadowCloneEnabled is still true when listeners run.
            if(OnCallbackTriggered != null)
            {
                OnCallbackTriggered("shadow_clone_end");
            }
        }
    }
    
    /// <summary>
    /// Brings in or sends off the Ifrit helper on the front and back layers. Only the front wrapper
    /// carries the enter and exit callbacks, so if the front pool was empty, IfritEnabled never
    /// turns true.
    /// </summary>
    void HandleGolemHelper(bool enable)
    {
        if (enable)
        {
        	ifritFront = fxFrontQueue.GetRecycled();
			ifritBack  = fxBackQueue.GetRecycled();
			
			if (ifritFront != null)
			{
				// Placed 0.1 units along z from the queue anchor, unlike the shadow-clone and orb
				// wrappers, which sit on the anchor itself.
				ifritFront.transform.position = fxFrontQueue.transform.position + Vector3.forward * 0.1f;
				ifritFront.sprite.PlayAnimation(PlayerAnimations.IfritEnter.ToString(), LWFAnimationClipType.PlayOnce, 0, null, IfritAnimationStartFinished);	
			}
			
			if (ifritBack != null)
			{
				ifritBack.transform.position = fxBackQueue.transform.position + Vector3.forward * 0.1f;
				ifritBack.sprite.PlayAnimation(PlayerAnimations.IfritEnter.ToString(), LWFAnimationClipType.PlayOnce, 0, null, null);	
			}
        }
        else
        {
        	if (ifritFront != null)
			{
				// The start callback clears IfritEnabled at once, so HandleGolemAttack ignores
				// requests during the exit. The finish callback recycles both wrappers.
				ifritFront.sprite.PlayAnimation(PlayerAnimations.IfritExit.ToString(), LWFAnimationClipType.PlayOnce, 0, IfritAnimationEndStarted, IfritAnimationEndFinished);	
			}
			
			if (ifritBack != null)
			{
				ifritBack.sprite.PlayAnimation(PlayerAnimations.IfritExit.ToString(), LWFAnimationClipType.PlayOnce, 0, null, null);	
			}	
        }
    }
    
    /// <summary>
    /// Raises golem_attack and plays the Ifrit attack immediately instead of through the queue.
    /// Does nothing until the Ifrit has fully entered.
    /// </summary>
    void HandleGolemAttack()
    {
        if (IfritEnabled)
        {
            if (OnCallbackTriggered != null)
                OnCallbackTriggered("golem_attack");
            
            IfritAttackUnscheduled();
        }
    }
    
    /// <summary>
    /// Starts or stops a looping fire effect on both layers. Stopping recycles whichever wrappers
    /// were obtained and clears the slots, so a repeat stop does nothing.
    /// </summary>
    void HandleFireOrb(bool enable)
    {
        if (enable)
        {
            fireOrbSprites[0] = fxFrontQueue.GetRecycled();
            fireOrbSprites[1] = fxBackQueue.GetRecycled();

            if (fireOrbSprites[0] != null)
            {
                fireOrbSprites[0].transform.position = fxFrontQueue.transform.position;
                fireOrbSprites[0].PlayAnimation(PlayerAnimations.FireOrb.ToString(), LWFAnimationClipType.Loop);
            }

            if (fireOrbSprites[1] != null)
            {
                fireOrbSprites[1].transform.position = fxBackQueue.transform.position;
                fireOrbSprites[1].PlayAnimation(PlayerAnimations.FireOrb.ToString(), LWFAnimationClipType.Loop);
            }
        }
        else
        {
            if (fireOrbSprites[0] != null)
            {
                fireOrbSprites[0].Recycle();
            }
            if (fireOrbSprites[1] != null)
            {
                fireOrbSprites[1].Recycle();
            }

            fireOrbSprites[0] = null;
            fireOrbSprites[1] = null;
        }
    }

    /// <summary>
    /// Same front/back layout and lifecycle as HandleFireOrb, with the water clip.
    /// </summary>
    void HandleWaterOrb(bool enable)
    {
        if (enable)
        {
			waterOrbSprites[0] = fxFrontQueue.GetRecycled();
			waterOrbSprites[1] = fxBackQueue.GetRecycled();

            if (waterOrbSprites[0] != null)
            {
                waterOrbSprites[0].transform.position = fxFrontQueue.transform.position;
                waterOrbSprites[0].PlayAnimation(PlayerAnimations.WaterOrb.ToString(), LWFAnimationClipType.Loop);
            }

            if (waterOrbSprites[1] != null)
            {
                waterOrbSprites[1].transform.position = fxBackQueue.transform.position;
                waterOrbSprites[1].PlayAnimation(PlayerAnimations.WaterOrb.ToString(), LWFAnimationClipType.Loop);
            }
        }
        else
        {
            if (waterOrbSprites[0] != null)
            {
                waterOrbSprites[0].Recycle();
            }
            if (waterOrbSprites[1] != null)
            {
                waterOrbSprites[1].Recycle();
            }

            waterOrbSprites[0] = null;
            waterOrbSprites[1] = null;            
        }
    }

    /// <summary>
    /// Queues a step that plays the clip on the player and both FX wrappers together. Only the
    /// player sprite gets the finish callback, so the player's clip length decides when the step's
    /// true return is answered by FinishedWaitingForAction.
    /// </summary>
    void ScheduleAnimation(PlayerAnimations animation)
    {
        // Add async states to queue
        actionQueue.Enqueue(() =>
        {
            playerSprite.PlayAnimation(animation.ToString(), LWFAnimationClipType.PlayOnce, 0, null, PlayerAnimationFinishedHandler);
            fxFrontSprite.PlayAnimation(animation.ToString(), LWFAnimationClipType.PlayOnce);
            fxBackSprite.PlayAnimation(animation.ToString(), LWFAnimationClipType.PlayOnce);
            return true;
        });
    }

    /// <summary>
    /// Enqueued like the others, but it returns false and gives the player sprite no finish
    /// callback, so nothing later calls FinishedWaitingForAction for it.
    /// </summary>
    void PlayAnimationImmediatelyWithoutQueueing(PlayerAnimations animation)
    {
        // Add async states to queue
        actionQueue.Enqueue(() =>
        {
            playerSprite.PlayAnimation(animation.ToString(), LWFAnimationClipType.PlayOnce);
            fxFrontSprite.PlayAnimation(animation.ToString(), LWFAnimationClipType.PlayOnce);
            fxBackSprite.PlayAnimation(animation.ToString(), LWFAnimationClipType.PlayOnce);
            return false;
        });
    }

    /// <summary>
    /// Plays a named clip on any LWF sprite. Its finish calls PlayerAnimationFinishedHandler, the
    /// same release path as player clips.
    /// </summary>
    void ScheduleExternalAnimation(LWFSprite lwf, string animation)
    {
        actionQueue.Enqueue(() =>
        {
            lwf.PlayAnimation(animation, LWFAnimationClipType.PlayOnce, 0, null, PlayerAnimationFinishedHandler );
            return true;
        });
    }

    /// <summary>
    /// Returns false, so the move carries no wait.
    /// </summary>
    void ScheduleExternalGameObjectMove(GameObject go, Vector3 pos)
    {
        actionQueue.Enqueue(() =>
        {
            go.transform.position = pos;
            return false;
        });
    }

    /// <summary>
    /// The flag is returned as the step's result, so the default false adds no wait.
    /// </summary>
    void ScheduleFunction(Action func, bool needToWaitToFinishBeforeMovingOn = false )
    {
        actionQueue.Enqueue( () => {
            func();
            return needToWaitToFinishBeforeMovingOn;
        } );
    }

    void ScheduleSound(SoundEnum sound, AudioGroupEnum audGroup = AudioGroupEnum.SoundEffects, float vol = 1)
    {
        actionQueue.Enqueue(() =>
            {
                AudioController.instance.PlaySound(sound, audGroup, vol);
                return false;
            });
    }

    /// <summary>
    /// Starts WaitForFrames by name, so that method's name must not change. Returning true pairs
    /// with the FinishedWaitingForAction call at the end of the coroutine.
    /// </summary>
    void ScheduleWaitForFrame(int waitFrames = 1)
    {
        actionQueue.Enqueue(() =>
            {
                StartCoroutine("WaitForFrames", waitFrames);
                return true;
            });
    }

    /// <summary>
    /// Yields one frame per count: with 37 it resumes 37 times and then calls
    /// FinishedWaitingForAction. With 0 or less it calls it at once, inside the StartCoroutine
    /// call.
    /// </summary>
    IEnumerator WaitForFrames(int frames)
    {
        var frameCount = frames;

        while(frameCount > 0)
        {
            yield return null;
            frameCount--;
        }
        FinishedWaitingForAction();
    }

    void SchedulePlayEffect(PlayerAnimations animation, Vector3 offset = default(Vector3))
    {
        actionQueue.Enqueue(() =>
        {
            // Frenzy adds a second swipe one unit further left, with scale one plus (-2,0,0), that
            // is (-1,1,1), which mirrors it horizontally.
            if (animation == PlayerAnimations.FrenzyAttack)
            {
                PlaySwipeEffect(animation, offset + Vector3.left, new Vector3(-2, 0, 0));
            }
            PlaySwipeEffect(animation, offset);
            return false;
        });
    }

    void ScheduleCallback(string callbackAction)
    {
        actionQueue.Enqueue(() =>
            {
                if (OnCallbackTriggered != null)
                    OnCallbackTriggered(callbackAction);
                return false;
            });
    }

    void ScheduleIfritAttack()
    {
        actionQueue.Enqueue(IfritAttackUnscheduled);
    }
    
    /// <summary>
    /// Flips ifritAttackCount and plays the matching side on both wrappers: from 0 it becomes 1 and
    /// the right attack plays, next time 0 and the left. Returns false so it can also stand as a
    /// queue step that does not wait.
    /// </summary>
    bool IfritAttackUnscheduled()
    {
    	ifritAttackCount = (ifritAttackCount + 1) % 2;
    	
    	if (ifritFront != null)
		{
			// The front attack's finish returns to the idle loop. The back wrapper gets no
			// callback here and is restarted by that same idle call.
			ifritFront.sprite.PlayAnimation(ifritAttackCount % 2 == 0 ? PlayerAnimations.IfritAttackLeft.ToString() :  PlayerAnimations.IfritAttackRight.ToString(), LWFAnimationClipType.PlayOnce, 0, null, IfritAnimationIdleFinished);
			}
		
		if (ifritBack != null)
		{
			ifritBack.sprite.PlayAnimation(ifritAttackCount % 2 == 0 ? PlayerAnimations.IfritAttackLeft.ToString() :  PlayerAnimations.IfritAttackRight.ToString(), LWFAnimationClipType.PlayOnce, 0, null, null);	
		}
		
		return false;
    }

    void ScheduleScreenShake(float intensity, float decay)
    {
        actionQueue.Enqueue(() =>
        {
            MainCamera.instance.ShakeCamera(intensity, decay);
            return false;
        });
    }
    
    /// <summary>
    /// Borrows a pooled swipe and places it relative to this object; nothing happens if the pool is
    /// empty. Scale is set every time, so a mirrored frenzy swipe leaves no trace on the pooled
    /// object's next use.
    /// </summary>
    void PlaySwipeEffect(PlayerAnimations animation, Vector3 offset = default(Vector3), Vector3 scaleOffset = default(Vector3))
    {
        RecyclableLWFWrapper swipeSprite = swipesQueue.GetRecycled();
        if (swipeSprite != null)
        {
            swipeSprite.transform.localScale = Vector3.one + scaleOffset;
            swipeSprite.transform.position = this.transform.position + offset;
            swipeSprite.PlayAnimation(animation.ToString(), LWFAnimationClipType.PlayOnce, false);
        }
    }
    
    /* StateHandler */
    protected override void CreateActionQueue(string action)
    {
        // Builds the step sequence for a state the base handler has chosen; steps run in enqueue
        // order. States not listed fall through to default and play idle.
        switch (action)
        {
            case States.PowerUpIdle:
                SchedulePlayEffect(PlayerAnimations.PowerUpIdle);
                ScheduleAnimation(PlayerAnimations.PowerUpIdle);
            break;
            
            case States.Attacking:
                
            	// Reads the current index before advancing: attackCount 5 plays Attack06 and wraps
            	// to 0.
            	var nextAttack = attackAnimations[attackCount];
                // Cycle through attack patterns
                attackCount = (attackCount + 1) % attackAnimations.Length;
            	
            	SchedulePlayEffect(nextAttack);
            	ScheduleAnimation(nextAttack);
                
                break;
                
            case States.FrenzyAttack:
                SchedulePlayEffect(PlayerAnimations.FrenzyAttack);
                ScheduleAnimation(PlayerAnimations.FrenzyAttack);
                break;
                
            case States.HeavenlyStrike:
                // The sound step comes first. The HeavenlyStrikeAttack callback fires after the
                // start clip finishes and before the attack clip begins.
                ScheduleSound(SoundEnum.HeavenlyStrike1, AudioGroupEnum.Special);
                SchedulePlayEffect(PlayerAnimations.HeavenlyStrikeStart);
                ScheduleAnimation(PlayerAnimations.HeavenlyStrikeStart);
                ScheduleCallback(CallbackActions.HeavenlyStrikeAttack);
                SchedulePlayEffect(PlayerAnimations.HeavenlyStrikeAttack1);
                ScheduleAnimation(PlayerAnimations.HeavenlyStrikeAttack1);
                break;
                
            // Same pattern with a second attack clip; the enhanced callback fires between the two
            // attack clips.
            case States.HeavenlyStrikeUpgraded:
                ScheduleSound(SoundEnum.HeavenlyStrike2, AudioGroupEnum.Special);
                SchedulePlayEffect(PlayerAnimations.HeavenlyAngelStrikeStart);
                ScheduleAnimation(PlayerAnimations.HeavenlyAngelStrikeStart);
                ScheduleCallback(CallbackActions.HeavenlyStrikeAttack);
                SchedulePlayEffect(PlayerAnimations.HeavenlyAngelStrikeAttack1);
                ScheduleAnimation(PlayerAnimations.HeavenlyAngelStrikeAttack1);
                ScheduleCallback(CallbackActions.HeavenlyStrikeAttackEnh);
                SchedulePlayEffect(PlayerAnimations.HeavenlyAngelStrikeAttack2);
                ScheduleAnimation(PlayerAnimations.HeavenlyAngelStrikeAttack2);
                break;

            case States.Doom:
                // Hidden for the whole sequence. The lambda below shows it again only in a boss
                // battle.
                BossTimerScript.instance.gameObject.SetActive( false );
                // BAM
                var doomPrefab = Instantiate(  Resources.Load("Prefabs/DoomLWF") as GameObject, new Vector3( 0, -0.77f, -10 ), Quaternion.identity );
                var doomPS = doomPrefab.GetComponentInChildren<ParticleSystem>( );
                doomLWF = doomPrefab.GetComponent<LWFSprite>( );
                PlayAnimationImmediatelyWithoutQueueing(PlayerAnimations.DoomStart);
                ScheduleExternalAnimation( doomLWF, "Start" );
                // Played at once, not queued, so it starts along with the first step.
                AudioController.instance.PlaySound( SoundEnum.Doom, AudioGroupEnum.SoundEffects, 1);
                // Both moves use the same ground-relative height and change only z: first to 18.5,
                // then back to -10 before the InFront clip.
                ScheduleMoveGameObject(doomLWF.gameObject, new Vector3( 0, BackgroundModel.instance.GetGroundPos().y - 1.5015202f, 18.5f ));

                ScheduleExternalAnimation( doomLWF, "FlyBehind" );
                ScheduleMoveGameObject( doomLWF.gameObject, new Vector3( 0, BackgroundModel.instance.GetGroundPos().y - 1.5015202f, -10 ));
                ScheduleExternalAnimation( doomLWF, "InFront" );
                // Aftershock 1
                ScheduleScreenShake(0.8f, 0.1f);

                ScheduleExternalAnimation( doomLWF, "Land" );
                // Close clutch earthquake
                ScheduleScreenShake(0.7f, 0.01f);

                ScheduleExternalAnimation( doomLWF, "Roar" );

                // Make a boss appear, maybe now
                Action a = () =>
                    {
                        // Runs after the Roar clip. It deals the doom damage, starts the particles
                        // and plays End without waiting for it.
                        if( StageLogicController.instance.isBossBattle )
                        {
                            BossTimerScript.instance.gameObject.SetActive( true );
                        }
                        StageLogicController.instance.currentStageLogic.AttackMonsterWithDoom( );
                        doomPS.Play( );
                        doomLWF.PlayAnimation( "End", LWFAnimationClipType.PlayOnce );
                    }; 
                ScheduleFunction(a, false );

                // Wait for boss up to switch back to idle
                ScheduleWaitForFrame(37);
                // Landing plays after the 37-frame wait, each clip waiting for the previous one.
                ScheduleAnimation(PlayerAnimations.LandStart);
                ScheduleAnimation(PlayerAnimations.LendEnd);

                ScheduleSound(SoundEnum.MonsterDeath, AudioGroupEnum.SoundEffects);

                Action b = () =>
                    {
                        // Destroyed last, after the death sound. doomLWF still refers to it, and
                        // Unity's null check treats a destroyed object as null, which keeps the
                        // Prestige check valid.
                        Destroy( doomPrefab );
                    };

                ScheduleFunction( b );
                
                break;

            case States.Prestige:
                if (doomLWF != null)
                {
                    Destroy(doomLWF.gameObject);
                }
                // The mixer solo and the sound start immediately. The unsolo is queued after the
                // Prestige clip and callback, so the solo lasts through the animation.
                AudioController.instance.SoloSpecialMixer();
                AudioController.instance.PlaySound( SoundEnum.soundPrestige, AudioGroupEnum.Special );
                ScheduleAnimation( PlayerAnimations.Prestige );

				ScheduleCallback(CallbackActions.Prestige);

                Action c = () =>
                    {
                        AudioController.instance.UnSoloSpecialFade();
                    };

                ScheduleFunction(c);
                break;
            
            case States.IdleStand:
                // Start clip, then stand clip, the second waiting on the first.
                ScheduleAnimation(PlayerAnimations.IdleWaitStart);
                ScheduleAnimation(PlayerAnimations.IdleWaitStand);
                break;
            case States.IdleStandLoop:
                ScheduleAnimation(PlayerAnimations.IdleWaitLoop);
                break;
                
            case States.IdleRest1:
                ScheduleAnimation(PlayerAnimations.IdleRest1);
                break;
                
            case States.IdleRest2:
                ScheduleAnimation(PlayerAnimations.IdleRest2);
                break;
                
            case States.Idle:
            case States.TestEverything:
            default:
                ScheduleAnimation(PlayerAnimations.Idle);
                break;
        }
    }
    
    /// <summary>
    /// Null and unknown states map to 0, the same value as Idle.
    /// </summary>
    protected override int GetPriorityOfState(string state)
    {
        if (state != null && priorities.ContainsKey(state))
        {
            return priorities[state];
        }
        return 0;
    }

    /// <summary>
    /// Finish callback for queued clips; it answers the step that returned true.
    /// </summary>
    void PlayerAnimationFinishedHandler()
    {
        FinishedWaitingForAction();
    }
    
    /* Shadow Clone */
    void ShadowCloneAnimationStartFinished()
    {
        // Loops on the persistent FX fields, not on the wrappers taken for the start burst, which
        // are left to their own play-once clips.
        shadowCloneSprite.PlayAnimation(PlayerAnimations.ShadowCloneLoop.ToString(), LWFAnimationClipType.Loop);
        fxFrontSprite.PlayAnimation(PlayerAnimations.ShadowCloneLoop.ToString(), LWFAnimationClipType.Loop);
        fxBackSprite.PlayAnimation(PlayerAnimations.ShadowCloneLoop.ToString(), LWFAnimationClipType.Loop);

        if (shadowCloneSwipes != null)
                shadowCloneSwipes.PlayAnimation(PlayerAnimations.ShadowCloneLoop.ToString(), LWFAnimationClipType.Loop);

		if (OnCallbackTriggered != null)
			OnCallbackTriggered(CallbackActions.ShadowCloneBegin);
    }
    
    /// <summary>
    /// Turns recycling back on before returning the swipe wrapper to the pool, so its next user
    /// gets the default.
    /// </summary>
    void ShadowCloneAnimationEndFinished()
    {
        shadowCloneSprite.gameObject.SetActive(false);
        if (shadowCloneSwipes != null)
        {
            shadowCloneSwipes.recycleOnAnimationFinished = true;
            shadowCloneSwipes.Recycle();
            shadowCloneSwipes = null;
        }
    }
    
    /* Ifrit */
    
    void IfritAnimationStartFinished()
    {
    	// Set before the idle loop starts, so golem attacks are accepted from here on.
    	IfritEnabled = true;
        IfritAnimationIdleFinished();
    }
    
    /// <summary>
    /// Plays idle once with itself as the finish callback, which repeats it. An attack replaces the
    /// clip and hands back here when done.
    /// </summary>
    void IfritAnimationIdleFinished()
    {
        if(ifritFront != null)
        {
            ifritFront.sprite.PlayAnimation(PlayerAnimations.IfritIdle.ToString(), LWFAnimationClipType.PlayOnce, 0, null, IfritAnimationIdleFinished);

        }
        
        if(ifritBack != null)
        {
        	ifritBack.sprite.PlayAnimation(PlayerAnimations.IfritIdle.ToString(), LWFAnimationClipType.PlayOnce, 0, null, IfritAnimationIdleFinished);
        }
        
    }
    
    void IfritAnimationEndStarted()
    {
    	IfritEnabled = false;
    }
    
    /// <summary>
    /// Recycles both wrappers and clears the fields, so later golem calls find no Ifrit.
    /// </summary>
    void IfritAnimationEndFinished()
    {
    	if (ifritFront != null)
    	{
			ifritFront.Recycle();
			ifritFront = null;
    	}
    	
    	if (ifritBack != null) 
    	{
    		ifritBack.Recycle();
    		ifritBack = null;
    	}
    }

	/// <summary>
	/// Drops queued steps and queued states together.
	/// </summary>
	public void TutorialClear()
	{
		actionQueue.Clear();
		ClearQueuedStates();
	}
	
	/// <summary>
	/// Writes a slash image for the given equipment into the swipe material's texture. Because
	/// sharedMaterial is used, the change reaches every renderer sharing that material, including
	/// pooled swipes used later.
	/// </summary>
	public void SetSlash(EquipmentID iID)
	{
		RecyclableLWFWrapper a = swipesQueue.GetRecycled();
		a.sprite.PlayAnimation( "Attack01", LWFAnimationClipType.PlayOnce );
		a.sprite.Pause();
		var mt = (a.sprite.GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture as Texture2D);
		var thingToLoad = Resources.Load ("PlayerPNGs/Slash/" + iID, typeof(Texture2D)) as Texture2D;
		// If no image exists under PlayerPNGs/Slash/ plus the id, the texture is left unchanged.
		// The wrapper is recycled either way.
		if( thingToLoad != null )
		{
			// Pixels are copied into the existing texture, and Apply uploads them. The loaded
			// asset is unloaded once copied.
			mt.SetPixels32( thingToLoad.GetPixels32( ) );
			Resources.UnloadAsset( thingToLoad );
			mt.Apply( );
		}
		a.Recycle();
	}
}
