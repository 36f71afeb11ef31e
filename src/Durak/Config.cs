using System.Globalization;
using UnityEngine;

namespace Durak
{
	/// <summary>
	/// Player settings kept in PlayerPrefs.
	/// </summary>
	public static class Config
	{
		/// <summary>
		/// Music and effects volumes, 0..1, 1 until first saved.
		/// </summary>
		public static class audio
		{
			public static float music = Load("audio.music");
			public static float effects = Load("audio.effects");

			public static void Save()
			{
				PlayerPrefs.SetString("audio.music", music.ToString(CultureInfo.InvariantCulture));
				PlayerPrefs.SetString("audio.effects", effects.ToString(CultureInfo.InvariantCulture));
			}

			static float Load(string key)
			{
				return float.Parse(PlayerPrefs.GetString(key, "1"), CultureInfo.InvariantCulture);
			}
		}
	}
}
