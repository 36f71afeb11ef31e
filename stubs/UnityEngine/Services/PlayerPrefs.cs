// Part of the stand-in for Unity's engine (headless, no renderer).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>Kept in memory; <see cref="Save"/> writes them as JSON to the file the host names (UnityStandIn.Engine.prefsFile).</summary>
	public sealed class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					string file = UnityStandIn.Engine.prefsFile;
					values = file != null && File.Exists(file)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>()
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		/// <summary>Forgets the values in memory so they are read again from the prefs file.</summary>
		internal static void Reload() { values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static void Save()
		{
			string file = UnityStandIn.Engine.prefsFile;
			if (file == null)
				return;
			string dir = Path.GetDirectoryName(Path.GetFullPath(file));
			Directory.CreateDirectory(dir);
			File.WriteAllText(file, JsonSerializer.Serialize(Values));
		}
	}
}
