namespace LanteTra.UI.Font
{
	/// <summary>
	/// How a font's texture is drawn: as a signed distance field or as plain pixels.
	/// </summary>
	public enum FontRenderMode
	{
		destantionField,
		pixelCorrection
	}
}
