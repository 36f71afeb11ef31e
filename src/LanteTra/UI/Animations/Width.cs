/*
 * Animates width from its value at Init to a fixed end, keeping the start's unit type; e.g. start
 * 100, end 200 at progress 0.5 gives 150.
 */
namespace LanteTra.UI.Animations
{
	public class Width : KeyFrame
	{
		float startValue;
		float endValue;

		SUnit unitType;

		public Width(float dest)
		{
			endValue = dest;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
			Unit x = this.target.width;
			startValue = x.value;
			unitType = x.type;
		}

		public override void Update(float progress)
		{
			target.width = new Unit((endValue - startValue) * progress + startValue, unitType);
		}
	}
}
