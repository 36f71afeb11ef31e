/*
 * Launches the game fresh in an isolated run and checks the first start: the splash's progress
 * bar, the English prefix, then the name window and a user id.
 */
using LanteTra.UI;
using Xunit;

namespace Durak.Tests
{
	public class StartTests
	{
		[Fact]
		public void A_new_player_sees_the_splash_then_the_name_window() { Isolated.Run(typeof(StartTests), nameof(NewPlayer)); }

		static void NewPlayer()
		{
			using (Game game = new Game())
			{
				game.WaitFor(() => game.Named("Progress") != null, 5, "the splash's progress bar");
				Assert.Equal("en", ((Durak.Environments.Initialization)LanteTra.Environment.current).langaugePrefix);
				game.WaitFor(() => game.Named("EnterNameWindow") != null, 20, "the name window");
				Assert.Null(game.Named("SplashScreen"));
				// The name label must hold localized text, not the undefined-key marker.
				Assert.NotNull(game.Find<Label>(l => l.name == "textLabel_name" && l.text.Length > 0 && !l.text.Contains("#UNDEF#")));
				Assert.False(string.IsNullOrEmpty(Durak.Progress.PlayerState.userID));
			}
		}
	}
}
