// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredChar (CodeStage.AntiCheat.ObscuredTypes): holds a char
// (no real obfuscation), converts implicitly to and from char, and keeps the crypto key it is given.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredChar : IEquatable<ObscuredChar>
	{
		static char cryptoKey;

		[UnityEngine.SerializeField]
		private char hiddenValue;

		private ObscuredChar(char value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(char newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredChar(char value)
		{
			return new ObscuredChar(value);
		}

		public static implicit operator char(ObscuredChar value)
		{
			return value.hiddenValue;
		}

		public static ObscuredChar operator ++(ObscuredChar input)
		{
			input.hiddenValue++;
			return input;
		}

		public static ObscuredChar operator --(ObscuredChar input)
		{
			input.hiddenValue--;
			return input;
		}

		public bool Equals(ObscuredChar other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredChar && Equals((ObscuredChar)obj);
		}

		public override int GetHashCode()
		{
			return hiddenValue.GetHashCode();
		}

		public override string ToString()
		{
			return hiddenValue.ToString();
		}
	}
}
