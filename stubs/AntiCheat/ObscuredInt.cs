// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt (CodeStage.AntiCheat.ObscuredTypes): holds an int
// (no real obfuscation), converts implicitly to and from int, and keeps the crypto key it is given.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
	{
		static int cryptoKey;

		[UnityEngine.SerializeField]
		private int hiddenValue;

		private ObscuredInt(int value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(int newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.hiddenValue;
		}

		public static ObscuredInt operator ++(ObscuredInt input)
		{
			input.hiddenValue++;
			return input;
		}

		public static ObscuredInt operator --(ObscuredInt input)
		{
			input.hiddenValue--;
			return input;
		}

		public bool Equals(ObscuredInt other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredInt && Equals((ObscuredInt)obj);
		}

		public override int GetHashCode()
		{
			return hiddenValue.GetHashCode();
		}

		public override string ToString()
		{
			return hiddenValue.ToString();
		}

		public string ToString(string format)
		{
			return hiddenValue.ToString(format);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return hiddenValue.ToString(format, provider);
		}
	}
}
