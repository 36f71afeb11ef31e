// Part of the stand-in for Unity's engine (headless, no renderer): nothing is heard; playback is timed by the clip's length.
namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
	}

	public sealed class AudioSource : Behaviour
	{
		float startedAt = -1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		public bool isPlaying
		{
			get { return startedAt >= 0f && clip != null && (loop || Time.time - startedAt < clip.length); }
		}

		public void Play() { startedAt = Time.time; }
		public void PlayDelayed(float delay) { startedAt = Time.time + delay; }
		public void Stop() { startedAt = -1f; }
	}
}
