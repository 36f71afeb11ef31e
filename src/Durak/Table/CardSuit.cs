namespace Durak.Table
{
	/// <summary>
	/// The value is the column of the suit in the card texture and the tens part of a card hash
	/// (suit * 20 + rank).
	/// </summary>
	public enum CardSuit
	{
		hearts = 0,
		diamonds = 1,
		clubs = 2,
		spades = 3
	}
}
