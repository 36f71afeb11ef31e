namespace Durak.Table
{
	/// <summary>
	/// How the game ended for the local player.
	/// </summary>
	public enum GameEndingStatus
	{
		undefiend,
		win,
		lose,
		draw
	}
}
