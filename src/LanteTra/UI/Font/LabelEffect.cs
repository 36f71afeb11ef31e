namespace LanteTra.UI.Font
{
	/// <summary>
	/// The distance-field effect a Label draws.
	/// </summary>
	public enum LabelEffect
	{
		none,
		stroke,
		overGlow,
		dropShadow
	}
}
