namespace LanteTra.UI.Font
{
	/// <summary>
	/// Vertical alignment of a text block in its area.
	/// </summary>
	public enum TextVAlign
	{
		top,
		middle,
		bottom
	}
}
