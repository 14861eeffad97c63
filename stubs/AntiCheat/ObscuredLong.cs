// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredLong (CodeStage.AntiCheat.ObscuredTypes): holds a long
// (no real obfuscation), converts implicitly to and from long, and keeps the crypto key it is given.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredLong : IEquatable<ObscuredLong>, IFormattable
	{
		static long cryptoKey;

		[UnityEngine.SerializeField]
		private long hiddenValue;

		private ObscuredLong(long value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(long newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredLong(long value)
		{
			return new ObscuredLong(value);
		}

		public static implicit operator long(ObscuredLong value)
		{
			return value.hiddenValue;
		}

		public static ObscuredLong operator ++(ObscuredLong input)
		{
			input.hiddenValue++;
			return input;
		}

		public static ObscuredLong operator --(ObscuredLong input)
		{
			input.hiddenValue--;
			return input;
		}

		public bool Equals(ObscuredLong other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredLong && Equals((ObscuredLong)obj);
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
