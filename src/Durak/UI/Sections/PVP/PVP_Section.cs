using Durak.UI.Windows.Settings;

namespace Durak.UI.Sections.PVP
{
	/// <summary>
	/// The rated 1-vs-1 page: the player's name and rating with the settings button, and the play
	/// button that opens the search window and joins the lobby.
	/// </summary>
	public class PVP_Section : Section
	{
		SearchGame searchGame;

		public PVP_Section()
		{
			new StateHolder(StateType.rating, () => new SettingsWindow()).AppendTo(this);
			CreateTitle("bottommenu.pvp", 0.2f);
			new BigWoodButton("pvp.play", Play).Style("center:0sh;top:0.55sh;z-index:10;").AppendTo(this);
		}

		/// <summary>
		/// The window is shown before the lobby answers, because a match may come in the very first
		/// reply and SearchGame.findGame needs the window built. Cancel in the window leaves the
		/// lobby; the lobby closes the window through CloseSearch when it has left, refused or
		/// started the game.
		/// </summary>
		void Play()
		{
			if (searchGame != null)
				return;
			Lobby lobby = Environments.MainMenu.current.lobby;
			searchGame = new SearchGame(lobby.Cancel, GameType.rating);
			searchGame.ShowSearchGame();
			lobby.joinLobby1vs1(() => Metrics.LogEvent("battle", new MetricEventParam("search", GameType.rating.ToString())),
				searchGame.findGame, CloseSearch, GameType.rating);
		}

		void CloseSearch()
		{
			if (searchGame == null)
				return;
			searchGame.Remove();
			searchGame = null;
		}
	}
}
