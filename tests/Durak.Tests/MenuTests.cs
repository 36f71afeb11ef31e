/*
 * Drives the main menu through fresh launches: each fact hands one or more private static
 * scenarios to Isolated.Run, so every scenario starts from empty statics and prefs. A scenario
 * builds a Game, sometimes with a lambda that changes starting values such as gold, energy or the
 * match delay. It reaches the menu, then acts only through taps, drags, keys and waits, and checks
 * what the screen, PlayerState and the lobby show. Menu and WaitPage share the menu's MainMenuGUI,
 * so page checks read both the slider's index and the GUI's own.
 */
using Durak.Environments;
using Durak.Progress;
using Durak.UI;
using Durak.UI.Sections.PVP;
using Durak.UI.Windows;
using LanteTra.UI;
using LanteTra.UI.Advanced;
using Xunit;
using L = LanteTra.Localization;

namespace Durak.Tests
{
	/// <summary>The main menu: the first run, the pages, Back, the search, the stakes page, the jackpot.</summary>
	public class MenuTests
	{
		[Fact]
		public void First_run_names_the_player_then_shows_the_menu_and_coming_soon() { Isolated.Run(typeof(MenuTests), nameof(FirstRun)); }

		[Fact]
		public void The_name_rule_and_the_coming_soon_interval() { Isolated.Run(typeof(MenuTests), nameof(NameRule)); }

		[Fact]
		public void Pages_switch_by_a_tap_on_the_bar_and_by_a_swipe() { Isolated.Run(typeof(MenuTests), nameof(Pages)); }

		[Fact]
		public void A_swipe_switches_only_past_its_threshold_and_within_the_pages() { Isolated.Run(typeof(MenuTests), nameof(SwipeThreshold)); }

		[Fact]
		public void Back_asks_to_quit_cancel_stays_and_OK_quits() { Isolated.Run(typeof(MenuTests), nameof(Back)); }

		[Fact]
		public void Back_runs_the_newest_escape_action_first() { Isolated.Run(typeof(MenuTests), nameof(EscapeStack)); }

		[Fact]
		public void The_search_is_cancelled_and_leaves_the_lobby() { Isolated.Run(typeof(MenuTests), nameof(CancelSearch)); }

		/// <summary>
		/// Three launches in a row, one per lobby reply, so the low gold of the first cannot reach
		/// the others; Isolated.Run rethrows the inner exception, so a failing scenario stops the
		/// ones after it.
		/// </summary>
		[Fact]
		public void The_lobby_replies_open_their_windows_or_the_match()
		{
			Isolated.Run(typeof(MenuTests), nameof(NotEnoughGold));
			Isolated.Run(typeof(MenuTests), nameof(NotEnoughEnergy));
			Isolated.Run(typeof(MenuTests), nameof(Match));
		}

		[Fact]
		public void The_stakes_page_shows_the_score_and_info_and_the_rating_page_opens_settings() { Isolated.Run(typeof(MenuTests), nameof(StakesAndSettings)); }

		[Fact]
		public void A_pushed_jackpot_win_opens_the_jackpot_window() { Isolated.Run(typeof(MenuTests), nameof(Jackpot)); }

		static void FirstRun()
		{
			using (Game game = new Game())
			{
				// The field is tapped before host.Type, and the next assert checks that the typed
				// text reached this field.
				game.Tap(() => game.Find<InputField>(), "the name field");
				game.host.Type("Olga");
				Assert.Equal("Olga", game.Find<InputField>().value);
				// The female avatar is stored as 0 in PlayerState.avatar[0]; NameRule's male
				// avatar gives 1.
				game.Tap(() => game.Named("Female Avatar Back"), "the female avatar");
				game.Tap(() => game.Named("button"), "the accept button");
				// The coming-soon window shows here because a first launch has no saved stamp; the
				// stamp is saved when the window is shown.
				game.WaitFor(() => game.Find<MainMenuPageSwitcher>() != null && game.Find<ComingSoonWindow>() != null, 10, "the menu and the coming-soon window");
				Assert.Null(game.Named("EnterNameWindow"));
				// What the server took comes back in its reply.
				Assert.Equal("Olga", PlayerState.name);
				Assert.Equal(0, PlayerState.avatar[0]);
				Assert.True(UnityEngine.PlayerPrefs.HasKey("lastShowComingSoonWindow"));
				game.Tap(() => game.Named("Button button.ok"), "the coming-soon OK");
				game.WaitFor(() => game.Find<ComingSoonWindow>() == null, 2, "the coming-soon window to close");
			}
		}

