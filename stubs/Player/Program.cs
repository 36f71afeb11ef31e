// The host program: runs the game headless and reads commands, one a line.
using System;
using System.Globalization;
using System.IO;

namespace Player
{
	/// <summary>
	/// Arguments: WIDTH HEIGHT DPI SERVER_URL RESOURCES_DIR PREFS_FILE [COMMANDS_FILE]
	/// (defaults 720 1280 320 http://127.0.0.1:5123/ src/Assets/Resources /tmp/durak-prefs.txt,
	/// commands from standard input). Commands: wait SECONDS, tap X Y, drag X1 Y1 X2 Y2 [FINGERS],
	/// key NAME, type TEXT, screen, quit. Coordinates are screen pixels from the top-left. Frames
	/// run only inside commands; "screen" prints to standard output, the game's log goes to
	/// standard error.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string Arg(int i, string def) { return args.Length > i ? args[i] : def; }
			CultureInfo inv = CultureInfo.InvariantCulture;
			Host host = new Host(int.Parse(Arg(0, "720"), inv), int.Parse(Arg(1, "1280"), inv), float.Parse(Arg(2, "320"), inv),
				Arg(4, "src/Assets/Resources"), Arg(5, "/tmp/durak-prefs.txt"), Arg(3, "http://127.0.0.1:5123/"));
			// Frames take wall time, as on a device: the game's clocks (localTime) are the device's.
			host.realTime = true;
			TextReader input = args.Length > 6 ? new StreamReader(args[6]) : Console.In;
			host.Frame();
			string line;
			while (!host.quit && (line = input.ReadLine()) != null)
			{
				string[] t = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (t.Length == 0 || t[0].StartsWith("#"))
					continue;
				float F(int i) { return float.Parse(t[i], inv); }
				try
				{
					switch (t[0].ToLowerInvariant())
					{
						case "wait": host.Wait(F(1)); break;
						case "tap": host.Tap(F(1), F(2)); break;
						case "drag": host.Drag(F(1), F(2), F(3), F(4), t.Length > 5 ? int.Parse(t[5], inv) : 1); break;
						case "key": host.Key(t[1]); break;
						case "type": host.Type(line.Trim().Substring(4).TrimStart()); break;
						case "screen": Console.Out.Write(host.Screen()); Console.Out.WriteLine("--"); break;
						case "quit": host.Close(); return 0;
						default: Console.Error.WriteLine("Unknown command: " + line); break;
					}
				}
				catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
				{
					Console.Error.WriteLine("Bad command \"" + line + "\": " + e.Message);
				}
				Console.Out.Flush();
			}
			if (host.quit)
				Console.Error.WriteLine("The game quit.");
			host.Close();
			return 0;
		}
	}
}
