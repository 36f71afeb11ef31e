// Part of the stand-in for Unity's engine (headless, no renderer).
using System;

namespace UnityEngine
{
	/// <summary>Writes to the console; the host may redirect it with <see cref="logHandler"/> or silence Log with <see cref="quiet"/>.</summary>
	public class Debug
	{
		public static Action<string, string> logHandler;
		public static bool quiet;
		public static bool developerConsoleVisible { get; set; }

		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogException(Exception exception) { Write("Exception", exception); }

		static void Write(string level, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			if (logHandler != null)
				logHandler(level, text);
			else if (level != "Log")
				Console.Error.WriteLine("[" + level + "] " + text);
			else if (!quiet)
				Console.Error.WriteLine(text);
		}
	}
}