		static void NameRule()
		{
			using (Game game = new Game())
			{
				// Seen 100 s ago: not again within 7200 s.
				UnityEngine.PlayerPrefs.SetString("lastShowComingSoonWindow", (LanteTra.Application.localTime - 100).ToString());
				game.Tap(() => game.Find<InputField>(), "the name field");
				Label error = (Label)game.Named("errorLabel");
				// An empty name gets its own error key, separate from the format error.
				Accept(game, "", error, "profile.enter_name");
				// Rejected in turn: a leading digit, a single letter, a space inside, and 17
				// letters.
				foreach (string bad in new[] { "2Ivan", "I", "Ivan Petrov", "Abcdefghijklmnopq" })
					Accept(game, bad, error, "profile.name_incorrect_format");
				// A name with digits, an underscore, a dot and a hyphen passes the format rule, so
				// the name is checked before the gender and the gender error shows.
				Accept(game, "Ivan_2.a-b", error, "profile.gender_not_selected");
				// Failed accepts leave the name unset.
				Assert.Equal("", PlayerState.name);
				game.Tap(() => game.Named("Male Avatar Back"), "the male avatar");
				game.Tap(() => game.Named("button"), "the accept button");
				game.WaitFor(() => game.Find<MainMenuPageSwitcher>() != null, 10, "the menu");
				Assert.Equal("Ivan_2.a-b", PlayerState.name);
				Assert.Equal(1, PlayerState.avatar[0]);
				game.host.Wait(1);
				Assert.Null(game.Find<ComingSoonWindow>());
			}
		}

		/// <summary>Replaces the field's text, taps accept and expects the error text of the key.</summary>
		static void Accept(Game game, string name, Label error, string key)
		{
			// Twenty backspaces clear the previous attempt; the longest name typed here has 17
			// characters, so nothing is left over.
			game.host.Type(new string('\b', 20) + name);
			game.Tap(() => game.Named("button"), "the accept button");
			// The expected text comes from Localization, so the check holds in whichever language
			// is loaded.
			Assert.Equal(L.GetString(key), error.text);
		}

		/// <summary>The menu of a new player, with the coming-soon window closed.</summary>
		static MainMenuGUI Menu(Game game)
		{
			game.Menu();
			return MainMenu.current.mainMenuGUI;
		}

		static void WaitPage(Game game, MainMenuGUI gui, int page)
		{
			// The slider's index and the GUI's index are separate fields; both must reach the
			// page, with no window left over.
			game.WaitFor(() => gui.MainMenuSlider.curentPageIndex == page && game.Find<Window>() == null, 3, "page " + page);
			Assert.Equal(page, gui.currentPageIdex);
		}

		static void Pages()
		{
			using (Game game = new Game())
			{
				MainMenuGUI gui = Menu(game);
				// The menu opens on page 2, the rating page.
				WaitPage(game, gui, 2);
				Element background = game.Named("Background");
				// Each page shifts the background by a quarter of the width it exceeds the screen by.
				float shift = (1f - 720f / 1280f) / 4f;
				game.Tap(() => game.Named("buttonIconHolder 0"), "the shop button");
				Assert.True(Game.Playing("menu_slide"));
				WaitPage(game, gui, 0);
				Assert.NotNull(game.Find<Durak.UI.Sections.Shop.Shop_Section>());
				Assert.Equal(0f, background.left.value, 3);
				// A leftward drag of 250 px, past the threshold, moves forward from page 0 to page
				// 1.
				game.host.Drag(500, 600, 250, 600);
				WaitPage(game, gui, 1);
				Assert.True(Game.Playing("menu_slide"));
				// The character page opens its first tab when first activated.
				Assert.NotNull(game.Find<Durak.UI.Sections.Character.AvatarSubsection>());
				// The wait lets the slide finish before the background offset is read.
				game.host.Wait(0.5f);
				Assert.Equal(-shift, background.left.value, 3);
				game.Tap(() => game.Named("buttonIconHolder 4"), "the chests button");
				WaitPage(game, gui, 4);
				Assert.NotNull(game.Find<Durak.UI.Sections.ChestSection>());
			}
		}

