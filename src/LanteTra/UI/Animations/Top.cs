/*
 * Animates the top offset from its value at Init to a fixed end, keeping the start's unit type.
 */
using UnityEngine;

namespace LanteTra.UI.Animations
{
	public class Top : KeyFrame
	{
		float startValue;
		float endValue;

		SUnit unitType;

		public Top(float dest)
		{
			endValue = dest;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
			Unit x = this.target.top;
			startValue = x.value;
			unitType = x.type;
		}

		/// <summary>
		/// Replaces both ends; if called after Init, it overrides the start read from the target,
		/// while the unit type from Init stays.
		/// </summary>
		public void ChangeValues(float source, float dest)
		{
			endValue = dest;
			startValue = source;
		}

		public override void Update(float progress)
		{
			target.top = new Unit((endValue - startValue) * progress + startValue, unitType);
		}
	}
}
