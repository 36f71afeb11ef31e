using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Durak.Environments;
using Durak.Progress;
using Durak.Table;
using Durak.UI;
using Durak.UI.Sections.PVP;
using LanteTra.UI;
using UnityEngine;
using Xunit;
using GameTable = Durak.Table.Table;
using L = LanteTra.Localization;

namespace Durak.Tests
{
	/// <summary>The rated game at the table: the match, moves by touch, the end, the return to a running game, phrases and emoji.</summary>
	public class TableTests
	{
		[Fact]
		public void A_rated_game_plays_through_by_touches_to_the_results_and_back_to_the_menu() { Isolated.Run(typeof(TableTests), nameof(WholeGame)); }

		static void WholeGame()
		{
			using (Game game = new Game())
			{
				GameTable table = ToTable(game);
				Assert.Equal("24", game.TextOf("LABEL: deck counter"));
				Assert.Equal(6, Hand(table).Count);
				PlayOut(game, table);
				game.Tap(() => game.Named("GetAfterGameBonusForWatchAdvert"), "the ad bonus");
				Dictionary<string, object> server = game.State();
				game.WaitFor(() => PlayerState.gold.ToString() == server["gold"].ToString(), 3, "the ad bonus gold");
				game.Tap(() => game.Find<BigWoodButton>(b => Game.Inside<Table_GameEnded>(b) && b.State == AnchorButton.ButtonState.active), "the done button");
				game.WaitFor(() => LanteTra.Environment.current is MainMenu && PlayerState.rating.ToString() == server["rating"].ToString(), 5, "the menu");
				Assert.NotEqual(1000, PlayerState.rating);
				Assert.Equal(server["gold"].ToString(), game.TextOf("GoldLabel"));
				Assert.Equal(server["energy"] + "/5", game.TextOf("EnergyLabel"));
				Assert.Equal(server["rating"].ToString(), game.Find<Label>(l => l.name == "ratingLabel" && Game.Inside<PVP_Section>(l)).text);
				// Results with no table: the button closes them.
				new Table_GameEnded(null, GameEndingStatus.lose, 0, 0, 0);
				game.Tap(() => game.Find<BigWoodButton>(b => Game.Inside<Table_GameEnded>(b) && b.State == AnchorButton.ButtonState.active), "the menu button");
				game.WaitFor(() => game.Find<Table_GameEnded>() == null, 3, "the results to close");
			}
		}

		[Fact]
		public void Phrases_and_emoji_show_over_both_seats() { Isolated.Run(typeof(TableTests), nameof(Phrases)); }

		static void Phrases()
		{
			using (Game game = new Game())
			{
				ToTable(game);
				game.Tap(() => game.Named("PhrasesButton"), "the phrases button");
				game.Tap(() => game.Named("phrases_2_back"), "the second phrase");
				string text = L.GetString("phrase." + PlayerState.activePhrases[1]);
				// Ours at the bottom at once; the bot's answer at the top with the next poll (6 s after the table opened, then every 2 s).
				game.WaitFor(() => Shown(game, "PhraseRootElement", false, text) == 1, 1, "our cloud");
				game.WaitFor(() => Shown(game, "PhraseRootElement", true, text) == 1, 7, "the opponent's cloud");
				game.Tap(() => game.Named("EmojiButton"), "the emoji button");
				game.Tap(() => game.Named("emoji_3"), "the third emoji");
				game.WaitFor(() => Shown(game, "Emoji 3", false) == 1, 1, "our emoji");
				game.WaitFor(() => Shown(game, "Emoji 3", true) == 1, 3, "the opponent's emoji");
			}
		}

		[Fact]
		public void Repeated_events_apply_once_and_done_refills_and_swaps_roles() { Isolated.Run(typeof(TableTests), nameof(Events)); }

