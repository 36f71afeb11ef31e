using System;
using System.Collections.Generic;

namespace LanteTra
{
	/// <summary>
	/// Runs an action once, after a delay in seconds of frame time; Application ticks the timers
	/// every frame. A new timer replaces a pending one of the same name. The last argument is
	/// accepted and ignored.
	/// </summary>
	public class Timer
	{
		static readonly List<Timer> pending = new List<Timer>();

		readonly string name;
		readonly Action action;
		float left;

		public Timer(float delay, Action action, string name, bool ignored = true)
		{
			this.name = name;
			this.action = action;
			left = delay;
			pending.RemoveAll(t => t.name == name);
			pending.Add(this);
		}

		/// <summary>
		/// Timers made by a firing action start counting on the next frame.
		/// </summary>
		internal static void UpdateAll(float deltaTime)
		{
			foreach (Timer t in pending.ToArray())
			{
				if (!pending.Contains(t))
					continue;
				t.left -= deltaTime;
				if (t.left > 0f)
					continue;
				pending.Remove(t);
				t.action();
			}
		}
	}
}