		static void SwipeThreshold()
		{
			using (Game game = new Game())
			{
				MainMenuGUI gui = Menu(game);
				// The threshold is 0.1 of the screen height: 128 px.
				game.host.Drag(500, 600, 390, 600);
				game.host.Wait(0.5f);
				WaitPage(game, gui, 2);
				// 150 px passes 128 px, so it moves forward to page 3.
				game.host.Drag(500, 600, 350, 600);
				WaitPage(game, gui, 3);
				// This drag moves only 40 px sideways against 400 px down, and the page stays 3.
				game.host.Drag(360, 400, 400, 800);
				game.host.Wait(0.5f);
				WaitPage(game, gui, 3);
				// A rightward drag of 150 px moves back one page.
				game.host.Drag(200, 600, 350, 600);
				WaitPage(game, gui, 2);
				game.Tap(() => game.Named("buttonIconHolder 4"), "the chests button");
				WaitPage(game, gui, 4);
				// On the last page a long forward drag has no page to go to.
				game.host.Drag(500, 600, 200, 600);
				game.host.Wait(0.5f);
				WaitPage(game, gui, 4);
				// On the first page a short drag forward snaps back; one backward shows no page beside it
				game.Tap(() => game.Named("buttonIconHolder 0"), "the shop button");
				WaitPage(game, gui, 0);
				// An 80 px forward drag on page 0 is under the threshold and snaps back.
				game.host.Drag(500, 600, 420, 600);
				game.host.Wait(0.5f);
				game.host.Drag(300, 600, 380, 600);
				Assert.False(gui.MainMenuSlider.GetPage(1).realVisible);
				// A direct jump back after a swipe shows the page in place
				game.host.Wait(0.5f);
				// A 150 px swipe reaches page 1, then ShowPage(0) jumps back directly; the page's
				// left offset must be 0, not left mid-slide.
				game.host.Drag(500, 600, 350, 600);
				WaitPage(game, gui, 1);
				gui.MainMenuSlider.ShowPage(0);
				Assert.Equal(0f, gui.MainMenuSlider.GetPage(0).left.value);
			}
		}

		static void Back()
		{
			using (Game game = new Game())
			{
				Menu(game);
				// Escape with nothing open asks to quit.
				game.host.Key("escape");
				game.Tap(() => game.Named("Button button.cancel"), "the quit window's cancel");
				game.WaitFor(() => game.Find<MessageWindow>() == null, 2, "the quit window to close");
				// Cancel closes the window without quitting and leaves the menu in place.
				Assert.False(game.host.quit);
				Assert.NotNull(game.Find<MainMenuPageSwitcher>());
				game.host.Key("escape");
				game.WaitFor(() => game.Find<MessageWindow>() != null, 2, "the quit window");
				Assert.Equal(L.GetString("message.text3"), game.TextOf("message_text"));
				game.Tap(() => game.Named("Button button.ok"), "the quit window's OK");
				Assert.True(game.host.quit);
			}
		}

		static void EscapeStack()
		{
			using (Game game = new Game())
			{
				Menu(game);
				game.Tap(() => game.Named("Energy"), "the energy counter");
				game.WaitFor(() => game.Find<EnergyWindow>() != null, 2, "the energy window");
				// The energy window's escape action is newer than the quit action, so this escape
				// closes only that window and opens no quit window.
				game.host.Key("escape");
				game.host.Wait(0.5f);
				Assert.Null(game.Find<EnergyWindow>());
				Assert.Null(game.Find<MessageWindow>());
				game.host.Key("escape");
				game.WaitFor(() => game.Find<MessageWindow>() != null, 2, "the quit window");
			}
		}

		static void CancelSearch()
		{
			// MatchDelay of 4 holds the opponent back long enough to cancel the search first.
			using (Game game = new Game(s => s.MatchDelay = 4))
			{
				Menu(game);
				// Long in the menu: the lobby's first poll goes out at once, and the bot comes only after the delay.
				game.host.Wait(6);
				game.Play();
				Assert.NotNull(game.Find<SearchGame>());
				Assert.Equal(LobbyStatus.Classic1vs1, MainMenu.current.lobby.Status);
				game.host.Wait(2);
				// Eight dashes stand for the opponent's name while none is found.
				Assert.Equal("--------", game.TextOf("LABEL: opponent name"));
				// Only the cancel button inside the search window in its active state is tapped.
				game.Tap(() => game.Find<BigWoodButton>(b => Game.Inside<SearchGame>(b) && b.State == AnchorButton.ButtonState.active), "the active cancel button");
				game.WaitFor(() => game.Find<SearchGame>() == null, 3, "the search window to close");
				// Cancelling takes the lobby status back to None; a second Play must still find
				// the opponent.
				Assert.Equal(LobbyStatus.None, MainMenu.current.lobby.Status);
				game.Play();
				game.WaitFor(() => game.TextOf("LABEL: opponent name") != "--------", 12, "the opponent after the delay");
			}
		}

