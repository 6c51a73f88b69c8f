/*
 * Keeps one MoPub rewarded video and one interstitial in flight, tracking each through requested,
 * loaded and showing flags that MoPub's event callbacks flip. Each UpdateService call asks for a
 * new rewarded video once none is requested, loaded or showing and the retry time has passed.
 * Interstitials are asked for only through PrepareInterstitial. Showing clears the loaded flag,
 * and the close or failure callbacks report the rewarded result to the manager through
 * TriggerRewardedAdComplete.
 */
using UnityEngine;

/// <summary>
/// MoPub rewarded videos and interstitials. A video is kept loaded; one that fails to load is asked
/// for again after a delay. The reward is reported when the video closes.
/// </summary>
public class AdProviderMoPub : AdProviderBase
{
	private const string REWARDED_AD_UNIT_ID = "YOUR_MOPUB_REWARDED_AD_UNIT_ID";
	private const string INTERSTITIAL_AD_UNIT_ID = "YOUR_MOPUB_INTERSTITIAL_AD_UNIT_ID";
	private const string KEYWORDS = "";
	private const float RETRY_DELAY = 30f;

	private bool m_disabled;
	private bool m_rewardedRequested;
	private bool m_rewardedLoaded;
	private bool m_rewardedShowing;
	private bool m_rewardReceived;
	/// <summary>
	/// Starts at 0, so the first UpdateService call requests at once; a failure moves it
	/// RETRY_DELAY seconds of real time ahead.
	/// </summary>
	private float m_rewardedRetryTime;

	private bool m_interstitialRequested;
	private bool m_interstitialLoaded;
	private bool m_interstitialShowing;

	public override string ProviderName { get { return "MoPub"; } }
	public override bool IsShowingRewardedVideo { get { return m_rewardedShowing; } }

	public override void Init(TorlavanAdManager manager)
	{
		// Runs first because it sets m_manager, which the interstitial timer and the callbacks
		// below use.
		base.Init(manager);

		MoPubManager.onRewardedVideoLoadedEvent += OnRewardedVideoLoaded;
		MoPubManager.onRewardedVideoFailedEvent += OnRewardedVideoFailed;
		MoPubManager.onRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
		MoPubManager.onRewardedVideoClosedEvent += OnRewardedVideoClosed;
		MoPubManager.onInterstitialLoadedEvent += OnInterstitialLoaded;
		MoPubManager.onInterstitialFailedEvent += OnInterstitialFailed;
		MoPubManager.onInterstitialDismissedEvent += OnInterstitialDismissed;

		MoPub.loadInterstitialPluginsForAdUnits(new string[] { INTERSTITIAL_AD_UNIT_ID });
		MoPub.loadRewardedVideoPluginsForAdUnits(new string[] { REWARDED_AD_UNIT_ID });
		MoPub.initializeRewardedVideo();
	}

	public override void UpdateService()
	{
		// Keeps at most one rewarded request outstanding and none while a video plays, so the next
		// request follows that video's close.
		if (!m_disabled && !m_rewardedRequested && !m_rewardedLoaded && !m_rewardedShowing && Time.realtimeSinceStartup >= m_rewardedRetryTime)
		{
			m_rewardedRequested = true;
			MoPub.requestRewardedVideo(REWARDED_AD_UNIT_ID, null, KEYWORDS);
		}
	}

	public override bool ShouldSuppressAudio()
	{
		return m_rewardedShowing || m_interstitialShowing;
	}

	public override bool IsReadyToShowInterstitial()
	{
		// Being loaded is not enough: the base timer, restarted on each dismissal, must also have
		// run out.
		return !m_disabled && m_interstitialLoaded && IsInterstitialShowTimerReady();
	}

	public override bool IsPreparingInterstitial()
	{
		return m_interstitialRequested;
	}

