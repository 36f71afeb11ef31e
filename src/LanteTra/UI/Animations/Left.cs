/*
 * Three keyframes for the left, center and right offsets. Each reads its start value and unit type
 * from the target at Init and interpolates linearly toward a fixed end in that unit.
 */
namespace LanteTra.UI.Animations
{
	public class Left : KeyFrame
	{
		float startValue;
		float endValue;

		SUnit unitType;

		public Left(float dest)
		{
			endValue = dest;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
			Unit x = this.target.left;
			startValue = x.value;
			unitType = x.type;
		}

		public override void Update(float progress)
		{
			// Progress is not clamped: start 10, end 30 and progress 1.5 give 40.
			target.left = new Unit((endValue - startValue) * progress + startValue, unitType);
		}
	}

	public class Center : KeyFrame
	{
		float startValue;
		float endValue;

		SUnit unitType;

		public Center(float dest)
		{
			endValue = dest;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
			// The end value is read in the same unit type as this start.
			Unit x = this.target.center;
			startValue = x.value;
			unitType = x.type;
		}

		public override void Update(float progress)
		{
			target.center = new Unit((endValue - startValue) * progress + startValue, unitType);
		}
	}

	public class Right : KeyFrame
	{
		float startValue;
		float endValue;

		SUnit unitType;

		public Right(float dest)
		{
			endValue = dest;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
			Unit x = this.target.right;
			startValue = x.value;
			unitType = x.type;
		}

		public override void Update(float progress)
		{
			target.right = new Unit((endValue - startValue) * progress + startValue, unitType);
		}
	}
}
