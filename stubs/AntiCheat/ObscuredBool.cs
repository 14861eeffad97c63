// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredBool (CodeStage.AntiCheat.ObscuredTypes): holds a bool
// (no real obfuscation), converts implicitly to and from bool, and keeps the crypto key it is given.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		static byte cryptoKey;

		[UnityEngine.SerializeField]
		private bool hiddenValue;

		private ObscuredBool(bool value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(byte newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredBool(bool value)
		{
			return new ObscuredBool(value);
		}

		public static implicit operator bool(ObscuredBool value)
		{
			return value.hiddenValue;
		}

		public bool Equals(ObscuredBool other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredBool && Equals((ObscuredBool)obj);
		}

		public override int GetHashCode()
		{
			return hiddenValue.GetHashCode();
		}

		public override string ToString()
		{
			return hiddenValue.ToString();
		}
	}
}
