/*
 * Selects and drives MoPub test ads for one ad network at a time. Init registers every
 * interstitial and rewarded ad unit ID with MoPub and initialises rewarded video. A request method
 * maps the public m_currentAdvertProvider to a display name and an ad unit ID, stores both in
 * shared static fields, and asks MoPub to load that unit. The matching show method later reads the
 * stored ID and shows it only when Game.AdManager reports an ad is ready. ResetParams clears all
 * stored selections.
 */
using UnityEngine;
using System;

public static class AdProviderMoPubTestSuite
{
    public enum ADVERT_PROVIDER
    { 
		ALLMEDIATED,
		FINALRELEASE,
		TAPJOY,
		VUNGLE,
		MOPUB,
		UNITYADS,
		CHARTBOOST,
		APPLOVIN,
		ADCOLONY,
		FACEBOOK,
		ADMOB
	};
    /// <summary>
    /// Read by both request methods at call time; as a static enum field it starts as ALLMEDIATED,
    /// the first member, until something assigns it.
    /// </summary>
    public static AdProviderMoPubTestSuite.ADVERT_PROVIDER m_currentAdvertProvider;

    private static string m_vungleRewardedVideoID = "YOUR_VUNGLE_REWARDED_AD_UNIT_ID";
    private static string m_unityAdsRewardedVideoID = "YOUR_UNITYADS_REWARDED_AD_UNIT_ID";
    private static string m_adColonyRewardedVideoID = "YOUR_ADCOLONY_REWARDED_AD_UNIT_ID";
    private static string m_chartboostRewardedVideoID = "YOUR_CHARTBOOST_REWARDED_AD_UNIT_ID";
    private static string m_applovinRewardedVideoID = "YOUR_APPLOVIN_REWARDED_AD_UNIT_ID";
    private static string m_moPubRewardedVideoID = "YOUR_MOPUB_REWARDED_AD_UNIT_ID";
    private static string m_adMobRewardedVideoID = "YOUR_ADMOB_REWARDED_AD_UNIT_ID";
    private static string m_tapJoyRewardedVideoID = "YOUR_TAPJOY_REWARDED_AD_UNIT_ID";
    private static string m_finalReleaseBuildVideoID = "YOUR_FINAL_RELEASE_REWARDED_AD_UNIT_ID";
    private static string m_allProvidersMediatedRewardedVideoID = "YOUR_ALL_MEDIATED_REWARDED_AD_UNIT_ID";

    private static string m_facebookInterstitialID = "YOUR_FACEBOOK_INTERSTITIAL_AD_UNIT_ID";
    private static string m_adMobInterstitialID = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
    private static string m_chartboostInterstitialID = "YOUR_CHARTBOOST_INTERSTITIAL_AD_UNIT_ID";
    private static string m_moPubInterstitialID = "YOUR_MOPUB_INTERSTITIAL_AD_UNIT_ID";
    private static string m_tapJoyinterstitialID = "YOUR_TAPJOY_INTERSTITIAL_AD_UNIT_ID";
    private static string m_finalReleaseInterstitialID = "YOUR_FINAL_RELEASE_INTERSTITIAL_AD_UNIT_ID";
    private static string m_allProvidersMediatedinterstitialID = "YOUR_ALL_MEDIATED_INTERSTITIAL_AD_UNIT_ID";
    
    /// <summary>
    /// Sent unchanged with every rewarded and interstitial request.
    /// </summary>
    const string m_keywords = "tapjoy:true,tapjoyv2:true,adcolony:true,admobios:true";

