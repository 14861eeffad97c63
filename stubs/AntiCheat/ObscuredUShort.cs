// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredUShort (CodeStage.AntiCheat.ObscuredTypes): holds a ushort
// (no real obfuscation), converts implicitly to and from ushort, and keeps the crypto key it is given.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredUShort : IEquatable<ObscuredUShort>, IFormattable
	{
		static ushort cryptoKey;

		[UnityEngine.SerializeField]
		private ushort hiddenValue;

		private ObscuredUShort(ushort value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(ushort newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredUShort(ushort value)
		{
			return new ObscuredUShort(value);
		}

		public static implicit operator ushort(ObscuredUShort value)
		{
			return value.hiddenValue;
		}

		public static ObscuredUShort operator ++(ObscuredUShort input)
		{
			input.hiddenValue++;
			return input;
		}

		public static ObscuredUShort operator --(ObscuredUShort input)
		{
			input.hiddenValue--;
			return input;
		}

		public bool Equals(ObscuredUShort other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredUShort && Equals((ObscuredUShort)obj);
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
