/*
 * Fans ad requests out over registered providers, asking them in registration order so the first
 * able one serves each request. Rewarded videos are gated by an interval measured from when the
 * last one closed. ShowRewardedVideo marks a video as showing, and UpdateAds, polled by the owner,
 * notices when no provider still shows one and stamps the close time. Intervals start from
 * constants, are overridden in Init by nonzero saved values, and can be changed within bounds.
 * Providers must be registered before Init to receive its call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TorlavanAdManager : MonoBehaviour
{

    /// <summary>
    /// Defaults to an empty lambda so TriggerRewardedAdComplete can invoke it with no subscribers.
    /// </summary>
    public Action<bool> OnRewardedVideoComplete = (a) => { };

    [SerializeField] const float m_intervalDefaultRewardedVideo = 80.0f;
    [SerializeField] const float m_intervalDefaultStatic = 240.0f;

    private List<AdProviderBase> m_providers = new List<AdProviderBase>();

    public delegate void AdEvent();
    private bool m_inited;

    public event AdEvent OnRewardedVideoShow;
    private bool m_enabled = true;
    private float m_intervalRewardedVideo;
    private float m_intervalStatic;

    public string LastProviderRewardedVideo { get { return m_lastProviderRewardedVideo; } }

    [System.NonSerialized]
    private DateTime m_lastAdTime;

    [System.NonSerialized]
    private string m_lastProviderRewardedVideo;

    public bool ShouldSuppressAudio()
    {
        foreach (var item in m_providers)
        {
            if (item.ShouldSuppressAudio())
            {
                return true;
            }
        }
        return false;
    }

    public void Init()
    {
        Debug.Log("Adverts : Initialising Ad providers");

        for (int i = 0; i < m_providers.Count; i++)
        {
            m_providers[i].Init(this);
        }

        m_intervalRewardedVideo = m_intervalDefaultRewardedVideo;
        float newInterval = Game.Save.GetFloatValue(GameSave.KeyFloat.AD_INTERVAL);
        // A saved value of 0 is treated as unset, which keeps the constant default.
        if (newInterval != 0)
        {
            m_intervalRewardedVideo = newInterval;
        }

        m_intervalStatic = m_intervalDefaultStatic;
        newInterval = Game.Save.GetFloatValue(GameSave.KeyFloat.AD_INTERVAL_STATIC);
        if (newInterval != 0)
        {
            m_intervalStatic = newInterval;
        }

        m_inited = true;
    }

    public virtual void ShowDebug(bool value)
    {
        for (int i = 0; i < m_providers.Count; i++)
        {
            m_providers[i].ShowDebug(value);
        }
    }

    private float GetIntervalRewardedVideo()
    {
        return m_intervalRewardedVideo;
    }

    public float GetIntervalStaticInterstitial()
    {
        return m_intervalStatic;
    }

    public void RegisterAdProvider(AdProviderBase provider)
    {
        m_providers.Add(provider);
    }

    public void TriggerRewardedAdComplete(bool success)
    {
        if (OnRewardedVideoComplete != null)
        {
            OnRewardedVideoComplete(success);
        }
    }

    public void UpdateAds(bool countInterval)
    {
        var isAdvertWindowOpen = false;

        if (m_enabled)
        {
            for (int i = 0; i < m_providers.Count; i++)
            {
                // Providers are updated only while ads are enabled. When ads are disabled the open
                // flag stays false, so a pending show is treated as closed on the next call.
                m_providers[i].UpdateService();

                if (m_providers[i].IsShowingRewardedVideo)
                {
                    isAdvertWindowOpen = true;
                }
            }
        }

        if (!isAdvertWindowOpen)
        {
            // The close time is stamped once, on the first update after the last rewarded video is
            // gone, so the interval counts from closing rather than opening.
            if (m_showingRewardedVideo)
            {
                m_lastAdTime = DateTime.Now;
                m_showingRewardedVideo = false;
            }
        }
    }

    public TimeSpan GetTimeSinceLastAdClose()
    {
        // Before any rewarded video has closed, this measures from the default DateTime and is
        // very large.
        return DateTime.Now - m_lastAdTime;
    }

    public bool IsReadyToShowInterstitial()
    {
        for (int i = 0; i < m_providers.Count; i++)
        {
            if (m_providers[i].IsReadyToShowInterstitial())
            {
                return true;
            }
        }
        return false;
    }

    public bool IsPreparingInterstitial()
    {
        for (int i = 0; i < m_providers.Count; i++)
        {
            if (m_providers[i].IsPreparingInterstitial())
            {
                return true;
            }
        }
        return false;
    }

    public bool IsInterstitialShowTimerReady()
    {
        for (int i = 0; i < m_providers.Count; i++)
        {
            if (m_providers[i].IsInterstitialShowTimerReady())
            {
                return true;
            }
        }
        return false;
    }

    public float GetTimeUntilNextStaticAdverts()
    {
        // Returns the wait of the first provider whose timer is not yet ready, or 0 if every timer
        // is ready or no provider is registered.
        for (int i = 0; i < m_providers.Count; i++)
        {
            if (!m_providers[i].IsInterstitialShowTimerReady())
            {
                return m_providers[i].GetTimeUntilNextStaticAdvert();
            }
        }
        return 0;
    }

    public float DEBUG_SetTimeUntilNextStaticAdvert(float time)
    {
        for (int i = 0; i < m_providers.Count; i++)
        {
            m_providers[i].DEBUG_SetTimeUntilNextStaticAdvert(time);
        }
        return 0;
    }

    public bool IsReadyToShowRewardedVideo()
    {
        // With the default 80-second interval, a video that closed 60 seconds ago blocks this even
        // if a provider has one loaded; after 81 seconds, the first ready provider makes it true.
        if ((float)(DateTime.Now - m_lastAdTime).TotalSeconds > m_intervalRewardedVideo)
        {
            for (int i = 0; i < m_providers.Count; i++)
            {
                if (m_providers[i].IsReadyToShowRewardedVideo())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The same provider check as IsReadyToShowRewardedVideo, but without the interval.
    /// </summary>
    public bool IsRewardedVideoLoaded()
    {
        for (int i = 0; i < m_providers.Count; i++)
        {
            if (m_providers[i].IsReadyToShowRewardedVideo())
            {
                return true;
            }
        }
        return false;
    }

    public bool IsShowingRewardedVideo()
    {
        for (int i = 0; i < m_providers.Count; i++)
        {
            if (m_providers[i].IsShowingRewardedVideo)
            {
                return true;
            }
        }
        return false;
    }

    public bool ShowInterstitial()
    {
        for (int i = 0; i < m_providers.Count; i++)
        {
            if (m_providers[i].IsReadyToShowInterstitial())
            {
                m_providers[i].ShowInterstitial();
                AnalyticsEvents.ReportInterstitial();
                return true;
            }
        }
        return false;
    }

    public bool ShowRewardedVideo()
    {
        if (!m_enabled)
        {
            return false;
        }
        // Refuses a second show while any provider still reports one on screen.
        if (IsShowingRewardedVideo())
        {
            Debug.LogWarning("Trying to show an ad when one is already up");
            return false;
        }

        for (int i = 0; i < m_providers.Count; i++)
        {
            if (m_providers[i].IsReadyToShowRewardedVideo())
            {
                m_providers[i].ShowRewardedVideo();
                if (OnRewardedVideoShow != null)
                {
                    OnRewardedVideoShow();
                }
                // This flag lets UpdateAds detect the close and stamp m_lastAdTime.
                m_showingRewardedVideo = true;
                m_lastProviderRewardedVideo = m_providers[i].ProviderName;
                return true;
            }
        }

        return false;
    }

    public bool OnPressedBackButton()
    {
        for (int i = 0; i < m_providers.Count; i++)
        {
            // The first provider that handles the back press consumes it.
            if(m_providers[i].OnPressedBackButton())
            {
                return true;
            }
        }
        return false;
    }


    bool m_showingRewardedVideo;

    internal void SetAdsEnabled(bool enabled)
    {
        Debug.Log("SetAdsEnabled " + enabled);

        m_enabled = enabled;

        if (m_enabled)
        {
            // Enabling initialises only once; later toggles just flip m_enabled, and turning ads
            // off calls DisableAds on each provider.
            if (!m_inited)
            {
                Init();
            }
        }
        else
        {
            for (int i = 0; i < m_providers.Count; i++)
            {
                m_providers[i].DisableAds();
            }
        }
    }

    internal void SetUpdatedAdIntervalRewarded(float p)
    {
        // Accepts values strictly between 0 and 300 seconds; 0, negatives and 300 or more write
        // the default to the save instead.
        if (p > 0 && p < 300)
        {
            m_intervalRewardedVideo = p;
            Game.Save.SetFloatValue(GameSave.KeyFloat.AD_INTERVAL, p);
        }
        else
        {
            SetDefaultIntervalRewarded();
        }
    }

    internal void SetDefaultIntervalRewarded()
    {
        // Writes only the saved value; the interval in use stays unchanged until Init next reads
        // the save.
        Game.Save.SetFloatValue(GameSave.KeyFloat.AD_INTERVAL, m_intervalDefaultRewardedVideo);
    }

    internal void SetUpdatedAdIntervalStatic(int adInterval)
    {
        // The bounds here are strictly between 0 and 1200 seconds, and out-of-range values
        // likewise only save the default.
        if (adInterval > 0 && adInterval < 1200)
        {
            m_intervalStatic = adInterval;
            Game.Save.SetFloatValue(GameSave.KeyFloat.AD_INTERVAL_STATIC, adInterval);
        }
        else
        {
            SetDefaultIntervalStatic();
        }
    }

    internal void SetDefaultIntervalStatic()
    {
        Game.Save.SetFloatValue(GameSave.KeyFloat.AD_INTERVAL_STATIC, m_intervalDefaultStatic);
    }

    internal void PrepareInterstitial()
    {
        for (int i = 0; i < m_providers.Count; i++)
        {
            m_providers[i].PrepareInterstitial();
        }
    }

    internal virtual void ForceRewardedComplete()
    {
        for (int i = 0; i < m_providers.Count; i++)
        {
            m_providers[i].ForceRewardedComplete();
        }
    }
}
