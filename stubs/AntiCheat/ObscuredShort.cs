// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredShort (CodeStage.AntiCheat.ObscuredTypes): holds a short
// (no real obfuscation), converts implicitly to and from short, and keeps the crypto key it is given.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredShort : IEquatable<ObscuredShort>, IFormattable
	{
		static short cryptoKey;

		[UnityEngine.SerializeField]
		private short hiddenValue;

		private ObscuredShort(short value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(short newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredShort(short value)
		{
			return new ObscuredShort(value);
		}

		public static implicit operator short(ObscuredShort value)
		{
			return value.hiddenValue;
		}

		public static ObscuredShort operator ++(ObscuredShort input)
		{
			input.hiddenValue++;
			return input;
		}

		public static ObscuredShort operator --(ObscuredShort input)
		{
			input.hiddenValue--;
			return input;
		}

		public bool Equals(ObscuredShort other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredShort && Equals((ObscuredShort)obj);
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
