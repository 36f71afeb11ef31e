/*
 * Animates the vertical middle offset from its value at Init to a fixed end, keeping the start's
 * unit type.
 */
namespace LanteTra.UI.Animations
{
	public class Middle : KeyFrame
	{
		float startValue;
		float endValue;

		SUnit unitType;

		public Middle(float dest)
		{
			endValue = dest;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
			// Only middle-aligned elements are accepted; the start comes from verticalRaw, while
			// Update writes middle.
			if(this.target.GetAlignV() != ElementAlignV.middle)
			{
				throw new System.Exception("Animation init exception");
			}
			Unit x = this.target.verticalRaw;
			startValue = x.value;
			unitType = x.type;
		}

		public override void Update(float progress)
		{
			target.middle = new Unit((endValue - startValue) * progress + startValue, unitType);
		}
	}
}
