namespace LanteTra.UI.Animations
{
	/// <summary>
	/// Turns the target around z, in degrees; with one value it starts from the current angle.
	/// </summary>
	public class Rotate : KeyFrame
	{
		float startValue;
		float endValue;
		bool startInited;

		public Rotate(float dest)
		{
			endValue = dest;
		}

		public Rotate(float src, float dest)
		{
			startValue = src;
			endValue = dest;
			startInited = true;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
			if (!startInited)
				startValue = target.rotationAngle;
		}

		public override void Update(float progress)
		{
			target.rotationAngle = (endValue - startValue) * progress + startValue;
		}
	}
}
