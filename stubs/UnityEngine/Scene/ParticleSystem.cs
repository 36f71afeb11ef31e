// Part of the stand-in for Unity's engine (headless, no renderer): particles are not simulated.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;

		public void Play() { }

		public void Stop() { }

		public void Emit(int count) { }
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}
}
