namespace Durak.Table
{
	/// <summary>
	/// The defender takes every table card into hand, in the order GetOnTableCards gives (each
	/// attacking card followed by its cover), which is the order the server appends them in.
	/// </summary>
	public class TE_PickupCard : TableRoutine
	{
		const float duration = 0.4f;

		int playerIndex;
		Card[] cards;
		CardTransform[] from;

		public TE_PickupCard(int playerIndex)
		{
			this.playerIndex = playerIndex;
		}

		protected override void Begin()
		{
			TablePlayer player = table.GetPlayer(playerIndex);
			cards = table.GetOnTableCards();
			table.ClearOnTableCards();
			from = new CardTransform[cards.Length];
			for (int i = 0; i < cards.Length; i++)
			{
				from[i] = new CardTransform(cards[i].position, cards[i].rotation);
				cards[i].fixedPosition = true;
				player.AddCard(cards[i]);
			}
		}

		protected override bool Step()
		{
			TablePlayer player = table.GetPlayer(playerIndex);
			bool done = time >= duration;
			for (int i = 0; i < cards.Length; i++)
			{
				Move(cards[i], from[i], HandTransform(playerIndex, player.cards.IndexOf(cards[i])), time / duration);
				if (done)
					cards[i].fixedPosition = false;
			}
			return done;
		}
	}
}
