namespace Durak
{
	/// <summary>
	/// The session's player as the table code names it: the same id as PlayerState.userID.
	/// </summary>
	public static class Game
	{
		public static string userID
		{
			get { return Progress.PlayerState.userID; }
		}
	}
}
