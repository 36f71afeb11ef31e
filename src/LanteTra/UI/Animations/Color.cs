/*
 * Keyframes that interpolate colour, saturation, alpha, pixel size correction and stencil fade by
 * progress. The single-target constructors set needInit so Init reads the start value from the
 * element, while the constructors that take both ends keep the given start. The Unity Lerp calls
 * clamp progress to 0..1.
 */
using UnityEngine;
namespace LanteTra.UI.Animations
{
	public class Color : KeyFrame
	{
		UnityEngine.Color startValue, endValue;
		bool needInit;

		public Color(UnityEngine.Color dest)
		{
			endValue = dest;
			needInit = true;
		}

		public Color(float r, float g, float b, float a)
		{
			endValue = new UnityEngine.Color(r, g, b, a);
			needInit = true;
		}

		/// <summary>
		/// needInit stays false, so Init keeps this start instead of reading the target.
		/// </summary>
		public Color(UnityEngine.Color src, UnityEngine.Color dest)
		{
			startValue = src;
			endValue = dest;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
			if(needInit)
			{
				startValue = this.target.color;
			}
		}

		public override void Update(float progress)
		{
			target.color = UnityEngine.Color.Lerp(startValue, endValue, progress);
		}
	}

	public class Saturation : KeyFrame
	{
		float startValue, endValue;
		bool needInit;

		public Saturation(float dest)
		{
			endValue = dest;
			needInit = true;
		}

		public Saturation(float src, float dest)
		{
			startValue = src;
			endValue = dest;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
			if(needInit)
			{
				startValue = this.target.saturation;
			}
		}

		public override void Update(float progress)
		{
			target.saturation = Mathf.Lerp(startValue, endValue, progress);
		}
	}

	public class Opacity : KeyFrame
	{
		float startValue, endValue;
		bool needInit;

		public Opacity(float dest)
		{
			endValue = dest;
			needInit = true;
		}

		public Opacity(float source, float dest)
		{
			startValue = source;
			endValue = dest;
			needInit = false;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
			if (needInit)
			{
				startValue = this.target.color.a;
			}
		}

		public override void Update(float progress)
		{
			// RGB is taken from the target's current colour on each update, so only alpha is
			// driven.
			UnityEngine.Color newColor = target.color;
			newColor.a = Mathf.Lerp(startValue, endValue, progress);
			target.color = newColor;
		}
	}

	public class PixrlCorrection : KeyFrame
	{
		StyleRect startValue, endValue;
		public PixrlCorrection(StyleRect dest)
		{
			endValue = dest;
		}

		/// <summary>
		/// Uses the same pixel margin on all four sides.
		/// </summary>
		public PixrlCorrection(float margin)
		{
			endValue = new StyleRect(margin, margin, margin, margin, SUnit.pixel);
		}

		/// <summary>
		/// Turns endValue into a difference from the current correction, so Update adds delta *
		/// progress; e.g. start left 2 and dest 6 give a delta of 4, and progress 0.5 gives 4. The
		/// result keeps the start's unit type.
		/// </summary>
		internal override void Init(Element target)
		{
			base.Init(target);
			startValue = this.target.pixelSizeCorrect;
			endValue.left -= startValue.left;
			endValue.right-= startValue.right;
			endValue.top -= startValue.top;
			endValue.bottom -= startValue.bottom;
		}

		public override void Update(float progress)
		{
			target.pixelSizeCorrect = new StyleRect(startValue.left + endValue.left * progress,
													startValue.top + endValue.top * progress,
													startValue.right + endValue.right * progress,
													startValue.bottom + endValue.bottom * progress,
													startValue.unitType);
		}
	}

	public class Stencil_Fade : KeyFrame
	{
		Vector2 startValue, endValue;
		public Stencil_Fade(float srcLow, float destLow, float srcHigh, float destHigh)
		{
			startValue = new Vector2(srcLow, srcHigh);
			endValue = new Vector2(destLow, destHigh);
		}

		internal override void Init(Element target)
		{
			base.Init(target);
		}

		/// <summary>
		/// Nothing is read from the target; both fade bounds are lerped and applied together.
		/// </summary>
		public override void Update(float progress)
		{
			Vector2 stencilCurrent = Vector2.Lerp(startValue, endValue, progress);
			target.SetStencilFade(stencilCurrent.x, stencilCurrent.y);
		}
	}
}
