// Part of the stand-in for Unity's engine (headless, no renderer).
using System;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		English = 10,
		Russian = 30,
		Unknown = 42
	}

	public class Application
	{
		/// <summary>Host settings: the device language, and the handler of ExternalCall/ExternalEval (logs when unset).</summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static Action<string, object[]> externalHandler;

		public static int targetFrameRate { get; set; } = -1;
		public static string identifier { get; } = "com.lantetra.durak";
		/// <summary>Set by Quit; the host stops when it sees it.</summary>
		public static bool isQuitting { get; private set; }

		public static void Quit() { isQuitting = true; }

		public static void ExternalCall(string functionName, params object[] args)
		{
			if (externalHandler != null)
				externalHandler(functionName, args);
			else
				Debug.Log("ExternalCall " + functionName);
		}

		public static void ExternalEval(string script)
		{
			if (externalHandler != null)
				externalHandler(null, new object[] { script });
			else
				Debug.Log("ExternalEval " + script);
		}
	}
}
