namespace Durak.UI.Windows
{
	/// <summary>
	/// Tells that more is on the way; it shows itself and closes on its button or a tap outside.
	/// </summary>
	public class ComingSoonWindow : MessageWindow
	{
		public ComingSoonWindow() : base("comingsoon.title", "comingsoon.text", true)
		{
			CreateButton("button.ok", Close);
		}
	}
}
