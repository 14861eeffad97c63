/*
 * Drives one tap button that either summons the current stage's boss or gives up the boss fight,
 * depending on a three-value state. Callers switch that state with ShowEngageButton,
 * ShowLeaveButton and HideButton. Each of these returns early when the state is already the
 * target, so repeated calls don't replay the slide animation. The click handler wired in Awake
 * reads the state to pick the stage call. The label is rebuilt from localized text on each state
 * change and whenever the language change event fires.
 */
using UnityEngine;

public class BossButtonScript : Singleton<BossButtonScript> {
	public TMPro.TextMeshPro buttonText;
	public tk2dUIItem button;

	public ParticleSystem midasPS;
	
	enum ButtonState {
		None,
		Engage,
		Leave
	}

	ButtonState buttonState = ButtonState.None;

	void Awake () {
		button.OnClick += () => {
			if(buttonState == ButtonState.Engage){
				// An engage click during the death animation is dropped before any sound plays, so
				// no boss is spawned while that animation runs.
				if(Singleton<StageLogicController>.instance.currentStageLogic.isPlayingDeathAnimation) return;
				Singleton<AudioController>.instance.PlaySound(SoundEnum.BossSpawned, AudioGroupEnum.SoundEffects);
				Singleton<StageLogicController>.instance.currentStageLogic.SpawnBoss();
			}else if(buttonState == ButtonState.Leave){
				Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
				Singleton<StageLogicController>.instance.currentStageLogic.ForfitBoss();
			}
		};

		// Removed again in OnDestroy, so the singleton's delegate stops calling back into this
		// component once it is destroyed.
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateText;
		
		// apply resolution scaling
		float newScale = GHTool.ConvertBaseOnAspect(1.0f, 0.8f);
		transform.localScale = new Vector3(newScale, newScale, newScale);
	}
	
	void OnDestroy () {
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateText;
	}

	public void ShowEngageButton(){
		if(buttonState == ButtonState.Engage) return;
		
		buttonState = ButtonState.Engage;

		button.enabled = true;
		
		UpdateButtonText();
		
		// animate the button
		GHTool.MoveUI(gameObject, true, /* animation */ true);
	}
		
	public void ShowLeaveButton() {
		if(buttonState == ButtonState.Leave) return;
		
		buttonState = ButtonState.Leave;
		
		UpdateButtonText();
		
		// animate the button
		GHTool.MoveUI(gameObject, true, /* animation */ true);
	}

	public void HideButton() {
		if(buttonState == ButtonState.None) return;
		
		buttonState = ButtonState.None;
		
		// Disabling the item blocks clicks while hidden; ShowEngageButton re-enables it directly,
		// while the Leave path re-enables it inside UpdateButtonText.
		button.enabled = false;
		
		// animate the button
		GHTool.MoveUI(gameObject, false, /* animation */ true);
	}
	
	void UpdateButtonText() {
		if(buttonState == ButtonState.Leave){
			button.enabled = true;
			
			Singleton<LocalizationModel>.instance.SetFontAndText(buttonText, LocalizationModel.currentLanguage, "LEAVE_BATTLE");
			
			if(LocalizationModel.currentLanguage == Language.English) {
				buttonText.lineSpacing = -30f;
				// For English the localized text is replaced by a two-line label with a shrunken
				// first word, and the negative line spacing pulls the two lines together.
				buttonText.text = "<size=0.4>LEAVE</size>\nBATTLE";
			}else{
				buttonText.lineSpacing = -1f;
			}
		}else{
			Singleton<LocalizationModel>.instance.SetFontAndText(buttonText, LocalizationModel.currentLanguage, "FIGHT_BOSS");
			
			if(LocalizationModel.currentLanguage == Language.English) {
				buttonText.lineSpacing = -30f;
				buttonText.text = " FIGHT\n<size=0.4>BOSS</size>";
				
			}else{
				buttonText.lineSpacing = -1f;
			}
		}
	}
	
	protected void UpdateText(Language language) {
		Singleton<LocalizationModel>.instance.SetFont(buttonText);
		UpdateButtonText();
	}
}
