namespace LanteTra.UI
{
	/// <summary>
	/// An element that takes keyboard input while the GUI gives it the focus.
	/// </summary>
	public interface IFocusElement
	{
		Element Element();
		void UpdateInput();
		void InsertString(string input);
		void SetFocus(bool focus);
	}
}
