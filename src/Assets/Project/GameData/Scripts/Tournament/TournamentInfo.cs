using System;
using System.Collections.Generic;

public class TournamentInfo
{
	public string tournamentID;
	public TournamentType tournamentType;
	public PrizeType prizeType;
	public int tournamentBracket;
	public DateTime startTime;
	public DateTime endTime;
	public int progress;
	public int progressReported;
	public Dictionary<string, object> cachedTournamentData;

	public TimeSpan timeLeft
	{
		get { return endTime - GHTime.currentTimeUTC; }
	}
}
