using UnityEngine;

namespace GHAnimation
{
	[System.Serializable]
	/// <summary>
	/// Animation operation, defines type and timing of an animation
	/// </summary>
	public class GHAnimationOperation
	{	
		public GHAnimation.GHAnimationType animationType;
		
		public GHTranslation translationOp;
		
		public GHScale scaleOp;

		public GHColor colorOp;

		public GHRotate rotateOp;

		/// <summary>
		/// Seconds to wait after starting this operation before the next one begins.
		/// </summary>
		public float animationTime;
	}
}
