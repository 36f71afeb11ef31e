// Stand-in for the game server: one 1-vs-1 game of Durak (36 cards, card hash = suit*20+rank) with its
// event log, move timeouts and the bot that plays seat 1.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public class Table
	{
		// Durak.Table.TableEvent_Type
		const int ConfirmChanged = 2, GameStarted = 3, GameEnded = 4, PickupReady = 6, PickupCard = 7, Passed = 8, ChangeRoles = 9,
			PlayerOut = 11, ActionTimeoutUpdate = 12, RefillCards = 13, BiteCard = 14, PlaceCard = 15;
		public const int PlayerSayPhrase = 18, PlayerCallEmoji = 19;
		// Durak.Table.TableState (1, 2), then the server's own "over".
		public const int WaitConfirm = 1, InProgress = 2, Over = 3;

		class Event
		{
			public int Id, Type;
			public Dictionary<string, object> Data = new Dictionary<string, object>();
		}

		public readonly int Id;
		public readonly Player[] Seats;
		public int State = WaitConfirm;
		readonly ServerSettings settings;
		readonly Random rng;
		readonly Action<Table> ended;
		readonly List<Event> log = new List<Event>();
		readonly List<int> deck = new List<int>(); // deck[0] is the bottom card, the trump
		readonly List<int>[] hands = { new List<int>(), new List<int>() };
		readonly List<int[]> onTable = new List<int[]>(); // {attack, cover or 0}
		readonly bool[] isOut = new bool[2];
		int attacker, defender, trump, deadline;
		bool takes; // the defender said "I take"; the attacker may still add cards
		double lastMove;

		public Table(int id, Player human, Player bot, ServerSettings settings, Action<Table> ended)
		{
			Id = id;
			Seats = new[] { human, bot };
			this.settings = settings;
			this.ended = ended;
			rng = new Random(unchecked(settings.Seed * 7919 + id));
		}

		public int SeatOf(Player p)
		{
			return Array.IndexOf(Seats, p);
		}

		int Uncovered { get { return onTable.Count(p => p[1] == 0); } }

		bool IsTrump(int card)
		{
			return card / 20 == trump / 20;
		}

		bool Beats(int cover, int attack)
		{
			return cover / 20 == attack / 20 ? cover % 20 > attack % 20 : IsTrump(cover);
		}

		/// <summary>At most 6 pairs, no more open cards than the defender holds, and a rank already on the table.</summary>
		bool CanAdd(int card)
		{
			return onTable.Count < 6 && Uncovered < hands[defender].Count
				&& (onTable.Count == 0 || onTable.Any(p => p[0] % 20 == card % 20 || p[1] % 20 == card % 20));
		}

		Event Emit(int type, params object[] pairs)
		{
			var e = new Event { Id = log.Count + 1, Type = type };
			for (int i = 0; i + 1 < pairs.Length; i += 2)
				e.Data[(string)pairs[i]] = pairs[i + 1];
			log.Add(e);
			return e;
		}

		/// <summary>Events after `after` as the seat sees them: a refill shows its cards only to their owner.</summary>
		public List<object> EventsFor(int seat, int after)
		{
			var list = new List<object>();
			foreach (var e in log.Where(e => e.Id > after))
			{
				var d = new Dictionary<string, object> { ["id"] = e.Id, ["type"] = e.Type };
				foreach (var pair in e.Data)
					d[pair.Key] = pair.Value;
				if (e.Type == RefillCards)
					d.Remove((int)e.Data["owner"] == seat ? "count" : "list");
				list.Add(d);
			}
			return list;
		}

		/// <summary>
		/// The snapshot for table.Connect as the seat sees it: before the game the log replays it from event 1;
		/// a running game gives roles, the pairs on the table (attack | cover << 8), trump, deck and the seat's own hand.
		/// </summary>
		public Dictionary<string, object> Definition(int seat)
		{
			bool running = State == InProgress;
			var d = new Dictionary<string, object>
			{
				["id"] = Id, ["type"] = 1, ["bet"] = settings.Bet, ["state"] = running ? InProgress : WaitConfirm, ["actionLimit"] = settings.ActionLimit,
				["actionTimeOut"] = deadline, ["lastEvent"] = running ? log.Count : 0,
				["slots"] = Seats.Select((p, s) =>
				{
					var slot = new Dictionary<string, object> { ["id"] = p.Id, ["cards_Count"] = hands[s].Count, ["name"] = p.Name, ["avatar"] = p.AvatarString };
					if (s == seat)
						slot["cards"] = hands[s].ToList();
					return (object)slot;
				}).ToList()
			};
			if (running)
			{
				d["attacker"] = attacker;
				d["deffender"] = defender;
				d["attacker2"] = -1;
				d["secondTurn"] = 0;
				d["onTable"] = onTable.Select(p => (object)(p[0] | p[1] << 8)).ToList();
				d["deck"] = new Dictionary<string, object> { ["trumb"] = trump, ["size"] = deck.Count };
			}
			return d;
		}

		public bool Chat(Player p, int type, string key, int id, List<int> owned)
		{
			if (!owned.Contains(id))
				return false;
			Emit(type, "uid", p.Id, key, id);
			// The bot answers in kind, so a player also sees an opponent's phrase or emoji.
			Player other = Seats[1 - SeatOf(p)];
			if (other.IsBot)
				Emit(type, "uid", other.Id, key, id);
			return true;
		}

		/// <summary>A player's table.Action (ClientAction 1..5): the id of the event it caused, 0 for none, -1 when refused.</summary>
		public int Act(int seat, int action, int card, int index, int slot, double now)
		{
			if (action == 1)
			{
				if (State == WaitConfirm)
					Start(now);
				return 0;
			}
			if (State != InProgress || index < 0 && (action == 2 || action == 3))
				return -1;
			switch (action)
			{
			case 2:
				return Place(seat, card, index, now);
			case 3:
				return Bite(seat, card, index, slot, now);
			case 4:
			case 5:
				if (seat == defender)
					return action == 4 && !takes && Uncovered > 0 ? Take(now) : -1;
				if (takes)
					return FinishTake(now);
				return action == 5 && onTable.Count > 0 && Uncovered == 0 ? Bito(now) : -1;
			}
			return -1;
		}

		/// <summary>Moves due without the human: forced ends of a bout, the bot's moves, moves past the deadline.</summary>
		public void Tick(double now)
		{
			while (State == InProgress)
			{
				int actor = Uncovered > 0 && !takes ? defender : attacker;
				if (onTable.Count > 0 && Uncovered == 0 && (hands[attacker].Count == 0 || hands[defender].Count == 0))
					Bito(now);
				else if (takes && hands[attacker].Count == 0)
					FinishTake(now);
				else if (Seats[actor].IsBot && now - lastMove >= settings.BotDelay)
					BotMove(actor, now);
				// A second past the deadline (the limit at most), so that a client's bomb, which waits half a
				// second for a late move, has gone off first.
				else if (!Seats[actor].IsBot && now >= deadline + Math.Min(settings.ActionLimit, 1))
					AutoMove(actor, now);
				else
					break;
			}
		}

		/// <summary>A player who leaves a running game loses it.</summary>
		public void Forfeit(int seat, double now)
		{
			if (State == InProgress)
				Finish(1 - seat, now);
			State = Over;
		}

		void Start(double now)
		{
			Emit(ConfirmChanged);
			for (int suit = 0; suit < 4; suit++)
				for (int rank = 6; rank <= 14; rank++)
					deck.Add(suit * 20 + rank);
			for (int i = deck.Count - 1; i > 0; i--)
			{
				int j = rng.Next(i + 1);
				int c = deck[i];
				deck[i] = deck[j];
				deck[j] = c;
			}
			trump = deck[0];
			State = InProgress;
			Emit(GameStarted, "trumb", trump, "deckSize", deck.Count);
			Refill(0);
			Refill(1);
			Func<int, int> lowestTrump = s => hands[s].Where(IsTrump).Select(c => c % 20).DefaultIfEmpty(99).Min();
			int a = lowestTrump(0), b = lowestTrump(1);
			SetRoles(a == b ? rng.Next(2) : a < b ? 0 : 1, now);
		}

		void SetRoles(int att, double now)
		{
			attacker = att;
			defender = 1 - att;
			takes = false;
			Emit(ChangeRoles, "att", attacker, "deff", defender, "att2", -1);
			Touch(now);
		}

		void Touch(double now)
		{
			lastMove = now;
			deadline = (int)now + settings.ActionLimit;
			Emit(ActionTimeoutUpdate, "timeout", deadline);
		}

		/// <summary>Draws from the top of the deck up to six cards.</summary>
		void Refill(int seat)
		{
			int n = Math.Min(6 - hands[seat].Count, deck.Count);
			if (n <= 0)
				return;
			var cards = deck.GetRange(deck.Count - n, n);
			cards.Reverse();
			deck.RemoveRange(deck.Count - n, n);
			hands[seat].AddRange(cards);
			Emit(RefillCards, "owner", seat, "list", cards, "count", n);
		}

		int Place(int seat, int card, int index, double now)
		{
			if (seat != attacker || !hands[seat].Contains(card) || !CanAdd(card))
				return -1;
			hands[seat].Remove(card);
			onTable.Add(new[] { card, 0 });
			var e = Emit(PlaceCard, "client", seat, "card", card, "index", index);
			Touch(now);
			return e.Id;
		}

		int Bite(int seat, int card, int index, int slot, double now)
		{
			if (seat != defender || takes || slot < 0 || slot >= onTable.Count || onTable[slot][1] != 0
				|| !hands[seat].Contains(card) || !Beats(card, onTable[slot][0]))
				return -1;
			hands[seat].Remove(card);
			onTable[slot][1] = card;
			var e = Emit(BiteCard, "slot", slot, "index", index, "card", card);
			Touch(now);
			return e.Id;
		}

		int Take(double now)
		{
			takes = true;
			var e = Emit(PickupReady);
			Touch(now);
			return e.Id;
		}

		/// <summary>The defender takes every card on the table; the attacker attacks again.</summary>
		int FinishTake(double now)
		{
			var e = Emit(PickupCard);
			foreach (var pair in onTable)
				hands[defender].AddRange(pair.Where(c => c != 0));
			onTable.Clear();
			EndBout(attacker, now);
			return e.Id;
		}

		/// <summary>Every card covered: they leave the game and the defender attacks next.</summary>
		int Bito(double now)
		{
			var e = Emit(Passed);
			onTable.Clear();
			EndBout(defender, now);
			return e.Id;
		}

		void EndBout(int nextAttacker, double now)
		{
			Refill(attacker);
			Refill(defender);
			if (deck.Count == 0)
			{
				for (int s = 0; s < 2; s++)
					if (hands[s].Count == 0 && !isOut[s])
					{
						isOut[s] = true;
						Emit(PlayerOut, "slot", s);
					}
				if (isOut.Count(o => !o) <= 1)
				{
					// The one left with cards is the fool; nobody left is a draw.
					int fool = Array.IndexOf(isOut, false);
					Finish(fool < 0 ? -1 : 1 - fool, now);
					return;
				}
			}
			SetRoles(nextAttacker, now);
		}

		/// <summary>Prize and rating per seat; wstate has bit n set when seat n won, 0 for a draw.</summary>
		void Finish(int winner, double now)
		{
			State = Over;
			var prizes = new List<int>();
			var ratings = new List<int>();
			for (int s = 0; s < 2; s++)
			{
				int prize = winner < 0 ? 0 : s == winner ? settings.Bet : -settings.Bet;
				int rating = winner < 0 ? 0 : s == winner ? settings.RatingStep : -Math.Min(settings.RatingStep, Seats[s].Rating);
				prizes.Add(prize);
				ratings.Add(rating);
				Seats[s].GameOver(prize, rating, winner < 0 ? 1 : s == winner ? 3 : 0, (int)now);
			}
			Emit(GameEnded, "prizeList", prizes, "rating", ratings, "wstate", winner < 0 ? 0 : 1 << winner);
			ended(this);
		}

		/// <summary>Past the deadline: the defender takes; the attacker ends the bout, or leads his lowest card.</summary>
		void AutoMove(int seat, double now)
		{
			if (seat == defender)
				Take(now);
			else if (takes)
				FinishTake(now);
			else if (onTable.Count > 0)
				Bito(now);
			else
			{
				int card = hands[seat].OrderBy(Weight).First();
				Place(seat, card, hands[seat].IndexOf(card), now);
			}
		}

		/// <summary>Lowest first, trumps after every other suit.</summary>
		int Weight(int card)
		{
			return (IsTrump(card) ? 100 : 0) + card % 20;
		}

		/// <summary>
		/// The bot beats the first open card with its lowest card that can (non-trumps first) or takes;
		/// it attacks with its lowest card, adds cards of a rank on the table (trumps only once the deck
		/// is gone) or says done.
		/// </summary>
		void BotMove(int seat, double now)
		{
			var hand = hands[seat].OrderBy(Weight).ToList();
			if (seat == defender)
			{
				int slot = onTable.FindIndex(p => p[1] == 0);
				int cover = hand.FirstOrDefault(c => Beats(c, onTable[slot][0]));
				if (cover == 0)
					Take(now);
				else
					Bite(seat, cover, hands[seat].IndexOf(cover), slot, now);
				return;
			}
			int card = hand.FirstOrDefault(c => CanAdd(c) && (onTable.Count == 0 || !IsTrump(c) || deck.Count == 0));
			if (card != 0)
				Place(seat, card, hands[seat].IndexOf(card), now);
			else if (takes)
				FinishTake(now);
			else
				Bito(now);
		}
	}
}
