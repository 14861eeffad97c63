// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredString (CodeStage.AntiCheat.ObscuredTypes): holds a string,
// converts implicitly to and from string, and EncryptDecrypt XORs a string with the crypto key (applying it twice
// gives the string back).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public sealed class ObscuredString
	{
		static string cryptoKey = "4441";

		[UnityEngine.SerializeField]
		private string hiddenValue;

		private ObscuredString(string value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(string newKey)
		{
			cryptoKey = newKey;
		}

		public static string EncryptDecrypt(string value)
		{
			return EncryptDecrypt(value, string.Empty);
		}

		public static string EncryptDecrypt(string value, string key)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			if (string.IsNullOrEmpty(key))
			{
				key = cryptoKey;
			}
			char[] result = new char[value.Length];
			for (int i = 0; i < value.Length; i++)
			{
				result[i] = (char)(value[i] ^ key[i % key.Length]);
			}
			return new string(result);
		}

		public static implicit operator ObscuredString(string value)
		{
			return value == null ? null : new ObscuredString(value);
		}

		public static implicit operator string(ObscuredString value)
		{
			return value == null ? null : value.hiddenValue;
		}

		public override bool Equals(object obj)
		{
			ObscuredString other = obj as ObscuredString;
			return other != null && hiddenValue == other.hiddenValue;
		}

		public override int GetHashCode()
		{
			return hiddenValue.GetHashCode();
		}

		public override string ToString()
		{
			return hiddenValue;
		}
	}
}
