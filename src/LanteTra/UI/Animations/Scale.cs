/*
 * Scale lerps the element's scale vector from a given or current start to an end. ScaleCustom
 * instead sets the scale straight from AnimationCurves evaluated at progress. Vector2.Lerp clamps
 * progress, but curve evaluation follows whatever the curve holds.
 */
using UnityEngine;

namespace LanteTra.UI.Animations
{
	public class Scale : KeyFrame
	{
		Vector2 startValue;
		Vector2 endValue;

		bool startInited;

		public Scale(Vector2 dest)
		{
			endValue = dest;
		}

		public Scale(Vector2 src, Vector2 dest)
		{
			startInited = true;
			startValue = src;
			endValue = dest;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
			if(!startInited)
			{
				// The start is read from the _scale field, not from the scale property.
				startValue = target._scale;
			}
		}

		public override void Update(float progress)
		{
			target.scale = Vector2.Lerp(startValue, endValue, progress);
		}
	}

	public class ScaleCustom : KeyFrame
	{
		AnimationCurve curveX;
		AnimationCurve curveY;
		bool saparate;

		public ScaleCustom(AnimationCurve curveX, AnimationCurve curveY)
		{
			this.curveX = curveX;
			this.curveY = curveY;
			saparate = true;
		}

		public ScaleCustom(AnimationCurve curveAmbi)
		{
			this.curveX = curveAmbi;
			saparate = false;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
		}

		public override void Update(float progress)
		{
			// In separate mode a null curve gives 1 on its axis. Single-curve mode applies one
			// value to both axes, so its curve must be set.
			if(saparate)
			{
				float x = curveX != null ? curveX.Evaluate(progress) : 1.0f;
				float y = curveY != null ? curveY.Evaluate(progress) : 1.0f;
				target.scale = new Vector2(x, y);
			}else
			{
				float v = curveX.Evaluate(progress);
				target.scale = new Vector2(v, v);
			}
		}
	}
}
