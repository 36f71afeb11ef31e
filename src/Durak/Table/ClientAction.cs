namespace Durak.Table
{
	/// <summary>
	/// The "action" of a table.Action request, as the server numbers it.
	/// </summary>
	public enum ClientAction
	{
		setReadyFlag = 1,
		placeCardonTable = 2,
		biteCard = 3,
		pickUpCards = 4,
		passing = 5
	}
}
