// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredQuaternion (CodeStage.AntiCheat.ObscuredTypes): holds a
// UnityEngine.Quaternion (no real obfuscation), converts implicitly to and from it, and keeps the crypto key it is given.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredQuaternion : IEquatable<ObscuredQuaternion>
	{
		static int cryptoKey;

		[SerializeField]
		private Quaternion hiddenValue;

		private ObscuredQuaternion(Quaternion value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(int newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredQuaternion(Quaternion value)
		{
			return new ObscuredQuaternion(value);
		}

		public static implicit operator Quaternion(ObscuredQuaternion value)
		{
			return value.hiddenValue;
		}

		public bool Equals(ObscuredQuaternion other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredQuaternion && Equals((ObscuredQuaternion)obj);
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
