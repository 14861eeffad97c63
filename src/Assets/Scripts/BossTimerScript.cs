/*
 * Counts down a boss fight, showing the seconds left and shrinking a fill bar, and hides itself on
 * timeout or when StopTimer is called. StartTimer sets the time, shows the object and may swap to
 * equipment-drop sprites. Update ticks each frame; at zero or below it fires the callback once and
 * calls StopTimer, which restores the default sprites and clears callbacks.
 */
using UnityEngine;

public class BossTimerScript : Singleton<BossTimerScript> {
	
	public tk2dSprite headerIcon;
	
	public tk2dSlicedSprite barHP;

	public tk2dSlicedSprite barFill;
	
	public tk2dTextMesh timerText;
	
	public System.Action onTimedOut;
	
	private float TOTAL_BAR_WIDTH = 529;
	
	public float timer{
		get; private set;
	}

	public float duration{
		get; private set;
	}
	
	public void StartTimer(float duration, System.Action onTimedOut = null){
		timer = duration;
		this.duration = duration;
		this.onTimedOut += onTimedOut;
		
		timerText.text = duration + string.Empty;

		this.gameObject.SetActive(true);

		if(Singleton<EquipmentModel>.instance.IsEquipmentDropBoss()){
			EquipmentDropBar(true);
		}
	}
	
	public void StopTimer(){
		EquipmentDropBar(false);

		this.gameObject.SetActive(false);
		
		this.onTimedOut = null;
		
		timerText.text = string.Empty;
	}
	
	void Awake () {
		InstanceController.RegisterInstance(this);

		StopTimer();
	}
	
	// Update is called once per frame
	void Update () {
		// if the timer has ended
		if(timer <= 0){
			if(onTimedOut != null){
				onTimedOut();
				onTimedOut = null;
			}
			
			StopTimer();
		}else{
			timer -= Time.deltaTime;
			
			timerText.text = timer.ToString("0.0");

			// prevent divide by zero
			if(duration > 0) {
				// set the width
				Vector2 fillDimensions = barFill.dimensions;
				// The width is the remaining fraction times the full width; with 15 of 30 seconds
				// left it is 0.5 × 529 = 264.5.
				fillDimensions.x = (timer / duration) * TOTAL_BAR_WIDTH;
				barFill.dimensions = fillDimensions;
			}
		}
	}

	void EquipmentDropBar(bool iShow) {
		if(iShow){
			headerIcon.SetSprite("dropIcon");
			barHP.SetSprite("MonsterHPBarBlue");
		} else {
			headerIcon.SetSprite("monsterIcon");
			barHP.SetSprite("MonsterHPBarRed");
		}
	}
}
