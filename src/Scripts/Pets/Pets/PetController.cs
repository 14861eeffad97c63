/*
 * Turns touches, swipes and pet-button clicks into pet attacks and drives the pet's states: Idle,
 * a tap-mash QTE, and a boss QTE, plus a gold-collect flag kept apart from the state. Event
 * handlers are hooked in Awake, and a timer in Update runs auto attacks. Every state change goes
 * through ChangePetState, which clears all tap counters and burst flags. PetReset resets the pet
 * on the pet object and changes state only in that call's callback, so the order of reset then
 * follow-up is kept. Pet looks are loaded from Resources after end-of-frame waits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PetController : Singleton<PetController>
{
	#region delegates
	public System.Action PetAttackRateChangedDelegate;
	#endregion

	#region member variables
	/// <summary>
	/// Assigned only in ChangePetState; InputReceived uses it to choose how a tap is handled.
	/// </summary>
	PetState currentPetState;

	[Header("Required Pet Fields")]
	public PetObject petObject;
	public TouchableButton petButton;
	public BoxCollider petCollider;
	
	/// <summary>
	/// Set when a gold QTE becomes ready and cleared by the first pet-button tap, which collects
	/// the gold.
	/// </summary>
	bool goldQTEOn;
	
	/// <summary>
	/// currentTapCount counts off-button taps toward a normal attack; currentQTETapCount counts
	/// pet-button taps in a boss QTE and off-button taps in a mash QTE.
	/// </summary>
	int currentTapCount = 0;
	int currentQTETapCount = 0;
	/// <summary>
	/// The ready flags are set once the tap quota is met and the bursting flags while the burst
	/// runs; burst callbacks and ChangePetState clear them.
	/// </summary>
	bool mashQTEburstReady = false;
	bool mashQTEbursting = false;
	bool bossQTEburstReady = false;
	bool bossQTEbursting = false;
	
	/// <summary>
	/// Holds the QTE-complete sound so PetReset or a finisher can stop it; in a boss QTE it is set
	/// to loop.
	/// </summary>
	AudioSource mashFinisherAudioSource;
	
	public ParticleSystem smokePS;
	
	[Header("Tap Requirements")]
	public int bossQTENumTaps = 15;
	public int mashQTENumTaps = 8;
	
	#region AutoAttack
	bool autoAttackActivated = false;
	/// <summary>
	/// Starting at 1, the first auto attack comes about a second after auto attack is switched on.
	/// </summary>
	float attackTimer = 1f;
	#endregion
	#endregion
	
	private void Awake()
	{
		Singleton<PrestigeModel>.instance.prestigeDelegate += PrestigeHandler;
		
		Singleton<QTEController>.instance.OnQTEReady += OnQTEReady;
		Singleton<QTEController>.instance.OnQTEExpired += OnQTEExpired;
		
		Singleton<PetModel>.instance.PetLevelChangedDelegate += PetLevelChanged;
		
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		
		Singleton<TouchController>.instance.SwipeAttackedDelegate += SwipeAttackedHandler;
		
        Singleton<StageLogicController>.instance.LeaveBossDelegate += BossLeftHandler;

		Singleton<TouchController>. instance.touchEvent += delegate(int touchIndex, TouchType touchType, Vector3 position)
		{
			if(touchType == TouchType.Began)
				InputReceived(false);
		};
		
		petButton.OnClick += delegate() 
		{
			InputReceived(true);
		};
		
		Singleton<TutorialModel>.instance.TutorialCompleteDelegate += PetTutorialCompletedDelegate;
		
		// Replaces any Inspector value with the collider on petObject, which must therefore be
		// assigned.
		petCollider = petObject.GetComponent<BoxCollider>();
	}
	
	void OnDestroy()
	{
		Singleton<PrestigeModel>.instance.prestigeDelegate -= PrestigeHandler;
		
		Singleton<QTEController>.instance.OnQTEReady -= OnQTEReady;
		Singleton<QTEController>.instance.OnQTEExpired -= OnQTEExpired;
		
		Singleton<PetModel>.instance.PetLevelChangedDelegate -= PetLevelChanged;
		
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
		
		Singleton<TouchController>.instance.SwipeAttackedDelegate -= SwipeAttackedHandler;
		
		Singleton<TutorialModel>.instance.TutorialCompleteDelegate -= PetTutorialCompletedDelegate;
	}
	
	private void Update()
	{
		if(autoAttackActivated)
		{
		    attackTimer -= Time.deltaTime;
			if(attackTimer <= 0)
			{
				// The timer is set to the cooldown, not added to, so time left over below zero is
				// dropped; a 2 s cooldown gives an attack about every 2 s.
				attackTimer = Singleton<PetModel>.instance.GetPetAttackCooldown();
				PetAutoAttack();
			}
		}
	}

	private void GameLoadedHandler()
	{
		// Auto attack is turned off first; PetLevelChanged below switches it on again if the model
		// allows it.
		autoAttackActivated = false;

        ChangePetState(PetState.Idle);
		LoadPetCustomization(Singleton<PetModel>.instance.currentPet);
			
		// The pet is shown only once the pet tab tutorial is done. This must come before
		// PetLevelChanged, which checks that the pet is active.
		petObject.gameObject.SetActive(Singleton<TutorialModel>.instance.GetTutorialStatus(TutorialID.PetTab) == TutorialStatus.Completed);
		PetLevelChanged(Singleton<PetModel>.instance.currentPet);
		
		Singleton<StatsDisplayScript>.instance.SetPetAttackProgressFiller(currentTapCount);
	}
	
	private IEnumerator LoadPetCustomization()
	{
		yield return new WaitForEndOfFrame();
		LoadPetCustomization(PetID.Default);
	}
	
	private void PetTutorialCompletedDelegate(TutorialID tutID)
	{
		if(tutID == TutorialID.PetTab)
		{
			petObject.gameObject.SetActive(true);
		}
	}
    private void BossLeftHandler(MonsterInfo monsterInfo)
    {
        PetReset();
    }
	
	private void PetLevelChanged(PetID petID)
	{
		// Only switches auto attack on, never off; petID is not used.
		if(Singleton<PetModel>.instance.IsAutoAttackOn() && petObject.gameObject.activeInHierarchy && 
		    petObject != null && 
			!autoAttackActivated)
		{
			autoAttackActivated = true;
		}
	}

	void PetAutoAttack()
	{
		Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(Singleton<PetModel>.instance.currentDamage, DamageType.Pet);
		// Damage always applies; the normal attack animation plays only in Idle.
		if(currentPetState == PetState.Idle)
		{
			petObject.PetNormalAttack();
		}
	}
	
	void SwipeAttackedHandler(Vector3 position)
	{
		Vector3 petButtonPosition = petButton.transform.position;
		// Matching z makes only the x/y distance count; a squared distance under 2 is within about
		// 1.41 units, so a swipe at (1, 1) from the button counts as off-button.
		petButtonPosition.z = position.z;
		if(Vector2.SqrMagnitude(position - petButtonPosition) < 2f)
		{
			InputReceived(true);
		}
		else
		{
			InputReceived(false);
		}
	}
	
	void InputReceived(bool tappedOnPetButton = true)
	{
		// Taps while the pet is moving or hidden are ignored here, but gold collection below is
		// outside this guard.
		if(petObject != null && !petObject.isMoving && petObject.gameObject.activeInHierarchy)
		{
			if(!tappedOnPetButton)
			{
				currentTapCount ++;
			}

			// Runs in every state, so off-button taps build toward a normal attack even during a
			// QTE.
			IdleTapHandler();
			
			switch(currentPetState)
			{
				case PetState.BossQTE:
					petCollider.enabled = true;   
					if(tappedOnPetButton && !petObject.isMoving && !bossQTEbursting)
					{
						currentQTETapCount++;
						BossQTETapHandler();
					}
				break;
				
				case PetState.MashQTE:
					petCollider.enabled = true;   
					
					if(!tappedOnPetButton)
					{
						currentQTETapCount ++;
					}
					// Every tap in the mash QTE pushes back its expiry, keeping it alive while the
					// player keeps tapping.
					Singleton<QTEController>.instance.RefreshExpire(QTEType.PetAttack);
					MashQTETapHandler(tappedOnPetButton);
					
				break;
				
				case PetState.Idle:
				break;
			}
		}
		
		// One pet-button tap collects the gold: current or base monster gold times the PetQTEGold
		// bonus, chosen by the server flag, then the flag is cleared.
		if(tappedOnPetButton && goldQTEOn)
		{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.CollectCoin2, AudioGroupEnum.SoundEffects, 1f);
			Singleton<AudioController>.instance.PlaySound(SoundEnum.PetChirp2, AudioGroupEnum.SoundEffects, 1f);

			if( ServerVarsModel.petMidasUseBaseGold )
			{
				CoinsQueue.DropInGame( Singleton<MonsterModel>.instance.GetMonsterBaseGold() * Singleton<BonusModel>.instance.GetBonus(BonusType.PetQTEGold), 10);
			}
			else
			{
				CoinsQueue.DropInGame( Singleton<MonsterModel>.instance.GetMonsterCurrentGold() * Singleton<BonusModel>.instance.GetBonus(BonusType.PetQTEGold), 10);
			}
			
			petObject.PetGoldCollect();
			
			goldQTEOn = false;
		}
	}
	
	void BossQTETapHandler()
	{
		bossQTENumTaps = Singleton<PetModel>.instance.GetBossQTEAttackCount();
		
		// With a quota of 15, taps 1 to 14 each deal a small hit and move the pet; tap 15 hits,
		// flies the pet to the top of heightBound and arms the burst; tap 16 deals the big hit.
		// Each hit pushes EndBossQTE back to 5 s away. Outside a boss battle the pet is reset
		// instead.
		if(currentQTETapCount <= bossQTENumTaps)
		{
			if(!petObject.isMoving)
			{
				if(!Singleton<StageLogicController>.instance.isBossBattle)
				{
					PetReset();
				}
				else
				{
					CancelInvoke("EndBossQTE");
					Invoke("EndBossQTE", 5f);
					
					Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(Singleton<PetModel>.instance.GetBossQTEAttackSmallAttack(), DamageType.Pet );
					Singleton<MonsterController>.instance.StartDamagedAnimation();
					
					if(currentQTETapCount >= bossQTENumTaps)
					{
	                    petObject.PetBossQTEMove(new Vector2(0,petObject.heightBound.y), 0.15f, false);
						bossQTEburstReady = true;
					}
					else
					{
						petObject.PetBossQTEMove();
					}
				}
			}
		}
		else
		{
			if(!bossQTEbursting)
			{
				if(bossQTEburstReady)
				{
					if(!Singleton<StageLogicController>.instance.isBossBattle)
					{
						PetReset();
					}
					else
					{
						Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(Singleton<PetModel>.instance.GetBossQTEAttackBigAttack(), DamageType.Pet );
						Singleton<MonsterController>.instance.StartDamagedAnimation();
						Singleton<AudioController>.instance.PlaySound(SoundEnum.PetQTEMashFinisher, AudioGroupEnum.SoundEffects, 1f);
						
						bossQTEbursting = true;
						
						// The burst callback returns to Idle, but EndBossQTE, set again below,
						// still resets the pet 5 s later.
						petObject.PetBossQTEBurst(() => {
														ChangePetState(PetState.Idle);
														bossQTEbursting = false;
														bossQTEburstReady = false;
													});
						CancelInvoke("EndBossQTE");
						Invoke("EndBossQTE", 5f);
						
						currentQTETapCount = 0;
						
						if(mashFinisherAudioSource != null)
						{
							mashFinisherAudioSource.Stop();
							mashFinisherAudioSource = null;
						}
					}
				}
			}
		}
	}
	
	void MashQTETapHandler(bool tappedOnPetButton)
	{		
		// The mashQTENumTaps != 0 check keeps the charge fraction from dividing by zero; 4 of 8
		// taps gives 0.5.
		if(currentQTETapCount < mashQTENumTaps && mashQTENumTaps != 0 && !petObject.isMoving)
		{
			// With a quota of 8, 8/3 is 2 and 16/3 is 5 in integer math, so the sound plays on
			// taps 1, 3 and 6.
			if(currentQTETapCount == 1 || currentQTETapCount-1 == mashQTENumTaps/3 || currentQTETapCount-1 == 2*mashQTENumTaps/3)
			{
				Singleton<AudioController>.instance.PlaySound(SoundEnum.ElectricStart, AudioGroupEnum.SoundEffects, 1f);
			}
			
			petObject.PetQTECharge((float)currentQTETapCount / (float)mashQTENumTaps);
		}
		else if(currentQTETapCount >= mashQTENumTaps && !mashQTEburstReady)
		{
			mashQTEburstReady = true;
			petObject.PetQTEChargeComplete();
			petObject.PetQTECharge(1.01f);
			mashFinisherAudioSource = Singleton<AudioController>.instance.PlaySound(SoundEnum.PetTapQTEComplete, AudioGroupEnum.SoundEffects, 1f);
			Singleton<AudioController>.instance.PlaySound(SoundEnum.PetFlyUpQTE, AudioGroupEnum.SoundEffects, 1f);
		}
		else if(mashQTEburstReady && tappedOnPetButton && !petObject.isMoving)
		{
			Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(Singleton<PetModel>.instance.GetQTEBigAttack(), DamageType.Pet );
			Singleton<MonsterController>.instance.StartDamagedAnimation();
			
			if(mashFinisherAudioSource != null)
			{
				mashFinisherAudioSource.Stop();
				mashFinisherAudioSource = null;
			}
			Singleton<AudioController>.instance.PlaySound(SoundEnum.PetQTEMashFinisher, AudioGroupEnum.SoundEffects, 1f);
			
			if (!mashQTEbursting)
			{
				mashQTEbursting = true;
				petObject.PetQTEBurst(() => {
												ChangePetState(PetState.Idle);
												mashQTEbursting = false;
												mashQTEburstReady = false;
											});
			}
		}
		
	}
	
	void IdleTapHandler()
	{   
		if(!petObject.gameObject.activeInHierarchy){ return; }
		// With 3 of 10 taps the filler shows 0.3; a pet-button tap leaves the count unchanged but
		// still refreshes the filler.
		Singleton<StatsDisplayScript>.instance.SetPetAttackProgressFiller((float)currentTapCount / Singleton<PetModel>.instance.GetTapCountToAttack());
		if (currentTapCount >= Singleton<PetModel>.instance.GetTapCountToAttack()) 
		{					
			currentTapCount = 0;
			
			Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(Singleton<PetModel>.instance.GetNormalAttack(), DamageType.Pet );
	
			// The damage applies in any state; the animation and filler reset happen only in Idle.
			if(currentPetState == PetState.Idle)
			{
				petObject.PetNormalAttack();
				Singleton<StatsDisplayScript>.instance.SetPetAttackProgressFiller(0);
				Singleton<StatsDisplayScript>.instance.CompletePetAttackAnimation();
			}
		}
	}
	
	public void BossStarted()
	{
		if(currentPetState == PetState.MashQTE)
		{
			PetReset();
		}
		
		if(Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.BossDmgQTE) > 0 &&
		   Singleton<StageLogicController>.instance.isBossBattle)
		{
			// Two boss QTEs are set: 5 s after the start and 5 s before the timer ends; with a 30
			// s duration, at 5 s and 25 s.
			Invoke("StartBossQTE", 5f);
			Invoke("StartBossQTE", Singleton<BossTimerScript>.instance.duration - 5f);
		}
	}
	
	void StartBossQTE()
	{
		// Returns before EndBossQTE is scheduled, so a running boss QTE keeps its own timer.
		if(currentPetState == PetState.BossQTE)
			return;
		
		if(Singleton<StageLogicController>.instance.isBossBattle)
		{
			if(currentPetState == PetState.Idle || currentPetState == PetState.MashQTE)
			{
				if(currentPetState == PetState.MashQTE)
				{
					// A mash QTE is reset first, and the move to the boss QTE runs only once that
					// reset completes.
					PetReset(() => {
									petObject.PetBossQTEMove();
						            ChangePetState(PetState.BossQTE);  
								});
				}
				else
				{
					petObject.PetBossQTEMove();
					ChangePetState(PetState.BossQTE);     
				}
			}    
		}
		
		// Set whether or not the boss QTE started, so a reset follows 5 s later in either case.
		Invoke("EndBossQTE", 5f);
	}
	
	public void EndBossQTE()
	{
		// Clears any pending call, so calling this directly does not leave a second reset
		// scheduled.
		CancelInvoke("EndBossQTE");
		
		
		PetReset();
	}
	
	void OnQTEReady(QTEType type)
	{
		// Locked QTE types and a missing or hidden pet are ignored.
		if(!Singleton<QTEModel>.instance.IsQTEUnlocked(type) ||
		    petObject == null || !petObject.gameObject.activeInHierarchy)
			return;
		
		switch(type)
		{
			case QTEType.PetAttack:
				// A mash QTE starts only outside a boss battle and only from Idle.
				if(!Singleton<StageLogicController>.instance.isBossBattle)
				{
					if(currentPetState == PetState.Idle)
					{
						ChangePetState(PetState.MashQTE);
					}
				}  
			break;
				
			case QTEType.PetGold:
				if(!goldQTEOn)
				{
					goldQTEOn = true;
					petCollider.enabled = true;
					petObject.PetGoldActivate();
				}  
			break;
			
			case QTEType.PetBoss:
			break;
		}
	}
	
	void OnQTEExpired(QTEType type)
	{
		// A boss QTE is dropped once the boss battle is over, whatever type expired.
		if(currentPetState == PetState.BossQTE && !Singleton<StageLogicController>.instance.isBossBattle)
		{
			PetReset();
		}
		
		switch(type)
		{
			case QTEType.PetAttack:
				if(currentPetState == PetState.MashQTE)
				{            
					PetReset();
				}
			break;
			
			case QTEType.PetBoss:
			break;
		}
	}
	
	private void PrestigeHandler()
	{
		if(petObject != null && petObject.gameObject.activeInHierarchy)
		{
			PetReset();
		}
	}
	
	void ChangePetState(PetState petState)
	{
		currentPetState = petState;
		
		
		// Entering a boss QTE starts a looping QTE-complete sound unless one is already held.
		if(petState == PetState.BossQTE && mashFinisherAudioSource == null)
		{
			mashFinisherAudioSource = Singleton<AudioController>.instance.PlaySound(SoundEnum.PetTapQTEComplete, AudioGroupEnum.SoundEffects, 1f);
			mashFinisherAudioSource.loop = true;
		}
		
		if(petObject != null && petObject.gameObject.activeInHierarchy)
		{
			petObject.PetInitState(currentPetState);	
		}
		
		// Every state change clears all counters and burst flags, including normal-attack
		// progress.
		currentTapCount = 0;
		currentQTETapCount = 0;
		mashQTEbursting = false;
		mashQTEburstReady = false;
		bossQTEbursting = false;
		bossQTEburstReady = false;
	}
	
	void PetReset(System.Action callback = null)
	{
		// The sound stops at once, but the state changes only when the pet's own reset calls back.
		// If the pet is missing or hidden, neither the state change nor callback runs.
		if(mashFinisherAudioSource != null)
		{
			mashFinisherAudioSource.Stop();
			mashFinisherAudioSource = null;
		}
		if(petObject != null && petObject.gameObject.activeInHierarchy)
		{
			petObject.PetReset(() => {
				                         ChangePetState(PetState.Idle);
										   if(callback != null)
											callback();
									});	      
		}
	}
	
	public void SetPet(PetID petID)
	{
		LoadPetCustomization(petID);
		Singleton<PetModel>.instance.SetCurrentPet(petID);
	}
	
	//! LoadPetCustomization loads a pet based on PetID. Does not save anything
	public void LoadPetCustomization(PetID petID)
	{	
		StartCoroutine( LoadCustomization(petID) );
	}
	
	System.Collections.IEnumerator LoadCustomization(PetID petID)
	{
		yield return new WaitForEndOfFrame();
		// Nothing loads while the pet is hidden; a missing prefab or PetCustomizationPrefab
		// component is skipped without error.
		if(petObject != null && petObject.gameObject.activeInHierarchy)
		{
			yield return new WaitForEndOfFrame();
			// The prefab is looked up by the PetID name under Prefabs/PetPrefabs/Pets.
			GameObject petPrefab = (GameObject)Resources.Load("Prefabs/PetPrefabs/Pets/" + petID.ToString());
			if(petPrefab != null)
			{
				PetCustomizationPrefab petCustomization = petPrefab.GetComponent<PetCustomizationPrefab>();
				if(petCustomization != null)
				{
					//! smokePS is the smoke when pet swaps
					smokePS.Play();
					petObject.PetInit(petCustomization);
				}
			}
		}
	}
	
	public void RefreshAttackTimer()
	{
        float newPetAttackTime = Singleton<PetModel>.instance.GetPetAttackCooldown();
		// Only shortens the wait: with 3 s left and a new 2 s cooldown it becomes 2; with 1 s left
		// it stays 1.
		if(attackTimer > newPetAttackTime)
		{
			attackTimer = newPetAttackTime;
		}
	}	
}
