/*
 * Sends the table cards to the discard pile: Begin empties the table's lists and records each
 * card's start pose, then Step slides every card to the trash pose.
 */
namespace Durak.Table
{
	/// <summary>
	/// "Done": every table card goes to the discard pile.
	/// </summary>
	public class TE_ClearTablePassing : TableRoutine
	{
		const float duration = 0.4f;

		Card[] cards;
		CardTransform[] from;
		CardTransform[] to;

		protected override void Begin()
		{
			cards = table.GetOnTableCards();
			table.ClearOnTableCards();
			from = new CardTransform[cards.Length];
			to = new CardTransform[cards.Length];
			for (int i = 0; i < cards.Length; i++)
			{
				from[i] = new CardTransform(cards[i].position, cards[i].rotation);
				to[i] = table.GetTrashPosition();
				table.PlaceCardToTrash(cards[i]);
			}
		}

		protected override bool Step()
		{
			for (int i = 0; i < cards.Length; i++)
				Move(cards[i], from[i], to[i], time / duration);
			// Move clamps the fraction to 1, so a late frame leaves cards exactly on the trash
			// pose.
			return time >= duration;
		}
	}
}
