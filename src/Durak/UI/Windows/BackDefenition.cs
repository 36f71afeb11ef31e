namespace Durak.UI.Windows
{
	public enum BackgroundStyle
	{
		dark_Blue
	}

	/// <summary>
	/// Where a window's background sits: top and height in screen heights. Its look is a single
	/// style, which changes nothing.
	/// </summary>
	public class BackDefenition
	{
		public readonly float top;
		public readonly float height;

		public BackDefenition(float top, float height, BackgroundStyle style)
		{
			this.top = top;
			this.height = height;
		}
	}
}
