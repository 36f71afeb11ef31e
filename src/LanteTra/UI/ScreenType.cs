namespace LanteTra.UI
{
	/// <summary>
	/// The screen's shape by its width / height ratio (see GUI.UpdateScreenSize).
	/// </summary>
	public enum ScreenType
	{
		normal,
		tall,
		extraTall
	}
}
