// Part of the stand-in for Unity's engine (headless, no renderer).
namespace UnityEngine
{
	public class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