		static void Events()
		{
			using (Game game = new Game())
			{
				GameTable table = ToTable(game);
				Table_Classic env = (Table_Classic)LanteTra.Environment.current;
				// Our phrase and the bot's answer wait on the server; two polls sent together both get them.
				game.Tap(() => game.Named("PhrasesButton"), "the phrases button");
				game.WaitFor(() => env.tableGUI.Phrases.isOpen, 1, "the open phrases");
				game.Tap(() => game.Named("phrases_1_back"), "the first phrase");
				env.UpdateState();
				env.UpdateState();
				string text = L.GetString("phrase." + PlayerState.activePhrases[0]);
				game.WaitFor(() => Shown(game, "PhraseRootElement", true, text) > 0, 2, "the opponent's cloud");
				game.host.Wait(0.5f);
				Assert.Equal(1, Shown(game, "PhraseRootElement", true, text));
				// Seed 7 deals us the first attack: one card, the bot covers it, done.
				Assert.Equal(AButtonStatus.Attack, table.AButton.status);
				Play(game, table, Hand(table).OrderBy(c => c.rank).First());
				game.WaitFor(() => Idle(table) && table.GetOnTableCards().Length == 2, 3, "the cover");
				TapButton(game, table);
				game.WaitFor(() => game.Find<Label>(l => l.name == "Mess Text" && l.text == "Бито") != null, 2, "the done balloon");
				game.WaitFor(() => Idle(table) && table.GetOnTableCards().Length == 1, 5, "the bot's attack");
				Assert.Equal(AButtonStatus.Defense, table.AButton.status);
				Assert.Equal(L.GetString("table.defend"), game.TextOf("LABEL: role hint"));
				Assert.Equal(6, Hand(table).Count);
				Assert.Equal("x5", game.TextOf("LABEL: card counter label"));
				Assert.Equal("22", game.TextOf("LABEL: deck counter"));
			}
		}

		[Fact]
		public void A_wrong_card_goes_back_and_the_timer_blows_up_into_a_forced_take() { Isolated.Run(typeof(TableTests), nameof(RefusalAndTimeout)); }

		static void RefusalAndTimeout()
		{
			using (Game game = new Game(s => s.ActionLimit = 8))
			{
				GameTable table = ToTable(game);
				int trump = Trump(table);
				Play(game, table, Hand(table).OrderBy(c => c.rank).First());
				game.WaitFor(() => Idle(table) && table.GetOnTableCards().Length == 2, 3, "the cover");
				Card[] onTable = table.GetOnTableCards();
				Refused(game, table, Hand(table).First(c => !onTable.Any(o => o.rank == c.rank)));
				TapButton(game, table);
				game.WaitFor(() => Idle(table) && table.AButton.status == AButtonStatus.Defense && table.GetOnTableCards().Length == 1, 5, "the bot's attack");
				Card attack = table.GetOnTableCards()[0];
				Refused(game, table, Hand(table).First(c => !Beats(c, attack, trump)));
				// No move: the wick lights for the last 5 s, the bomb blows up, then the server takes for us.
				int cards = Hand(table).Count;
				game.WaitFor(() => game.Named("Wick Fire") != null, 6, "the lit wick");
				game.WaitFor(() => Game.Playing("table.bomb"), 7, "the bomb");
				game.WaitFor(() => game.Named("TimerBack") == null, 1, "the blown-up bomb");
				game.WaitFor(() => Idle(table) && Hand(table).Count > cards, 4, "the cards taken");
				Assert.NotNull(game.Named("TimerBack"));
			}
		}

		[Fact]
		public void A_relaunch_during_a_game_returns_to_the_rebuilt_table_with_PLAY_and_plays_on()
		{
			// Both launches play at one server; the second takes the first one's prefs.
			GameServer.Server server = new GameServer.Server(Game.Settings());
			server.Start();
			try
			{
				object seen = Isolated.Run(typeof(TableTests), nameof(QuitDuringGame), server.Port);
				Isolated.Run(typeof(TableTests), nameof(ReturnToGame), server.Port, seen);
			}
			finally
			{
				server.Stop();
			}
		}

		static string Copy { get { return Path.Combine(Path.GetTempPath(), "table-return-" + System.Environment.ProcessId + ".prefs"); } }

