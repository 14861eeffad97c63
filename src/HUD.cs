/*
 * Runs the in-game overlay: it wires click handlers and model-event subscriptions in Awake, then,
 * when the game reports it has loaded, pulls the current gold, diamond, relic and helper-weapon
 * values, scales and repositions widgets for the screen aspect, and shows the buttons whose
 * tutorials are done. After that, model delegates drive updates: currency changes rewrite the
 * counters, stage changes swap the coin font and may open the rate panel, and tutorial or
 * announcement events toggle buttons. Most show and hide requests slide a widget with
 * GHTool.MoveUI, and play a sound only once the game is loaded. Flags track the diamond and relic
 * counters and the rate panel, and the skill-button lookup is built in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MovementEffects;

public class HUD : Singleton<HUD> {
	public Camera HUDCamera;
	public GameObject topLeftAnchor;
	public GameObject topAnchor;
	public GameObject bottomAnchor;
	public GameObject bottomBarAnchor;
	
	public TMPro.TMP_Text stagingText;
	public TMPro.TMP_Text languageText;
	public tk2dUIItem testButton;
	public tk2dUIItem manaPotionButton;
	public tk2dUIItem inactiveGoldButton;
	public tk2dUIItem cheaterGoldButton;
	public ButtonTrailPS inactiveGoldButtonTrailPS;
	public tk2dUIItem optionsButton;
	public tk2dUIItem clanButton;
	public ClanButtonScript clanButtonScript;
	public TMPro.TextMeshPro clanMessagesNumber;
	public tk2dUIItem dailyRewardButton;
	public DailyRewardButton dailyRewardButtonScript;
	public tk2dUIItem helperWeaponsButton;
	public TMPro.TextMeshPro helperWeaponCountText;
	public tk2dUIItem eggsButton;
	public tk2dUIItem tournamentButton;
	public tk2dUIItem announcementButton;
	public GameObject announcementBG;
	public TMPro.TextMeshPro announcementCount;
	public tk2dUIItem shopButton;
	public CircleCountScript shopNewIcon;
	public tk2dUIItem reconnectButton;
	public TMPro.TextMeshPro reconnectButtonText;		
	
	public GameObject coinCounterGO;
	public tk2dSprite coinSprite;
	public tk2dTextMesh coinText;
	public tk2dSprite diamondSprite;
	public tk2dUIItem diamondCounterButton;
	public TMPro.TextMeshPro diamondText;
	public tk2dSprite relicSprite;
	public tk2dUIItem relicCounterButton;
	public TMPro.TextMeshPro relicText;
	
	public TMPro.TMP_Text logText;
	
	public GameObject activeSkillButtonsGO;
	
	public GameObject fairyRewardBarLayoutGroupGO;
	
	
	
	
	public GameObject manaPotionPrefab;
    public GameObject manaStripPrefab;

	
	/// <summary>
	/// Set to true when a rate panel is created, and checked by ShowRateGamePanel. Only Awake
	/// resets it to false here, so one HUD lifetime opens at most one rate panel unless other code
	/// clears it.
	/// </summary>
	public bool isRateGamePanelOpened { get; set; }
	
	
	
	void Awake() {
		if (GameModel.isTestMode) {
			testButton.gameObject.SetActive(true);
		} else {
			testButton.gameObject.SetActive(false);
		}
		
		stagingText.gameObject.SetActive(false);
		languageText.gameObject.SetActive(false);
		
		isRateGamePanelOpened = false;
		
		// When a potion becomes available, the button slides in (MoveUI with no flag shows; the
		// click handler below passes false to hide). The sound is skipped during loading, so
		// events fired at startup stay silent.
		Singleton<PlayerModel>.instance.ManaPotionAvailableDelegate += () => { 
			GHTool.MoveUI(manaPotionButton.gameObject); 
			if (GameController.isGameLoaded) {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1);
			}
		};
		
		// Collects the potion first, then slides the button out.
		manaPotionButton.OnClick += () => { 
			Singleton<PlayerModel>.instance.CollectManaPotionLocal();
			GHTool.MoveUI(manaPotionButton.gameObject, false); 
			if (GameController.isGameLoaded) {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1);
			}
		};

		inactiveGoldButton.OnClick += () => {
			Singleton<AudioController>.instance.PlaySound (SoundEnum.Sparkle);
			Singleton<InactiveGameplayModel>.instance.CollectInactiveGold();
		};

		optionsButton.OnClick += () => { 
			Singleton<AudioController>.instance.PlaySound (SoundEnum.TapButton1);

			Singleton<PanelModel>.instance.CreateOptionsPanel();
		};
		
		helperWeaponsButton.OnClick += () => {
			Singleton<HelperWeaponController>.instance.CollectAllWeapons();
		};
		
		
		// Only opens a localized confirmation panel; no gold is collected here.
		cheaterGoldButton.OnClick += () => {
			Singleton<PanelModel>.instance.CreateSmallConfirmationPanel(LocalizationModel.GetLocalizedString("BONUS_InactiveGold"), LocalizationModel.GetLocalizedString("CHEATER_INACTIVE_GOLD"));
		};
		
		announcementButton.OnClick += () => {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1);
			
			Singleton<AnnouncementModel>.instance.CreateAnnouncementPanel();
		};
		
		// While the server flag says the shop is inactive, clicks do nothing at all, not even a
		// sound. Opening the shop clears the "new" badge.
		shopButton.OnClick += () => {
			if (ServerVarsModel.shopCurrentlyActive) {
				Singleton<AudioController>.instance.PlaySound (SoundEnum.TapButton1);

				Singleton<PanelModel>.instance.CreateShopPanel();
				
				if (shopNewIcon != null) {
					if (shopNewIcon.gameObject.activeSelf) {
						shopNewIcon.gameObject.SetActive(false);
					}
				}
			}
		};
		
		// The badge starts hidden; only ShopListUpdatedHandler turns it back on.
		if (shopNewIcon != null) {
			shopNewIcon.gameObject.SetActive(false);
		}
		
		tournamentButton.OnClick += () => {
			Singleton<AudioController>.instance.PlaySound (SoundEnum.TapButton1);

			// With no current tournament the join panel opens; otherwise the leaderboard opens.
			if (Singleton<TournamentModel>.instance.currentTournament == null) {
				Singleton<PanelModel>.instance.CreateTournamentJoinPanel();
			}
			else {
				Singleton<PanelModel>.instance.CreateTournamentLoaderboardPanel();
			}
		};

		reconnectButton.OnClick += () => {
			Singleton<AudioController>.instance.PlaySound (SoundEnum.TapButton1);
			
			Singleton<TournamentModel>.instance.UpdateProgress();
		};
		
		
		
		// These handlers react to later changes only; GameLoadedHandler calls most of them once to
		// fill in the starting values.
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		
		Singleton<PlayerModel>.instance.GoldChangedDelegate += GoldChangedHandler;
		Singleton<PlayerModel>.instance.DiamondChangedDelegate += DiamondChangedHandler;
		Singleton<PlayerModel>.instance.RelicChangedDelegate += RelicChangedHandler;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChangedHandler;
		
		Singleton<HelperWeaponController>.instance.weaponsToCollectCountChangedDelegate += ShowHelperWeaponsButton;
		
		Singleton<ShopModel>.instance.ShopNewItemsDelegate += ShopListUpdatedHandler;
		Singleton<StageLogicController>.instance.StageChangedDelegate += StageChangedHandler;
		
		Singleton<TutorialModel>.instance.TutorialCompleteDelegate += TutorialCompletedHandler;
		
		Singleton<AnnouncementModel>.instance.UpdatedNewAnnouncementCountDelegate += UpdateAnnouncementHandler;
		
		// The skill-button row's height falls linearly as the aspect (width/height) grows.
		// Example: aspect 0.5625 gives -0.9 + 2.9 = 2.0, and aspect 0.75 gives -1.2 + 2.9 = 1.7.
		float yPosition = -1.6f * Singleton<HUD>.instance.HUDCamera.aspect + 2.9f;
		activeSkillButtonsGO.transform.localPosition = new Vector3(activeSkillButtonsGO.transform.localPosition.x, yPosition, activeSkillButtonsGO.transform.localPosition.z);
		
		logText.gameObject.SetActive(false);
		
		// Passing true includes inactive children, so hidden skill buttons are registered too. If
		// two children share an activeSkillID, the later one overwrites the earlier one in the
		// dictionary.
		ActiveSkillButton[] allButtonGOs = activeSkillButtonsGO.GetComponentsInChildren<ActiveSkillButton>(true);
		
		for (int i = 0; i < allButtonGOs.Length; i ++) {
			allActiveSkillButtons[allButtonGOs[i].activeSkillID] = allButtonGOs[i];
		}
	}


	/// <summary>
	/// Order matters: texts and counters are set first, then the layout is rescaled, then the
	/// stage-dependent coin font is applied, and only then is the coin icon aligned (one frame
	/// later) against the final text.
	/// </summary>
	private void GameLoadedHandler() {
		LanguageChangedHandler(LocalizationModel.currentLanguage);
		
			GoldChangedHandler(Singleton<PlayerModel>.instance.gold);
			DiamondChangedHandler(Singleton<PlayerModel>.instance.Diamonds);
			RelicChangedHandler(Singleton<PlayerModel>.instance.relics);
			
			ShowHelperWeaponsButton(Singleton<HelperWeaponController>.instance.GetWeaponsToCollectCount());
			
			HUDResizeAndRepos();
			// The StageType argument is ignored by StageChangedHandler, which reads currentStage
			// itself.
			StageChangedHandler(StageType.Main);
			
				ShowStageUnlockedButtons();
			
			// Re-runs the gold layout on the next frame so the icon is measured against the text
			// as it stands after this frame's font and scale changes.
			StartCoroutine(UpdateCoinIconPosition());
	}


	/// <summary>
	/// Each adjusted coordinate feeds its current scene value into ConvertBaseOnAspect together
	/// with a second value, and the result replaces it. The output therefore depends on the
	/// starting layout, and GameLoadedHandler is the only caller shown.
	/// </summary>
	private void HUDResizeAndRepos() {
		// One shared factor scales the coin counter and every listed button uniformly.
		float modifier = GHTool.ConvertBaseOnAspect (1f, 0.8f);
		
		coinCounterGO.transform.localScale = new Vector3 (modifier, modifier, modifier);
		
		reconnectButton.transform.localScale = new Vector3 (modifier, modifier, modifier);
		optionsButton.transform.localScale = new Vector3 (modifier, modifier, modifier);
		clanButton.transform.localScale = new Vector3 (modifier, modifier, modifier);
		shopButton.transform.localScale = new Vector3 (modifier, modifier, modifier);
		announcementButton.transform.localScale = new Vector3 (modifier, modifier, modifier);
		tournamentButton.transform.localScale = new Vector3 (modifier, modifier, modifier);
		dailyRewardButton.transform.localScale = new Vector3 (modifier, modifier, modifier);
		inactiveGoldButton.transform.localScale = new Vector3 (modifier, modifier, modifier);
		cheaterGoldButton.transform.localScale = new Vector3 (modifier, modifier, modifier);
		manaPotionButton.transform.localScale = new Vector3 (modifier, modifier, modifier);
		eggsButton.transform.localScale = new Vector3 (modifier, modifier, modifier);
		
		// Only the fairy bar's y, the clan button's x, and the y of the shop button and coin
		// counter change; the other axes keep their scene values.
		fairyRewardBarLayoutGroupGO.transform.localPosition = new Vector3(
			fairyRewardBarLayoutGroupGO.transform.localPosition.x,
			GHTool.ConvertBaseOnAspect (fairyRewardBarLayoutGroupGO.transform.localPosition.y, 6.16f),
			fairyRewardBarLayoutGroupGO.transform.localPosition.z
			);
		
		clanButton.transform.localPosition = new Vector3(
			GHTool.ConvertBaseOnAspect (clanButton.transform.localPosition.x, 1.634f),
			clanButton.transform.localPosition.y,
			clanButton.transform.localPosition.z
			);
		
		shopButton.transform.localPosition = new Vector3(
			shopButton.transform.localPosition.x,
			GHTool.ConvertBaseOnAspect (shopButton.transform.localPosition.y, -1.508f),
			shopButton.transform.localPosition.z
			);
		
		coinCounterGO.transform.localPosition = new Vector3(
			coinCounterGO.transform.localPosition.x,
			GHTool.ConvertBaseOnAspect (coinCounterGO.transform.localPosition.y, -2.33f),
			coinCounterGO.transform.localPosition.z
			);
			
		// For the sliding buttons, the y values of the in and out positions both go through the
		// same conversion, and Reposition is called after each pair so the widget picks up the new
		// values.
		UILocationInfo uiInfo = tournamentButton.GetComponent<UILocationInfo>();
		uiInfo.Pos_IN = new Vector2(
			uiInfo.Pos_IN.x,
			GHTool.ConvertBaseOnAspect (uiInfo.Pos_IN.y, -2.64f)			
		);
		uiInfo.Pos_OUT = new Vector2(
			uiInfo.Pos_OUT.x,
			GHTool.ConvertBaseOnAspect (uiInfo.Pos_OUT.y, -2.64f)
		);
		uiInfo.Reposition();

			
		uiInfo = dailyRewardButton.GetComponent<UILocationInfo>();
		uiInfo.Pos_IN = new Vector2(
			uiInfo.Pos_IN.x,
			GHTool.ConvertBaseOnAspect (uiInfo.Pos_IN.y, -4.73f)			
		);
		uiInfo.Pos_OUT = new Vector2(
			uiInfo.Pos_OUT.x,
			GHTool.ConvertBaseOnAspect (uiInfo.Pos_OUT.y, -4.73f)
		);
		uiInfo.Reposition();

			
		uiInfo = inactiveGoldButton.GetComponent<UILocationInfo>();
		uiInfo.Pos_IN = new Vector2(
			uiInfo.Pos_IN.x,
			GHTool.ConvertBaseOnAspect (uiInfo.Pos_IN.y, -6.72f)			
		);
		uiInfo.Pos_OUT = new Vector2(
			uiInfo.Pos_OUT.x,
			GHTool.ConvertBaseOnAspect (uiInfo.Pos_OUT.y, -6.72f)
		);
		uiInfo.Reposition();
			
			
		// Uses the same -6.72 value as the inactive-gold button, so both share one vertical slot.
		uiInfo = cheaterGoldButton.GetComponent<UILocationInfo>();
		uiInfo.Pos_IN = new Vector2(
			uiInfo.Pos_IN.x,
			GHTool.ConvertBaseOnAspect (uiInfo.Pos_IN.y, -6.72f)			
		);
		uiInfo.Pos_OUT = new Vector2(
			uiInfo.Pos_OUT.x,
			GHTool.ConvertBaseOnAspect (uiInfo.Pos_OUT.y, -6.72f)
		);
		uiInfo.Reposition();
			
			
		uiInfo = eggsButton.GetComponent<UILocationInfo>();
		uiInfo.Pos_IN = new Vector2(
			uiInfo.Pos_IN.x,
			GHTool.ConvertBaseOnAspect (uiInfo.Pos_IN.y, -8.748f)			
		);
		uiInfo.Pos_OUT = new Vector2(
			uiInfo.Pos_OUT.x,
			GHTool.ConvertBaseOnAspect (uiInfo.Pos_OUT.y, -8.748f)
		);
		uiInfo.Reposition();
			
			
		uiInfo = announcementButton.GetComponent<UILocationInfo>();
		uiInfo.Pos_IN = new Vector2(
			uiInfo.Pos_IN.x,
			GHTool.ConvertBaseOnAspect (uiInfo.Pos_IN.y, -12.06f)			
		);
		uiInfo.Pos_OUT = new Vector2(
			uiInfo.Pos_OUT.x,
			GHTool.ConvertBaseOnAspect (uiInfo.Pos_OUT.y, -12.06f)
		);
		uiInfo.Reposition();
	}


	/// <summary>
	/// Ignores the language argument; it reapplies the current font and text to the reconnect label
	/// only.
	/// </summary>
	void LanguageChangedHandler(Language language) {
		Singleton<LocalizationModel>.instance.SetFont (reconnectButtonText);
		reconnectButtonText.text = LocalizationModel.GetLocalizedString("RECONNECT");
	}
	
	/// <summary>
	/// Shows the badge only on a new day. Otherwise it leaves the badge as it is and does not hide
	/// it.
	/// </summary>
	void ShopListUpdatedHandler() {
		if (shopNewIcon != null) {
			if (Singleton<PlayerModel>.instance.isNewDay) {
				shopNewIcon.gameObject.SetActive(true);
				
				shopNewIcon.ShowExclamation();
			}
		}
	}
	
	/// <summary>
	/// A positive count shows the badge with the number and asks for the button; zero or less hides
	/// both. ShowAnnouncementButton can still keep the button hidden if the PlayerTab tutorial
	/// isn't complete.
	/// </summary>
	void UpdateAnnouncementHandler(int newCount) {
		if (newCount > 0) {
			announcementBG.SetActive(true);
			
			announcementCount.text = newCount + "";
			
			ShowAnnouncementButton(true);
		}
		
		else {
			announcementBG.SetActive(false);
			
			ShowAnnouncementButton(false);
		}
	}
	
	/// <summary>
	/// The coin font follows the background theme for the current stage, looked up with SwordMaster
	/// and false. Every stage change also restarts the daily-reward timer and checks whether to
	/// open the rate panel.
	/// </summary>
	void StageChangedHandler (StageType stageType) {
		BackgroundType backgroundType = Singleton<BackgroundModel>.instance.GetBackgroundThemeByLevel((int)Singleton<StageLogicController>.instance.currentStage, CharacterType.SwordMaster, false);
		tk2dFontData font = BackgroundModel.GetFontForBackground(backgroundType);
		
		coinText.font = font;
		
		dailyRewardButtonScript.StartDailyRewardTimer();

		ShowRateGamePanel();
		
		
	}
	
	/// <summary>
	/// Opens only for a player who hasn't rated, while no panel has opened yet, and while the max
	/// stage reached is below the server cap. Example: not rated, cap not yet reached, currentStage
	/// 200 opens the panel and sets the flag, so reaching stage 400 later opens nothing. Any stage
	/// other than 50, 200 or 400 never opens it.
	/// </summary>
	void ShowRateGamePanel () {
		if (!Singleton<PlayerModel>.instance.hasRatedGame && !isRateGamePanelOpened && Singleton<PlayerModel>.instance.GetMaxStageReached() < ServerVarsModel.noMoreRateGameAfterStage) {
			int stageNum = (int)Singleton<StageLogicController>.instance.currentStage;
			
			if (stageNum == 50) {
				isRateGamePanelOpened = true;
				Singleton<PanelModel>.instance.CreateRateGamePanel();
			}
			
			else if (stageNum == 200) {
				isRateGamePanelOpened = true;
				Singleton<PanelModel>.instance.CreateRateGamePanel();
			}
			
			else if (stageNum == 400) {
				isRateGamePanelOpened = true;
				Singleton<PanelModel>.instance.CreateRateGamePanel();
			}
		}
	}
	
	public void ShowInactiveGoldButton (bool showButton) {
		// The trail rotation and the delegate run in the callback handed to MoveUI, not at once.
		Action callback = () => {
			inactiveGoldButtonTrailPS.SetTrailIsRotating(showButton);
			
			if (InactiveGoldButtonMovedDelegate != null) {
				InactiveGoldButtonMovedDelegate(showButton);
			}
			
		};
	
		GHTool.MoveUI(inactiveGoldButton.gameObject, showButton, true, null, callback);
		
		// On hide, the trail stops right away instead of waiting for the callback, which sets it
		// false again.
		if (!showButton) {
			inactiveGoldButtonTrailPS.SetTrailIsRotating(false);
		}
		
		if(GameController.isGameLoaded) {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1);
		}		
	}
	
	/// <summary>
	/// isShowing is updated before any movement. On show, the object is activated first so the
	/// slide-in is visible. On hide, it is deactivated only in the MoveUI callback so the slide-out
	/// can play.
	/// </summary>
	public void ShowCheaterGoldButton (bool showButton) {
		CheaterGoldButtonScript cheaterButtonScript = cheaterGoldButton.GetComponent<CheaterGoldButtonScript>();
		cheaterButtonScript.isShowing = showButton;
			
		if(showButton) {
			cheaterGoldButton.gameObject.SetActive(showButton);
			GHTool.MoveUI(cheaterGoldButton.gameObject, showButton, true);
		}
		
		else {
			Action callback = () => {
				cheaterGoldButton.gameObject.SetActive(showButton);
			};
			
			GHTool.MoveUI(cheaterGoldButton.gameObject, showButton, true, null, callback);
		}
		
		if(GameController.isGameLoaded) {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1);
		}
	}
	
	/// <summary>
	/// Guards show requests so repeated calls don't replay the slide and sound. Hide requests
	/// always run.
	/// </summary>
	private bool isDiamondCounterShowing = false;
	
	public void ShowDiamondCounter (bool isShow, float timeToHide = -1) {
		if (isShow) {
			if (!isDiamondCounterShowing) {
				GHTool.MoveUI(diamondCounterButton.gameObject);
				
				if(GameController.isGameLoaded) {
					Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1);
				}
				
				isDiamondCounterShowing = true;
			}
		}
			
		else {
			GHTool.MoveUI(diamondCounterButton.gameObject, false);
			
			if(GameController.isGameLoaded) {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1);
			}
			
			isDiamondCounterShowing = false;
		}
		
		// The default of -1 means no auto-hide. A positive value stops the pending string-started
		// hide and starts a new one, so repeated calls extend the timer instead of stacking. A
		// show call without a time leaves any pending hide running.
		if (timeToHide > 0) {
			StopCoroutine("HideDiamondCounter");
			StartCoroutine("HideDiamondCounter", timeToHide);
		}
	}
	
	private bool isRelicCounterShowing = false;
	
	public void ShowRelicCounter (bool isShow, float timeToHide = -1) {
		if (isShow) {
			if (!isRelicCounterShowing) {
				GHTool.MoveUI(relicCounterButton.gameObject);
			
				if(GameController.isGameLoaded) {
					Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1);
				}
			
				isRelicCounterShowing = true;
			}
		}
			
		else {
			GHTool.MoveUI(relicCounterButton.gameObject, false);
			
			if(GameController.isGameLoaded) {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1);
			}
			
			isRelicCounterShowing = false;
		}
		
		if (timeToHide > 0) {
			StopCoroutine("HideRelicCounter");
			StartCoroutine("HideRelicCounter", timeToHide);
		}
	}
	
	/// <summary>
	/// Started and stopped by name in ShowDiamondCounter, so renaming it breaks the string lookup.
	/// </summary>
	IEnumerator HideDiamondCounter(float timeToHide) {
		yield return new WaitForSeconds(timeToHide);
		
		ShowDiamondCounter(false);
	}
	
	/// <summary>
	/// Started and stopped by name in ShowRelicCounter, so the name must match that string.
	/// </summary>
	IEnumerator HideRelicCounter(float timeToHide) {
		yield return new WaitForSeconds(timeToHide);
		
		ShowRelicCounter(false);
	}
	
	public void ShowReconnectButton () {
		GHTool.MoveUI(reconnectButton.gameObject);
		
		if(GameController.isGameLoaded) {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1);
		}
	}
	
	public void HideReconnectButton () {
		GHTool.MoveUI(reconnectButton.gameObject, false);
		
		if(GameController.isGameLoaded) {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1);
		}
	}
	
	/// <summary>
	/// Exactly 0 slides the button out; any other value slides it in. The count text is written in
	/// both cases.
	/// </summary>
	public void ShowHelperWeaponsButton (int numWeapons) {
		if (numWeapons == 0) {
			GHTool.MoveUI(helperWeaponsButton.gameObject, false);
			
			if(GameController.isGameLoaded) {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1);
			}
			
			helperWeaponCountText.text = numWeapons.ToString();
		}
		
		else {
			GHTool.MoveUI(helperWeaponsButton.gameObject);
			
			if(GameController.isGameLoaded) {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1);
			}
			
			helperWeaponCountText.text = numWeapons.ToString();
		}
	}
	
	/// <summary>
	/// Only the Clan and Shop tutorials activate buttons here; other IDs are ignored.
	/// </summary>
	void TutorialCompletedHandler(TutorialID tutorialCompletedID) {
		if (tutorialCompletedID == TutorialID.Clan) {
			clanButton.gameObject.SetActive(true);
		}
	
		if (tutorialCompletedID == TutorialID.Shop) {
			shopButton.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Called from GameLoadedHandler to sync button visibility with saved tutorial progress.
	/// </summary>
	public void ShowStageUnlockedButtons() {
		ShowClanButton();
		ShowShopButton();
		ShowAnnouncementButton(true);
	}
	
	public void ShowClanButton() {
		// Test mode shows the button whatever the tutorial state.
		if (GameModel.isTestMode || Singleton<TutorialModel>.instance.GetTutorialStatus(TutorialID.Clan) == TutorialStatus.Completed) {
			clanButton.gameObject.SetActive(true);
		}
		
		else {
			clanButton.gameObject.SetActive(false);
		}	
	}
	
	
	public void ShowShopButton() {
		if (GameModel.isTestMode || Singleton<TutorialModel>.instance.GetTutorialStatus(TutorialID.Shop) == TutorialStatus.Completed) {
			shopButton.gameObject.SetActive(true);
		}
		
		else {
			shopButton.gameObject.SetActive(false);
		}	
	}
	
	public void ShowAnnouncementButton(bool iShow) {
		// A show request still slides the button out unless the PlayerTab tutorial is complete.
		// The PlayerTabScript announcement button is only ever activated here, never deactivated.
		if (iShow && Singleton<TutorialModel>.instance.GetTutorialStatus(TutorialID.PlayerTab) == TutorialStatus.Completed) {
			GHTool.MoveUI(announcementButton.gameObject);
			
			Singleton<PlayerTabScript>.instance.announcementButton.gameObject.SetActive(true);
		}
		
		else {
			GHTool.MoveUI(announcementButton.gameObject, false);
		}
	}
	
	
	/// <summary>
	/// Writes the floored, shortened gold value, then places the coin icon a fixed gap left of the
	/// text's left edge. Example: text at x = 2 with rendered width 1.6 gives 2 - 0.8 - 0.7 = 0.5.
	/// </summary>
	void GoldChangedHandler (double amount) {		
		coinText.text = GHTool.ShowDoubleInShortString(System.Math.Floor(amount));
		
		// Within this tolerance the icon isn't moved, so tiny width changes don't move it or fire
		// CoinIconPosChangedDelegate.
		float epislon = .15f;
		float xPosOfGoldEdge = coinText.transform.localPosition.x - coinText.GetComponent<MeshRenderer>() .bounds.size.x / 2f - COIN_ICON_GAP;
		float xDifference = Mathf.Abs(xPosOfGoldEdge - coinSprite.transform.localPosition.x);

		if (xDifference > epislon) {
			coinSprite.transform.localPosition = new Vector3 (xPosOfGoldEdge, coinSprite.transform.localPosition.y, coinSprite.transform.localPosition.z);
		
			if (CoinIconPosChangedDelegate != null) {
				// Listeners receive the icon's world position, not its local one.
				CoinIconPosChangedDelegate(coinSprite.transform.position);
			}
		}
	}
	
	void DiamondChangedHandler (int amount) {	
		// Diamonds show as the plain integer; relics use the short format without flooring.
		diamondText.text = amount + "";
	}
	
	void RelicChangedHandler (double amount) {	
		relicText.text = GHTool.ShowDoubleInShortString(amount);
	}
	
	IEnumerator UpdateCoinIconPosition() {
		// Waits one frame before recomputing the icon position.
		yield return null;
		GoldChangedHandler(Singleton<PlayerModel>.instance.gold);		//update icon location
	}
	
	public void PulseResourceSprite(DroppedItemType droppedItemType) {
		// Any type other than relic or diamond pulses the coin icon.
		tk2dSprite resourceSprite = coinSprite;
		
		if (droppedItemType == DroppedItemType.relic) {
			resourceSprite = relicSprite;
		}
		
		else if (droppedItemType == DroppedItemType.diamond) {
			resourceSprite = diamondSprite;
		}
		
		Timing.KillCoroutines(_PulseSpriteHelper(resourceSprite.gameObject));
		Timing.RunCoroutine(_PulseSpriteHelper(resourceSprite.gameObject));
		
	}
	
	/// <summary>
	/// Scales up to 1.2 over 0.1 s, then back to 1 over 0.1 s, for 0.2 s in total.
	/// </summary>
	IEnumerator<float> _PulseSpriteHelper(GameObject pulseGO) {
		Vector3 SCALE = new Vector3(1.2f, 1.2f, 1.2f);
		float DUR = .1f;
	
		GHTool.ScaleTo(pulseGO, SCALE, DUR, 0);
		yield return Timing.WaitForSeconds(DUR);
		GHTool.ScaleTo(pulseGO, Vector3.one, DUR, 0);
		yield return Timing.WaitForSeconds(DUR);
	}
	
	public void SpawnManaBottle(Vector3 startPosition) {
		GameObject dropGO = Instantiate (manaPotionPrefab);
		ManaBottleDroppedItem manaBottle = dropGO.GetComponent<ManaBottleDroppedItem>();
		// The bottle flies from the given point toward the MenuBar's tab6 button.
		manaBottle.Fly(startPosition, Singleton<MenuBar>.instance.tab6TabButton.transform.position);
	}
	
	/// <summary>
	/// The strip count is the missing share of the mana cap as a percentage, truncated and then
	/// clamped to 3–15. Each strip carries amount/count, so together the strips carry the full
	/// amount. Example: cap 200, mana 150 gives 25, clamped to 15; mana 196 gives 2, raised to 3.
	/// </summary>
	public void SpawnManaStrips (Vector3 startPosition, float amount) {
		if (Singleton<PlayerModel>.instance.currentManaCap >= 0) {
			int manaStripsToSpawn = (int) (100f * ((Singleton<PlayerModel>.instance.currentManaCap - Singleton<PlayerModel>.instance.currentMana)/Singleton<PlayerModel>.instance.currentManaCap));
			manaStripsToSpawn = Mathf.Clamp(manaStripsToSpawn, 3, 15);
			
			for (int i = 0; i < manaStripsToSpawn; i ++) {
				GameObject dropGO = Instantiate (manaStripPrefab);
				ManaStripDroppedItem manaStrip = dropGO.GetComponent<ManaStripDroppedItem>();
				
				manaStrip.Init(amount/manaStripsToSpawn);
				
				// Gives the start point the mana bar's z so the start and target lie in one plane;
				// startPosition is a local copy, so the caller's vector is unchanged.
				startPosition.z = Singleton<StatsDisplayScript>.instance.manaBarWhiteSprite.transform.position.z;
				manaStrip.Fly(startPosition, Singleton<StatsDisplayScript>.instance.manaBarWhiteSprite.transform.position);
			}
		}
	}
	
	/// <summary>
	/// Returns null for skills with no registered button, so callers must check.
	/// </summary>
	public ActiveSkillButton GetActiveSkillButton (ActiveSkillID skillID) {
		if (allActiveSkillButtons.ContainsKey(skillID)) {
			return allActiveSkillButtons[skillID];
		}
		
		return null;
	}
	
	/// <summary>
	/// Raised with the coin icon's world position each time GoldChangedHandler moves it.
	/// </summary>
	public System.Action<Vector3> CoinIconPosChangedDelegate;
	
	/// <summary>
	/// Horizontal distance kept between the gold text's left edge and the coin icon.
	/// </summary>
	float COIN_ICON_GAP = .7f;
	/// <summary>
	/// Filled in Awake from the skill-button children, keyed by activeSkillID using the custom
	/// comparer.
	/// </summary>
	public Dictionary<ActiveSkillID, ActiveSkillButton> allActiveSkillButtons = new Dictionary<ActiveSkillID, ActiveSkillButton>(GHComparers.ActiveSkillIDComparer);

	/// <summary>
	/// Raised with the show flag from the MoveUI callback in ShowInactiveGoldButton.
	/// </summary>
	public System.Action<bool> InactiveGoldButtonMovedDelegate;
}
