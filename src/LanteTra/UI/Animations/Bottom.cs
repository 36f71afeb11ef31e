/*
 * Animates the bottom offset from its value at Init to a fixed end, keeping the start's unit type;
 * start 10, end 50, progress 0.25 gives 20.
 */
namespace LanteTra.UI.Animations
{
	public class Bottom : KeyFrame
	{
		float startValue;
		float endValue;

		SUnit unitType;

		public Bottom(float dest)
		{
			endValue = dest;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
			Unit x = this.target.bottom;
			startValue = x.value;
			unitType = x.type;
		}

		public override void Update(float progress)
		{
			target.bottom = new Unit((endValue - startValue) * progress + startValue, unitType);
		}
	}
}
