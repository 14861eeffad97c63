/*
 * Activates when the HUD reports the inactive gold button has moved in, and points a finger at
 * that button. On click it removes the finger, opens the inactive gold panel and completes.
 * Completing stops listening for button moves.
 */
using UnityEngine;
using System;

public class InactiveGoldTutorial : TutorialInfo
{
	public override TutorialID tutorialID { get { return TutorialID.InactiveGold; } }
	
	public override void Init()
	{
		base.Init();
		
		HUD.instance.InactiveGoldButtonMovedDelegate += InactiveGoldButtonMovedDelegate;
	}
	
	private void InactiveGoldButtonMovedDelegate(bool movedIn)
	{
		// A move out is ignored. Each move in before completion calls Activate again.
		if (movedIn)
		{
			Activate();
		}
	}
	
	public override bool Activate()
	{
		if (!base.Activate()) return false;
		
		TutorialFingerScript finger = TutorialModel.instance.CreateTutorialFinger(HUD.instance.inactiveGoldButton.transform.position + new Vector3(0, 0, -1), Vector3.forward * 225, true, true);
		
		System.Action onClickHandler = null;
		onClickHandler = delegate() {
			HUD.instance.inactiveGoldButton.OnClick -= onClickHandler;
			if (finger != null) finger.Destroy();
			PanelModel.instance.CreateInactiveGoldPanel(null);
			Complete();
		};
		HUD.instance.inactiveGoldButton.OnClick += onClickHandler;
		return true;
	}
	
	public override bool Complete()
	{
		if (!base.Complete()) return false;
		
		// After this, later moves of the button never reach Activate.
		HUD.instance.InactiveGoldButtonMovedDelegate -= InactiveGoldButtonMovedDelegate;
		
		return true;
	}
}
