// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredVector2 (CodeStage.AntiCheat.ObscuredTypes): holds a
// UnityEngine.Vector2 (no real obfuscation), converts implicitly to and from it, and keeps the crypto key it is given.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredVector2 : IEquatable<ObscuredVector2>
	{
		static int cryptoKey;

		[SerializeField]
		private Vector2 hiddenValue;

		private ObscuredVector2(Vector2 value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(int newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredVector2(Vector2 value)
		{
			return new ObscuredVector2(value);
		}

		public static implicit operator Vector2(ObscuredVector2 value)
		{
			return value.hiddenValue;
		}

		public bool Equals(ObscuredVector2 other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredVector2 && Equals((ObscuredVector2)obj);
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
