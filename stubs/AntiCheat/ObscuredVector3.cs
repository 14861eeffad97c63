// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredVector3 (CodeStage.AntiCheat.ObscuredTypes): holds a
// UnityEngine.Vector3 (no real obfuscation), converts implicitly to and from it, and keeps the crypto key it is given.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredVector3 : IEquatable<ObscuredVector3>
	{
		static int cryptoKey;

		[SerializeField]
		private Vector3 hiddenValue;

		private ObscuredVector3(Vector3 value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(int newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredVector3(Vector3 value)
		{
			return new ObscuredVector3(value);
		}

		public static implicit operator Vector3(ObscuredVector3 value)
		{
			return value.hiddenValue;
		}

		public bool Equals(ObscuredVector3 other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredVector3 && Equals((ObscuredVector3)obj);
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
