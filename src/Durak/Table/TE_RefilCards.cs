namespace Durak.Table
{
	/// <summary>
	/// Deals cards from the top of the deck into a seat's hand, one card after another. The local
	/// player's cards get their values; an opponent's stay hidden.
	/// </summary>
	public class TE_RefilCards : TableRoutine
	{
		const float flight = 0.15f;

		int owner;
		int[] cardHashes;
		int count;
		int dealt;
		Card card;
		CardTransform from;

		public TE_RefilCards(int owner, int count)
		{
			this.owner = owner;
			this.count = count;
		}

		public TE_RefilCards(int owner, int[] cardHashes)
		{
			this.owner = owner;
			this.cardHashes = cardHashes;
			count = cardHashes.Length;
		}

		protected override void Begin()
		{
		}

		protected override bool Step()
		{
			if (card != null)
			{
				TablePlayer player = table.GetPlayer(owner);
				Move(card, from, HandTransform(owner, player.cards.IndexOf(card)), time / flight);
				if (time < flight)
					return false;
				// Released, the card follows the hand layout again.
				card.fixedPosition = false;
				card = null;
			}
			if (dealt == count)
				return true;
			card = table.GetCardTopDeckCard();
			if (cardHashes != null)
				card.SetValue(cardHashes[dealt]);
			card.fixedPosition = true;
			from = new CardTransform(card.position, card.rotation);
			table.GetPlayer(owner).AddCard(card);
			dealt++;
			time = 0;
			return false;
		}
	}
}
