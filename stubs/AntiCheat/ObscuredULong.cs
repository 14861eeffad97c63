// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredULong (CodeStage.AntiCheat.ObscuredTypes): holds a ulong
// (no real obfuscation), converts implicitly to and from ulong, and keeps the crypto key it is given.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredULong : IEquatable<ObscuredULong>, IFormattable
	{
		static ulong cryptoKey;

		[UnityEngine.SerializeField]
		private ulong hiddenValue;

		private ObscuredULong(ulong value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(ulong newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredULong(ulong value)
		{
			return new ObscuredULong(value);
		}

		public static implicit operator ulong(ObscuredULong value)
		{
			return value.hiddenValue;
		}

		public static ObscuredULong operator ++(ObscuredULong input)
		{
			input.hiddenValue++;
			return input;
		}

		public static ObscuredULong operator --(ObscuredULong input)
		{
			input.hiddenValue--;
			return input;
		}

		public bool Equals(ObscuredULong other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredULong && Equals((ObscuredULong)obj);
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
