using UnityEngine;

namespace GHAnimation
{
	public enum GHAnimationType
	{
		Translation,
		Scaling,
		ColorChange,
		Rotating
	}

	[System.Serializable]
	public class GHTranslation
	{
		public GameObject targetGO;

		public bool randomShake;

		public float translateDist_X;

		public float translateDist_Y;

		public float translateTime;
	}

	[System.Serializable]
	public class GHScale
	{
		public GameObject targetGO;

		public float scaleTo;

		public float scaleTime;
	}

	[System.Serializable]
	public class GHColor
	{
		public GameObject targetGO;

		public Color colorTo;

		public float colorTime;
	}

	[System.Serializable]
	public class GHRotate
	{
		public GameObject targetGO;

		public float rotateAngle_x;

		public float rotateAngle_y;

		public float rotateAngle_z;

		public float rotateTime;
	}
}
