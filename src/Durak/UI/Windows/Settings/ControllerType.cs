namespace Durak.UI.Windows.Settings
{
	/// <summary>
	/// Which volume a settings slider row controls.
	/// </summary>
	public enum ControllerType
	{
		music,
		effects
	}
}
