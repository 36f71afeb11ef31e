/*
 * Wraps the ad network's SDK as the Advertisement provider: Activate initializes the SDK and
 * installs this class as active.
 */
using System;
using Ads;

namespace Durak.Advertisement
{
	/// <summary>
	/// Rewarded videos through the ad network's SDK.
	/// </summary>
	public class Appodeal : Advertisement
	{
		public static void Activate()
		{
			AdNetwork.Initialize();
			active = new Appodeal();
		}

		public override bool videoReady
		{
			get { return AdNetwork.rewardedVideoReady; }
		}

		public override void StartRewardedVideo(Action<VideoViewResult> done)
		{
			// The SDK's flag becomes the enum: true gives FINISHED, false gives SKIPPED.
			AdNetwork.ShowRewardedVideo(finished => done(finished ? VideoViewResult.FINISHED : VideoViewResult.SKIPPED));
		}
	}
}
