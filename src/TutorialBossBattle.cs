/*
 * Watches spawns for a boss, then waits for that boss's timer to run out. On timeout it opens the
 * boss-battle-failed panel and points a finger at the boss button. The finger goes away on the
 * first button click or via a callback scheduled at 5.0, whichever runs first. The tutorial
 * completes as soon as the panel callback runs, which drops the spawn subscription.
 */
using UnityEngine;
using System;

public class BossBattleTutorial : TutorialInfo
{
	public override TutorialID tutorialID { get { return TutorialID.BossBattle; } }
	
	public override void Init()
	{
		base.Init();
		
		StageLogicController.instance.MonsterSpawnDelegate += MonsterSpawnHandler;
	}
	
	public override bool Activate()
	{
		if (!base.Activate()) return false;
		
		PanelModel.instance.CreateBossBattleFailedPanel(delegate(PanelScript bbfPanel) {
			TutorialFingerScript finger = TutorialModel.instance.CreateTutorialFinger(BossButtonScript.instance.transform.position + new Vector3(0, 0, -1), Vector3.forward * 180, false, true);
			
			System.Action onClickHandler = null;
			onClickHandler = delegate() {
				BossButtonScript.instance.button.OnClick -= onClickHandler;
				if (finger != null) finger.Destroy();
			};
			BossButtonScript.instance.button.OnClick += onClickHandler;
			
			GHTool.ScheduleCallback(delegate() {
				if (finger != null) finger.Destroy();
			}, 5.0f);
			
			Complete();
		});
		
		return true;
	}
	
	public override bool Complete()
	{
		if (!base.Complete()) return false;
		
		StageLogicController.instance.MonsterSpawnDelegate -= MonsterSpawnHandler;
		
		return true;
	}
	
	private void MonsterSpawnHandler(MonsterInfo monsterInfo)
	{
		// Each boss spawn before completion adds its own timeout handler. Each handler removes
		// itself after one timeout.
		if (monsterInfo.monsterClass == MonsterClass.Boss)
		{
			System.Action onTimedOutHandler = null;
			onTimedOutHandler = delegate() {
				BossTimerScript.instance.onTimedOut -= onTimedOutHandler;
				Activate();
			};
			
			BossTimerScript.instance.onTimedOut += onTimedOutHandler;
		}
	}
}
