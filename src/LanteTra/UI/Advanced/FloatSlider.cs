using System;
using UnityEngine;

namespace LanteTra.UI.Advanced
{
	/*
		FloatSlider - IntSlider's twin for a float range, without ticks
			bar     - a StretchHorizontal child: left cap, stretched middle, right cap
			runner  - a TexturedRect over the bar, centred on the value
		The value maps onto the bar between the cap paddings. With stretching set the bar
		ends under the runner, like a progress bar; without it the bar spans the whole slider.
	 */
	public class FloatSlider : Rect
	{
		readonly float min, max;
		float _value;
		protected bool stretching;
		public event Action<FloatSlider, float> onChange;

		StretchHorizontal bar;
		Unit barCapSize;
		Unit barPadding;
		TexturedRect runner;
		AtlasSprite runnerSprite;

		public FloatSlider(float min, float max, float current)
		{
			this.min = min;
			this.max = max;
			_value = Mathf.Clamp(current, Mathf.Min(min, max), Mathf.Max(min, max));
			runner = new TexturedRect()
					.Style("z-index:5;")
					.SetOuter()
					.IgnoreEvents()
					.AppendTo(this) as TexturedRect;
			OnFingerDown(OnFingerDown);
		}

		bool fingerBuisy;
		/// <summary>
		/// One finger drives the slider at a time: the value jumps under the finger and follows it
		/// until release.
		/// </summary>
		void OnFingerDown(Element sender, Event evnt)
		{
			if (fingerBuisy) { return; }
			fingerBuisy = true;
			FingerTouchState fingerState = evnt.touchState;
			FollowFinger(fingerState);
			fingerState.onUpdate += FollowFinger;
			fingerState.onEnded += (FingerTouchState f) => {
				fingerBuisy = false;
			};
		}

		void FollowFinger(FingerTouchState f)
		{
			if (removed) { return; }
			float padding = Px(barPadding);
			float span = v2Size.x - padding * 2f;
			float t = span > 0f ? Mathf.Clamp01((f.position.x - v2Position.x - padding) / span) : 0f;
			float v = min + (max - min) * t;
			if (v == _value) { return; }
			_value = v;
			Place();
			if (onChange != null) { onChange(this, v); }
		}

		float Px(Unit u)
		{
			return u.type == SUnit.screenHeight ? u.value * owner.screenHeight : u.value;
		}

		/// <summary>
		/// capSize: the drawn cap width; capOffset: the padding at each end where the range
		/// starts and stops; spriteCapSize: the cap width on the texture (pixels, or uv).
		/// </summary>
		protected void SetStretch(Unit capSize, Unit capOffset, AtlasSprite stretchSprite, Unit spriteCapSize)
		{
			if (bar != null) { bar.Remove(); }
			barCapSize = capSize;
			barPadding = capOffset;
			bar = new StretchHorizontal(capSize).SetSprite(stretchSprite, spriteCapSize);
			bar.Style("left:0px;top:0px;").IgnoreEvents().AppendTo(this);
			height = stretchSprite.height;
			Place();
		}

		/// <summary>
		/// runnerOffset is the runner's top against the slider's.
		/// </summary>
		protected void SetRunner(Unit runnerOffset, AtlasSprite runnerSprite)
		{
			this.runnerSprite = runnerSprite;
			runner.SetSprite(runnerSprite);
			runner.top = runnerOffset;
			Place();
		}

		/// <summary>
		/// Puts the runner's centre on the value and, when stretching, ends the bar there (never
		/// shorter than its two caps).
		/// </summary>
		void Place()
		{
			float padding = Px(barPadding);
			float t = max != min ? (_value - min) / (max - min) : 0f;
			float x = padding + (v2Size.x - padding * 2f) * t;
			if (runnerSprite != null)
			{
				runner.left = new Unit(x - Px(runnerSprite.width) * 0.5f);
			}
			if (bar != null)
			{
				bar.width = new Unit(stretching ? Mathf.Max(x, Px(barCapSize) * 2f) : v2Size.x);
			}
		}

		public override Element SetSize(Vector2 v2NS)
		{
			if (removed || v2NS == v2Size) { return this; }
			base.SetSize(v2NS);
			Place();
			return this;
		}
	}
}
