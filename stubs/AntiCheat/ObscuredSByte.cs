// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredSByte (CodeStage.AntiCheat.ObscuredTypes): holds a sbyte
// (no real obfuscation), converts implicitly to and from sbyte, and keeps the crypto key it is given.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredSByte : IEquatable<ObscuredSByte>, IFormattable
	{
		static sbyte cryptoKey;

		[UnityEngine.SerializeField]
		private sbyte hiddenValue;

		private ObscuredSByte(sbyte value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(sbyte newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredSByte(sbyte value)
		{
			return new ObscuredSByte(value);
		}

		public static implicit operator sbyte(ObscuredSByte value)
		{
			return value.hiddenValue;
		}

		public static ObscuredSByte operator ++(ObscuredSByte input)
		{
			input.hiddenValue++;
			return input;
		}

		public static ObscuredSByte operator --(ObscuredSByte input)
		{
			input.hiddenValue--;
			return input;
		}

		public bool Equals(ObscuredSByte other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredSByte && Equals((ObscuredSByte)obj);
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
