using System.Collections.Generic;

public class BackgroundInfo
{
	public BackgroundInfo(BackgroundType iBackgroundType, Tuple<MonsterType, int> iStageBoss, List<Tuple<MonsterType, int>> iMonsterIDList)
	{
		backgroundType = iBackgroundType;
		stageBoss = iStageBoss;
		monsterIDList = iMonsterIDList;
	}

	public BackgroundType backgroundType { get; private set; }

	public Tuple<MonsterType, int> stageBoss { get; private set; }

	public List<Tuple<MonsterType, int>> monsterIDList { get; private set; }
}

public struct BackgroundCycleInfo
{
	public int stageLevel;
	public int themeEnd;
	public int numberOfMonsters;
	public float monsterScale;
}
