using System;
using System.IO;
using System.Runtime.CompilerServices;
using LanteTra.UI;
using Xunit;

namespace Durak.Tests
{
	/// <summary>
	/// A launch of the game as a player has it: the stand-in server on a free loopback port, the
	/// host on a 720x1280 portrait screen, frames in real time. Used inside Isolated.Run.
	/// </summary>
	public sealed class Game : IDisposable
	{
		public readonly GameServer.Server server;
		public readonly global::Player.Host host;
		/// <summary>The PlayerPrefs file, deleted at the end: a new one unless a launch names an earlier one's copy.</summary>
		public readonly string prefs;

		public Game(Action<GameServer.ServerSettings> configure = null, string prefs = null)
		{
			this.prefs = prefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
			var settings = new GameServer.ServerSettings { Port = 0, Seed = 7, BotDelay = 0 };
			if (configure != null)
				configure(settings);
			server = new GameServer.Server(settings);
			server.Start();
			host = new global::Player.Host(720, 1280, 320, Resources(), this.prefs, "http://127.0.0.1:" + server.Port + "/");
			host.realTime = true;
			host.Frame();
		}

		static string Resources([CallerFilePath] string file = null)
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

		public void Dispose()
		{
			host.Close();
			server.Stop();
			File.Delete(prefs);
		}
	}
}
