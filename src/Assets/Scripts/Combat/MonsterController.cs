/*
 * Spawns, animates and removes the on-screen monsters for combat. Each monster type is
 * instantiated once per spawn slot into five pooled dictionaries, and SpawnMonster activates one
 * pooled copy per slot and places it. The monster list changes only when the stage's background
 * theme changes. Spawned sprites go to MonsterModel, which this controller then reads back for
 * idle, hit and death animations. Update staggers hit animations across the group. The controller
 * also runs the boss title banner, floating damage numbers and the Hand of Midas pot.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Reached through Singleton&lt;MonsterController&gt;.instance, which TestButtons also uses to call
/// back into itself.
/// </summary>
public class MonsterController : Singleton<MonsterController> {

	#region Public Variables

	[Header("Main Monster Controller Variables")]
	public LWFSprite monsterExplosionAnim;
	public GameObject monsterContainer;
	public GameObject explosionContainer;
	/// <summary>
	/// Stagger step in seconds: hit and idle animations of the side monsters start one or two steps
	/// after the main one.
	/// </summary>
	public float delayIncre = 0.1f;
	
	[Header("Midas Pot")]
	public List<LWFSprite> midasPotList = new List<LWFSprite>();
	
	[Header("Boss Text Animations")]
	public GameObject bossTextContainer;
	
	public tk2dTextMesh topText;
	public tk2dTextMesh botText;
	public tk2dSprite topBar;
	public tk2dSprite botBar;
	
	[Header("Test Buttons")]
	public GameObject testbuttons;
	public tk2dUIItem idUpButton;
	public tk2dUIItem idDownButton;
	public tk2dUIItem idRightButton;
	public tk2dUIItem idLeftButton;
	
	#endregion
	
	#region Private Variables
	// This is there we store our monster full of goodness and sugar! :D
	private List<Dictionary<MonsterType, GameObject>> loadedMonsterDictList = new List<Dictionary<MonsterType, GameObject>>();
	/// <summary>
	/// Snapshot of the current sprites taken by StartDamagedAnimation and read by Update for the
	/// delayed hit waves.
	/// </summary>
	private List<LWFSprite> monLWFs = new List<LWFSprite>();

	/// <summary>
	/// Monsters available at the current theme, already trimmed to the cycle's diversity by
	/// LoadMonsterByStageLevel.
	/// </summary>
	private List<Tuple<MonsterType, int>> currentMonsterList;

	/// <summary>
	/// Boss type and id for the last level passed to LoadMonsterByStageLevel; SpawnBoss reads it
	/// right after that call.
	/// </summary>
	private Tuple<MonsterType, int> stageBossInfo;

	private float currentMonsterScale = 1f;
	private float currentExplosionScale = 1f;
	/// <summary>
	/// Seconds since the last hit; Update compares it against one and two delayIncre steps.
	/// </summary>
	private float damagedTimer = 0f;
	private bool isPlayingDamaged = false;
	/// <summary>
	/// True once the second hit wave has fired, so Update does not replay it every frame.
	/// </summary>
	private bool secondLevelPlayed = false;

	/// <summary>
	/// Cleared for 7 to 10 seconds after any monster noise plays, so spawns and hits cannot stack
	/// noises.
	/// </summary>
	private bool playDamagedSound = true;
	private SoundEnum[] damagedSounds = new SoundEnum[] {
		SoundEnum.MonsterNoise1, 
		SoundEnum.MonsterNoise2, 
		SoundEnum.MonsterNoise3, 
		SoundEnum.MonsterNoise4, 
		SoundEnum.MonsterNoise5
	};

	/// <summary>
	/// Forces the first LoadMonsterByStageLevel call to load even if its theme matches that of
	/// previousStageLevel.
	/// </summary>
	private bool isFirstLoad = true;
	private int previousStageLevel = -1;

	/// <summary>
	/// Pots are used in rotation: each one is dequeued for use and enqueued again at the back.
	/// </summary>
	private Queue<LWFSprite> midasPotQueue = new Queue<LWFSprite>();
	/// <summary>
	/// Handles of running WhiteAndFade coroutines, kept so ClearDeathAnimationCallback can stop
	/// them.
	/// </summary>
	private List<Coroutine> deathFadeCoroutines = new List<Coroutine>();
	public LWFSprite currentMidasPot;

	#endregion

	/// <summary>
	/// Enum index and animation id browsed by TestButtons.
	/// </summary>
	private int monsterIndex = 0;
	private int monsterID = 1;

	/// <summary>
	/// Player position saved before the tutorial death moves the player sprite away, restored by
	/// RestorePlayerState.
	/// </summary>
	private Vector3 originalPlayerPosition;

	public float enterAnimSpeed = 0.5f;
	public float exit1AnimSpeed = 3f;
	public float exit2AnimSpeed = 0.5f;

	#region Active Skill tints;
	Color ShadowCloneTint = new Color(0.7f, 0.7f, 0.7f, 1f);
	Color GolemCloneTint = new Color(1f, 0.2f, 0.2f, 1f);
	Color HeavenlyStrikeTint = new Color(1f, 1f, 1f, 1f);
	#endregion
	/// <summary>
	/// Initialises all Monster parameters needed
	/// </summary>
	void Awake() 
	{
		// Five dictionaries give five slots, one per monster that can share the screen;
		// SpawnMonster(int, MonsterClass) never asks for more than five.
		for(int i = 0;i < 5;i++) {
			loadedMonsterDictList.Add(new Dictionary<MonsterType, GameObject>(GHComparers.MonsterTypeComparer));
		}

		// Centres the container horizontally and sets its depth to 3, keeping its height.
		monsterContainer.transform.localPosition = new Vector3(0, monsterContainer.transform.localPosition.y, 3);

		Singleton<BackgroundModel>.instance.AdjustToGround(monsterContainer);
		Singleton<BackgroundModel>.instance.AdjustToGround(explosionContainer);

		// When a prestige happens, any death fades still running are stopped so their callbacks do
		// not fire.
		Singleton<PrestigeModel>.instance.prestigeDelegate += delegate {
			ClearDeathAnimationCallback();
		};

		for (int i = 0; i < midasPotList.Count; i++) {
			midasPotQueue.Enqueue(midasPotList[i]);
		}
	}

	public void ToggleTestButtons()
	{
	}

	/// <summary>
	/// Test hook: 0 and 1 step through monster types, 2 and 3 step the id within 1..6. Any other
	/// dir checks the C, V and B keys to trigger death, hit and idle. Always returns null.
	/// </summary>
	System.Action TestButtons(int dir)
	{
		if(dir == 0) 	// Increase by one
		{
			// Pre-increments, then wraps by the enum's name count, so the last type goes back to
			// index 0.
			monsterIndex = (++monsterIndex % System.Enum.GetNames( typeof( MonsterType ) ).Length);
			monsterID = 1;
			MonsterController.instance.TEST_SpawnMonster((MonsterType)monsterIndex, monsterID);
		}
		else if(dir == 1) 	// Decrease by One
		{
			// Abs keeps the index non-negative: from 0 it becomes 1 rather than wrapping to the
			// end.
			monsterIndex = Mathf.Abs(monsterIndex - 1);
			monsterID = 1;
			MonsterController.instance.TEST_SpawnMonster((MonsterType)monsterIndex, monsterID);
		}
		else if(dir == 2) 	// Decrease by One
		{
			monsterID = Mathf.Clamp(monsterID - 1, 1, 6);
			MonsterController.instance.TEST_SpawnMonster((MonsterType)monsterIndex, monsterID);
		}
		else if(dir == 3) 	// Increase by One
		{
			monsterID = Mathf.Clamp(monsterID + 1, 1, 6);
			MonsterController.instance.TEST_SpawnMonster((MonsterType)monsterIndex, monsterID);
		}
		else if(Input.GetKeyDown(KeyCode.C))
		{
			MonsterController.instance.PlayDeathAnimation();
		}
		else if(Input.GetKeyDown(KeyCode.V))
		{
			MonsterController.instance.StartDamagedAnimation();
		}
		else if(Input.GetKeyDown(KeyCode.B))
		{
			MonsterController.instance.StartIdleAnimation();
		}

		return null;
	}

	/// <summary>
	/// Shows monsterCount pooled copies of one type, one per slot, and hands their sprites to
	/// MonsterModel to form the new monster. Loads the type first if slot 0 lacks it, and hides all
	/// current monsters before showing the new ones.
	/// </summary>
	private MonsterInfo SpawnMonster(MonsterType monsterType, int id, MonsterClass monsterClass, 
									 int monsterCount = 1, float overrideScale = 1f)
	{
		//Load the monster
		if(!loadedMonsterDictList[0].ContainsKey(monsterType))
		{
			LoadMonster(monsterType);
		}

		RemoveMonsters();

		// Any spawn that is not a boss stops a boss banner still on screen.
		if(monsterClass != MonsterClass.Boss) {
			LeanTween.cancel(topBar.gameObject);
			LeanTween.cancel(botBar.gameObject);
			StopCoroutine("BossTextAnim");
			bossTextContainer.gameObject.SetActive(false);
		}

		List<LWFSprite> monsterLWFs = new List<LWFSprite>();

		for(int i = 0;i < monsterCount;i++) {
			// Slot i holds the i-th copy of this type, so the same copy is reused each time a type
			// spawns in that slot.
			GameObject monStore = loadedMonsterDictList[i][monsterType];
			monStore.SetActive(true);
			
			LWFSprite monLWF = monStore.GetComponentInChildren<LWFSprite>();

			if(monLWF != null)
			{
				monsterLWFs.Add(monLWF);
			}
			else 
			{
				Debug.LogError(monStore + " does not have a LWFSprite, double check the prefab");
			}
			
			// The slot index doubles as the screen position. Side positions are offset left or
			// right, each at its own small negative z, and the right-hand ones are turned 180
			// degrees about the up axis.
			MonsterPosition position = (MonsterPosition)i;
			Vector3 offset = Vector3.zero;

			switch(position) {
				case MonsterPosition.LeftFar:
					offset = Vector3.left * 2f + Vector3.forward * -0.1f;
					break;
				case MonsterPosition.Left:
					offset = Vector3.left * 0.75f + Vector3.forward * -0.2f;
					break;
				case MonsterPosition.RightFar:
					offset = Vector3.right * 2f + Vector3.forward * -0.3f;
					monStore.transform.rotation = Quaternion.Euler(transform.up * 180f);
					break;
				case MonsterPosition.Right:
					offset = Vector3.right * 0.75f + Vector3.forward * -0.2f;
					monStore.transform.Rotate(transform.up * 180f);
					break;
			}
			
			// An overrideScale of exactly 1 means no override: the cycle's scale times the
			// aspect-dependent factor is used instead. The explosion scale is stored before side
			// monsters are halved, so the explosion matches the main monster; for example, a final
			// scale of 1.2 gives side monsters 0.6 and an explosion at 1.2.
			float finalScale = overrideScale == 1f ? currentMonsterScale * GHTool.ConvertBaseOnAspect(1f, ServerVarsModel.monsterScaleFactorIPad) : overrideScale;
			currentExplosionScale = finalScale;

			if (position != MonsterPosition.Main) {
				finalScale *= 0.5f;
			}

			// Keeps the prefab's own height and replaces x and z with the position offset.
			monStore.transform.localPosition = Vector3.up * monStore.transform.localPosition.y + offset;
			PlayEnterAnimation(monStore, finalScale);
		}

		MonsterInfo monInfo = Singleton<MonsterModel>.instance.NewMonster(monsterType, id, monsterCount, monsterLWFs, monsterClass);

		StartIdleAnimation();

		return monInfo;
	}

	/// <summary>
	/// Spawns one normal, chest or mana monster for a stage level. Normal and chest spawns have a
	/// chance, from BonusModel, to become a group of 2 to 5, since Random.Range with ints excludes
	/// 6. The stage list is loaded before picking, and a random entry is used only for Normal;
	/// Chesterson and ManaMonster use fixed types with id 1. Returns null and logs if nothing
	/// spawned.
	/// </summary>
	public MonsterInfo SpawnMonster(int stageLevel, MonsterClass monsterClass)
	{
		MonsterInfo monInfo = null;
		
		// Plays a monster noise on spawn only after the game has loaded and only when no noise
		// cooldown is running.
		if ((GameController.isGameLoaded) && (playDamagedSound)) {
			Singleton<AudioController>.instance.PlayRandomSound(damagedSounds, AudioGroupEnum.Helpers, 1f);
			StartCoroutine("PlayDamagedSoundCooldown");
		}
		
		int spawnCount = 1;
		if ((monsterClass == MonsterClass.Normal) || 
			(monsterClass == MonsterClass.Chesterson)) {
			if (UnityEngine.Random.value < Singleton<BonusModel>.instance.GetMultiMonsterChance()) {
				spawnCount = UnityEngine.Random.Range(2, 6);
			}
		}
		
		if(spawnCount > loadedMonsterDictList.Count) {
			Debug.LogError("Cannont summon more than: " + loadedMonsterDictList.Count);
			return null;
		}

		LoadMonsterByStageLevel(stageLevel);

		if(currentMonsterList.Count > 0) {
			int randomIndex = UnityEngine.Random.Range(0, currentMonsterList.Count);
			Tuple<MonsterType, int> randomMonster = currentMonsterList[randomIndex];
			
			if (monsterClass == MonsterClass.Normal) {
				monInfo = SpawnMonster(randomMonster.first, randomMonster.second, monsterClass, spawnCount);
			} else if (monsterClass == MonsterClass.Chesterson) {
				monInfo = SpawnMonster(MonsterType.Chest, 1, monsterClass, spawnCount);
			} else if (monsterClass == MonsterClass.ManaMonster) {
				monInfo = SpawnMonster(MonsterType.ManaMonster, 1, monsterClass, spawnCount);
			}
		} else {
			Debug.LogError ("Could not spawn any monster");
		}

		if(monInfo == null) {
			Debug.LogError(string.Format("Failed to spawn monster by level, StageLevel: {0}, Chesterson: {1}, spawnCount: {2}", stageLevel, (monsterClass == MonsterClass.Chesterson), spawnCount));
		}
		
		return monInfo;
	}
	
	/// <summary>
	/// The banner shows the mini-boss layout when this level and the next share a background theme,
	/// and the full boss layout when the theme changes after this level.
	/// </summary>
	public MonsterInfo SpawnBoss(int stageLevel)
	{
		PlayBossTextEnterAnimation(Singleton<BackgroundModel>.instance.GetBackgroundThemeByLevel(stageLevel, CharacterType.SwordMaster, false).Equals(Singleton<BackgroundModel>.instance.GetBackgroundThemeByLevel(stageLevel + 1, CharacterType.SwordMaster, false)));
		LoadMonsterByStageLevel(stageLevel);
		
		// Passes both boss scale factors, each multiplied by the cycle scale, to
		// GHTool.ConvertBaseOnAspect to pick the final scale.
		return SpawnMonster(stageBossInfo.first, stageBossInfo.second, MonsterClass.Boss, 1, 
			GHTool.ConvertBaseOnAspect(currentMonsterScale * ServerVarsModel.monsterBossScaleFactor, currentMonsterScale * ServerVarsModel.monsterBossScaleFactorIpad));
	}

	/// <summary>
	/// Returns null at once: the tutorial monster only spawns, at a fixed scale of 0.185, when the
	/// pet intro panel reports completion.
	/// </summary>
	public MonsterInfo SpawnTutorialBoss()
	{
		LoadMonster(MonsterType.Tutorial);
		GameObject petIntroPrefab = Instantiate(Resources.Load("Prefabs/PetIntroPanel")) as GameObject;
		petIntroPrefab.GetComponent<PetIntroPanelScript>().SetPanelCompleteDelegate(delegate {
			MonsterInfo monsterInfo = SpawnMonster(MonsterType.Tutorial, 1, MonsterClass.Tutorial, 1, 0.185f);
		});

		return null;
	}

	public MonsterInfo SpawnDungeonBoss (int stageLevel)
	{
		LoadMonster(MonsterType.Cactus);
		return SpawnMonster(MonsterType.Buggy, 1, MonsterClass.DungeonBoss, 1, 1.55f);
	}
	
	/// <summary>
	/// ClearMonsters destroys all pooled copies, so the SpawnMonster call reloads the chosen type
	/// from scratch.
	/// </summary>
	public void TEST_SpawnMonster(MonsterType monsterType, int id)
	{
		ClearMonsters();
		RemoveMonsters();
		SpawnMonster(monsterType, id, MonsterClass.Normal, 1, 1.55f);
	}

	private void RemoveMonster(MonsterPosition monsterPosition = MonsterPosition.Main)
	{

	}

	/// <summary>
	/// Only deactivates; the pooled instances and their dictionary entries stay for reuse.
	/// </summary>
	private void RemoveMonsters()
	{ 
		foreach(Transform child in monsterContainer.transform) {
			child.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Runs the delayed hit waves started by StartDamagedAnimation while the monster is still
	/// alive. With delayIncre 0.1, sprites 1 and 2 react after 0.1 s and sprites 3 and up after 0.2
	/// s, which also ends the sequence and resets the flags.
	/// </summary>
	private void Update()
	{
		if(isPlayingDamaged && Singleton<MonsterModel>.instance.GetMonsterCurrentHP() > 0) {
			damagedTimer += Time.deltaTime;
			if(damagedTimer > delayIncre * 2) {
				for(int i = 3; i < monLWFs.Count; i++) {
					PlayDamagedAnimation(monLWFs[i]);
				}
				isPlayingDamaged = false;
				damagedTimer = 0;
				secondLevelPlayed = false;
			}
			else if(damagedTimer > delayIncre && secondLevelPlayed == false) {
				// The clamp returns the count, or 3 when there are more than 3 sprites, so this
				// wave covers indices 1 and 2 at most.
				for(int i = 1; i < Mathf.Clamp(monLWFs.Count, monLWFs.Count, 3); i++) {
					PlayDamagedAnimation(monLWFs[i]);
				}
				secondLevelPlayed = true;
			}
		}
	}

	/// <summary>
	/// Rebuilds the monster pool only on the first call or when the background theme of _stageLevel
	/// differs from that of the last loaded level. The boss info is refreshed on every call.
	/// </summary>
	private void LoadMonsterByStageLevel(int _stageLevel)
	{
		if(Singleton<BackgroundModel>.instance.GetBackgroundThemeByLevel(previousStageLevel, CharacterType.SwordMaster, false).Equals(Singleton<BackgroundModel>.instance.GetBackgroundThemeByLevel(_stageLevel, CharacterType.SwordMaster, false)) == false || isFirstLoad) {
			isFirstLoad = false;
			// Destroys every pooled instance before loading the new theme's monsters.
			ClearMonsters();

			currentMonsterList = new List<Tuple<MonsterType, int>>
				(Singleton<BackgroundModel>.instance.GetMonsterListByLevel(_stageLevel, CharacterType.SwordMaster));
			
			// Takes diversity consecutive entries starting at the cycle index, wrapping around the
			// theme list. For example, with 4 monsters, start 3 and diversity 2, it picks entries
			// 3 and 0.
			int monsterDiversity = GetMonsterDiversity(_stageLevel);
			int cycleStartIndex = Singleton<BackgroundModel>.instance.GetCycleIndex(_stageLevel);
			int cycleEndIndex = cycleStartIndex + monsterDiversity;
			List<Tuple<MonsterType, int>> diverseList = new List<Tuple<MonsterType, int>>();
			for(int i = cycleStartIndex;i < cycleEndIndex;i++) {
				diverseList.Add(currentMonsterList[i % currentMonsterList.Count]);
			}
			
			currentMonsterList = diverseList;

			currentMonsterScale = GetMonsterScaling(_stageLevel);

			for(int i = 0;i < currentMonsterList.Count;i++) {
				LoadMonster(currentMonsterList[i].first);
			}

			previousStageLevel = _stageLevel;

			//Preloading the nextBoss.
			for(int preload = 0;preload < 5;preload++)
			{
				// Preloads the bosses for this level and the next four. The loop leaves
				// stageBossInfo pointing at the fifth level, which the assignment after the block
				// overwrites.
				stageBossInfo = Singleton<BackgroundModel>.instance.GetBossByLevel(_stageLevel + preload, CharacterType.SwordMaster);
				LoadMonster(stageBossInfo.first);
			}


		}

		//Get Boss should not be affected by the necessity of LoadingMonsters()
		stageBossInfo = Singleton<BackgroundModel>.instance.GetBossByLevel(_stageLevel, CharacterType.SwordMaster);
	}

	/// <summary>
	/// Instantiates one hidden copy of the type per slot under monsterContainer. Slot 0 having the
	/// key is taken as proof that every slot has it. If the prefab resource is missing, an error is
	/// logged and no slot gets the key.
	/// </summary>
	private void LoadMonster(MonsterType monsterType)
	{
		if(loadedMonsterDictList[0].ContainsKey(monsterType) == false) {
			for(int i = 0;i < loadedMonsterDictList.Count;i++) {
				GameObject monsterPrefab = 
					Resources.Load<GameObject>("Prefabs/MonsterPrefabs/" + monsterType.ToString() + "MonsterPrefab");
				
				if(monsterPrefab != null){
					GameObject monsterObject = Instantiate(monsterPrefab);
					
					loadedMonsterDictList[i].Add(monsterType, monsterObject);
					
					monsterObject.transform.SetParent(monsterContainer.transform);
					
					monsterObject.transform.localPosition = new Vector3(0, 0, 0);
					monsterObject.SetActive(false);
				}
				else {
					Debug.LogError("Could not find: " + monsterType.ToString());
				}
			}
		}
	}

	private int GetMonsterDiversity(int _stageLevel)
	{
		return Singleton<BackgroundModel>.instance.GetBackgroundCycleInfoByLevel(_stageLevel).numberOfMonsters;
	}

	private float GetMonsterScaling(int _stageLevel)
	{
		return Singleton<BackgroundModel>.instance.GetBackgroundCycleInfoByLevel(_stageLevel).monsterScale;
	}

	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, but the dictionaries are cleared now,
	/// so a later LoadMonster creates fresh copies.
	/// </summary>
	private void ClearMonsters()
	{
		foreach(Transform children in monsterContainer.transform) {
			Destroy(children.gameObject);
		}

		for(int i = 0;i < loadedMonsterDictList.Count;i++) {
			loadedMonsterDictList[i].Clear();
		}
	}
	#region Monster Animations

	/// <summary>
	/// The tutorial monster gets its own scripted ending. Otherwise every sprite stops on its Hit
	/// clip and starts a white fade. The callback goes only to the first sprite's fade, so it runs
	/// once however many monsters are in the group.
	/// </summary>
	public void PlayDeathAnimation(Action callback = null)
	{
		if(Singleton<MonsterModel>.instance.GetCurrentMonsterClass() == MonsterClass.Tutorial)
		{
			StartCoroutine("PlayTutorialDeathAnim", callback);
		}
		else
		{
			List<LWFSprite> monLWFs = Singleton<MonsterModel>.instance.GetMonsterLWFSprite();
			
			for(int i = 0;i < monLWFs.Count;i++) {
				int j = i;
				
				// Clip names add the monster id to a base name, for example Hit3 for id 3; the
				// same pattern is used for the Idle clips.
				string deathString = "Hit" + Singleton<MonsterModel>.instance.GetMonsterID();
				
				LWFSprite monsterLWF = monLWFs[i];
				monsterLWF.PlayAnimation(deathString, LWFAnimationClipType.Stop);
				
				monsterLWF.QueueAnimation(deathString, LWFAnimationClipType.Stop);
				
				monsterLWF.QueueAnimation(deathString, LWFAnimationClipType.Stop);
				
				monLWFs[j].UseCombinedMeshRenderer();
				
				// Handles are kept so a prestige can stop these fades through
				// ClearDeathAnimationCallback.
				deathFadeCoroutines.Add(StartCoroutine(WhiteAndFade(monLWFs[j].gameObject, ((i == 0) ? callback : null))));
			}
		}
	}

	/// <summary>
	/// Waits a frame, forces the player into the heavenly_strike state and disables attacks. After
	/// 1.75 s it hides the player and pet and plays the monster's PetIntro clip. That clip's first
	/// delegate hides the HelpDialogue child, and the second restores the player before invoking
	/// the callback.
	/// </summary>
	private IEnumerator PlayTutorialDeathAnim(Action callback = null)
	{
		yield return new WaitForEndOfFrame();

		if(Singleton<PlayerController>.instance.stateHandler.CurrentState != "heavenly_strike") {
			Singleton<PlayerController>.instance.stateHandler.TutorialClear();
			Singleton<PlayerController>.instance.stateHandler.DoState("heavenly_strike", true);
			Singleton<PlayerController>.instance.SetCanAttack(false);
		}

		yield return new WaitForSeconds(1.75f);

		List<LWFSprite> currentMonsterLWFs = Singleton<MonsterModel>.instance.GetMonsterLWFSprite();
		originalPlayerPosition = Singleton<PlayerController>.instance.playerSprite.transform.position;
		// Parks the player sprite far to the right rather than disabling it; RestorePlayerState
		// puts it back at the saved position.
		Singleton<PlayerController>.instance.playerSprite.transform.position = Vector3.right * 1000f;
		Singleton<PlayerController>.instance.burstSkillPS1.SetActive(true);
		Singleton<PetController>.instance.petObject.gameObject.SetActive(false);
		
		currentMonsterLWFs[0].PlayAnimation("PetIntro", LWFAnimationClipType.PlayOnce, 0,
			delegate {
			Singleton<MonsterModel>.instance.GetMonsterLWFSprite()[0].transform.parent.FindChild("HelpDialogue").gameObject.SetActive(false);
		}, delegate() {
			RestorePlayerState();
			if (callback != null) callback();
		});

		monsterExplosionAnim.PlayAnimation("Explosion" + UnityEngine.Random.Range(1,5)
			, LWFAnimationClipType.PlayOnce, 0);
	}

	private void RestorePlayerState()
	{
		Singleton<PetController>.instance.petObject.gameObject.SetActive(true);
		Singleton<PetController>.instance.SetPet(Singleton<PetModel>.instance.currentPet);
		Singleton<PlayerController>.instance.burstSkillPS1.SetActive(false);
		Singleton<PlayerController>.instance.SetCanAttack(true);
		Singleton<PlayerController>.instance.stateHandler.TutorialClear();
		Singleton<PlayerController>.instance.playerSprite.transform.position = originalPlayerPosition;
		Singleton<PlayerController>.instance.stateHandler.DoState("idle", true);
	}

	/// <summary>
	/// Over 0.35 s it raises the color multipliers from 1 to 5 while alpha drops from 1 to 0, then
	/// plays a random explosion and invokes the callback. Halfway through, at 0.175 s, the
	/// multipliers are 3 and alpha is 0.5.
	/// </summary>
	private IEnumerator WhiteAndFade(GameObject monsterGO, Action callback = null)
	{
		LWF.CombinedMeshRenderer.CombinedMeshComponent combinedMesh =
			monsterGO.GetComponentInChildren<LWF.CombinedMeshRenderer.CombinedMeshComponent>();
		LWFSprite monsterLwf = monsterGO.GetComponent<LWFSprite>();
		LWF.ColorTransform c = new LWF.ColorTransform(1f, 1f, 1f, 1f, 0f, 0f, 0f, 0f);
		MeshRenderer renderer = monsterGO.GetComponentInChildren<MeshRenderer>();

		// Without a combined mesh the fade loop below is skipped, so the explosion and callback
		// run in the same frame.
		if(combinedMesh != null) {
			c.multi.red = 1f;
			c.multi.green = 1f;
			c.multi.blue = 1f;
			c.multi.alpha = 1f;

			monsterLwf.SetColorTransform(c);

			renderer.sharedMaterial.color = Color.white;
		
			yield return new WaitForEndOfFrame();
		}
		else
		{
			GHDebug.LogError(monsterGO.transform.parent + "'s children does not have Combined Mesh Component, not fatal error", null);
		}

		float colorFadeTime = 0.35f;
		float timer = 0f;

		while(timer < colorFadeTime && combinedMesh != null && renderer != null) {
			c.multi.red = Mathf.Lerp(1f, 5f, (timer / colorFadeTime) * 1f);
			c.multi.blue = Mathf.Lerp(1f, 5f, (timer / colorFadeTime) * 1f); 
			c.multi.green = Mathf.Lerp(1f, 5f, (timer / colorFadeTime) * 1f);
			c.multi.alpha = Mathf.Lerp(1f, 0f, (timer / colorFadeTime) * 1f);
			monsterLwf.SetColorTransform(c);
			// Applies the new color transform right away rather than waiting for the next
			// animation update.
			monsterLwf.UpdateLWF(0, int.MinValue,int.MinValue, false, false);
			timer += Time.deltaTime;
			yield return null;
		}

		explosionContainer.transform.localScale = Vector3.one * currentExplosionScale;

		// Integer Random.Range excludes the upper bound, so this picks one of Explosion1 to
		// Explosion4.
		monsterExplosionAnim.PlayAnimation("Explosion" + UnityEngine.Random.Range(1,5)
			, LWFAnimationClipType.PlayOnce, 0);

		if (callback != null) callback();
	}

	public void ClearDeathAnimationCallback()
	{
		// Stopping by name only affects coroutines started by name; the fades started above are
		// stopped through their stored handles.
		StopCoroutine("WhiteAndFade");
		for (int i = 0; i < deathFadeCoroutines.Count; i++) {
			if (deathFadeCoroutines[i] != null) StopCoroutine(deathFadeCoroutines[i]);
		}
		deathFadeCoroutines.Clear();
	}
	
	/// <summary>
	/// Ignored when the monster has no HP left. The main sprite reacts at once and Update handles
	/// the others. A hit arriving after the second wave has fired plays sprites 3 and up at once,
	/// because resetting the timer would otherwise skip them.
	/// </summary>
	public void StartDamagedAnimation()
	{
		if (Singleton<MonsterModel>.instance.GetMonsterCurrentHP() > 0) {
			isPlayingDamaged = true;
			monLWFs = Singleton<MonsterModel>.instance.GetMonsterLWFSprite();

			PlayAttackSound();
			PlayDamagedAnimation(monLWFs[0]);

			if (secondLevelPlayed) {
				for (int i = 3; i < monLWFs.Count; i++) {
					PlayDamagedAnimation (monLWFs [i]);
				}
			}

			secondLevelPlayed = false;
			damagedTimer = 0f;
		}
	}

	/// <summary>
	/// Does nothing while the noise cooldown is running; otherwise plays one random monster noise
	/// and starts the cooldown.
	/// </summary>
	private void PlayAttackSound()
	{
		if (!playDamagedSound) {
			return;
		}

		Singleton<AudioController>.instance.PlayRandomSound(damagedSounds, AudioGroupEnum.SoundEffects, 1f);
		StartCoroutine("PlayDamagedSoundCooldown");
	}

	/// <summary>
	/// The cooldown length is a random float between 7 and 10 seconds.
	/// </summary>
	private IEnumerator PlayDamagedSoundCooldown()
	{
		playDamagedSound = false;
		yield return new WaitForSeconds(UnityEngine.Random.Range(7f, 10f));
		playDamagedSound = true;
	}

	/// <summary>
	/// Plays the hit clip once, and its completion delegate returns the sprite to its looping idle
	/// clip.
	/// </summary>
	private void PlayDamagedAnimation(LWFSprite lwf) 
	{
		lwf.PlayAnimation("Hit" + Singleton<MonsterModel>.instance.GetMonsterID(), LWFAnimationClipType.PlayOnce, 0,
		null, delegate {
			PlayIdleAnimation(lwf);
		});
	}
	
	/// <summary>
	/// The loop raises the delay only after index 2, so sprites 0 to 2 start idling at once and
	/// sprites 3 and up start one delayIncre later.
	/// </summary>
	public void StartIdleAnimation()
	{
		List<LWFSprite> monLWFs = Singleton<MonsterModel>.instance.GetMonsterLWFSprite();
		float finalDelay = 0f;

		StartCoroutine(PlayIdleAnimation(monLWFs[0], finalDelay));

		for(int i = 1; i < monLWFs.Count; i++) {
			StartCoroutine(PlayIdleAnimation(monLWFs[i], finalDelay));
			if(i == 0 || i == 2) {
				finalDelay += delayIncre;
			}
		}
	}
	
	private IEnumerator PlayIdleAnimation(LWFSprite lwf, float delay) 
	{
		yield return new WaitForSeconds(delay);
		lwf.PlayAnimation("Idle" + Singleton<MonsterModel>.instance.GetMonsterID(), LWFAnimationClipType.Loop);
	}
	
	private void PlayIdleAnimation(LWFSprite lwf) 
	{
		lwf.PlayAnimation("Idle" + Singleton<MonsterModel>.instance.GetMonsterID(), LWFAnimationClipType.Loop);
	}
	
	/// <summary>
	/// Starts the sprite nearly flat, with scale (0.15, 0, 0), and grows it to scaleTo over 0.25 s.
	/// It also sets the sprite's color multipliers and the material color back to white, undoing
	/// the whitened look a reused pooled copy may keep from WhiteAndFade.
	/// </summary>
	public void PlayEnterAnimation(GameObject monsterGO, float scaleTo, MonsterPosition monsterPosition = MonsterPosition.Main)
	{
		monsterGO.transform.localScale =  Vector3.zero + Vector3.right * 0.15f;
		
		LeanTween.scale(monsterGO, Vector3.one * scaleTo, 0.25f).
		setEase(LeanTweenType.easeInCubic);
		
		LWF.CombinedMeshRenderer.CombinedMeshComponent combinedMesh =
			monsterGO.GetComponentInChildren<LWF.CombinedMeshRenderer.CombinedMeshComponent>();
		LWFSprite monsterLwf = monsterGO.GetComponentInChildren<LWFSprite>();
		LWF.ColorTransform c = new LWF.ColorTransform(1f, 1f, 1f, 1f, 0f, 0f, 0f, 0f);
		MeshRenderer renderer = monsterGO.GetComponentInChildren<MeshRenderer>();
		
		if(combinedMesh != null) {
			c.multi.red = 1f;
			c.multi.green = 1f;
			c.multi.blue = 1f;

			monsterLwf.SetColorTransform(c);

			renderer.sharedMaterial.color = Color.white;
		}
	}
	
	/// <summary>
	/// Configures bar sizes, text positions, localized labels and fonts for the mini-boss or full
	/// boss layout, then restarts the banner's slide animation. The listed languages use the Asian
	/// font variants.
	/// </summary>
	public void PlayBossTextEnterAnimation(bool isMiniBoss = true)
	{
		bossTextContainer.gameObject.SetActive(true);
		
		LeanTween.cancel(topBar.gameObject);
		LeanTween.cancel(botBar.gameObject);
		
		if (isMiniBoss) {
			this.topBar.scale = new Vector3(600f, 40f, 1f);
			this.botBar.scale = new Vector3(600f, 25f, 1f);
			
			topBar.transform.localPosition = Vector3.up * 0;
			botBar.transform.localPosition = Vector3.up * -0.84f;
			
			topText.text = LocalizationModel.GetLocalizedString("MINI_BOSS");
			topText.scale = Vector3.one * 1.5f;
			
			topText.transform.localPosition = Vector3.up * 0.2f + Vector3.forward * -0.1f;
			botText.transform.localPosition = Vector3.up * 0.25f + Vector3.forward * -0.1f;
		} else {
			this.topBar.scale = new Vector3(600f, 65f, 1f);
			this.botBar.scale = new Vector3(600f, 25f, 1f);
			
			topBar.transform.localPosition = Vector3.up * 0f;
			botBar.transform.localPosition = Vector3.up * -1.085f;
			
			topText.text = LocalizationModel.GetLocalizedString("BOSS");
			topText.scale = Vector3.one * 3f;
			
			topText.transform.localPosition = Vector3.up * 0f + Vector3.forward * -0.1f;
			botText.transform.localPosition = Vector3.up * -0.13f + Vector3.forward * -0.1f;
		}
		
		botText.text = LocalizationModel.GetLocalizedString("BATTLE");
		
		switch(LocalizationModel.currentLanguage)
		{
			case Language.ChineseTrad:
			case Language.ChineseSimp:
			case Language.Japanese:
			case Language.Korean:
			case Language.German:
			case Language.Russian:
			case Language.Turkish:
				{
					if (isMiniBoss) {
						topText.font = Singleton<LocalizationModel>.instance.GetTk2dFontData(GHtk2dFont.MiniBossAsian);
						botText.font = Singleton<LocalizationModel>.instance.GetTk2dFontData(GHtk2dFont.BattleAsian);
					} else {
						topText.font = Singleton<LocalizationModel>.instance.GetTk2dFontData(GHtk2dFont.BigBossAsian);
						botText.font = Singleton<LocalizationModel>.instance.GetTk2dFontData(GHtk2dFont.BattleAsian);
					}	
				}
				break;
			default:
				{
					if(isMiniBoss) {
						topText.font = Singleton<LocalizationModel>.instance.GetTk2dFontData(GHtk2dFont.MiniBoss);
						botText.font = Singleton<LocalizationModel>.instance.GetTk2dFontData(GHtk2dFont.Battle);
					}
					else {
						topText.font = Singleton<LocalizationModel>.instance.GetTk2dFontData(GHtk2dFont.BigBoss);
						botText.font = Singleton<LocalizationModel>.instance.GetTk2dFontData(GHtk2dFont.Battle);
					}
				}
				break;
		}

		StopCoroutine("BossTextAnim");
		StartCoroutine("BossTextAnim");
	}

	/// <summary>
	/// Bars start off screen at x -20 and 20 and slide to -0.25 and 0.25. They then drift past each
	/// other to the opposite offsets over exit1AnimSpeed and leave on the opposite sides. After
	/// each wait, positions are snapped and tweens cancelled, so the next move starts from the
	/// exact point; with the default speeds the banner lasts 4 s.
	/// </summary>
	private IEnumerator BossTextAnim()
	{
		topBar.transform.position = new Vector3(-20, topBar.transform.position.y, topBar.transform.position.z);
		botBar.transform.position = new Vector3(20, botBar.transform.position.y, botBar.transform.position.z);

		LeanTween.cancel(topBar.gameObject);
		LeanTween.cancel(botBar.gameObject);

		LeanTween.move(topBar.gameObject, new Vector3(-0.25f, topBar.transform.position.y, topBar.transform.position.z), enterAnimSpeed);
		LeanTween.move(botBar.gameObject, new Vector3(0.25f, botBar.transform.position.y, botBar.transform.position.z), enterAnimSpeed);

		yield return new WaitForSeconds(enterAnimSpeed);

		topBar.transform.position = new Vector3(-0.25f, topBar.transform.position.y, topBar.transform.position.z);
		botBar.transform.position = new Vector3(0.25f, botBar.transform.position.y, botBar.transform.position.z);

		LeanTween.cancel(topBar.gameObject);
		LeanTween.cancel(botBar.gameObject);

		LeanTween.move(topBar.gameObject, new Vector3(0.25f, topBar.transform.position.y, topBar.transform.position.z), exit1AnimSpeed);
		LeanTween.move(botBar.gameObject, new Vector3(-0.25f, botBar.transform.position.y, botBar.transform.position.z), exit1AnimSpeed);

		yield return new WaitForSeconds(exit1AnimSpeed);

		topBar.transform.position = new Vector3(0.25f, topBar.transform.position.y, topBar.transform.position.z);
		botBar.transform.position = new Vector3(-0.25f, botBar.transform.position.y, botBar.transform.position.z);

		LeanTween.cancel(topBar.gameObject);
		LeanTween.cancel(botBar.gameObject);

		LeanTween.move(topBar.gameObject, new Vector3(20, topBar.transform.position.y, topBar.transform.position.z), exit2AnimSpeed);
		LeanTween.move(botBar.gameObject, new Vector3(-20, botBar.transform.position.y, botBar.transform.position.z), exit2AnimSpeed);

		yield return new WaitForSeconds(exit2AnimSpeed);
	}

	/// <summary>
	/// Damage below 1 shows nothing. Each damage type adds its own offset to a base point above the
	/// monster and picks a font, tint and three size and timing values. Types with no branch here
	/// show no text.
	/// </summary>
	public void ShowDamageText(double damage, DamageType damageType)
	{
		if(damage < 1d) {
			return;
		}

		float monsterZ = 3.8f;

		float randomOffsetX = UnityEngine.Random.Range(-0.06f, 0.06f);
		// The height comes from the container's y plus a fixed 3.8; the shared z of -28 is stored
		// in offsetAngle.
		float offsetY = monsterContainer.transform.position.y + monsterZ;
		float offsetAngle = -28f;
		
		Vector3 offset = new Vector3(randomOffsetX, offsetY, offsetAngle);
	
		if(damageType == DamageType.Tap)
		{
			offset += new Vector3(0, 0, 0);
			FadingTextQueue.ShowText(damage, offset, GHtk2dFont.TitanRed, Color.white, 1.2f, 0.25f, 3f);
		}
		else if(damageType == DamageType.ActiveSkillShadowClone)
		{
			offset += new Vector3(0, 0.4f, 0.5f);
			FadingTextQueue.ShowText(damage, offset, GHtk2dFont.TitanWhite, ShadowCloneTint, 1.2f, 0.25f, 3.5f);
		}
		else if(damageType == DamageType.Pet)
		{
			offset += new Vector3(0, 0.3f, -0.5f);
			FadingTextQueue.ShowText(damage, offset, GHtk2dFont.TitanOrange, Color.white, 1.2f, 0.25f, 2.4f);
		}
		else if(damageType == DamageType.ActiveSkillFireGolem)
		{
			offset += new Vector3(0, 1f, -2f);
			FadingTextQueue.ShowText(damage, offset, GHtk2dFont.TitanWhite, GolemCloneTint, 1.5f, 0.15f, 1.5f);
		}
		else if(damageType == DamageType.ActiveSkillHeavenlyStrike)
		{
			offset += new Vector3(0, 0.6f, -3f);
			FadingTextQueue.ShowText(damage, offset, GHtk2dFont.TitanWhite, HeavenlyStrikeTint, 2.5f, 0.25f, 1f);
		}
		else if(damageType == DamageType.TapCrit || damageType == DamageType.ActiveSkillMegaCoin || damageType == DamageType.Doom)
		{
			FadingTextQueue.ShowText(damage, offset, GHtk2dFont.TitanRed, Color.white, 1.85f, 0.25f, 3f);
		}
		else if(damageType == DamageType.Splash)
		{
			FadingTextQueue.ShowText(damage, offset, GHtk2dFont.TitanRed, Color.white, 1.4f, 0.25f, 3f);
		}
	}

	/// <summary>
	/// Uses the caller's position but forces z to -28, the same depth as the other damage numbers.
	/// </summary>
	public void ShowCustomDamageText(double damage, Vector3 position)
	{
		if(damage < 1d) {
			return;
		}

		position.z = -28f;
		FadingTextQueue.ShowText(damage, position, GHtk2dFont.TitanRed, Color.white, 1f, 0.25f, 3f);
	}

	#endregion

	#region Active Skill - Hand of Midas Pot
	/// <summary>
	/// Acts only while Hand of Midas is active. It hides the previous pot, takes the next one from
	/// the rotation and plays its entry clip for the current monster class. The pot is re-enqueued
	/// immediately, so the pots cycle in list order.
	/// </summary>
	public void PlayMidasPotEnter()
	{
		if(Singleton<ActiveSkillModel>.instance.IsSkillActive (ActiveSkillID.HandOfMidas)) {
			if (currentMidasPot != null) {
				currentMidasPot.gameObject.SetActive(false);
			}
			currentMidasPot = midasPotQueue.Dequeue();
			currentMidasPot.gameObject.SetActive(true);
			currentMidasPot.PlayAnimation("Enter" + GetPotType(), LWFAnimationClipType.PlayOnce, 0);
			midasPotQueue.Enqueue(currentMidasPot);
		}
	}

	public void PlayMidasPotShatter()
	{
		if (currentMidasPot != null) {
			// The local copy lets the completion delegate hide the pot that actually shattered,
			// even if currentMidasPot has changed by then.
			LWFSprite tempLwf = currentMidasPot;
			currentMidasPot.PlayAnimation("Collect" + GetPotType(), LWFAnimationClipType.PlayOnce, 0, null, delegate {
				tempLwf.gameObject.SetActive(false);
			});
		}
	}

	/// <summary>
	/// Moves the pot 4 units up over 1 s. Once the move completes, it hides the pot, restores its
	/// starting position for reuse and clears the current pot.
	/// </summary>
	public void PlayMidasPotExit()
	{
		if (currentMidasPot != null) {
			Vector3 originalPos = currentMidasPot.transform.position;

			GHTool.Move(currentMidasPot.gameObject, originalPos, originalPos + Vector3.up * 4, 
				1f, 0f, LeanTweenType.easeInOutCubic, null, delegate {
					if (currentMidasPot != null) {
						currentMidasPot.gameObject.SetActive(false);
						currentMidasPot.transform.position = originalPos;
						currentMidasPot = null;
					}
			});
		}
	}

	/// <summary>
	/// Suffix for pot clip names: 2 for a chest monster, 3 for a boss and 1 for any other class.
	/// </summary>
	private int GetPotType()
	{
		int itemID = 1;
		if(Singleton<MonsterModel>.instance.currentMonster.monsterClass == MonsterClass.Chesterson) {
			itemID = 2;
		}
		else if (Singleton<MonsterModel>.instance.currentMonster.monsterClass == MonsterClass.Boss) {
			itemID = 3;
		}
		return itemID;
	}

	#endregion
}
