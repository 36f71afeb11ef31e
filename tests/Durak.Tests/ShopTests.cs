/*
 * Checks the chests page and the store page, each scenario in its own launch through Isolated.Run.
 * Page opens the menu, taps a bottom-bar button and waits for the slide, then the chest scenarios
 * tap through a ChestOpening and count what is visible with All, a recursive walk over the element
 * tree. The store scenario reads the purchase code's private static store controller and set of
 * sent transactions by reflection to see whether a receipt was sent and whether it is still
 * pending.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Durak.Environments;
using Durak.Progress;
using Durak.Purshasing;
using Durak.UI;
using LanteTra.UI;
using UnityEngine.Purchasing;
using Xunit;
using L = LanteTra.Localization;

namespace Durak.Tests
{
	/// <summary>The chests page and the store page.</summary>
	public class ShopTests
	{
		[Fact]
		public void A_chest_opens_the_taps_show_each_prize_then_all_with_the_title() { Isolated.Run(typeof(ShopTests), nameof(Chest)); }

		[Fact]
		public void Chest_taps_wait_for_the_animations_and_a_lack_of_money_opens_its_window()
		{
			Isolated.Run(typeof(ShopTests), nameof(ChestTaps));
			Isolated.Run(typeof(ShopTests), nameof(ChestNoMoney));
		}

		[Fact]
		public void The_store_declines_and_a_paid_receipt_is_refused_by_the_server_and_not_credited() { Isolated.Run(typeof(ShopTests), nameof(Store)); }

		static void Page(Game game, int page)
		{
			game.Menu();
			game.Tap(() => game.Named("buttonIconHolder " + page), "the page button " + page);
			game.WaitFor(() => MainMenu.current.mainMenuGUI.MainMenuSlider.curentPageIndex == page, 3, "page " + page);
			// The extra 0.6 s lets the slide settle before the first tap.
			game.host.Wait(0.6f);
		}

		static void TapChest(Game game, ChestOffer.typeChest type)
		{
			game.Tap(() => game.Find<ChestOffer>(o => o.type == type), "the chest " + type);
		}

		/// <summary>The visible elements of the tree that match.</summary>
		static List<T> All<T>(Element e, Func<T, bool> match = null) where T : Element
		{
			var found = new List<T>();
			// A removed or hidden element ends the walk for its whole subtree, so hidden prizes
			// are never counted.
			if (e.removed || !e.realVisible)
				return found;
			if (e is T && (match == null || match((T)e)))
				found.Add((T)e);
			for (Element c = e.firstChild; c != null; c = c.nextElement)
				found.AddRange(All(c, match));
			return found;
		}

		static List<TexturedRect> Prizes(Element e)
		{
			return All<TexturedRect>(e, t => t.name == "reward_gold" || t.name == "reward_diamond");
		}

		static void Chest()
		{
			using (Game game = new Game())
			{
				Page(game, 4);
				TapChest(game, ChestOffer.typeChest.luckychest);
				ChestOpening opening = null;
				game.WaitFor(() => (opening = game.Find<ChestOpening>()) != null, 3, "the chest opening");
				// The lucky chest costs 100 gold and holds two prizes.
				game.host.Wait(0.6f);
				game.Tap(() => opening, "the chest");
				// After the first tap one prize is out at a time.
				Assert.Single(All<ChestRewardsOpening>(opening));
				game.Tap(() => opening, "the first prize");
				Assert.Single(All<ChestRewardsOpening>(opening));
				Assert.Null(game.Named("titleReward"));
				game.Tap(() => opening, "the second prize");
				// After the second prize none are left, and the title shows all the prizes.
				Assert.Empty(All<ChestRewardsOpening>(opening));
				Assert.NotNull(game.Named("titleReward"));
				Assert.Equal(L.GetString("reward.prize"), game.TextOf("rewardInfo"));
				game.host.Wait(0.6f);
				Assert.Equal(2, Prizes(opening).Count);
				Assert.Equal(PlayerState.gold.ToString(), game.TextOf("GoldLabel"));
				// The gold label follows PlayerState, and the gold must have moved off 1000.
				Assert.NotEqual(1000, PlayerState.gold);
				game.Tap(() => opening, "the prizes");
				game.WaitFor(() => game.Find<ChestOpening>() == null, 2, "the opening to close");
			}
		}

		/// <summary>Taps do nothing while the chest plays and while the prizes come out (0.51 s).</summary>
		static void ChestTaps()
		{
			using (Game game = new Game())
			{
				Page(game, 4);
				TapChest(game, ChestOffer.typeChest.bombardier);
				ChestOpening opening = null;
				game.WaitFor(() => (opening = game.Find<ChestOpening>()) != null, 3, "the chest opening");
				// This tap lands while the chest still plays, and the empty list after the wait
				// shows it was ignored.
				game.Tap(() => opening, "the playing chest");
				game.host.Wait(0.6f);
				Assert.Empty(All<ChestRewardsOpening>(opening));
				// Four taps: one opens the chest, three bring out its prizes.
				for (int i = 0; i < 4; i++)
					game.Tap(() => opening, "the chest and its three prizes");
				Assert.NotNull(game.Named("titleReward"));
				// A tap during the 0.51 s of the prizes coming out leaves the opening open.
				game.Tap(() => opening, "the prizes coming out");
				Assert.NotNull(game.Find<ChestOpening>());
				game.host.Wait(0.6f);
				// An odd count centres the last prize.
				List<TexturedRect> prizes = Prizes(opening);
				Assert.Equal(3, prizes.Count);
				// 360 is the middle of the 720 px wide screen.
				Assert.Equal(360f, prizes[2].v2Position.x + prizes[2].v2Size.x / 2, 0);
				game.Tap(() => opening, "the prizes");
				game.WaitFor(() => game.Find<ChestOpening>() == null, 2, "the opening to close");
			}
		}

		static void ChestNoMoney()
		{
			// No gold and no crystals: the lucky chest then asks for gold and the bombardier for
			// crystals.
			using (Game game = new Game(s => { s.StartGold = 0; s.StartDiamond = 0; }))
			{
				Page(game, 4);
				TapChest(game, ChestOffer.typeChest.luckychest);
				game.WaitFor(() => game.Find<NotGoldWindow>() != null, 3, "the not-enough-gold window");
				game.Tap(() => game.Named("Button button.ok"), "OK");
				game.WaitFor(() => game.Find<NotGoldWindow>() == null, 2, "the window to close");
				TapChest(game, ChestOffer.typeChest.bombardier);
				game.WaitFor(() => game.Find<NotCrystallWindow>() != null, 3, "the not-enough-crystals window");
				Assert.Null(game.Find<ChestOpening>());
			}
		}

		static Product StoreProduct(string id)
		{
			// The controller is read from a private static field, so the test can see the
			// product's receipt state.
			var store = (IStoreController)typeof(GooglePurshase).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			return store.products.WithID(id);
		}

		static void Store()
		{
			using (Game game = new Game())
			{
				Page(game, 0);
				Assert.Equal("0.99 USD", ((Label)game.Find<Label>(l => l.name == "price")).text);
				game.Tap(() => game.Named("durak.clystal.pack1"), "the first pack");
				game.host.Wait(0.3f);
				// The declined purchase leaves no receipt.
				Assert.False(StoreProduct("durak.clystal.pack1").hasReceipt);

				// The next purchase is paid.
				StandardPurchasingModule.testPayNext = true;
				game.Tap(() => game.Named("durak.clystal.pack3"), "the third pack");
				// The purchase code records a transaction id here once it has sent its receipt to
				// the server.
				var sent = (HashSet<string>)typeof(GooglePurshase).GetField("m_SentTransactions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				game.WaitFor(() => sent.Contains("GPA.test-1"), 3, "the receipt to go to the server");
				game.host.Wait(0.3f);
				// Refused: not confirmed, so still pending in the store, and nothing credited.
				Assert.True(StoreProduct("durak.clystal.pack3").hasReceipt);
				Assert.Equal(50, PlayerState.diamond);
				Assert.Equal("50", game.TextOf("CrystalsLabel"));
			}
		}
	}
}
