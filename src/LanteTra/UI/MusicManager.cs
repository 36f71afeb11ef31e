using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// Plays one looping music clip at globalVolume.
	/// </summary>
	public static class MusicManager
	{
		static AudioSource source;
		static float volume = 1f;

		public static float globalVolume
		{
			get { return volume; }
			set
			{
				volume = value;
				if (source != null)
					source.volume = value;
			}
		}

		public static void Init()
		{
			if (source != null)
				return;
			GameObject holder = new GameObject("MusicManager");
			source = holder.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.loop = true;
			source.volume = volume;
		}

		/// <summary>
		/// Starts clip from its beginning unless it is the clip already playing.
		/// </summary>
		public static void Play(AudioClip clip)
		{
			Init();
			if (source.clip == clip && source.isPlaying)
				return;
			source.clip = clip;
			if (clip != null)
				source.Play();
		}

		/// <summary>
		/// Stops the music; the argument is accepted and ignored.
		/// </summary>
		public static void Disable(bool ignored)
		{
			if (source != null)
				source.Stop();
		}
	}
}
