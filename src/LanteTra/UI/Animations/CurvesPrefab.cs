using UnityEngine;

namespace LanteTra.UI.Animations
{
	/// <summary>
	/// Ready-made easing curves for Element.Animate.
	/// </summary>
	public static class CurvesPrefab
	{
		/// <summary>
		/// Ease-in from 0 to 1: the Hermite keys give value = t * t.
		/// </summary>
		public static readonly AnimationCurve smoothStart = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 2, 2));
	}
}
