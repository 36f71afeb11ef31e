namespace Durak.Table
{
	/// <summary>
	/// The "state" of a table definition, as the server numbers it.
	/// </summary>
	public enum TableState
	{
		waitConfirm = 1,
		gameInProgress = 2
	}
}
