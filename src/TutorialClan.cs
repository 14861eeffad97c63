/*
 * Activates on the first stage change whose current stage reaches the server's clan unlock stage.
 * It points a finger at the HUD clan button until clicked or until a callback scheduled at 5.0
 * runs. It completes immediately, and unsubscribing from stage changes keeps the hint from
 * reappearing.
 */
using UnityEngine;
using System;

public class ClanTutorial : TutorialInfo
{
	public override TutorialID tutorialID { get { return TutorialID.Clan; } }
	
	public override void Init()
	{
		base.Init();
		
		StageLogicController.instance.StageChangedDelegate += StageChangedHandler;
	}
	
	private void StageChangedHandler(StageType type)
	{
		// Inclusive comparison: with an unlock stage of 10, arriving at stage 10 triggers it.
		if ((int)StageLogicController.instance.currentStage >= ServerVarsModel.unlockStageClan)
		{
			Activate();
		}
	}
	
	public override bool Activate()
	{
		if (!base.Activate()) return false;
		
		TutorialFingerScript finger = TutorialModel.instance.CreateTutorialFinger(HUD.instance.clanButton.transform.position + new Vector3(0, 0, -1), Vector3.forward * 180, false, true);
		
		System.Action onClickHandler = null;
		onClickHandler = delegate() {
			HUD.instance.clanButton.OnClick -= onClickHandler;
			if (finger != null) finger.Destroy();
		};
		HUD.instance.clanButton.OnClick += onClickHandler;
		
		GHTool.ScheduleCallback(delegate() {
			if (finger != null) finger.Destroy();
		}, 5.0f);
		
		Complete();
		
		return true;
	}
	
	public override bool Complete()
	{
		if (!base.Complete()) return false;
		
		StageLogicController.instance.StageChangedDelegate -= StageChangedHandler;
		
		return true;
	}
}