	public override void PrepareInterstitial()
	{
		// A failed load clears m_interstitialRequested without any delay, so the next call here
		// requests again straight away.
		if (!m_disabled && !m_interstitialRequested && !m_interstitialLoaded)
		{
			m_interstitialRequested = true;
			MoPub.requestInterstitialAd(INTERSTITIAL_AD_UNIT_ID, KEYWORDS);
		}
	}

	public override void ShowInterstitial()
	{
		// Clearing loaded while it shows lets PrepareInterstitial request the next one and keeps
		// this one from being reported ready twice.
		m_interstitialLoaded = false;
		m_interstitialShowing = true;
		MoPub.showInterstitialAd(INTERSTITIAL_AD_UNIT_ID);
	}

	public override bool IsReadyToShowRewardedVideo()
	{
		return !m_disabled && m_rewardedLoaded;
	}

	public override void ShowRewardedVideo()
	{
		m_rewardedLoaded = false;
		m_rewardedShowing = true;
		// Reset so a reward from an earlier video cannot count for this one.
		m_rewardReceived = false;
		MoPub.showRewardedVideo(REWARDED_AD_UNIT_ID);
	}

	/// <summary>
	/// Ends a video still showing as if it had paid its reward.
	/// </summary>
	public override void ForceRewardedComplete()
	{
		if (m_rewardedShowing)
		{
			m_rewardReceived = true;
			// Uses the normal close path, so the manager hears of a success, and a later real
			// close finds m_rewardedShowing false and reports nothing.
			OnRewardedVideoClosed(REWARDED_AD_UNIT_ID);
		}
	}

	public override bool OnPressedBackButton()
	{
		return m_rewardedShowing || m_interstitialShowing;
	}

	public override void DisableAds()
	{
		// Requests already out can still set the loaded flags, but every readiness check also
		// tests m_disabled.
		m_disabled = true;
		m_rewardedLoaded = false;
		m_interstitialLoaded = false;
	}

	void OnRewardedVideoLoaded(string adUnitId)
	{
		Log("rewarded video loaded " + adUnitId);
		m_rewardedRequested = false;
		m_rewardedLoaded = true;
	}

	/// <summary>
	/// A failed load, or a failed show, asks again after the retry delay.
	/// </summary>
	void OnRewardedVideoFailed(string adUnitId, string error)
	{
		Log("rewarded video failed " + adUnitId + ": " + error);
		m_rewardedRequested = false;
		m_rewardedRetryTime = Time.realtimeSinceStartup + RETRY_DELAY;

		// A failure during playback ends the video as not rewarded.
		if (m_rewardedShowing)
		{
			m_rewardedShowing = false;
			m_manager.TriggerRewardedAdComplete(false);
		}
	}

	void OnRewardedVideoReceivedReward(string adUnitId, string label, float amount)
	{
		Log("rewarded video reward " + label + " " + amount);
		m_rewardReceived = true;
	}

	void OnRewardedVideoClosed(string adUnitId)
	{
		Log("rewarded video closed " + adUnitId);
		// Stops the manager hearing twice about one video.
		if (m_rewardedShowing)
		{
			m_rewardedShowing = false;
			m_manager.TriggerRewardedAdComplete(m_rewardReceived);
		}
	}

	void OnInterstitialLoaded(string adUnitId)
	{
		Log("interstitial loaded " + adUnitId);
		m_interstitialRequested = false;
		m_interstitialLoaded = true;
	}

	void OnInterstitialFailed(string adUnitId, string error)
	{
		Log("interstitial failed " + adUnitId + ": " + error);
		m_interstitialRequested = false;
	}

	void OnInterstitialDismissed(string adUnitId)
	{
		Log("interstitial dismissed " + adUnitId);
		m_interstitialShowing = false;
		// The interval counts from the dismissal. For example, with a 60 s interval and a
		// dismissal at 100 s of real time, the next interstitial is ready at 160 s.
		RestartInterstitialTimer();
	}

	void Log(string message)
	{
		if (m_debug)
		{
			Debug.Log("AdProviderMoPub: " + message);
		}
	}
}
