public class QTEInfo
{
	public float cooldownTime;
	public float randomness;
	public float expireTime;
}
