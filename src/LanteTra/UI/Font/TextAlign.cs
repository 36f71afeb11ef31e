namespace LanteTra.UI.Font
{
	/// <summary>
	/// Horizontal alignment of text lines in their area.
	/// </summary>
	public enum TextAlign
	{
		left,
		center,
		right
	}
}
