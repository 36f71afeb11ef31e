namespace Durak.UI
{
	/// <summary>
	/// Says there is not enough gold for the stake; it shows itself.
	/// </summary>
	public class NotGoldWindow : Windows.MessageWindow
	{
		public NotGoldWindow() : base("message.title2", "window.notgold.text", true)
		{
			CreateButton("button.ok", Close);
		}
	}
}
