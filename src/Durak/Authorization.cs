using System;
using LanteTra;
using LanteTra.Develop;
using LanteTra.Net;
using LanteTra.Net.Request;
using LanteTra.UI;
using Durak.Environments;
using Durak.Progress;
using UnityEngine;

namespace Durak
{
	/// <summary>
	/// Logs in with this device's id (system.Auth, the id kept in PlayerPrefs "device"), loads the
	/// profile (player.GetState) into PlayerState and, the first time, replaces the splash screen
	/// with the main menu, or the name window for a player with no name yet. It runs again when
	/// MainMenu's ping fails; the menu is built only once.
	/// </summary>
	public static class Authorization
	{
		static bool inProgress;

		public static void StartAuthorization()
		{
			if (inProgress)
				return;
			inProgress = true;
			if (!PlayerPrefs.HasKey("device"))
				PlayerPrefs.SetString("device", Guid.NewGuid().ToString("N"));
			Api.Execute("system.Auth", AuthAnswer, new QueryParam("device", PlayerPrefs.GetString("device")));
		}

		static void AuthAnswer(ApiResponse res)
		{
			if (res == null || RequestManager.ProcessAuthorizationAnswer(res) != AuthorizationResult.ok)
				Failed("system.Auth");
			else
				Api.Execute("player.GetState", StateAnswer);
		}

		static void StateAnswer(ApiResponse res)
		{
			if (res == null || res.responceState != (int)ApiErrorCodes.ok)
			{
				Failed("player.GetState");
				return;
			}
			inProgress = false;
			// Api drops exceptions thrown by callbacks, so they are reported here.
			try
			{
				PlayerState.Apply(res.json);
				if (MainMenu.current == null)
					ShowMenu();
			}
			catch (Exception e)
			{
				DevTools.Report("Authorization failed: " + e.Message, e.StackTrace, ReportLevel.error);
			}
		}

		static void ShowMenu()
		{
			MusicManager.globalVolume = Config.audio.music;
			SoundManager.interfaceVolume = Config.audio.effects;

			var init = LanteTra.Environment.current as Initialization;
			if (init != null)
			{
				init.InitPurchasing();
				init.InitSplashScreen.SetProgress(100);
				init.InitSplashScreen.Remove();
			}

			var menu = new MainMenu();
			LanteTra.Environment.ReplaceEnvironment(menu);
			if (PlayerState.name == string.Empty)
				menu.mainMenuGUI.showEnterNameWindow();
			else
				menu.mainMenuGUI.showMainMenu();
		}

		/// <summary>
		/// A failed login is tried again every 3 s until it succeeds.
		/// </summary>
		static void Failed(string command)
		{
			inProgress = false;
			Debug.LogWarning("Authorization: " + command + " failed");
			new LanteTra.Timer(3f, StartAuthorization, "authorization_retry");
		}
	}
}
