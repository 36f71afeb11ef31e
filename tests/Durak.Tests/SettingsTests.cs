/*
 * Checks the settings window, the energy window and the developer console, each scenario in its
 * own launch through Isolated.Run. Volumes and the language are set by drags and arrow taps in one
 * launch, whose prefs file is copied to a temporary path and read back by a second launch, so
 * Settings must run before SettingsKept. The energy scenarios start with different energy and
 * crystal counts and read the window's labels and bar widths. The console scenarios push reports
 * through DevTools.Report, open the console with a downward drag and tap rows to open each
 * report's full text.
 */
using System.IO;
using Durak.Progress;
using Durak.UI;
using Durak.UI.Windows;
using Durak.UI.Windows.Settings;
using LanteTra.Develop;
using LanteTra.UI;
using UnityEngine;
using Xunit;
using L = LanteTra.Localization;
using Slider = Durak.UI.Windows.Settings.SettiningFloatSlider;

namespace Durak.Tests
{
	/// <summary>The settings window, the energy window and the developer console.</summary>
	public class SettingsTests
	{
		/// <summary>
		/// The two launches run in this order: SettingsKept reads the file Settings writes.
		/// </summary>
		[Fact]
		public void Settings_keep_the_volumes_and_the_language_which_relabels_everything_at_once()
		{
			Isolated.Run(typeof(SettingsTests), nameof(Settings));
			Isolated.Run(typeof(SettingsTests), nameof(SettingsKept));
		}

		[Fact]
		public void The_language_arrows_stop_at_the_ends_and_an_unlisted_language_goes_right_only() { Isolated.Run(typeof(SettingsTests), nameof(LanguageEnds)); }

		[Fact]
		public void Energy_for_crystals_is_bought_and_the_store_declines() { Isolated.Run(typeof(SettingsTests), nameof(Energy)); }

		[Fact]
		public void The_energy_window_shows_each_state_and_the_lack_of_crystals()
		{
			Isolated.Run(typeof(SettingsTests), nameof(NoEnergy));
			Isolated.Run(typeof(SettingsTests), nameof(SomeEnergy));
		}

		[Fact]
		public void The_console_opens_with_the_reports_shows_one_and_closes() { Isolated.Run(typeof(SettingsTests), nameof(Console)); }

		[Fact]
		public void The_console_keeps_the_eleven_newest_and_each_row_opens_its_own() { Isolated.Run(typeof(SettingsTests), nameof(ConsoleRows)); }

		static void OpenSettings(Game game)
		{
			game.Tap(() => game.Find<SettingWoodButton>(), "the settings button");
			game.WaitFor(() => game.Find<SettingsWindow>() != null && game.Find<LeftSimpleButton>() != null, 2, "the settings window");
		}

		/// <summary>
		/// The process id keeps the file apart from other test processes running at the same time.
		/// </summary>
		static string Kept { get { return Path.Combine(Path.GetTempPath(), "settings-kept-" + System.Environment.ProcessId + ".prefs"); } }

		static void Settings()
		{
			using (Game game = new Game())
			{
				game.Menu();
				OpenSettings(game);
				// The first slider found is taken as music and the other one as effects.
				Slider music = game.Find<Slider>(), effects = game.Find<Slider>(s => s != music);
				// y is the vertical middle of the music slider; mid is the horizontal middle of
				// the effects slider.
				float y = music.v2Position.y + music.v2Size.y / 2, mid = effects.v2Position.x + effects.v2Size.x / 2;
				// The drag ends 30 px left of the slider's start, past its end, so the music
				// volume must come out at exactly 0.
				game.host.Drag(mid, y, music.v2Position.x - 30, y);
				Assert.Equal(0f, Config.audio.music);
				Assert.Equal(0f, MusicManager.globalVolume);
				y = effects.v2Position.y + effects.v2Size.y / 2;
				// Dragging back from 100 px right of the middle to the middle leaves the effects
				// volume at 0.5, within two decimals.
				game.host.Drag(mid + 100, y, mid, y);
				Assert.Equal(0.5f, Config.audio.effects, 2);
				Assert.Equal(Config.audio.effects, SoundManager.interfaceVolume);
				Assert.Equal(PlayerState.userID, game.TextOf("ID_label"));

				Assert.Equal("en", L.prefix);
				// From "en" the left arrow gives "ru", so in the window's list "ru" comes before
				// "en".
				game.Tap(() => game.Find<LeftSimpleButton>(), "the left language arrow");
				Assert.Equal("ru", L.prefix);
				Assert.Equal("ru", PlayerPrefs.GetString("language"));
				// The title, the section title and the language button all change in this launch,
				// with no #UNDEF# left.
				Assert.NotNull(game.Text(L.GetString("settings.title")));
				Assert.Equal(L.GetString("bottommenu.pvp"), game.TextOf("sectionTitleLabel"));
				Assert.Equal(L.GetString("settings.language"), game.TextOf("buttonLangLabel"));
				Assert.Null(game.Find<Label>(l => l.text.Contains("#UNDEF#")));
				// The host is closed before the copy, and the copied prefs file is what
				// SettingsKept starts from.
				game.host.Close();
				File.Copy(game.prefs, Kept, true);
			}
		}

