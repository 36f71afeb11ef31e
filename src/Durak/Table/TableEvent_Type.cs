namespace Durak.Table
{
	/// <summary>
	/// The "type" of a table event, as the server numbers it.
	/// </summary>
	public enum TableEvent_Type
	{
		confirmStarted = 1,
		confirmChanged = 2,
		gameStarted = 3,
		gameEnded = 4,
		gameRemoved = 5,
		pickupReady = 6,
		pickupCard = 7,
		passed = 8,
		changeRoles = 9,
		setAttackerIndex = 10,
		playerOut = 11,
		actionTimeoutUpdate = 12,
		refillCards = 13,
		biteCard = 14,
		placeCard = 15,
		playerJoin = 16,
		playerFreePlace = 17,
		playerSayPhrase = 18,
		playerCallEmoji = 19
	}
}
