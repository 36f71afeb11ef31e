namespace Durak
{
	/// <summary>
	/// Table mode, sent to the server as its number. The rated 1-vs-1 game is the only one.
	/// </summary>
	public enum GameType
	{
		rating = 1
	}
}