		static void SettingsKept()
		{
			// The prefs file saved by Settings is passed in place of a fresh one.
			using (Game game = new Game(null, Kept))
			{
				// The kept stamp keeps the coming-soon window away.
				game.ToMenu();
				Assert.Equal("ru", L.prefix);
				Assert.Equal(L.GetString("bottommenu.pvp"), game.TextOf("sectionTitleLabel"));
				Assert.Equal(0f, Config.audio.music);
				Assert.Equal(0.5f, Config.audio.effects, 2);
			}
		}

		static void LanguageEnds()
		{
			using (Game game = new Game())
			{
				game.Menu();
				OpenSettings(game);
				// "en" is last in the list, so the right arrow keeps it.
				game.Tap(() => game.Find<RightSimpleButton>(), "the right arrow at the last language");
				Assert.Equal("en", L.prefix);
				game.Tap(() => game.Find<LeftSimpleButton>(), "the left arrow");
				// "ru" is first, so a second left arrow keeps it.
				game.Tap(() => game.Find<LeftSimpleButton>(), "the left arrow at the first language");
				Assert.Equal("ru", L.prefix);
				game.host.Tap(5, 20);
				game.WaitFor(() => game.Find<Window>() == null, 2, "the settings to close");

				// "en:" passes Localization.prefix but is not in the window's list.
				L.ParceResourceFolder("en:", "local/en/GUI/");
				OpenSettings(game);
				// With "en:" not in the list, the left arrow must throw nothing and keep "en:".
				game.Tap(() => game.Find<LeftSimpleButton>(), "the left arrow with no language picked");
				game.host.Frame();
				Assert.Empty(game.host.exceptions);
				Assert.Equal("en:", L.prefix);
				// The right arrow from an unlisted language lands on "ru", the first in the list.
				game.Tap(() => game.Find<RightSimpleButton>(), "the right arrow with no language picked");
				Assert.Equal("ru", L.prefix);
			}
		}

		static void OpenEnergy(Game game)
		{
			game.Menu();
			game.Tap(() => game.Named("Energy"), "the energy in the top bar");
			game.WaitFor(() => game.Find<EnergyWindow>() != null, 2, "the energy window");
		}

		static void Energy()
		{
			using (Game game = new Game())
			{
				OpenEnergy(game);
				// Five of five is a full bar, shown with the max title.
				Assert.Equal("5/5", game.TextOf("energyLabel"));
				Assert.Equal(L.GetString("energy.max.title"), game.TextOf("timerLabel"));
				// The store declines, so unlimited energy stays off and the 50 crystals stay.
				game.Tap(() => game.Named("movie_button"), "the store's unlimited energy");
				game.host.Wait(0.3f);
				Assert.False(PlayerState.energyUnlimit);
				Assert.Equal(50, PlayerState.diamond);

				// Paid in crystals: 50 before and 30 after, a cost of 20.
				game.Tap(() => game.Named("buy_unlimit_button"), "unlimited energy for crystals");
				game.WaitFor(() => PlayerState.energyUnlimit, 3, "unlimited energy");
				game.host.Frame();
				Assert.Equal(L.GetString("energy.temination.title"), game.TextOf("timerLabel"));
				// The unlimited timer starts at 24 hours; the regex allows up to ten seconds gone
				// by.
				Assert.Matches("^(24:00:00|23:59:5[0-9])$", game.TextOf("TIMER"));
				Assert.Equal("30", game.TextOf("CrystalsLabel"));
				// The icon is checked inside the top bar's Energy element, not in the window.
				Assert.NotNull(game.Find<TexturedRect>(e => e.name == "unlimitIcon" && e.parentNode.name == "Energy" && e.parentNode.parentNode is TopBar));
				game.Tap(() => game.Named("win_close_button"), "the close button");
				game.WaitFor(() => game.Find<EnergyWindow>() == null, 2, "the energy window to close");
			}
		}

