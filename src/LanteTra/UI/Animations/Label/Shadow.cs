/*
 * Animates a Label's SDF drop shadow by lerping colour, width, smoothness and offset between start
 * and end values. Init rejects any target that is not a Label. Width, smoothness and offset are
 * not clamped, unlike the colour.
 */
using System;
using UnityEngine;

namespace LanteTra.UI.Animations.Label
{
	using Color = UnityEngine.Color;
	public class Shadow : KeyFrame
	{
		Color colorS, colorE;
		float widthS, widthE, smoothS, smoothE;
		LanteTra.UI.Label targetLabel;

		Vector2 offsetS;
		Vector2 offsetD;


		public Shadow(Color colorS, float widthS, float smoothS, Vector2 offsetS,
					  Color colorE, float widthE, float smoothE, Vector2 offsetE)
		{
			this.colorS = colorS;
			this.widthS = widthS;
			this.smoothS = smoothS;

			this.colorE = colorE;
			this.widthE = widthE;
			this.smoothE = smoothE;

			this.offsetS = offsetS;
			// The offset is kept as a difference, e.g. (0,0) to (2,-2) at progress 0.5 gives
			// (1,-1).
			offsetD = offsetE - offsetS;
		}

		internal override void Init(Element target)
		{
			this.targetLabel = target as LanteTra.UI.Label;
			if (targetLabel == null)
			{
				throw new System.Exception("Need Label as target Shadow");
			}
			base.Init(target);
		}

		public override void Update(float progress)
		{
			//	calculate
			targetLabel.SDF_Effect_DropShadow(Color.Lerp(colorS, colorE, progress),
											 widthS + (widthE - widthS) * progress,
											 smoothS + (smoothE - smoothS) * progress,
											 offsetS + offsetD * progress);
		}
	}
}
