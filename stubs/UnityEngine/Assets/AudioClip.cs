// Part of the stand-in for Unity's engine (headless, no renderer).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; } = 1f;
	}
}
