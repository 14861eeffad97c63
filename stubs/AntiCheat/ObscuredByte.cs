// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredByte (CodeStage.AntiCheat.ObscuredTypes): holds a byte
// (no real obfuscation), converts implicitly to and from byte, and keeps the crypto key it is given.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredByte : IEquatable<ObscuredByte>, IFormattable
	{
		static byte cryptoKey;

		[UnityEngine.SerializeField]
		private byte hiddenValue;

		private ObscuredByte(byte value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(byte newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredByte(byte value)
		{
			return new ObscuredByte(value);
		}

		public static implicit operator byte(ObscuredByte value)
		{
			return value.hiddenValue;
		}

		public static ObscuredByte operator ++(ObscuredByte input)
		{
			input.hiddenValue++;
			return input;
		}

		public static ObscuredByte operator --(ObscuredByte input)
		{
			input.hiddenValue--;
			return input;
		}

		public bool Equals(ObscuredByte other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredByte && Equals((ObscuredByte)obj);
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
