using System.Collections.Generic;
using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// Plays interface sounds on a pool of AudioSources kept on the object that holds the shared
	/// AudioListener. interfaceVolume scales every sound started after it is set.
	/// </summary>
	public static class SoundManager
	{
		public static float interfaceVolume = 1f;

		static GameObject holder;
		static readonly List<AudioSource> sources = new List<AudioSource>();

		public static void CreateSharedListener()
		{
			if (holder != null)
				return;
			holder = new GameObject("SoundManager");
			holder.AddComponent<AudioListener>();
		}

		/// <summary>
		/// Plays clip on a free source after delay seconds, at volume * interfaceVolume and pitch.
		/// </summary>
		public static void PlayIntarface(AudioClip clip, float volume = 1f, bool loop = false, float delay = 0f, float pitch = 1f)
		{
			if (clip == null)
				return;
			CreateSharedListener();
			AudioSource source = sources.Find(s => !s.isPlaying);
			if (source == null)
			{
				source = holder.AddComponent<AudioSource>();
				source.playOnAwake = false;
				sources.Add(source);
			}
			source.clip = clip;
			source.volume = volume * interfaceVolume;
			source.loop = loop;
			source.pitch = pitch;
			if (delay > 0f)
				source.PlayDelayed(delay);
			else
				source.Play();
		}
	}
}
