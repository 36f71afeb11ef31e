using LanteTra.UI;
using UnityEngine;

namespace Durak.UI.Animator
{
	/// <summary>
	/// A transform state that a TransformAnimator advances every frame and applies to its target:
	/// a rotation in radians and a uniform scale. The base state keeps the identity values.
	/// </summary>
	public class AnimatorState
	{
		protected float flatRotation;
		protected float scale = 1f;

		public AnimatorState()
		{
		}

		public virtual void Update(float dT)
		{
		}

		/// <summary>
		/// Writes only the values that changed, so a resting state costs the target nothing.
		/// </summary>
		public void Apply(TexturedRect target)
		{
			float angle = flatRotation * Mathf.Rad2Deg;
			if (target.rotationAngle != angle)
				target.rotationAngle = angle;
			if (target.scale.x != scale || target.scale.y != scale)
				target.scale = new Vector2(scale, scale);
		}
	}
}