		static void NotEnoughGold()
		{
			// 99 gold is one short of the bet of 100 used in Jackpot, so the lobby answers with
			// the gold window instead of a search.
			using (Game game = new Game(s => s.StartGold = 99))
			{
				Menu(game);
				game.Play();
				game.WaitFor(() => game.Find<NotGoldWindow>() != null && game.Find<SearchGame>() == null, 3, "the not-enough-gold window");
				// The lobby is left, or never entered, when the gold window opens.
				Assert.Equal(LobbyStatus.None, MainMenu.current.lobby.Status);
			}
		}

		static void NotEnoughEnergy()
		{
			using (Game game = new Game(s => s.StartEnergy = 0))
			{
				Menu(game);
				game.Play();
				game.WaitFor(() => game.Find<EnergyWindow>() != null && game.Find<SearchGame>() == null, 3, "the energy window");
			}
		}

		static void Match()
		{
			using (Game game = new Game())
			{
				Menu(game);
				// Long in the menu: the lobby's first poll, at once, finds the match during the window's intro.
				game.host.Wait(6);
				game.Play();
				game.WaitFor(() => game.Find<Label>(l => l.name == "LABEL: opponent name" && l.text != "--------") != null, 10, "the opponent");
				// A found match sets the lobby status to InGame.
				Assert.Equal(LobbyStatus.InGame, MainMenu.current.lobby.Status);
				// Cancel stays hidden in the countdown.
				game.host.Wait(2);
				Assert.Null(game.Find<BigWoodButton>(b => Game.Inside<SearchGame>(b)));
			}
		}

		static void StakesAndSettings()
		{
			using (Game game = new Game())
			{
				MainMenuGUI gui = Menu(game);
				game.Tap(() => game.Named("buttonIconHolder 3"), "the stakes button");
				WaitPage(game, gui, 3);
				// The rating label is looked up inside PVP_Stakes, so a label of the same name on
				// another page cannot match.
				Assert.Equal(PlayerState.playerScore.ToString(), game.Find<Label>(l => l.name == "ratingLabel" && Game.Inside<PVP_Stakes>(l)).text);
				game.Tap(() => game.Find<InfoWoodButton>(), "the info button");
				game.WaitFor(() => game.Find<PVP_StakeInfo>() != null, 2, "the stakes info");
				Assert.NotNull(game.Text(L.GetString("pvp.last_winner_title")));
				Assert.NotNull(game.Text(L.GetString("pvp.rules_text")));
				// A tap in the top-left corner, outside the info window, closes it.
				game.host.Tap(5, 20);
				game.WaitFor(() => game.Find<Window>() == null, 2, "the stakes info to close");
				game.Tap(() => game.Named("buttonIconHolder 2"), "the rating button");
				WaitPage(game, gui, 2);
				game.Tap(() => game.Find<SettingWoodButton>(), "the settings button");
				game.WaitFor(() => game.Find<Durak.UI.Windows.Settings.SettingsWindow>() != null, 2, "the settings window");
			}
		}

		static void Jackpot()
		{
			// The game plays itself out at once and wins the jackpot.
			using (Game game = new Game(s => { s.ActionLimit = 0; s.JackpotOdds = 1; }))
			{
				Menu(game);
				game.Play();
				game.WaitFor(() => game.Find<Label>(l => l.name == "title" && Game.Inside<InfoWindow>(l)) != null, 25, "the jackpot window");
				Assert.Equal(L.GetString("pvp.jackpot"), game.Find<Label>(l => l.name == "title" && Game.Inside<InfoWindow>(l)).text);
				// One game's share of the bet of 100.
				Assert.Equal(L.GetFormatetString("pvp.jackpot_win2", 10), game.TextOf("win_label2"));
				Assert.Equal(L.GetFormatetString("pvp.jackpot_win3", PlayerState.playerScore), game.TextOf("win_label3"));
				// The short wait comes before the tap on OK.
				game.host.Wait(0.5f);
				game.Tap(() => game.Find<Durak.UI.Windows.Button>(b => Game.Inside<InfoWindow>(b)), "the jackpot window's OK");
				game.WaitFor(() => game.Find<InfoWindow>() == null, 2, "the jackpot window to close");
			}
		}
	}
}
