// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredUInt (CodeStage.AntiCheat.ObscuredTypes): holds a uint
// (no real obfuscation), converts implicitly to and from uint, and keeps the crypto key it is given.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredUInt : IEquatable<ObscuredUInt>, IFormattable
	{
		static uint cryptoKey;

		[UnityEngine.SerializeField]
		private uint hiddenValue;

		private ObscuredUInt(uint value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(uint newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredUInt(uint value)
		{
			return new ObscuredUInt(value);
		}

		public static implicit operator uint(ObscuredUInt value)
		{
			return value.hiddenValue;
		}

		public static ObscuredUInt operator ++(ObscuredUInt input)
		{
			input.hiddenValue++;
			return input;
		}

		public static ObscuredUInt operator --(ObscuredUInt input)
		{
			input.hiddenValue--;
			return input;
		}

		public bool Equals(ObscuredUInt other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredUInt && Equals((ObscuredUInt)obj);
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
