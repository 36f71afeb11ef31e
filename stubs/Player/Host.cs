// The host's part: does for the game what Unity's player does (frames, touches, keys), headless.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using LanteTra.UI;
using UnityEngine;
using UnityStandIn;

namespace Player
{
	/// <summary>
	/// Runs the game in this process against the stand-in engine: one GameObject with
	/// LanteTra.Application and Durak.GameStart, frames of 1/40 s, input as Unity would report it.
	/// Screen coordinates given to it are pixels with the origin at the top-left. The engine is
	/// static, so there is one Host per process.
	/// </summary>
	public class Host
	{
		public const float frameTime = 1f / 40f;

		/// <summary>Exceptions thrown inside frames (also written to standard error with their stack traces).</summary>
		public readonly List<Exception> exceptions = new List<Exception>();
		/// <summary>When set, each frame also takes 1/40 s of wall time (for server-side timers).</summary>
		public bool realTime;
		readonly int height;

		public Host(int width, int height, float dpi, string resourcesFolder, string prefsFile, string apiServer)
		{
			this.height = height;
			Engine.SetScreen(width, height, dpi);
			Engine.resourcesFolder = resourcesFolder;
			Engine.SetPrefsFile(prefsFile);
			Engine.onException = e =>
			{
				exceptions.Add(e);
				Console.Error.WriteLine("Exception in frame " + UnityEngine.Time.frameCount + ": " + e);
			};
			LanteTra.Application.execitionArgumants["apiServer"] = apiServer;
			GameObject gameObject = new GameObject("Game");
			gameObject.AddComponent<LanteTra.Application>();
			gameObject.AddComponent<Durak.GameStart>();
		}

		/// <summary>True once the game has called Application.Quit.</summary>
		public bool quit { get { return UnityEngine.Application.isQuitting; } }

		/// <summary>
		/// One frame. Replies to the requests sent so far are awaited first (up to 10 s), so a
		/// reply is always seen on the frame after its request.
		/// </summary>
		public void Frame()
		{
			DateTime start = DateTime.UtcNow;
			Engine.WaitForReplies(10000);
			Engine.Frame(frameTime);
			if (realTime)
			{
				TimeSpan left = TimeSpan.FromSeconds(frameTime) - (DateTime.UtcNow - start);
				if (left > TimeSpan.Zero)
					System.Threading.Thread.Sleep(left);
			}
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count && !quit; i++)
				Frame();
		}

		public void Wait(float seconds) { Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / frameTime))); }

		Vector2 ToUnity(float x, float y) { return new Vector2(x, height - y); }

		/// <summary>A finger down and up at one point: Began, Ended, then a frame with no touch.</summary>
		public void Tap(float x, float y)
		{
			Engine.AddTouch(0, ToUnity(x, y), TouchPhase.Began);
			Frame();
			Engine.AddTouch(0, ToUnity(x, y), TouchPhase.Ended);
			Frame();
			Frame();
		}

		/// <summary>
		/// Fingers down at (x1,y1), moved to (x2,y2) over 12 frames, held one frame and lifted.
		/// Further fingers follow 60 px to the right of each other.
		/// </summary>
		public void Drag(float x1, float y1, float x2, float y2, int fingers = 1)
		{
			const int steps = 12;
			for (int s = 0; s <= steps + 2; s++)
			{
				TouchPhase phase = s == 0 ? TouchPhase.Began : s <= steps ? TouchPhase.Moved : s == steps + 1 ? TouchPhase.Stationary : TouchPhase.Ended;
				float k = Mathf.Min(s, steps) / (float)steps;
				for (int f = 0; f < fingers; f++)
					Engine.AddTouch(f, ToUnity(x1 + (x2 - x1) * k + f * 60f, y1 + (y2 - y1) * k), phase);
				Frame();
			}
			Frame();
		}

		/// <summary>A key by its KeyCode name ("escape", "tab", "return"): pressed for a frame, then released.</summary>
		public void Key(string name)
		{
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
			Engine.KeyDown(key);
			Frame();
			Frame();
		}

		/// <summary>Text typed during one frame (Input.inputString).</summary>
		public void Type(string text)
		{
			Engine.TypeText(text);
			Frame();
		}

		/// <summary>
		/// Each visible element of the current GUI and of the current environment's GUI, one a line,
		/// indented by depth: type, name, [left top width height] in screen pixels, and a Label's text.
		/// </summary>
		public string Screen()
		{
			StringBuilder sb = new StringBuilder();
			List<LanteTra.UI.GUI> guis = new List<LanteTra.UI.GUI>();
			if (LanteTra.UI.GUI.active != null)
				guis.Add(LanteTra.UI.GUI.active);
			LanteTra.Environment env = LanteTra.Environment.current;
			if (env != null && env.GUI != null && !guis.Contains(env.GUI))
				guis.Add(env.GUI);
			foreach (LanteTra.UI.GUI gui in guis)
				if (gui.rootNode != null)
					Write(sb, gui.rootNode, 0);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, Element e, int depth)
		{
			if (e.removed || !e.realVisible)
				return;
			sb.Append(' ', depth * 2).Append(e.GetType().Name).Append(' ').Append(string.IsNullOrEmpty(e.name) ? "-" : e.name.Replace(' ', '_'));
			sb.Append(string.Format(CultureInfo.InvariantCulture, " [{0:0.#} {1:0.#} {2:0.#} {3:0.#}]", e.v2Position.x, e.v2Position.y, e.v2Size.x, e.v2Size.y));
			Label label = e as Label;
			if (label != null && label.text != null)
				sb.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
			sb.Append('\n');
			for (Element c = e.firstChild; c != null; c = c.nextElement)
				Write(sb, c, depth + 1);
		}

		/// <summary>Writes PlayerPrefs to their file.</summary>
		public void Close()
		{
			PlayerPrefs.Save();
		}
	}
}
