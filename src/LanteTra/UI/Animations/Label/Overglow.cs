/*
 * Animates a Label's SDF overglow by lerping colour, width and smoothness between a start set and
 * an end set on every update. Colour.Lerp clamps progress, but width and smoothness use plain
 * arithmetic and extrapolate outside 0..1.
 */
using System;
using UnityEngine;

namespace LanteTra.UI.Animations.Label
{
	using Color = UnityEngine.Color;
	public class Overglow : KeyFrame
	{
		Color colorS, colorE;
		float widthS, widthE, smoothS, smoothE;
		LanteTra.UI.Label targetLabel;

		public Overglow(Color colorS, float widthS, float smoothS,
						Color colorE, float widthE, float smoothE)
		{
			this.colorS = colorS;
			this.widthS = widthS;
			this.smoothS = smoothS;

			this.colorE = colorE;
			this.widthE = widthE;
			this.smoothE = smoothE;
		}

		/// <summary>
		/// Any target that is not a Label throws before base Init runs, so nothing is stored for a
		/// wrong target.
		/// </summary>
		internal override void Init(Element target)
		{
			this.targetLabel = target as LanteTra.UI.Label;
			if (targetLabel == null)
			{
				throw new System.Exception("Need Label as target Overglow");
			}
			base.Init(target);
		}

		public override void Update(float progress)
		{
			//	calculate
			targetLabel.SDF_Effect_Overglow( Color.Lerp(colorS, colorE, progress),
											 widthS + (widthE - widthS) * progress,
											 smoothS + (smoothE - smoothS) * progress);
		}
	}
}