		/// <summary>A covered pair on the table, then the program ends: what the player saw of the cards.</summary>
		static string QuitDuringGame(int port)
		{
			using (Game game = new Game(null, null, port))
			{
				GameTable table = ToTable(game);
				Play(game, table, Hand(table).OrderBy(c => c.rank).First());
				game.WaitFor(() => Idle(table) && table.GetOnTableCards().Length == 2, 3, "the cover");
				game.host.Close();
				File.Copy(game.prefs, Copy, true);
				return Cards(table);
			}
		}

		static void ReturnToGame(int port, string seen)
		{
			using (Game game = new Game(null, Copy, port))
			{
				GameTable table = ToTable(game, false);
				Assert.Equal(seen, Cards(table));
				Card[] onTable = table.GetOnTableCards();
				game.WaitFor(() => (onTable[0].position - table.GetCardOnTableTransform(0, false).position).magnitude < 0.01f
					&& (onTable[1].position - table.GetCardOnTableTransform(0, true).position).magnitude < 0.01f, 3, "the pair in its place");
				Assert.Equal("24", game.TextOf("LABEL: deck counter"));
				Assert.Equal("x5", game.TextOf("LABEL: card counter label"));
				Assert.Equal(AButtonStatus.Attack, table.AButton.status);
				Assert.NotNull(game.Named("TimerBack"));
				PlayOut(game, table);
				game.Tap(() => game.Find<BigWoodButton>(b => Game.Inside<Table_GameEnded>(b) && b.State == AnchorButton.ButtonState.active), "the done button");
				game.WaitFor(() => LanteTra.Environment.current is MainMenu && PlayerState.rating.ToString() == game.State()["rating"].ToString(), 5, "the menu");
			}
		}

		/// <summary>The hand and the cards on the table, pair by pair, as suit and rank.</summary>
		static string Cards(GameTable table)
		{
			return string.Join(" ", Hand(table).Select(c => c.suit + "" + c.rank).OrderBy(c => c)) + " | "
				+ string.Join(" ", table.GetOnTableCards().Select(c => c.suit + "" + c.rank));
		}

		/// <summary>Back into the hand where it was, with the refusal sound; the table keeps its cards.</summary>
		static void Refused(Game game, GameTable table, Card card)
		{
			List<Card> hand = Hand(table);
			int index = hand.IndexOf(card), onTable = table.GetOnTableCards().Length;
			Play(game, table, card);
			game.WaitFor(() => Game.Playing("table.incorrect_card"), 1, "the refusal sound");
			game.WaitFor(() => Idle(table), 2, "the card back in the hand");
			Assert.Equal(index, hand.IndexOf(card));
			Assert.Equal(onTable, table.GetOnTableCards().Length);
		}

		/// <summary>Phrase clouds or emoji of the name in the top or bottom half, with the text if given.</summary>
		static int Shown(Game game, string name, bool top, string text = null)
		{
			// Find looks through the current GUI and the screen's, which may be one: the set counts each once.
			HashSet<Element> found = new HashSet<Element>();
			game.Find<Element>(e => e.name == name && (e.v2Position.y < 640) == top && (text == null || ((Label)e.firstChild.firstChild).text == text) && found.Add(e) && false);
			return found.Count;
		}

		/// <summary>From the launch: the menu (a new player's, or one named before), the play button, the match, the countdown, the dealt table.</summary>
		static GameTable ToTable(Game game, bool newPlayer = true)
		{
			if (newPlayer)
				game.Menu();
			game.Play();
			game.WaitFor(() => game.Find<Label>(l => l.name == "LABEL: opponent name" && l.text != "--------") != null, 10, "the opponent");
			Assert.NotNull(game.Find<AvatarRect>(a => Game.Inside<SearchGame>(a)));
			game.WaitFor(() => game.TextOf("VS") == "1", 8, "the countdown");
			game.WaitFor(() => LanteTra.Environment.current is Table_Classic, 3, "the table");
			Table_Classic env = (Table_Classic)LanteTra.Environment.current;
			game.WaitFor(() => env.currentTable != null && env.currentTable.gameInProgress && game.Named("SplashScreen") == null && Idle(env.currentTable), 10, "the deal");
			return env.currentTable;
		}

