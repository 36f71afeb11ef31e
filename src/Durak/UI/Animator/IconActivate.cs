using UnityEngine;

namespace Durak.UI.Animator
{
	/// <summary>
	/// Short bounce of a bottom-menu icon: Activate replays a swell with a damped wobble that
	/// settles back to the identity transform.
	/// </summary>
	public class IconActivate : AnimatorState
	{
		const float duration = 0.5f;
		float time = duration;

		public void Activate()
		{
			time = 0;
		}

		public override void Update(float dT)
		{
			if (time >= duration)
			{
				flatRotation = 0;
				scale = 1f;
				return;
			}
			time = Mathf.Min(time + dT, duration);
			float p = time / duration;
			float fade = 1f - p;
			scale = 1f + 0.25f * Mathf.Sin(p * Mathf.PI) * fade;
			flatRotation = Mathf.Sin(p * Mathf.PI * 4f) * 0.15f * fade;
		}
	}
}
