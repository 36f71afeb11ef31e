/*
 * Animates height from its value at Init to a fixed end, keeping the start's unit type; progress
 * is not clamped, so 1.5 overshoots.
 */
namespace LanteTra.UI.Animations
{
	public class Height : KeyFrame
	{
		float startValue;
		float endValue;

		SUnit unitType;

		public Height(float dest)
		{
			endValue = dest;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
			Unit x = this.target.height;
			startValue = x.value;
			unitType = x.type;
		}

		public override void Update(float progress)
		{
			target.height = new Unit((endValue - startValue) * progress + startValue, unitType);
		}
	}
}
