using UnityEngine;

namespace Durak.Table
{
	/// <summary>
	/// A player puts a card on the next free table slot. The table eases the card's position to
	/// the slot; this routine turns it to the slot's rotation.
	/// </summary>
	public class TE_PlaceCard : TableRoutine
	{
		const float duration = 0.35f;

		TablePlayer player;
		int cardHash;
		int index;
		Card card;
		Quaternion from;
		int tableSlot;

		/// <param name="index">The hand index of the card, as the server has it.</param>
		public TE_PlaceCard(TablePlayer player, int cardHash, int index)
		{
			this.player = player;
			this.cardHash = cardHash;
			this.index = index;
		}

		protected override void Begin()
		{
			card = player.TakeCard(cardHash, index);
			// A dragged card stayed fixed where it was dropped; on the table it is free again.
			card.fixedPosition = false;
			from = card.rotation;
			tableSlot = table.GetFreeTableSlot();
			table.PlaceCardOnTable(card);
		}

		protected override bool Step()
		{
			return Turn(card, from, table.GetCardOnTableTransform(tableSlot, false).rotation, duration);
		}
	}
}
