using UnityEngine;

namespace Durak.Table
{
	/// <summary>
	/// The defender covers the table card in a slot with a card from hand. The table eases the
	/// covering card to its place; this routine turns it.
	/// </summary>
	public class TE_BiteCard : TableRoutine
	{
		const float duration = 0.35f;

		int cardHash;
		int cardIndex;
		int slot;
		Card card;
		Quaternion from;

		public TE_BiteCard(int cardHash, int cardIndex, int slot)
		{
			this.cardHash = cardHash;
			this.cardIndex = cardIndex;
			this.slot = slot;
		}

		/// <summary>
		/// The player's own cover can show early only once the card it beats is on the table.
		/// </summary>
		protected override bool CanPredict()
		{
			return slot < table.GetFreeTableSlot();
		}

		protected override void Begin()
		{
			// Roles change as soon as their event is read, while this routine may wait in the
			// queue: after a "done" the old defender is already the attacker. So the cover is the
			// local player's when it holds the card; otherwise it is the defender's, or the
			// attacker's when the local player has become the defender since.
			TablePlayer local = table.currentPlayerIndex != -1 ? table.GetPlayer(table.currentPlayerIndex) : null;
			TablePlayer defender = table.GetPlayer(table.deffenderIndex);
			if (local != null && local.cards.Exists(c => c.GetCardHash() == cardHash))
				defender = local;
			else if (defender == local)
				defender = table.GetPlayer(table.attackerIndex);
			card = defender.TakeCard(cardHash, cardIndex);
			card.fixedPosition = false;
			from = card.rotation;
			table.CoverCardOnTable(card, slot);
		}

		protected override bool Step()
		{
			return Turn(card, from, table.GetCardOnTableTransform(slot, true).rotation, duration);
		}
	}
}
