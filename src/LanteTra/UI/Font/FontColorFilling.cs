namespace LanteTra.UI.Font
{
	/// <summary>
	/// How glyph vertices are coloured: not at all, with textColor, or textColor at the top to textColor2 at the bottom.
	/// </summary>
	public enum FontColorFilling
	{
		none,
		solid,
		verticalGradient
	}
}