    /// <summary>
    /// Shared by the rewarded and interstitial paths, so after both requests it holds the name from
    /// whichever ran last, and both show methods log that name.
    /// </summary>
    private static string m_providerName = String.Empty;
    /// <summary>
    /// Stays empty until DEBUG_RequestRewardedVideo picks a provider, and DEBUG_ShowRewardedVideo
    /// refuses to show while it is empty.
    /// </summary>
    private static string m_rewardedVideoID = String.Empty;
    private static string m_interstitialID = String.Empty;
    
    
	public static void Init()
	{
		// Holds all seven interstitial IDs, so any ID that DEBUG_RequestInterstitial can pick has
		// been registered here.
		string[] interstitialUnitIds = { AdProviderMoPubTestSuite.m_facebookInterstitialID,
			 AdProviderMoPubTestSuite.m_adMobInterstitialID,
			 AdProviderMoPubTestSuite.m_chartboostInterstitialID,
			AdProviderMoPubTestSuite.m_moPubInterstitialID,
			AdProviderMoPubTestSuite.m_tapJoyinterstitialID,
			AdProviderMoPubTestSuite.m_finalReleaseInterstitialID,
			AdProviderMoPubTestSuite.m_allProvidersMediatedinterstitialID
			};

		// Holds all ten rewarded IDs, covering every ID that DEBUG_RequestRewardedVideo can
		// choose.
		string[] rewardedVideoUnitIds = { AdProviderMoPubTestSuite.m_vungleRewardedVideoID,
				AdProviderMoPubTestSuite.m_unityAdsRewardedVideoID,
				AdProviderMoPubTestSuite.m_adColonyRewardedVideoID,
				AdProviderMoPubTestSuite.m_chartboostRewardedVideoID,
				AdProviderMoPubTestSuite.m_applovinRewardedVideoID,
				AdProviderMoPubTestSuite.m_moPubRewardedVideoID,
				AdProviderMoPubTestSuite.m_adMobRewardedVideoID,
				AdProviderMoPubTestSuite.m_tapJoyRewardedVideoID,
				AdProviderMoPubTestSuite.m_finalReleaseBuildVideoID,
				AdProviderMoPubTestSuite.m_allProvidersMediatedRewardedVideoID
		};

		MoPub.loadInterstitialPluginsForAdUnits(interstitialUnitIds);
		MoPub.loadRewardedVideoPluginsForAdUnits(rewardedVideoUnitIds);
		MoPub.initializeRewardedVideo();

		Debug.Log("Adverts: Attempting to init the debug set of advert plugins");
	}

	public static void DEBUG_RequestRewardedVideo()
	{ 
		// Each case sets both the provider name and the rewarded unit ID. FACEBOOK has no rewarded
		// ID here, so it falls to the default along with any unlisted value.
		switch(m_currentAdvertProvider)
		{
		case ADVERT_PROVIDER.ALLMEDIATED:
			{
				m_providerName = "ALL_MEDIATED";
				m_rewardedVideoID = AdProviderMoPubTestSuite.m_allProvidersMediatedRewardedVideoID;
			}
			break;
		case ADVERT_PROVIDER.FINALRELEASE:
			{
				m_providerName = "FINAL_RELEASE";
				m_rewardedVideoID = AdProviderMoPubTestSuite.m_finalReleaseBuildVideoID;
			}
			break;
		case ADVERT_PROVIDER.TAPJOY:
			{
				m_providerName = "TAPJOY";
				m_rewardedVideoID = AdProviderMoPubTestSuite.m_tapJoyRewardedVideoID;
			}break;
		case ADVERT_PROVIDER.ADMOB:
			{
				m_providerName = "ADMOB";
				m_rewardedVideoID = AdProviderMoPubTestSuite.m_adMobRewardedVideoID;
			}break;
		case ADVERT_PROVIDER.ADCOLONY:
			{
				m_providerName = "ADCOLONY";
				m_rewardedVideoID = AdProviderMoPubTestSuite.m_adColonyRewardedVideoID;
			}break;
		case ADVERT_PROVIDER.APPLOVIN:
			{
				m_providerName = "APPLOVIN";
				m_rewardedVideoID = AdProviderMoPubTestSuite.m_applovinRewardedVideoID;
			}
			break;
		case ADVERT_PROVIDER.CHARTBOOST:
			{
				m_providerName = "CHARTBOOST";
				m_rewardedVideoID = AdProviderMoPubTestSuite.m_chartboostRewardedVideoID;
			}
		break;
		case ADVERT_PROVIDER.MOPUB:
		{
			m_providerName = "MOPUB";
			m_rewardedVideoID = AdProviderMoPubTestSuite.m_moPubRewardedVideoID;
		}break;
		case ADVERT_PROVIDER.UNITYADS:
		{
			m_providerName = "UNITYADS";
			m_rewardedVideoID = AdProviderMoPubTestSuite.m_unityAdsRewardedVideoID;
		}
		break;
		case ADVERT_PROVIDER.VUNGLE:
		{
			m_providerName = "VUNGLE";
			m_rewardedVideoID = AdProviderMoPubTestSuite.m_vungleRewardedVideoID;
		}break;
		// ResetParams empties the name and both IDs, so the check below skips the request; it also
		// clears the interstitial ID, so DEBUG_ShowInterstitial declines until another
		// interstitial request runs.
		default:
		{
			Debug.Log("Adverts: Incorrect Provider Name Has Been Set For Rewarded Video"); 
			ResetParams();
		}break;
		}

        // Logs before the guard, so an unsupported provider still produces this line, with an
        // empty name and ID.
        Debug.Log("Adverts: Attempting to load a video advert from : " + m_providerName + " ID: " + m_rewardedVideoID);
        // An empty name means the default case ran, because every listed case sets a literal name.
        if (m_providerName != String.Empty)
        {
            MoPub.requestRewardedVideo(AdProviderMoPubTestSuite.m_rewardedVideoID, null, m_keywords);
        }
	}

