namespace LanteTra.UI.Animations
{
	/// <summary>
	/// One animated property in an Element.Animate segment: Init reads the start values when the
	/// segment starts, Update sets the value for a progress of 0..1.
	/// </summary>
	public abstract class KeyFrame
	{
		protected Element target;

		internal virtual void Init(Element target)
		{
			this.target = target;
		}

		public abstract void Update(float progress);
	}
}
