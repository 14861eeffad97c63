using System.Collections.Generic;

public class PrizeInfo
{
	public PrizeType prizeType;
	public int tournamentBracket;
	public int startRank;
	public int endRank;
	public int equipmentCount;
	public List<string> prizes = new List<string>();
}
