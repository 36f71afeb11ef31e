/*
 * Builds the main menu environment: its GUI, the menu music and a matchmaking lobby. Activation
 * plays the music and resets the lobby to None; deactivation and removal stop the music. Each
 * Update polls the lobby only while it is searching. Once more than 30 localTime units have
 * passed, Update also pings the server and restarts authorization when the response is null.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace Durak.Environments
{
	public class MainMenu : Environment
	{
		/// <summary>
		/// Set by the constructor to the most recently built menu and never cleared here.
		/// </summary>
		public static MainMenu current;

		public UI.MainMenuGUI mainMenuGUI;
		private AudioClip music;
		private int lastUpdateTime;
		private int updateInterval;
		public Lobby lobby;

		public MainMenu()
		{
			current = this;

			GUI = mainMenuGUI = new UI.MainMenuGUI(this);
			music = Resources.Load<AudioClip>("sound/main_menu");
			lobby = new Lobby();

			lastUpdateTime = LanteTra.Application.localTime;
			updateInterval = 30;


		}
		
		public override void Activation ()
		{
			base.Activation ();

			LanteTra.UI.MusicManager.Play(music);

			lobby.Activate();

		}
		
		public override void Deactivation ()
		{
			base.Deactivation ();
			LanteTra.UI.MusicManager.Disable(false);

		}

		public override void Remove ()
		{
			base.Remove ();

			LanteTra.UI.MusicManager.Disable(false);

		}

		public override void Update ()
		{
			base.Update ();
			if (lobby.Status != LobbyStatus.None && lobby.Status != LobbyStatus.InGame) 
			{
				lobby.Update ();		
			}

			// The comparison is strict, so with an interval of 30 the ping fires once at least 31
			// units have elapsed, and the timer is reset right after sending.
			if(LanteTra.Application.localTime - lastUpdateTime > updateInterval)
			{
				Debug.Log("PING");
				LanteTra.Net.Request.Api.SendPing(respons =>
				                            {
				                            if(respons == null)
					{
					                            Debug.Log("RE AUTHORIZATION !");
					                            Authorization.StartAuthorization();
					}
				});
				lastUpdateTime = LanteTra.Application.localTime;
			}
		}
	}
}
