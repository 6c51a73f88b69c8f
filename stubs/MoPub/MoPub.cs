// Stand-in for the MoPub Unity SDK (MoPub, MoPubManager events): no fill unless a test sets a fill; a filled rewarded video
// completes with its reward when shown, a filled interstitial is dismissed after it is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MoPubManager
{
	public static event Action<string> onRewardedVideoLoadedEvent;
	public static event Action<string, string> onRewardedVideoFailedEvent;
	public static event Action<string> onRewardedVideoShownEvent;
	public static event Action<string, string, float> onRewardedVideoReceivedRewardEvent;
	public static event Action<string> onRewardedVideoClosedEvent;
	public static event Action<string> onInterstitialLoadedEvent;
	public static event Action<string, string> onInterstitialFailedEvent;
	public static event Action<string> onInterstitialShownEvent;
	public static event Action<string> onInterstitialDismissedEvent;

	internal static void RewardedVideoLoaded(string adUnitId) { if (onRewardedVideoLoadedEvent != null) onRewardedVideoLoadedEvent(adUnitId); }
	internal static void RewardedVideoFailed(string adUnitId, string error) { if (onRewardedVideoFailedEvent != null) onRewardedVideoFailedEvent(adUnitId, error); }
	internal static void RewardedVideoShown(string adUnitId) { if (onRewardedVideoShownEvent != null) onRewardedVideoShownEvent(adUnitId); }
	internal static void RewardedVideoReceivedReward(string adUnitId, string label, float amount) { if (onRewardedVideoReceivedRewardEvent != null) onRewardedVideoReceivedRewardEvent(adUnitId, label, amount); }
	internal static void RewardedVideoClosed(string adUnitId) { if (onRewardedVideoClosedEvent != null) onRewardedVideoClosedEvent(adUnitId); }
	internal static void InterstitialLoaded(string adUnitId) { if (onInterstitialLoadedEvent != null) onInterstitialLoadedEvent(adUnitId); }
	internal static void InterstitialFailed(string adUnitId, string error) { if (onInterstitialFailedEvent != null) onInterstitialFailedEvent(adUnitId, error); }
	internal static void InterstitialShown(string adUnitId) { if (onInterstitialShownEvent != null) onInterstitialShownEvent(adUnitId); }
	internal static void InterstitialDismissed(string adUnitId) { if (onInterstitialDismissedEvent != null) onInterstitialDismissedEvent(adUnitId); }

	internal static void Reset()
	{
		onRewardedVideoLoadedEvent = null;
		onRewardedVideoFailedEvent = null;
		onRewardedVideoShownEvent = null;
		onRewardedVideoReceivedRewardEvent = null;
		onRewardedVideoClosedEvent = null;
		onInterstitialLoadedEvent = null;
		onInterstitialFailedEvent = null;
		onInterstitialShownEvent = null;
		onInterstitialDismissedEvent = null;
	}
}

public static class MoPub
{
	static bool s_fill;
	static string s_rewardLabel;
	static float s_rewardAmount;
	static readonly HashSet<string> s_loaded = new HashSet<string>();

	/// Recorded for tests: the ad units shown, in order.
	public static readonly List<string> StubShown = new List<string>();

	/// Tests: the viewer skips the rewarded videos shown from now on; a skipped video closes unpaid.
	public static bool StubSkipVideos;

	/// Tests: ad requests from now on are filled (a rewarded video paying this reward) or not.
	public static void StubSetFill(bool fill, string rewardLabel = "reward", float rewardAmount = 1f)
	{
		s_fill = fill;
		s_rewardLabel = rewardLabel;
		s_rewardAmount = rewardAmount;
	}

	public static void StubReset()
	{
		s_fill = false;
		StubSkipVideos = false;
		s_loaded.Clear();
		StubShown.Clear();
		MoPubManager.Reset();
	}

	/// <summary>
	/// These two loaders and initializeRewardedVideo have empty bodies in this stub, whereas the
	/// MoPub SDK sets up its native plugins for the ad units there; here requests work whether or
	/// not these run.
	/// </summary>
	public static void loadInterstitialPluginsForAdUnits(string[] adUnitIds)
	{
	}

	public static void loadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
	{
	}

	public static void initializeRewardedVideo()
	{
	}

	/// <summary>
	/// mediationSettings and keywords are ignored here, while the SDK passes them on for targeting
	/// and mediation; only StubSetFill decides whether the request fills.
	/// </summary>
	public static void requestRewardedVideo(string adUnitId, object mediationSettings = null, string keywords = null)
	{
		StubEngine.Post(() =>
		{
			if (s_fill)
			{
				s_loaded.Add(adUnitId);
				MoPubManager.RewardedVideoLoaded(adUnitId);
			}
			else
			{
				MoPubManager.RewardedVideoFailed(adUnitId, "No fill");
			}
		});
	}

	public static void requestInterstitialAd(string adUnitId, string keywords = "")
	{
		StubEngine.Post(() =>
		{
			if (s_fill)
			{
				s_loaded.Add(adUnitId);
				MoPubManager.InterstitialLoaded(adUnitId);
			}
			else
			{
				MoPubManager.InterstitialFailed(adUnitId, "No fill");
			}
		});
	}

	/// A loaded video shows, then on a later frame pays its reward (unless skipped) and closes.
	public static void showRewardedVideo(string adUnitId)
	{
		if (!s_loaded.Remove(adUnitId))
		{
			StubEngine.Post(() => MoPubManager.RewardedVideoFailed(adUnitId, "Not loaded"));
			return;
		}
		string label = s_rewardLabel;
		float amount = s_rewardAmount;
		StubShown.Add(adUnitId);
		// The label and amount paid are the ones set by StubSetFill at show time, not a reward
		// configured for the ad unit as in the SDK.
		StubEngine.Post(() =>
		{
			MoPubManager.RewardedVideoShown(adUnitId);
			StubEngine.Post(() =>
			{
				if (!StubSkipVideos)
				{
					MoPubManager.RewardedVideoReceivedReward(adUnitId, label, amount);
				}
				MoPubManager.RewardedVideoClosed(adUnitId);
			});
		});
	}

	public static void showInterstitialAd(string adUnitId)
	{
		if (!s_loaded.Remove(adUnitId))
		{
			return;
		}
		StubShown.Add(adUnitId);
		StubEngine.Post(() =>
		{
			MoPubManager.InterstitialShown(adUnitId);
			StubEngine.Post(() => MoPubManager.InterstitialDismissed(adUnitId));
		});
	}
}
