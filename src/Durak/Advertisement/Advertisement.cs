using System;

namespace Durak.Advertisement
{
	public enum VideoViewResult
	{
		FINISHED,
		SKIPPED
	}

	/// <summary>
	/// The ad provider in use; active is set once at start (Appodeal.Activate).
	/// </summary>
	public abstract class Advertisement
	{
		public static Advertisement active;

		public abstract bool videoReady { get; }

		/// <summary>
		/// Shows a rewarded video; done gets FINISHED only if it was watched to the end.
		/// </summary>
		public abstract void StartRewardedVideo(Action<VideoViewResult> done);
	}
}
