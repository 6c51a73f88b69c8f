using UnityEngine;

/// <summary>
/// One ad network as TorlavanAdManager drives it. The base keeps the interstitial timer: an
/// interstitial may show once the manager's static interval has passed since the last one.
/// </summary>
public abstract class AdProviderBase
{
	protected TorlavanAdManager m_manager;
	protected bool m_debug;
	private float m_nextInterstitialTime;

	public virtual void Init(TorlavanAdManager manager)
	{
		m_manager = manager;
		RestartInterstitialTimer();
	}

	public abstract string ProviderName { get; }
	public abstract bool IsShowingRewardedVideo { get; }

	public abstract void UpdateService();
	public abstract bool ShouldSuppressAudio();

	public abstract bool IsReadyToShowInterstitial();
	public abstract bool IsPreparingInterstitial();
	public abstract void PrepareInterstitial();
	public abstract void ShowInterstitial();

	public abstract bool IsReadyToShowRewardedVideo();
	public abstract void ShowRewardedVideo();
	public abstract void ForceRewardedComplete();

	/// <summary>
	/// True when an ad on screen took the back press.
	/// </summary>
	public abstract bool OnPressedBackButton();
	public abstract void DisableAds();

	public void ShowDebug(bool value)
	{
		m_debug = value;
	}

	public bool IsInterstitialShowTimerReady()
	{
		return GetTimeUntilNextStaticAdvert() <= 0f;
	}

	public float GetTimeUntilNextStaticAdvert()
	{
		return m_nextInterstitialTime - Time.realtimeSinceStartup;
	}

	public void DEBUG_SetTimeUntilNextStaticAdvert(float time)
	{
		m_nextInterstitialTime = Time.realtimeSinceStartup + time;
	}

	protected void RestartInterstitialTimer()
	{
		m_nextInterstitialTime = Time.realtimeSinceStartup + m_manager.GetIntervalStaticInterstitial();
	}
}
