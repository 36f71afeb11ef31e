// Part of the stand-in for Unity's engine (headless, no renderer).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>State of the current frame, fed by the host through UnityStandIn.Engine.</summary>
	public sealed class Input
	{
		internal static Touch[] currentTouches = new Touch[0];
		internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static Touch[] touches { get { return (Touch[])currentTouches.Clone(); } }
		public static int touchCount { get { return currentTouches.Length; } }
		public static string inputString { get; internal set; } = "";
		public static Vector3 mousePosition { get; }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static float GetAxis(string axisName) { return 0f; }
	}
}
