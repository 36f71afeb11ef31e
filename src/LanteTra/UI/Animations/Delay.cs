/*
 * A keyframe whose Update changes nothing, so the target stays as it is for the keyframe's whole
 * span.
 */
namespace LanteTra.UI.Animations
{
	public class Delay : KeyFrame
	{
		public Delay()
		{
			
		}

		internal override void Init(Element target)
		{
			base.Init(target);
		}

		public override void Update(float progress)
		{

		}
	}
}
