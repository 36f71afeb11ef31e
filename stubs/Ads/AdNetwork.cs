// Stands in for the mobile ad network's SDK: no network and nothing is shown. Once initialized
// it always has a rewarded video ready and reports every one as watched to the end.
using System;

namespace Ads
{
	public static class AdNetwork
	{
		static bool initialized;

		public static void Initialize()
		{
			initialized = true;
		}

		public static bool rewardedVideoReady
		{
			get { return initialized; }
		}

		/// <summary>
		/// Calls onClosed(true) at once: the video counts as watched to the end.
		/// </summary>
		public static void ShowRewardedVideo(Action<bool> onClosed)
		{
			if (!initialized)
				throw new InvalidOperationException("Ad network is not initialized");
			onClosed(true);
		}
	}
}