		static void NoEnergy()
		{
			using (Game game = new Game(s => { s.StartEnergy = 0; s.StartDiamond = 0; }))
			{
				OpenEnergy(game);
				Assert.Equal(L.GetString("energy.title2"), game.Find<Label>(l => l.name == "windowTitle" && l.parentNode.name == "window").text);
				Assert.Equal(L.GetString("energy.no_enerty"), game.TextOf("timerLabel"));
				Assert.Equal(L.GetString("energy.nolimit.mess1"), game.TextOf("noLimitMess"));
				Assert.Equal(0f, game.Named("energyGreenBackRect").v2Size.x);
				// With no energy, the timer counts down the ten minutes to the next one.
				Assert.Matches("^(10:00|09:5[0-9])$", game.TextOf("TIMER"));
				game.Tap(() => game.Named("buy_unlimit_button"), "unlimited energy with no crystals");
				game.WaitFor(() => game.Find<NotCrystallWindow>() != null, 3, "the not-enough-crystals window");
				// The crystals window replaces the energy window, which is closed.
				Assert.Null(game.Find<EnergyWindow>());
			}
		}

		static void SomeEnergy()
		{
			using (Game game = new Game(s => s.StartEnergy = 2))
			{
				OpenEnergy(game);
				Assert.Equal("2/5", game.TextOf("energyLabel"));
				Assert.Equal(L.GetString("energy.wait.title"), game.TextOf("timerLabel"));
				// 7% and 93% of the share, cut to a whole percent: 7 + 37.
				Assert.Equal(0.44f * game.Named("energyBack").v2Size.x, game.Named("energyGreenBackRect").v2Size.x, 0);
			}
		}

		/// <summary>A row's text is drawn at the top of its row.</summary>
		static void TapRow(Game game, string header)
		{
			Label row = null;
			game.WaitFor(() => (row = game.Text(header)) != null, 2, "the row " + header);
			// The tap lands 15 px below the text's top at x 100, inside the row.
			game.host.Tap(100, row.v2Position.y + 15);
		}

		static void Console()
		{
			using (Game game = new Game())
			{
				// The console is tested over the name window of a first launch.
				game.WaitFor(() => game.Named("textLabel_name") != null, 20, "the name window");
				DevTools.Report("older", "", ReportLevel.log);
				DevTools.Report("A warning", "Its full text", ReportLevel.warning);
				game.host.Frame();
				Assert.NotNull(game.Text("A warning"));
				// The warning's banner is gone after 5.2 s.
				game.host.Wait(5.2f);
				Assert.Null(game.Text("A warning"));

				// The downward drag opens the console, where the older log report is listed too.
				game.host.Drag(200, 100, 200, 1100, 3);
				Assert.NotNull(game.Text("older"));
				TapRow(game, "A warning");
				Assert.NotNull(game.Text("Its full text"));
				game.Tap(() => game.Text("[X]"), "[X]");
				Assert.Null(game.Text("Its full text"));
				// An upward drag closes the console with its rows.
				game.host.Drag(360, 1000, 360, 200);
				Assert.Null(game.Text("A warning"));
			}
		}

		static void ConsoleRows()
		{
			using (Game game = new Game())
			{
				game.WaitFor(() => game.Named("textLabel_name") != null, 20, "the name window");
				for (int i = 1; i <= 12; i++)
					DevTools.Report("r" + i, "text " + i, ReportLevel.log);
				game.host.Frame();
				// Log-level reports put up no banner, so r12 is not on screen yet.
				Assert.Null(game.Text("r12"));
				// Neither drag opens the console: the first ends with 2 instead of 3, the second
				// starts at y 500 instead of 100.
				game.host.Drag(200, 100, 200, 1100, 2);
				game.host.Drag(200, 500, 200, 1100, 3);
				Assert.Null(game.Text("r12"));
				game.host.Drag(200, 100, 200, 1100, 3);
				// Twelve reports, eleven kept: r1 is dropped and r2 to r12 remain.
				Assert.Null(game.Text("r1"));
				// Newer rows sit lower, with a larger y.
				Assert.True(game.Text("r12").v2Position.y > game.Text("r2").v2Position.y);
				// The newest, a middle and the oldest kept row each open their own full text.
				foreach (int i in new[] { 12, 7, 2 })
				{
					TapRow(game, "r" + i);
					Assert.NotNull(game.Text("text " + i));
					game.Tap(() => game.Text("[X]"), "[X]");
				}
				// A report with the console open takes the bottom row and no banner.
				float bottom = game.Text("r12").v2Position.y;
				// With r13 kept the list holds r3 to r13, so r2 leaves and r13 takes r12's place
				// at the bottom.
				DevTools.Report("r13", "", ReportLevel.error);
				game.host.Frame();
				Assert.Equal(bottom, game.Text("r13").v2Position.y);
				Assert.Null(game.Find<Label>(l => l.text == "r13" && l.parentNode.GetType().Name != "LogLine"));
				Assert.Null(game.Text("r2"));
				// Closing the console hides its rows again.
				game.host.Drag(360, 1000, 360, 200);
				Assert.Null(game.Text("r13"));
			}
		}
	}
}
