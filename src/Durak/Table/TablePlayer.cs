using System.Collections.Generic;
using UnityEngine;
using Durak.UI;

namespace Durak.Table
{
	/// <summary>
	/// One seat at the table: who sits there and the cards in hand. cards and playerCardsList are
	/// index-aligned, and the index is the hand index the server uses, so cards are only appended
	/// or taken out in place.
	/// </summary>
	public class TablePlayer
	{
		/// <summary>
		/// Layout parameters of one hand card, eased by Update. posX places the card along the fan
		/// and posY lifts the selected card.
		/// </summary>
		public class PlayerCardPlace
		{
			public Card card;
			public float posX;
			public float posY;
		}

		public int slot;
		public string userId;
		public string name;
		public ulong avatar;
		public bool current;
		/// <summary>
		/// The seat widget; GUI_Table_Classic sets it when it lays out the seat.
		/// </summary>
		public TablePlayerSlot holder;
		public List<Card> cards = new List<Card>();
		public List<PlayerCardPlace> playerCardsList = new List<PlayerCardPlace>();

		Table table;

		public TablePlayer(int slot, Table table)
		{
			this.slot = slot;
			this.table = table;
		}

		/// <summary>
		/// Where card index i of n rests. The local fan spans about -0.9..0.9 (the table scales it
		/// by 0.3) and tightens beyond six cards; opponents step one unit a card. posX grows with
		/// the index, and the table lifts a card away from the camera by its posX, so where two
		/// cards overlap the lower index lies on top: the one Table's pick loop chooses. The hand
		/// holder's right axis points to the screen's left, so the first card lies rightmost.
		/// </summary>
		float TargetX(int i, int n)
		{
			float half = (n - 1) * 0.5f;
			float step = 1f;
			if (current)
				step = half > 0 ? Mathf.Min(0.35f, 0.9f / half) : 0f;
			return (i - half) * step;
		}

		/// <summary>
		/// Eases every card toward its place; the local player's card at table.selectedCardIndex
		/// is raised.
		/// </summary>
		public void Update(float dTime)
		{
			float k = Mathf.Min(1f, dTime * 10f);
			int n = playerCardsList.Count;
			for (int i = 0; i < n; i++)
			{
				PlayerCardPlace place = playerCardsList[i];
				float lift = current && i == table.selectedCardIndex ? 1f : 0f;
				place.posX += (TargetX(i, n) - place.posX) * k;
				place.posY += (lift - place.posY) * k;
			}
		}

		public void AddCard(Card card)
		{
			cards.Add(card);
			PlayerCardPlace place = new PlayerCardPlace();
			place.card = card;
			place.posX = TargetX(cards.Count - 1, cards.Count);
			playerCardsList.Add(place);
			UpdateStatusLabel();
		}

		/// <summary>
		/// Takes a played card out of the hand and gives it the played value. The local player's
		/// card is found by its value; an opponent's hidden card is taken at the server's hand
		/// index (the last card when the index is out of range).
		/// </summary>
		public Card TakeCard(int cardHash, int index)
		{
			int i = current ? cards.FindIndex(c => c.GetCardHash() == cardHash) : -1;
			if (i < 0)
				i = Mathf.Min(index, cards.Count - 1);
			Card card = cards[i];
			cards.RemoveAt(i);
			playerCardsList.RemoveAt(i);
			card.SetValue(cardHash);
			UpdateStatusLabel();
			return card;
		}

		public void UpdateStatusLabel()
		{
			if (holder != null && !holder.removed)
				holder.updateCounter(cards.Count);
		}

		public void DestroyCards()
		{
			foreach (Card card in cards)
				card.Remove();
			cards.Clear();
			playerCardsList.Clear();
			UpdateStatusLabel();
		}

		public void PlayerJoin(string playerId)
		{
			userId = playerId;
		}

		/// <summary>
		/// The seat becomes empty: its cards are destroyed and who sat there is forgotten.
		/// </summary>
		public void ClearPlace()
		{
			DestroyCards();
			userId = null;
			name = null;
			avatar = 0;
			current = false;
		}
	}
}
