public class TournamentBucketInfo
{
	public int bucketID;
	public int startStage;
	public int endStage;
}
