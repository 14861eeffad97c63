// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredDecimal (CodeStage.AntiCheat.ObscuredTypes): holds a decimal
// (no real obfuscation), converts implicitly to and from decimal, and keeps the crypto key it is given.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredDecimal : IEquatable<ObscuredDecimal>, IFormattable
	{
		static long cryptoKey;

		[UnityEngine.SerializeField]
		private decimal hiddenValue;

		private ObscuredDecimal(decimal value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(long newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredDecimal(decimal value)
		{
			return new ObscuredDecimal(value);
		}

		public static implicit operator decimal(ObscuredDecimal value)
		{
			return value.hiddenValue;
		}

		public static ObscuredDecimal operator ++(ObscuredDecimal input)
		{
			input.hiddenValue++;
			return input;
		}

		public static ObscuredDecimal operator --(ObscuredDecimal input)
		{
			input.hiddenValue--;
			return input;
		}

		public bool Equals(ObscuredDecimal other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredDecimal && Equals((ObscuredDecimal)obj);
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
