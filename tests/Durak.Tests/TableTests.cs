using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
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
	/// <summary>The rated game at the table (issue 7): the match, moves by touch, the end, phrases and emoji.</summary>
	public class TableTests
	{
		[Fact]
		public void A_rated_game_plays_through_by_touches_to_the_results_and_back_to_the_menu() { Isolated.Run(typeof(TableTests), nameof(WholeGame)); }

		static void WholeGame()
		{
			using (Game game = new Game())
			{
				GameTable table = ToTable(game);
				Assert.Equal("24", ((Label)game.Named("LABEL: deck counter")).text);
				Assert.Equal(6, Hand(table).Count);
				PlayOut(game, table);
				game.Tap(() => game.Named("GetAfterGameBonusForWatchAdvert"), "the ad bonus");
				Dictionary<string, object> server = Ask(game, "player.GetState");
				game.WaitFor(() => PlayerState.gold.ToString() == server["gold"].ToString(), 3, "the ad bonus gold");
				game.Tap(() => game.Find<BigWoodButton>(b => Inside<Table_GameEnded>(b) && b.State == AnchorButton.ButtonState.active), "the done button");
				game.WaitFor(() => LanteTra.Environment.current is MainMenu && PlayerState.rating.ToString() == server["rating"].ToString(), 5, "the menu");
				Assert.NotEqual(1000, PlayerState.rating);
				Assert.Equal(server["gold"].ToString(), ((Label)game.Named("GoldLabel")).text);
				Assert.Equal(server["energy"] + "/5", ((Label)game.Named("EnergyLabel")).text);
				Assert.Equal(server["rating"].ToString(), game.Find<Label>(l => l.name == "ratingLabel" && Inside<PVP_Section>(l)).text);
			}
		}

		[Fact]
		public void Phrases_and_emoji_show_over_the_own_seat_and_the_opponents() { Isolated.Run(typeof(TableTests), nameof(Phrases)); }

		static void Phrases()
		{
			using (Game game = new Game())
			{
				ToTable(game);
				game.Tap(() => game.Named("PhrasesButton"), "the phrases button");
				game.Tap(() => game.Named("phrases_2_back"), "the second phrase");
				string text = L.GetString("phrase." + PlayerState.activePhrases[1]);
				// Our own cloud at the bottom at once; the bot's answer with the next poll (the first comes 6 s
				// after the table opened, then every 2 s), at the top.
				game.WaitFor(() => Clouds(game, text).Count(e => e.v2Position.y > 640) == 1, 1, "our cloud");
				game.WaitFor(() => Clouds(game, text).Count(e => e.v2Position.y < 640) == 1, 7, "the opponent's cloud");
				game.Tap(() => game.Named("EmojiButton"), "the emoji button");
				game.Tap(() => game.Named("emoji_3"), "the third emoji");
				game.WaitFor(() => Clouds(game, null, "Emoji 3").Count(e => e.v2Position.y > 640) == 1, 1, "our emoji");
				game.WaitFor(() => Clouds(game, null, "Emoji 3").Count(e => e.v2Position.y < 640) == 1, 3, "the opponent's emoji");
			}
		}

		static IEnumerable<Element> Clouds(Game game, string text, string name = "PhraseRootElement")
		{
			List<Element> found = new List<Element>();
			game.Find<Element>(e =>
			{
				if (e.name == name && (text == null || ((Label)e.firstChild.firstChild).text == text))
					found.Add(e);
				return false;
			});
			// Find looks through the current GUI and the screen's, which may be one.
			return found.Distinct();
		}

		/// <summary>From the launch: the menu, the play button, the match, the countdown, the dealt table.</summary>
		static GameTable ToTable(Game game)
		{
			game.ToMenu();
			game.Tap(() => game.Named("Button button.ok"), "the coming-soon OK");
			game.WaitFor(() => game.Find<Durak.UI.Windows.Window>() == null, 2, "the coming-soon window to close");
			game.Tap(() => game.Find<BigWoodButton>(b => Inside<PVP_Section>(b)), "the play button");
			game.WaitFor(() => game.Find<Label>(l => l.name == "LABEL: opponent name" && l.text != "--------") != null, 10, "the opponent");
			Assert.NotNull(game.Find<AvatarRect>(a => Inside<SearchGame>(a)));
			game.WaitFor(() => ((Label)game.Named("VS")).text == "1", 8, "the countdown");
			game.WaitFor(() => LanteTra.Environment.current is Table_Classic, 3, "the table");
			Table_Classic env = (Table_Classic)LanteTra.Environment.current;
			game.WaitFor(() => env.currentTable != null && env.currentTable.gameInProgress && game.Named("SplashScreen") == null && Idle(env.currentTable), 10, "the deal");
			return env.currentTable;
		}

		/// <summary>
		/// Plays as a player who sees his hand, the table and the trump: beats with the lowest card that can or
		/// takes, attacks with the lowest card, adds a non-trump of a rank on the table or says done.
		/// </summary>
		static void PlayOut(Game game, GameTable table)
		{
			int trump = Trump(game);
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

		/// <summary>
		/// Drags a hand card from the upper part of what shows of it (the card before it lies on top, to its
		/// right) onto the uncovered table card, or to the next free place when there is none.
		/// </summary>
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

		/// <summary>The trump suit, as the card under the deck shows it: from the server's gameStarted event.</summary>
		static int Trump(Game game)
		{
			foreach (Dictionary<string, object> e in (List<object>)Ask(game, "table.Synch", "&lastEvent=0")["events"])
				if (e["type"].ToString() == "3")
					return int.Parse(e["trumb"].ToString()) / 20;
			return -1;
		}

		/// <summary>What the server answers the player to a command.</summary>
		static Dictionary<string, object> Ask(Game game, string cmd, string query = "")
		{
			using (HttpClient http = new HttpClient())
			{
				string reply = http.GetStringAsync("http://127.0.0.1:" + game.server.Port + "/?cmd=" + cmd + "&client=" + PlayerState.userID + query).Result;
				return (Dictionary<string, object>)((Dictionary<string, object>)LanteTra.DataProcess.Json.Parse(reply))["result"];
			}
		}

		static bool Inside<T>(Element e)
		{
			for (; e != null; e = e.parentNode)
				if (e is T)
					return true;
			return false;
		}
	}
}