		/// <summary>Beats with the lowest card that can or takes; attacks with the lowest, adds a non-trump of a rank on the table or says done.</summary>
		static void PlayOut(Game game, GameTable table)
		{
			int trump = Trump(table);
			for (int moves = 0; ; moves++)
			{
				Assert.True(moves < 200, "The game did not end");
				game.WaitFor(() => game.Find<Table_GameEnded>() != null || Idle(table) && MyMove(table), 40, "a move");
				if (game.Find<Table_GameEnded>() != null)
					return;
				Card[] onTable = table.GetOnTableCards();
				IEnumerable<Card> hand = Hand(table).OrderBy(c => (c.suit == (CardSuit)trump ? 100 : 0) + c.rank);
				Card card = null;
				if (table.AButton.status == AButtonStatus.Defense)
					card = hand.FirstOrDefault(c => Beats(c, onTable.Last(), trump));
				else if (table.AButton.status == AButtonStatus.Attack && onTable.Length < 12)
					card = hand.FirstOrDefault(c => onTable.Length == 0 || onTable.Any(o => o.rank == c.rank) && (int)c.suit != trump);
				if (card == null)
					TapButton(game, table);
				else
					Play(game, table, card);
			}
		}

		static bool MyMove(GameTable table)
		{
			int n = table.GetOnTableCards().Length;
			AButtonStatus s = table.AButton.status;
			return s == AButtonStatus.PickupReady || s == AButtonStatus.Defense && n % 2 == 1 || s == AButtonStatus.Attack && n % 2 == 0;
		}

		static bool Beats(Card cover, Card attack, int trump)
		{
			return cover.suit == attack.suit ? cover.rank > attack.rank : (int)cover.suit == trump;
		}

		static List<Card> Hand(GameTable table) { return table.GetPlayer(table.currentPlayerIndex).cards; }

		static readonly FieldInfo routines = typeof(GameTable).GetField("tableRoutines", BindingFlags.NonPublic | BindingFlags.Instance);

		/// <summary>No routine waits and every hand card rests in its place.</summary>
		static bool Idle(GameTable table)
		{
			List<Card> hand = Hand(table);
			for (int i = 0; i < hand.Count; i++)
				if (hand[i].fixedPosition || (hand[i].position - table.GetCurrentPlayerCardTransform(i).position).magnitude > 0.002f)
					return false;
			return ((ICollection)routines.GetValue(table)).Count == 0;
		}

		static Vector2 OnScreen(Vector3 p)
		{
			Vector3 s = LanteTra.Environment.current.GUI.camera3d.unityCamera.WorldToScreenPoint(p);
			return new Vector2(s.x, Screen.height - s.y);
		}

		/// <summary>Drags a hand card by what shows of it (the card before lies on top, to its right) onto the open table card or the next place.</summary>
		static void Play(Game game, GameTable table, Card card)
		{
			List<Card> hand = Hand(table);
			int k = hand.IndexOf(card), pairs = (table.GetOnTableCards().Length + 1) / 2;
			Vector2 c = OnScreen(card.position);
			float half = (OnScreen(card.position + card.rotation * Vector3.right * 0.08f) - c).magnitude;
			float right = k > 0 ? Mathf.Min(c.x + half, OnScreen(hand[k - 1].position).x - half) : c.x + half;
			bool cover = table.GetOnTableCards().Length % 2 == 1;
			Vector2 to = OnScreen(table.GetCardOnTableTransform(cover ? pairs - 1 : pairs, false).position);
			game.host.Drag((c.x - half + right) / 2, c.y - 50, to.x, to.y);
		}

		static void TapButton(Game game, GameTable table)
		{
			Vector2 p = OnScreen(table.AButton.position);
			game.host.Tap(p.x, p.y);
		}

		/// <summary>The trump suit, as the card under the deck shows it.</summary>
		static int Trump(GameTable table)
		{
			return (int)((Card)typeof(GameTable).GetField("trumb", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(table)).suit;
		}
	}
}
