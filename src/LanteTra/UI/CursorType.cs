namespace LanteTra.UI
{
	/// <summary>
	/// none means the element takes its parent's cursor.
	/// </summary>
	public enum CursorType
	{
		none,
		arrow,
		text,
		pointer,
		hand,
		scrollLeft,
		scrollRight,
		scrollUp,
		scrollDown,
		move,
		rotate,
		getInfo,
		useItem
	}
}
