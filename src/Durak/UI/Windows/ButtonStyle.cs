namespace Durak.UI.Windows
{
	/// <summary>
	/// Look of a window button: the blue window button, or the Google Play Games sign-in button.
	/// </summary>
	public enum ButtonStyle
	{
		window_blue,
		auth_GPG
	}
}
