// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs (CodeStage.AntiCheat.ObscuredTypes): the game only
// gives it its crypto key, which it keeps.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		static string cryptoKey = "e806f6";

		public static void SetNewCryptoKey(string newKey)
		{
			cryptoKey = newKey;
		}
	}
}
