/*
 * Spawns a tutorial boss when the boss of stage 8 appears. It completes when that tutorial monster
 * dies or the stage number rises above 8. Completion removes all three stage subscriptions.
 */
using UnityEngine;

public class PetTabTutorial : TutorialInfo
{
	public override TutorialID tutorialID { get { return TutorialID.PetTab; } }
	
	public override void Init()
	{
		base.Init();
		
		StageLogicController.instance.MonsterSpawnDelegate += MonsterSpawnHandler;
		StageLogicController.instance.MonsterDeathDelegate += MonsterDeathHandler;
		StageLogicController.instance.StageChangedDelegate += StageChangedHandler;
	}
	
	private void MonsterSpawnHandler(MonsterInfo monsterInfo)
	{
		if (monsterInfo.monsterClass == MonsterClass.Boss &&
			(int)StageLogicController.instance.currentStage == 8)
		{
			Activate();
		}
		else if (monsterInfo.monsterClass != MonsterClass.Tutorial)
		{
			// Any spawn that is neither the stage 8 boss nor a tutorial monster sets the status
			// back to Incomplete. A tutorial monster spawn leaves the status unchanged.
			this.tutorialStatus = TutorialStatus.Incomplete;
		}
	}
	
	private void MonsterDeathHandler(MonsterInfo monsterInfo)
	{
		if (monsterInfo.monsterClass == MonsterClass.Tutorial)
		{
			Complete();
		}
	}
	
	private void StageChangedHandler(StageType type)
	{
		// Strictly greater, so moving to stage 9 or beyond completes even if the tutorial boss was
		// never killed.
		if ((int)StageLogicController.instance.currentStage > 8)
		{
			Complete();
		}
	}
	
	public override bool Activate()
	{
		if (!base.Activate()) return false;
		
		MonsterController.instance.SpawnTutorialBoss();
		
		return true;
	}
	
	public override bool Complete()
	{
		if (!base.Complete()) return false;
		
		StageLogicController.instance.MonsterSpawnDelegate -= MonsterSpawnHandler;
		StageLogicController.instance.MonsterDeathDelegate -= MonsterDeathHandler;
		StageLogicController.instance.StageChangedDelegate -= StageChangedHandler;
		
		return true;
	}
}
