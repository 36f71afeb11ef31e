using LanteTra.UI;
using UnityEngine;
using Rect = LanteTra.UI.Rect;

namespace Durak.UI.Animator
{
	/// <summary>
	/// Drives an AnimatorState every frame and applies its transform to the target rect.
	/// </summary>
	public class TransformAnimator : Rect
	{
		readonly TexturedRect target;
		AnimatorState state = new Identity();

		public TransformAnimator(TexturedRect target)
		{
			this.target = target;
			SetName("TransformAnimator");
		}

		public void SetState(AnimatorState state)
		{
			this.state = state;
		}

		public override void Update()
		{
			base.Update();
			if (target.removed)
				return;
			state.Update(Time.deltaTime);
			state.Apply(target);
		}
	}
}
