namespace Durak.UI
{
	/// <summary>
	/// Says there are not enough crystals; it shows itself.
	/// </summary>
	public class NotCrystallWindow : Windows.MessageWindow
	{
		public NotCrystallWindow() : base("message.title2", "window.notcrystal.text", true)
		{
			CreateButton("button.ok", Close);
		}
	}
}
