// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredFloat (CodeStage.AntiCheat.ObscuredTypes): holds a float
// (no real obfuscation), converts implicitly to and from float, and keeps the crypto key it is given.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>, IFormattable
	{
		static int cryptoKey;

		[UnityEngine.SerializeField]
		private float hiddenValue;

		private ObscuredFloat(float value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(int newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredFloat(float value)
		{
			return new ObscuredFloat(value);
		}

		public static implicit operator float(ObscuredFloat value)
		{
			return value.hiddenValue;
		}

		public static ObscuredFloat operator ++(ObscuredFloat input)
		{
			input.hiddenValue++;
			return input;
		}

		public static ObscuredFloat operator --(ObscuredFloat input)
		{
			input.hiddenValue--;
			return input;
		}

		public bool Equals(ObscuredFloat other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredFloat && Equals((ObscuredFloat)obj);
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
