/*
 * Shows or hides the target only once progress reaches 1, so the element keeps its visibility
 * until then. The call repeats on every update at or past 1.
 */
namespace LanteTra.UI.Animations
{
	public class SetVisibility : KeyFrame
	{
		bool visibility;
		public SetVisibility(bool visibility)
		{
			this.visibility = visibility;
		}

		internal override void Init(Element target)
		{
			base.Init(target);
		}

		public override void Update(float progress)
		{
			if(progress >= 1.0f)
			{
				if(visibility)
				{
					target.Show();
				}else{
					target.Hide();
				}
			}
		}
	}
}
