/*
 * Drives one row of the helper list. It copies a HelperInfo's level, DPS, skills and cost into
 * text and sprites, and turns presses of its buy button into hire, level-up, evolve or
 * skill-unlock calls on HelperModel. Initialize binds the row to a helper, and most event handlers
 * read info, so it has to run before model events reach the row. Model, gold, option and language
 * events call the same refresh methods (SetHelperStats, FormatBuyButton, SetHelperIcon,
 * UpdateHelperSkillSlots) that the buy path uses after a successful change. Coroutines then play
 * the feedback: a background blink, a skill or evolve overlay, and a DPS improvement popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HelperPanelListItem : MonoBehaviour {
	
	[Header("General")]
	public tk2dUIItem listItemButton;
	
	public TMPro.TextMeshPro nameText;
	public TMPro.TextMeshPro dpsText;
	public TMPro.TextMeshPro levelText;
	public TMPro.TextMeshPro costButtonText;
	public TMPro.TextMeshPro buttonPromptText;
	
	public tk2dSprite buttonSprite;
	public tk2dSprite helperSprite;
	public tk2dSlicedSprite helperSpriteBorder;
	public tk2dUIItem buyButton;
	public tk2dSpriteCollectionData collection;
	
	public HelperSkillSlot[] helperSkillSlots;
	public GameObject newIcon;
	public GameObject storyNewIcon;
	
	[Header("Blinking Animation")]
	public tk2dSprite blinkSprite;
	public tk2dSprite iconBlinkSprite;
	public tk2dSlicedSprite buttonBlinkSprite;
	
	[Header("Improvement Animation")]
	public GameObject improvementContainer;
	public tk2dSprite arrowSprite;
	public TMPro.TextMeshPro improvementAmountText;
	public TMPro.TextMeshPro improvementDPSLabel;
	
	[Header("Improvement Progress Fill")]
	public tk2dSlicedSprite slicedSprite;

	[Header("Skill Overlay")]
	public float overlayTime = 3f;
	public GameObject overlayGO;
	public tk2dSprite overlayBlinkSprite;
	public tk2dSprite overlayBG;
	public TMPro.TextMeshPro overlayTextDescription;
	public tk2dSpriteCollectionData HUDCollection;
	
	/// <summary>
	/// True while this row is unhired, affordable and counted once in the helper tab's notification
	/// count. FormatBuyButton and the hire path check it so each row raises and lowers that count
	/// at most once.
	/// </summary>
	bool canHire = false;
	/// <summary>
	/// Handle of the running BlinkHelperSkill overlay, kept so a new unlock or evolve can stop the
	/// previous overlay before starting its own.
	/// </summary>
	Coroutine helperBlinkRoutine;
	/// <summary>
	/// Handle of the running ImprovementAnimation, kept so a new improvement event can restart the
	/// popup instead of running two at once.
	/// </summary>
	Coroutine improvementAnimation;
	
	public HelperInfo info { get; private set; }
	
	/// <summary>
	/// Subscriptions are made here, before Initialize sets info, and each is removed in OnDestroy
	/// so the singletons stop calling a destroyed row.
	/// </summary>
	void Awake(){
		buyButton.OnRelease += OnBuyButtonPressed;
		Singleton<HelperModel>.instance.HelperImprovementChangedDelegate += HelperImprovementChanged;
		listItemButton.OnClick += SpawnHelperInfoPanel;
		Singleton<HelperModel>.instance.HelperDPSChangedDelegate += UpdateDPS;
		Singleton<HelperModel>.instance.HelperDPSPercentageChangedDelegate += UpdateDPS;
		Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate += UpgradeAmountChangedHandler;
		Singleton<PlayerModel>.instance.GoldChangedDelegate += FormatBuyButton;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChanged;
		overlayGO.SetActive(false);
	}
	
	void OnDestroy () {
		buyButton.OnRelease -= OnBuyButtonPressed;
		listItemButton.OnClick -= SpawnHelperInfoPanel;
		Singleton<HelperModel>.instance.HelperDPSChangedDelegate -= UpdateDPS;
		Singleton<HelperModel>.instance.HelperDPSPercentageChangedDelegate -= UpdateDPS;
		Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate -= UpgradeAmountChangedHandler;
		Singleton<PlayerModel>.instance.GoldChangedDelegate -= FormatBuyButton;
		Singleton<HelperModel>.instance.HelperImprovementChangedDelegate -= HelperImprovementChanged;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChanged;
	}
		
	
	void Start () {
	}
	
	void SpawnHelperInfoPanel(){
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1,  AudioGroupEnum.SoundEffects);
		Singleton<PanelModel>.instance.CreateHelperInfoPanel(info.ID);
	}
	
	/// <summary>
	/// Deactivating the object stops its coroutines, so the overlay is hidden here in case
	/// BlinkHelperSkill was cut off before it could hide the overlay itself.
	/// </summary>
	void OnDisable(){
		overlayGO.SetActive(false);
	}
	
	/// <summary>
	/// Clears an improvement popup left visible when deactivation interrupted ImprovementAnimation.
	/// </summary>
	void OnEnable(){
		if(improvementContainer != null)
			improvementContainer.SetActive(false);		
	}
	
	/// <summary>
	/// Fonts are reapplied before the text is rebuilt, so the new strings render in the font for
	/// the chosen language.
	/// </summary>
	void LanguageChanged(Language l){
		Singleton<LocalizationModel>.instance.SetFont(nameText);
		Singleton<LocalizationModel>.instance.SetFont(dpsText);
		Singleton<LocalizationModel>.instance.SetFont(levelText);
		Singleton<LocalizationModel>.instance.SetFont(costButtonText);
		Singleton<LocalizationModel>.instance.SetFont(buttonPromptText);
		Singleton<LocalizationModel>.instance.SetFont(improvementAmountText);
		Singleton<LocalizationModel>.instance.SetFont(improvementDPSLabel);
		nameText.text = LocalizationModel.GetLocalizedString("HELPERNAME_" + GHTool.GetEnumString(info.ID));
		
		SetHelperIcon();
		SetHelperStats();
		FormatBuyButton();
	}

	/// <summary>
	/// Binds the row to a helper in this order: fonts, then info from HelperModel, then one skill
	/// slot per helper skill, stopping at whichever list is shorter. newIcon starts hidden with
	/// canHire false, and FormatBuyButton raises the notification if hiring is already affordable.
	/// </summary>
	public void Initialize(HelperID helperID){
		Singleton<LocalizationModel>.instance.SetFont(nameText);
		Singleton<LocalizationModel>.instance.SetFont(dpsText);
		Singleton<LocalizationModel>.instance.SetFont(levelText);
		Singleton<LocalizationModel>.instance.SetFont(costButtonText);
		Singleton<LocalizationModel>.instance.SetFont(buttonPromptText);
		Singleton<LocalizationModel>.instance.SetFont(improvementAmountText);
		Singleton<LocalizationModel>.instance.SetFont(improvementDPSLabel);
		
		this.info = Singleton<HelperModel>.instance.GetHelperInfo(helperID);
		for(int i=0;i<info.helperSkills.Count && i < helperSkillSlots.Length; i++){
			helperSkillSlots[i].Initialize(info.helperSkills[i].skillID);
		}
		nameText.text = LocalizationModel.GetLocalizedString(("HELPERNAME_"+GHTool.GetEnumString(info.ID)));
		newIcon.SetActive(false);
		SetHelperIcon();
		SetHelperStats();
		FormatBuyButton();
		UpdateHelperSkillSlots();
		UpdateImprovement();
	}
	
	/// <summary>
	/// The branch order decides what one press does. Pending skill unlocks come first, then
	/// evolving at either evolve level, then a paid hire or level-up; otherwise only the tap sound
	/// plays. The improvement bar is refreshed after every branch.
	/// </summary>
	void OnBuyButtonPressed(){
		if(info == null)
			return;
		if(info.GetListOfBuyableSkills().Count > 0) {
			TryUnlockHelperSkills();
		} else if ((int)info.level == ServerVarsModel.helperEvolveLevel1 || (int)info.level == ServerVarsModel.helperEvolveLevel2) {
			// Chooses which evolve description BlinkHelperSkill shows: 1 at helperEvolveLevel1 and
			// 2 at helperEvolveLevel2.
			int evolveLVL = 1;
			if ((int)info.level == ServerVarsModel.helperEvolveLevel2)
				evolveLVL = 2;
			if(Singleton<HelperModel>.instance.UpgradeHelper(info.ID)) {
				SetHelperIcon();
				FormatBuyButton();
				UpdateHelperSkillSlots();
				SetHelperStats();
				Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade,  AudioGroupEnum.SoundEffects);
				StopCoroutine(BlinkBackground());
				StartCoroutine(BlinkBackground(true));
				if(helperBlinkRoutine != null)
					StopCoroutine(helperBlinkRoutine);
				helperBlinkRoutine = StartCoroutine(BlinkHelperSkill(null, evolveLVL));
			}else{
				Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1,  AudioGroupEnum.SoundEffects);
			}
		}else if(info.upgradeCost <= Singleton<PlayerModel>.instance.gold){
			
			// Captured before UpgradeHelper raises the level, because only a hire needs
			// SetHelperIcon to switch the greyed sprite to full colour.
			bool wasUnhired = (int)info.level <= 0;
			if(Singleton<HelperModel>.instance.UpgradeHelper(info.ID)){
				if(wasUnhired){
					SetHelperIcon();
				}
				SetHelperStats();
				FormatBuyButton();
				UpdateHelperSkillSlots();
				StopCoroutine(BlinkBackground());
				StartCoroutine(BlinkBackground());
				// Clears this row's notification here, because FormatBuyButton's hire branch no
				// longer runs once the level is above zero.
				if(canHire){
					Singleton<MenuBar>.instance.DecreaseNotificationCount(Tab.TabHelper);
					if(newIcon != null)
						newIcon.SetActive(false);
					canHire = false;
					HelperTabScript.isUnreadStory = true;
				}
				// Achievement progress is set to the total count of unlocked stories, and only
				// when UnlockHelperStory reports a new unlock.
				if(Singleton<HelperModel>.instance.helperStoryUnlocked != null && info != null && Singleton<HelperModel>.instance.UnlockHelperStory(info.ID)) {
					Singleton<AchievementModel>.instance.SetProgress(AchievementType.UnlockHeroes, Singleton<HelperModel>.instance.helperStoryUnlocked.Count);
					if (storyNewIcon != null)
					    storyNewIcon.SetActive(true);
                }
				// With a weapon level above zero, skills that became buyable at the new level are
				// unlocked on the same press.
				if(Singleton<HelperModel>.instance.GetHelperWeaponLevel(info.ID) > 0 && info.GetListOfBuyableSkills().Count > 0) {
					TryUnlockHelperSkills();
				}
				Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade,  AudioGroupEnum.SoundEffects);
			}else{
				Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1,  AudioGroupEnum.SoundEffects);
			}
		}else{
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1,  AudioGroupEnum.SoundEffects);
		}
		UpdateImprovement();
	}
	
	/// <summary>
	/// Unlocks the first buyable skill, marks its slot, refreshes the row and plays the feedback.
	/// When the helper's weapon level is zero the do-while runs once. When it is above zero, the
	/// loop keeps taking the next buyable skill until none remain or UnlockHelperSkill fails, which
	/// plays the tap sound and stops.
	/// </summary>
	void TryUnlockHelperSkills() {
		int skillID = info.GetListOfBuyableSkills()[0].skillID;
		do {
			if(Singleton<HelperModel>.instance.UnlockHelperSkill(skillID)) {
				for(int i = 0; i < info.helperSkills.Count && i < helperSkillSlots.Length; i ++){
					if(helperSkillSlots[i].info.skillID == skillID) {
						helperSkillSlots[i].Unlock();
					}
				}
				SetHelperStats();
				UpdateHelperSkillSlots();
				FormatBuyButton();
				Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade,  AudioGroupEnum.SoundEffects);
				StopCoroutine(BlinkBackground());
				StartCoroutine(BlinkBackground(true));
				if(helperBlinkRoutine != null)
					StopCoroutine(helperBlinkRoutine);
				// Each unlock restarts the overlay for the newest skill, so after a chain of
				// unlocks only the last one stays on screen.
				helperBlinkRoutine = StartCoroutine(BlinkHelperSkill(Singleton<HelperModel>.instance.GetHelperSkillInfo(skillID)));
			}else{
				Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1,  AudioGroupEnum.SoundEffects);
				break;
			}
			
			if(info.GetListOfBuyableSkills().Count > 0)
				skillID = info.GetListOfBuyableSkills()[0].skillID;
			else
				break;
		}
		while(Singleton<HelperModel>.instance.GetHelperWeaponLevel(info.ID) > 0);
	}	 
	
	/// <summary>
	/// Sizes the progress fill between the previous and next improvement thresholds. Example:
	/// previous 10, next 25, level 16 gives fill (16 - 10) / 15 = 0.4 and width 10.3 + 98 * 0.4 =
	/// 49.5. A level below the previous threshold measures from 0. A negative previous threshold or
	/// a span of zero or less leaves fill at 0 and width at 10.3. At level 0 nothing is set here;
	/// SetHelperIcon collapses the bar instead.
	/// </summary>
	void UpdateImprovement(){
		if((int)info.level > 0) {
			float lowerRequirement = info.GetHelperPreviousImprovementLevelRequirement();
			float fillAmount = 0f;
			if((int)info.level < lowerRequirement) {
				lowerRequirement = 0;
			}
			if(lowerRequirement >= 0) {
				float higherRequirement = info.GetHelperImprovementLevelRequirement();
				if(higherRequirement - lowerRequirement > 0)
					fillAmount = ((int)info.level - lowerRequirement)/ ( info.GetHelperImprovementLevelRequirement() - lowerRequirement);
			}		
			slicedSprite.dimensions = new Vector2(10.3f + (98 * fillAmount), 7.637501f);
		}
	}
	
	/// <summary>
	/// With isBlinkWhole, the whole-row sprite flashes at 0.3 alpha; otherwise the button and icon
	/// flash at 0.7 alpha. All of them fade toward transparent over 0.5 seconds, and only
	/// blinkSprite is forced to clear at the end.
	/// </summary>
	IEnumerator BlinkBackground(bool isBlinkWhole = false){
		Color whiteWithWeakAlpha = new Color(1f, 1f, 1f, 0.3f);
		Color whiteWithAlpha = new Color(1f, 1f, 1f, 0.7f);
		Color whiteNoAlpha = new Color(1f, 1f, 1f, 0f);
		buttonBlinkSprite.color = whiteWithAlpha;
		iconBlinkSprite.color = whiteWithAlpha;
		blinkSprite.color = whiteWithWeakAlpha;
		buttonBlinkSprite.gameObject.SetActive(!isBlinkWhole);
		iconBlinkSprite.gameObject.SetActive(!isBlinkWhole);
		blinkSprite.gameObject.SetActive(isBlinkWhole);
		yield return new WaitForEndOfFrame();
		float colorFadeTime = 0.5f;
		float timer = 0;
		while(timer < colorFadeTime){
			blinkSprite.color = Color.Lerp(whiteWithWeakAlpha, whiteNoAlpha, timer/colorFadeTime);
			buttonBlinkSprite.color = Color.Lerp(whiteWithAlpha, whiteNoAlpha, timer/colorFadeTime);
			iconBlinkSprite.color = Color.Lerp(whiteWithAlpha, whiteNoAlpha, timer/colorFadeTime);
			yield return null;
			timer += Time.deltaTime;
		}
		blinkSprite.color = Color.clear;
	}
	
	/// <summary>
	/// Shows the skill or evolve overlay for about 2.8 seconds: 0.2 s inverting the text and
	/// background colours, two fades of the highlight, a 1 s hold, then a 0.2 s vertical squash
	/// before hiding. evolvedLvl 0 needs a non-null skillInfo. Levels 1 and 2 only pick the evolve
	/// description and hide the highlight.
	/// </summary>
	IEnumerator BlinkHelperSkill(HelperSkillInfo skillInfo, int evolvedLvl = 0){
		Color whiteWithWeakAlpha = new Color(1f, 1f, 1f, 0.3f);
		Color whiteWithAlpha = new Color(1f, 1f, 1f, 1f);
		Color whiteNoAlpha = new Color(1f, 1f, 1f, 0f);
		
		overlayGO.SetActive(true);
		overlayGO.transform.localScale = Vector3.one;
		
		Singleton<LocalizationModel>.instance.SetFont(overlayTextDescription);
		
		if(evolvedLvl == 0) { // normal skills
			// The slot index wraps every ten skill IDs, so skill 13 maps to (13 - 1) % 10 = 2.
			// Vector3.back offsets the highlight one unit toward negative z from the slot.
			overlayBlinkSprite.transform.position = helperSkillSlots[(skillInfo.skillID - 1) % 10].transform.position + Vector3.back;
			overlayBlinkSprite.color = whiteWithAlpha;
			overlayBlinkSprite.gameObject.SetActive(true);
			overlayTextDescription.text = Singleton<BonusModel>.instance.GetBonusDisplayString(skillInfo.magnitude, skillInfo.bonusType);
		} else if (evolvedLvl == 1) {
			overlayBlinkSprite.gameObject.SetActive(false);
			overlayTextDescription.text = LocalizationModel.GetLocalizedString("EVOLVE_1_DESC");
		} else if (evolvedLvl == 2) {
			overlayBlinkSprite.gameObject.SetActive(false);
			overlayTextDescription.text = LocalizationModel.GetLocalizedString("EVOLVE_2_DESC");
		}
		
		overlayTextDescription.color = Color.black;
		overlayBG.color = Color.white;
		yield return new WaitForEndOfFrame();
		float colorFadeTime = 0.2f;
		float timer = 0;
		while(timer <= colorFadeTime){
			yield return null;
			timer += Time.deltaTime;
			overlayBlinkSprite.color = Color.Lerp(whiteWithAlpha, whiteWithWeakAlpha, timer/0.2f);
			overlayTextDescription.color = Color.Lerp(Color.black, Color.white, timer/0.2f);
			overlayBG.color = Color.Lerp(Color.white, Color.black, timer/0.2f);
		}
		timer = 0;
		yield return new WaitForSeconds(0.3f);
		while(timer <= 0.3){
			yield return null;
			timer += Time.deltaTime;
			overlayBlinkSprite.color = Color.Lerp(whiteWithAlpha, whiteNoAlpha, timer/0.3f);
		}
		
		timer = 0;
		// The highlight jumps back to full alpha when this second fade starts, which gives a
		// second flash.
		yield return new WaitForSeconds(0.5f);
		while(timer <= 0.3){
			yield return null;
			timer += Time.deltaTime;
			overlayBlinkSprite.color = Color.Lerp(whiteWithAlpha, whiteNoAlpha, timer/0.3f);
		}
		overlayBlinkSprite.color = whiteNoAlpha;
		overlayTextDescription.color = Color.white;
		overlayBlinkSprite.color = Color.clear;
		
		yield return new WaitForSeconds(1f);
		timer = 0;
		Vector3 scaleDown = new Vector3(1f, 0f, 1f);
		while(timer < 0.2f) {
			overlayGO.transform.localScale = Vector3.Lerp(Vector3.one, scaleDown, timer / 0.2f);
			yield return null;
			timer += Time.deltaTime;
		}
		// Scale is restored before deactivating so the next run starts at full size.
		overlayGO.transform.localScale = Vector3.one;
		overlayGO.SetActive(false);
	}

	/// <summary>
	/// Only this row's helper with a multiplier above 1 triggers the popup, and any running popup
	/// is stopped first.
	/// </summary>
	void HelperImprovementChanged(HelperID id, double amount){
		if(id == info.ID && amount > 1){
			StopCoroutine(BlinkBackground());
			if(improvementAnimation != null)
				StopCoroutine(improvementAnimation);
			improvementAnimation = StartCoroutine(ImprovementAnimation(amount));
		}
	}
	
	/// <summary>
	/// Dims the portrait to the unhired grey and pops the "x" multiplier text, with spaces removed
	/// from the short number. Everything then fades out from 0.75 s to 1.5 s while the portrait
	/// returns to white. Pending LeanTween tweens on the container and arrow are cancelled first so
	/// a restart does not stack them.
	/// </summary>
	IEnumerator ImprovementAnimation(double value){
		LeanTween.cancel(improvementContainer);
		LeanTween.cancel(arrowSprite.gameObject);
		helperSprite.color = new Color(0.3254902f, 0.32941177f, 0.3254902f);
		arrowSprite.color = Color.white;
		improvementAmountText.color = new Color(0.16862746f, 0.72156864f, 0.9529412f);
		improvementDPSLabel.color = Color.white;
		improvementAmountText.text = "x" + GHTool.ShowDoubleInShortString(value).Replace(" ", string.Empty);
		yield return new WaitForEndOfFrame();
		improvementContainer.SetActive(true);
		improvementContainer.transform.localScale = Vector3.one * 0.7f;
		LeanTween.scale(improvementContainer, Vector3.one * 1.5f, 0.5f).setEase(LeanTweenType.easeInOutCubic);
		// Resets the arrow to y = 0.2 while keeping its z, then tweens it up 0.3 over 1.5 s.
		arrowSprite.transform.localPosition = Vector3.up * 0.2f + Vector3.forward * arrowSprite.transform.localPosition.z;
		LeanTween.moveLocal(arrowSprite.gameObject, arrowSprite.transform.localPosition + Vector3.up * 0.3f, 1.5f);
		
		yield return new WaitForSeconds(0.75f);
		float colorFadeTime = 0.75f;
		float timer = 0;
		while(timer < colorFadeTime){
			helperSprite.color = Color.Lerp(new Color(0.3254902f, 0.32941177f, 0.3254902f), Color.white, timer/colorFadeTime);
			Color alphaColor = Color.Lerp(Color.white, Color.clear, timer/colorFadeTime);
			arrowSprite.color = alphaColor;
			improvementAmountText.color = Color.Lerp(new Color(0.16862746f, 0.72156864f, 0.9529412f), Color.clear, timer/colorFadeTime);
			improvementDPSLabel.color = alphaColor;
			yield return null;
			timer += Time.deltaTime;
		}
		helperSprite.color = Color.white;
		improvementContainer.SetActive(false);
	}
	
	/// <summary>
	/// Compares by reference, so only events carrying this row's own HelperInfo refresh it.
	/// </summary>
	void UpdateDPS(HelperInfo info, double dmg){
		if(info == this.info){
			FormatBuyButton();
			SetHelperStats();
		}
	}
	
	/// <summary>
	/// Matches the gold-changed delegate's signature. The amount is ignored, and the button is
	/// re-evaluated against the player's current gold.
	/// </summary>
	void FormatBuyButton(double gold){
		FormatBuyButton();
	}

	/// <summary>
	/// The percentage appears only once the helper is hired and is truncated: dpsPercent 0.237
	/// shows (23%), and anything below 0.01 shows (&lt;1%).
	/// </summary>
	void SetHelperStats(){
		levelText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "{0}", "<#52B8F0>" + info.level.ToString() + "</color>");
		string prefix ="";
		if((int)info.level > 0){
			if(info.dpsPercent < .01){
				prefix = "(<1%)";
			}else{
				prefix ="("+ (int)(info.dpsPercent*100) +"%)";				
			}
		}		
		dpsText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("DPS_AMOUNT"), "{0}", "<#FFFFFF>"+GHTool.ShowDoubleInShortString(info.currentDPS)+" "+ prefix +"</color>");
		dpsText.text += Singleton<HelperModel>.instance.getHelperTypeIcon(info);
	}

	/// <summary>
	/// Level 0 greys the portrait and collapses the improvement bar. The sprite name combines the
	/// helper ID with evolvedLevel, so evolving swaps the artwork.
	/// </summary>
	void SetHelperIcon(){
	
		if((int)info.level == 0){
			helperSprite.color = new Color(0.3254902f, 0.32941177f, 0.3254902f);
			slicedSprite.dimensions = new Vector2(0f, 0f);
		}else{
			helperSprite.color = new Color(1f, 1f, 1f);				
		}
		helperSprite.SetSprite(GHTool.GetEnumString(info.ID) + "_" + info.evolvedLevel);
	}
	
	/// <summary>
	/// Hides every locked slot and shows only the locked one with the lowest requiredLevel; on ties
	/// the first wins because the comparison is strict. When no slot is locked, slot 0 is shown, so
	/// helperSkillSlots must not be empty.
	/// </summary>
	void UpdateHelperSkillSlots(){
		int lowestLevelRequirement = int.MaxValue;
		int nextSkillToUnlockIndex = -1;
		//update hex near cost button
		for(int i=0;i<info.helperSkills.Count && i < helperSkillSlots.Length; i++){
			if(helperSkillSlots[i].info.isUnlocked){
				continue;
			}
			helperSkillSlots[i].Hide();
			if(helperSkillSlots[i].info.requiredLevel < lowestLevelRequirement){
				nextSkillToUnlockIndex = i;
				lowestLevelRequirement = helperSkillSlots[i].info.requiredLevel;
			}
		}	
		if(nextSkillToUnlockIndex != -1){
			helperSkillSlots[nextSkillToUnlockIndex].Show();
		}else{
			helperSkillSlots[0].Show();
		}
	}
	
	const string upgradeTextKey = "LEVEL_UP";
	
	/// <summary>
	/// Invoke finds its target by name, so the string must keep matching
	/// DelayedUpgradeAmountChangedHandler. The refresh runs 0.1 s after the option changes.
	/// </summary>
	void UpgradeAmountChangedHandler(){
		Invoke("DelayedUpgradeAmountChangedHandler", 0.1f);
	}

	void DelayedUpgradeAmountChangedHandler(){
		info.RefreshUpgradeUIAmounts();
		FormatBuyButton();
	}
	
	/// <summary>
	/// Picks the prompt and cost in this order: hire, skill unlock, evolve, level-up. Gold below
	/// the shown cost greys the button. Affordable hires, unlocks and evolves use the gold sprite,
	/// and level-ups use the blue one.
	/// </summary>
	void FormatBuyButton(){
		if(!costButtonText.gameObject.activeSelf)
			costButtonText.gameObject.SetActive(true);
		if((int)info.level <= 0){
			if(Singleton<OptionsController>.instance.upgradeAmount == UpgradeAmount.Upgrade1){
				buttonPromptText.text = LocalizationModel.GetLocalizedString("HIRE") + "\n+" + GHTool.ShowDoubleInShortString(info.upgradeDamage) + " " + LocalizationModel.GetLocalizedString("DPS");
			}else{
				buttonPromptText.text = LocalizationModel.GetLocalizedString("HIRE") + " " + GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), info.upgradeLevel) + "\n+" + GHTool.ShowDoubleInShortString(info.upgradeDamage) + " " + LocalizationModel.GetLocalizedString("DPS");
			}
			costButtonText.text = "<sprite=\"textSprites\" index=9>" + GHTool.ShowDoubleInShortString(info.upgradeCost);
			// canHire records when gold crosses the hire cost. Gold changes call this often, so
			// the helper tab's count moves by one per crossing rather than once per call.
			if(Singleton<PlayerModel>.instance.gold < info.upgradeCost){
				buttonSprite.SetSprite("grayButtonBig");
				if(canHire){
					Singleton<MenuBar>.instance.DecreaseNotificationCount(Tab.TabHelper);
					newIcon.SetActive(false);
					canHire = false;
				}
			}else{
				buttonSprite.SetSprite("goldButtonBig");
				if(!canHire){
					Singleton<MenuBar>.instance.IncreaseNotificationCount(Tab.TabHelper);
					newIcon.SetActive(true);
					canHire = true;
				}
			}
		}else if(info.GetListOfBuyableSkills().Count > 0){
			buttonPromptText.text = LocalizationModel.GetLocalizedString("UNLOCK_SKILL") + "\n" + LocalizationModel.GetLocalizedString("HELPERSKILL_NAME_" + info.GetListOfBuyableSkills()[0].skillID);
			costButtonText.text = "<sprite=\"textSprites\" index=9>" + GHTool.ShowDoubleInShortString(info.GetListOfBuyableSkills()[0].GetUnlockCost(), false);
			if(Singleton<PlayerModel>.instance.gold < info.GetListOfBuyableSkills()[0].GetUnlockCost()){
				buttonSprite.SetSprite("grayButtonBig");
			}else{
				buttonSprite.SetSprite("goldButtonBig");
			}
		} else if ((int)info.level == ServerVarsModel.helperEvolveLevel1 || (int)info.level == ServerVarsModel.helperEvolveLevel2) {
			costButtonText.text = "<sprite=\"textSprites\" index=9>" + GHTool.ShowDoubleInShortString(info.upgradeCost);
			buttonPromptText.text = "Evolve";
			if(Singleton<PlayerModel>.instance.gold < info.upgradeCost) {
				buttonSprite.SetSprite("grayButtonBig");
			} else {
				buttonSprite.SetSprite("goldButtonBig");
			}
		}else{
			// Upgrade1 shows the plain prompt; any other amount puts the level count from
			// upgradeLevel into the prompt.
			if(Singleton<OptionsController>.instance.upgradeAmount == UpgradeAmount.Upgrade1){
				buttonPromptText.text = LocalizationModel.GetLocalizedString(upgradeTextKey) + "\n+" + GHTool.ShowDoubleInShortString(info.upgradeDamage) + " " + LocalizationModel.GetLocalizedString("DPS");
			}else{
				buttonPromptText.text = GHTool.Format(LocalizationModel.GetLocalizedString(upgradeTextKey + "_MULTIPLE"), info.upgradeLevel) + "\n+" + GHTool.ShowDoubleInShortString(info.upgradeDamage) + " " + LocalizationModel.GetLocalizedString("DPS");
			}
			costButtonText.text = "<sprite=\"textSprites\" index=9>" + GHTool.ShowDoubleInShortString(info.upgradeCost);
			if(Singleton<PlayerModel>.instance.gold < info.upgradeCost){
				buttonSprite.SetSprite("grayButtonBig");
			}else{
				buttonSprite.SetSprite("buttonBlueBig");
			}
		}
	}
}
