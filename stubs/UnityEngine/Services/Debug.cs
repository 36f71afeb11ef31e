// Part of the stand-in for Unity's engine (headless, no renderer).
using System;

namespace UnityEngine
{
	/// <summary>Writes to standard error.</summary>
	public class Debug
	{
		public static bool developerConsoleVisible { get; set; }

		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }

		static void Write(string level, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine(level == "Log" ? text : "[" + level + "] " + text);
		}
	}
}
