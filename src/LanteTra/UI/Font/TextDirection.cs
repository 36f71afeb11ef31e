namespace LanteTra.UI.Font
{
	/// <summary>
	/// The direction the pen advances in.
	/// </summary>
	public enum TextDirection
	{
		leftToRight,
		rightToLeft
	}
}
