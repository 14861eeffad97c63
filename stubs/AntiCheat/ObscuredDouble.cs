// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredDouble (CodeStage.AntiCheat.ObscuredTypes): holds a double
// (no real obfuscation), converts implicitly to and from double, and keeps the crypto key it is given.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredDouble : IEquatable<ObscuredDouble>, IFormattable
	{
		static long cryptoKey;

		[UnityEngine.SerializeField]
		private double hiddenValue;

		private ObscuredDouble(double value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(long newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredDouble(double value)
		{
			return new ObscuredDouble(value);
		}

		public static implicit operator double(ObscuredDouble value)
		{
			return value.hiddenValue;
		}

		public static ObscuredDouble operator ++(ObscuredDouble input)
		{
			input.hiddenValue++;
			return input;
		}

		public static ObscuredDouble operator --(ObscuredDouble input)
		{
			input.hiddenValue--;
			return input;
		}

		public bool Equals(ObscuredDouble other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredDouble && Equals((ObscuredDouble)obj);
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
