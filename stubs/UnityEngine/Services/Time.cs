// Part of the stand-in for Unity's engine (headless, no renderer).
namespace UnityEngine
{
	/// <summary>Simulated clocks, advanced by the host once a frame (UnityStandIn.Engine.Frame).</summary>
	public class Time
	{
		public static float deltaTime { get; internal set; } = 1f / 40f;
		public static float smoothDeltaTime { get; internal set; } = 1f / 40f;
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}
}
