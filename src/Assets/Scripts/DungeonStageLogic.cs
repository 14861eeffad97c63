/*
 * Dungeon boss fight. Each spawn summons a dungeon boss with a fixed 30-second timer. When the
 * timer runs out or the monster dies, the game switches back to Main stage logic.
 */
using UnityEngine;

public class DungeonStageLogic : StageLogic
{
	public override void SpawnMonster(bool canBeSpecial = true)
	{
		MonsterController.instance.SpawnDungeonBoss (1);

		BossTimerScript.instance.StartTimer (30f, () =>
		{
			ForfitBoss();
		});
	}

	public override void ForfitBoss()
	{
		StageLogicController.instance.SetStageLogic(StageType.Main);
	}

	protected override void OnMonsterDeath()
	{
		if (StageLogicController.instance.MonsterDeathDelegate != null)
		{
			// Listeners get null here instead of the current monster, and the base kill rewards
			// and death animation are skipped.
			StageLogicController.instance.MonsterDeathDelegate (null);
		}

		StageLogicController.instance.SetStageLogic (StageType.Main);
	}

}
