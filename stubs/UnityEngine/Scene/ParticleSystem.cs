// Part of the stand-in for Unity's engine (headless, no renderer): particles are counted, not simulated.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public bool isPlaying { get; private set; }
		public int particleCount { get; private set; }

		public void Play() { isPlaying = true; }

		public void Stop()
		{
			isPlaying = false;
			particleCount = 0;
		}

		public void Emit(int count) { particleCount += count; }
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}
}
