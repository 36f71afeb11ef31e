using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using LanteTra.UI;
using Xunit;

namespace Durak.Tests
{
	/// <summary>
	/// A launch of the game as a player has it: the stand-in server on a free loopback port (or the
	/// given port's, started outside), the host on a 720x1280 portrait screen, frames in real time.
	/// Used inside Isolated.Run.
	/// </summary>
	public sealed class Game : IDisposable
	{
		public readonly GameServer.Server server;
		public readonly global::Player.Host host;
		/// <summary>The PlayerPrefs file, deleted at the end: a new one unless a launch names an earlier one's copy.</summary>
		public readonly string prefs;
		readonly int port;

		public Game(Action<GameServer.ServerSettings> configure = null, string prefs = null, int port = 0)
		{
			this.prefs = prefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
			this.port = port;
			if (port == 0)
			{
				var settings = Settings();
				if (configure != null)
					configure(settings);
				server = new GameServer.Server(settings);
				server.Start();
				this.port = server.Port;
			}
			host = new global::Player.Host(720, 1280, 320, Resources(), this.prefs, "http://127.0.0.1:" + this.port + "/");
			host.realTime = true;
			host.Frame();
		}

		/// <summary>The tests' server: a free port, seed 7, a bot that moves and matches at once.</summary>
		public static GameServer.ServerSettings Settings()
		{
			return new GameServer.ServerSettings { Port = 0, Seed = 7, BotDelay = 0, MatchDelay = 0 };
		}

		/// <summary>The game's resources folder.</summary>
		internal static string Resources([CallerFilePath] string file = null)
		{
			return Path.Combine(Path.GetDirectoryName(file), "../../src/Assets/Resources");
		}

		/// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
		public void WaitFor(Func<bool> condition, float seconds = 15, string what = null)
		{
			for (float t = 0; !condition(); t += global::Player.Host.frameTime)
			{
				Assert.True(t < seconds, "Timed out waiting for " + (what ?? "the condition") + "\n" + host.Screen());
				Assert.Empty(host.exceptions);
				host.Frame();
			}
			Assert.Empty(host.exceptions);
		}

		/// <summary>The first visible element of the current screens that matches.</summary>
		public T Find<T>(Func<T, bool> match = null) where T : Element
		{
			foreach (GUI gui in new[] { GUI.active, LanteTra.Environment.current == null ? null : LanteTra.Environment.current.GUI })
			{
				T found = gui == null || gui.rootNode == null ? null : Find(gui.rootNode, match);
				if (found != null)
					return found;
			}
			return null;
		}

		static T Find<T>(Element e, Func<T, bool> match) where T : Element
		{
			if (e.removed || !e.realVisible)
				return null;
			T t = e as T;
			if (t != null && (match == null || match(t)))
				return t;
			for (Element c = e.firstChild; c != null; c = c.nextElement)
			{
				T found = Find(c, match);
				if (found != null)
					return found;
			}
			return null;
		}

		public Element Named(string name) { return Find<Element>(e => e.name == name); }

		public Label Text(string text) { return Find<Label>(l => l.text == text); }

		/// <summary>The text of the label of the name.</summary>
		public string TextOf(string name) { return ((Label)Named(name)).text; }

		/// <summary>Whether e is a T or lies within one.</summary>
		public static bool Inside<T>(Element e)
		{
			for (; e != null; e = e.parentNode)
				if (e is T)
					return true;
			return false;
		}

		/// <summary>Whether a sound of the clip is playing.</summary>
		public static bool Playing(string clip)
		{
			var sources = (List<UnityEngine.AudioSource>)typeof(SoundManager).GetField("sources", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			return sources.Exists(s => s.isPlaying && s.clip.name == clip);
		}

		/// <summary>What the server holds of the player (its player.GetState).</summary>
		public Dictionary<string, object> State()
		{
			using (HttpClient http = new HttpClient())
			{
				string reply = http.GetStringAsync("http://127.0.0.1:" + port + "/?cmd=player.GetState&client=" + Durak.Progress.PlayerState.userID).Result;
				return (Dictionary<string, object>)((Dictionary<string, object>)LanteTra.DataProcess.Json.Parse(reply))["result"];
			}
		}

		/// <summary>Waits for the element, then taps the middle of it.</summary>
		public void Tap(Func<Element> element, string what)
		{
			Element e = null;
			WaitFor(() => (e = element()) != null, 15, what);
			host.Tap(e.v2Position.x + e.v2Size.x / 2, e.v2Position.y + e.v2Size.y / 2);
		}

		/// <summary>From the launch of a new player: the name, the male avatar, accept, the menu.</summary>
		public void ToMenu(string name = "Tester")
		{
			Tap(() => Find<InputField>(), "the name field");
			host.Type(name);
			Tap(() => Named("Male Avatar Back"), "the male avatar");
			Tap(() => Named("button"), "the accept button");
			WaitFor(() => Named("EnterNameWindow") == null && Find<Durak.UI.MainMenuPageSwitcher>() != null, 10, "the main menu");
		}

		/// <summary>ToMenu, then no window open: the coming-soon window, unless the prefs keep it away, closed by its OK.</summary>
		public void Menu(bool comingSoon = true)
		{
			ToMenu();
			if (comingSoon)
				Tap(() => Named("Button button.ok"), "the coming-soon OK");
			WaitFor(() => Find<Durak.UI.Windows.Window>() == null, 2, "the coming-soon window to close");
		}

		/// <summary>The play page's play button; the lobby's first reply is in when it returns.</summary>
		public void Play()
		{
			Tap(() => Find<Durak.UI.BigWoodButton>(b => Inside<Durak.UI.Sections.PVP.PVP_Section>(b)), "the play button");
		}

		public void Dispose()
		{
			host.Close();
			if (server != null)
				server.Stop();
			File.Delete(prefs);
		}
	}
}