	public static void DEBUG_RequestInterstitial()
	{
		// Only seven providers have interstitial IDs here; VUNGLE, UNITYADS, APPLOVIN and ADCOLONY
		// reach the default.
		switch(m_currentAdvertProvider)
		{
		case ADVERT_PROVIDER.ALLMEDIATED:
		{
			m_providerName = "ALL_MEDIATED";
			m_interstitialID = AdProviderMoPubTestSuite.m_allProvidersMediatedinterstitialID;
		}
		break;
		case ADVERT_PROVIDER.FINALRELEASE:
		{
			m_providerName = "FINAL_RELEASE";
			m_interstitialID = AdProviderMoPubTestSuite.m_finalReleaseInterstitialID;
		}
		break;
		case ADVERT_PROVIDER.TAPJOY:
		{
			m_providerName = "TAPJOY";
			m_interstitialID = AdProviderMoPubTestSuite.m_tapJoyinterstitialID;
		}break;
		case ADVERT_PROVIDER.CHARTBOOST:
		{
			m_providerName = "CHARTBOOST";
			m_interstitialID = AdProviderMoPubTestSuite.m_chartboostInterstitialID;
		}
		break;
		case ADVERT_PROVIDER.MOPUB:
		{
			m_providerName = "MOPUB";
			m_interstitialID = AdProviderMoPubTestSuite.m_moPubInterstitialID;
		}break;
		case ADVERT_PROVIDER.FACEBOOK:
		{
			m_providerName = "FACEBOOK";
			m_interstitialID = AdProviderMoPubTestSuite.m_facebookInterstitialID;
		}break;
		case ADVERT_PROVIDER.ADMOB:
		{
			m_providerName = "ADMOB";
			m_interstitialID = AdProviderMoPubTestSuite.m_adMobInterstitialID;
		}break;
		default:
		{
			Debug.Log("Adverts: Incorrect Provider Name Has Been Set For Interstitials"); 
			// This also clears the rewarded ID. For example, choosing VUNGLE and requesting an
			// interstitial makes a later DEBUG_ShowRewardedVideo log that nothing is pre-loaded.
			ResetParams();
		}break;
		}

        Debug.Log("Adverts: Attempting to load an interstitial advert from : " + m_providerName + " ID : " + m_interstitialID);
        if (m_providerName != String.Empty)
        {
            MoPub.requestInterstitialAd(AdProviderMoPubTestSuite.m_interstitialID, m_keywords);
        }
	}

	public static void DEBUG_ShowRewardedVideo()
	{
		// Both tests must pass: the game's ad manager must report a loaded video, and a request
		// since the last reset must have chosen a rewarded ID.
		if (Game.AdManager.IsRewardedVideoLoaded() &&
			m_rewardedVideoID != String.Empty)
		{
            // Shows the ID stored by the last rewarded request, even if m_currentAdvertProvider
            // has changed since then.
            MoPub.showRewardedVideo(AdProviderMoPubTestSuite.m_rewardedVideoID);
            Debug.Log("Adverts: Attempting to show a video advert from : " + m_providerName + " ID: " + m_rewardedVideoID);
        }
        else
        {
            Debug.Log("Adverts: Can't show rewarded video as an advert has not been pre-loaded yet");
        }
        
	}
	
	public static void DEBUG_ShowInterstitial()
	{
		// Same two-part test as the rewarded path, using the interstitial readiness check and the
		// stored interstitial ID.
		if (Game.AdManager.IsReadyToShowInterstitial() &&
			m_interstitialID != String.Empty)
		{
            MoPub.showInterstitialAd(AdProviderMoPubTestSuite.m_interstitialID);
            Debug.Log("Adverts: Attempting to show an interstitial from: " + m_providerName + " ID: " + m_interstitialID);
        }
        else
        {
            Debug.Log("Adverts: Can't show an interstitial as an advert has not been pre-loaded yet");
        }
        
	}

	/// <summary>
	/// Leaves both show methods declining until a new request stores an ID.
	/// </summary>
	public static void ResetParams()
	{ 
		m_providerName = String.Empty;
		m_rewardedVideoID = String.Empty;
		m_interstitialID = String.Empty;
	}
}
