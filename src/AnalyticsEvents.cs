/*
 * Sends the game's Unity Analytics custom events and purchase transactions. Each report method
 * writes its values into a static parameter dictionary, then passes that dictionary to
 * Analytics.CustomEvent under a fixed event name; ReportPurchase goes through
 * Analytics.Transaction instead. The dictionaries are kept and reused between calls, and some are
 * shared by several events, so a key written by one method stays and is sent with the others until
 * it is overwritten. A few methods also read current state from other systems, such as the music
 * and sound settings or the Facebook login state.
 */
using System;
using System.Collections.Generic;

using static UI;

using UnityEngine;
using UnityEngine.Analytics;
using static Game;


public static class AnalyticsEvents 
{
    /// <summary>
    /// Labels for small counts and pachinko slots, indexed from zero, so index 0 sends "NUM_1" and
    /// index 4 sends "NUM_5".
    /// </summary>
    private static string[] NUMBERS = new string[] { "NUM_1", "NUM_2", "NUM_3", "NUM_4", "NUM_5" };

    [NonSerialized]
    private static Dictionary<String, object> m_sessionParams = new Dictionary<String, object>();

    [NonSerialized]
    private static Dictionary<String, object> m_pachinkoParams = new Dictionary<String, object>();

    [NonSerialized]
    private static Dictionary<String, object> m_luckySlingParams = new Dictionary<String, object>();

    [NonSerialized]
    private static Dictionary<String, object> m_offerParams = new Dictionary<String, object>();

    [NonSerialized]
    private static Dictionary<String, object> m_offerParamsFormat2 = new Dictionary<String, object>();

    /// <summary>
    /// Shared by NotificationPromptResult and ReportFacebookAppinvite, which write different keys,
    /// so once both have run, each of their events carries both booleans.
    /// </summary>
    [NonSerialized]
    private static Dictionary<String, object> m_paramsBool = new Dictionary<String, object>();

    /// <summary>
    /// Used by both ad events with the same single key, so each call fully replaces what the
    /// previous one sent.
    /// </summary>
    [NonSerialized]
    private static Dictionary<String, object> m_paramsAdNetwork = new Dictionary<String, object>();

    [NonSerialized]
    private static Dictionary<String, object> m_dailyChallengeSessionParams = new Dictionary<string, object>();

    [NonSerialized]
    private static Dictionary<String, object> m_dailyChallengeRolloverParams = new Dictionary<string, object>();

    [NonSerialized]
    private static Dictionary<String, object> m_dailyChallengeReviveParams = new Dictionary<string, object>();

    [NonSerialized]
    private static Dictionary<String, object> m_slotParams = new Dictionary<String, object>();

    [NonSerialized]
    private static Dictionary<String, object> m_shareParams = new Dictionary<string, object>();

    /// <summary>
    /// Holds only the count key. It is shared by the app invite, interstitial, star total, friend
    /// challenge and Facebook token events, and most of them set it to 1 to mark a single
    /// occurrence.
    /// </summary>
    [NonSerialized]
    private static Dictionary<String, object> m_paramsInt = new Dictionary<String, object>();


    /// <summary>
    /// These strings are the event names and parameter keys the analytics service receives;
    /// renaming one changes the recorded data, not just the code.
    /// </summary>
    const string PARAM_COINS = "coins";
    const string PARAM_COIN_SPEND = "coinsSpent";

    const string PARAM_TIME = "time";
    const string PARAM_SCORE = "score";

    const string PARAM_WON = "won";
    const string PARAM_NUM_PRIZES = "prizesRemaining";

    const string PARAM_OFFER = "offer";
    const string PARAM_CHARACTER = "character";
    const string PARAM_OFFER_ACCEPTED = "offerAccepted";

    const string PARAM_MUSIC = "music";
    const string PARAM_SOUND = "sound";
    
    const string EVENT_SESSION = "session";
    const string EVENT_SESSION_PACHINKO = "sessionPackinko";
    const string EVENT_SESSION_LUCKY_SLING = "sessionLuckySling";

    const string EVENT_ACCEPTED_OFFER = "tookOffer";
    const string EVENT_NOTIFICATION_PROMPT = "notificationPrompt";

	const string EVENT_AD_COMPLETED = "adCompleted";
	const string EVENT_AD_CLICKED = "adClicked";
	const string PARAM_NETWORK = "network";

    const string DAILY_CHALLENGE_SESSION = "dailyChallengeSession";
    const string DAILY_CHALLENGE_COMPLETED = "completed";
    const string DAILY_CHALLENGE_BEAT_WORLD_AVERAGE = "beatWorldAverage";
    const string DAILY_CHALLENGE_IS_LOGGED_INTO_FB = "isLoggedIntoFB";
    const string DAILY_CHALLENGE_TOTAl_STARS = "totalDailyStarsCollected";

    const string DAILY_CHALLENGE_FRIEND_CHALLENGE_SENT = "friendChallengeSent";
    const string DAILY_CHALLENGE_FRIEND_CHALLENGE_RECEIVED = "friendChallengeReceived";
    const string DAILY_CHALLENGE_FRIEND_CHALLENGE_BEATEN = "friendChallengeBeaten";


    const string DAILY_CHALLENGE_REVIVE = "dailyChallengeRevive";
    const string DAILY_CHALLENGE_REVIVE_BY_ADVERT = "reviveByAdvert";
    const string DAILY_CHALLENGE_REVIVE_BY_COINS = "reviveByCoins";

    const string DAILY_CHALLENGE_ROLLOVER = "dailyChallengeRollover";
    const string DAILY_CHALLENGE_NUM_FAILS = "dailyChallengeNumFails";

    const string FACEBOOK_INVALID_AUTH_TOKEN = "facebookInvalidAuthToken";

    const string FACEBOOK_APP_INVITE = "facebookAppInvite";
    const string FACEBOOK_APP_INVITE_SUCESSFULL = "facebookAppInviteSent";

    const string EVENT_PACHINKO_SLOT = "pachinkoSlot";
    const string PARAM_SLOT = "slot";

    const string EVENT_SHARE = "share";
    const string PARAM_SHARE_LOCATION = "location";

    const string EVENT_APP_INVITE = "appInvite";
    const string PARAM_COUNT = "count";
    
    const string EVENT_APP_INVITE_INSTALL = "appInviteInstall";

    const string EVENT_SHOWN_STATIC_INTERSTITIAL = "staticInterstitialShown";


	/// <summary>
	/// Does no setup; every dictionary is ready from its field initializer, so the report methods
	/// work without calling this.
	/// </summary>
	public static void Init()
    {
    }   

    public static void FinishedSession(int score, int coins, int time, string character)
    {
        m_sessionParams[PARAM_SCORE] = score;
        m_sessionParams[PARAM_COINS] = coins;
        m_sessionParams[PARAM_TIME] = time;
        m_sessionParams[PARAM_CHARACTER] = character;

        // The music and sound settings are read at the moment the session ends.
        m_sessionParams[PARAM_MUSIC] = Game.MusicManager.MusicEnabled;
        m_sessionParams[PARAM_SOUND] = Sound.IsSFXEnabled();


        AnalyticsResult result = Analytics.CustomEvent(EVENT_SESSION, m_sessionParams);
    }

    public static void FinishedPachinko(int coinsWon, int time, bool won, int numPrizes)
    {
        m_pachinkoParams[PARAM_COINS] = coinsWon;
        m_pachinkoParams[PARAM_TIME] = time;
        m_pachinkoParams[PARAM_WON] = won;
        // The prize count is sent as a label rather than a raw number, with the NUMBERS index
        // supplied by ExtensionsArray.ClampRange.
        m_pachinkoParams[PARAM_NUM_PRIZES] = NUMBERS[ExtensionsArray.ClampRange(NUMBERS,numPrizes)];

        AnalyticsResult result = Analytics.CustomEvent(EVENT_SESSION_PACHINKO, m_pachinkoParams);
    }

    internal static void FinishedSessionLuckySling(int coinsWon)
    {
        m_luckySlingParams[PARAM_COINS] = coinsWon;
        AnalyticsResult result = Analytics.CustomEvent(EVENT_SESSION_LUCKY_SLING, m_luckySlingParams);
    }

    /// <summary>
    /// Uses a fixed event name, unlike OfferResult, which uses the offer ID itself as the event
    /// name.
    /// </summary>
    public static void AcceptedOffer(string offerId, int coinsGained)
    {
        m_offerParams[PARAM_OFFER] = offerId;
        m_offerParams[PARAM_COINS] = coinsGained;    

        AnalyticsResult result = Analytics.CustomEvent(EVENT_ACCEPTED_OFFER, m_offerParams);
    }

    public static void NotificationPromptResult(bool accepted)
    {
        m_paramsBool[PARAM_OFFER_ACCEPTED] = accepted;      
        Analytics.CustomEvent(EVENT_NOTIFICATION_PROMPT, m_paramsBool);              
    }

	public static void AdCompleted(string network)
	{
		m_paramsAdNetwork[PARAM_NETWORK] = network;
		Analytics.CustomEvent (EVENT_AD_COMPLETED, m_paramsAdNetwork);
	}

	public static void AdClicked(string network)
	{
		m_paramsAdNetwork[PARAM_NETWORK] = network;
		Analytics.CustomEvent (EVENT_AD_CLICKED, m_paramsAdNetwork);
	}

    /// <summary>
    /// Because the event name is the offer ID, each offer appears as its own event; only a send
    /// that is not Ok is logged, together with its AnalyticsResult.
    /// </summary>
    public static void OfferResult(string offerId, bool accepted)
    {
        m_offerParamsFormat2[PARAM_OFFER_ACCEPTED] = accepted;
        AnalyticsResult result = Analytics.CustomEvent(offerId, m_offerParamsFormat2);
        if (result != AnalyticsResult.Ok)
        {
            UnityEngine.Debug.Log("Analytics + " + result);
        }
    }

    /// <summary>
    /// The amount is a string so that we can pass it to this file without any float conversion
    /// </summary>
    public static void ReportPurchase(string productId, string amount, string currencyCode, string reciept, string sig)
    {
        decimal parsedAmount;
        // If amount does not parse as a decimal, nothing is sent or logged. Parsing follows the
        // current culture's number format.
        if (Decimal.TryParse(amount, out parsedAmount))
        {
            Analytics.Transaction(productId, parsedAmount, currencyCode, reciept, sig);
            Debug.Log("Analytics: got purchase " + productId + " " + parsedAmount + " in " + currencyCode);
        }
    }

    public static void ReportPurchase(string productId, float amount, string currencyCode, string reciept, string sig)
    {
        // The float is cast to decimal before sending, and a float-to-decimal conversion keeps at
        // most seven significant digits.
        Analytics.Transaction(productId, (decimal)amount, currencyCode, reciept, sig);
        Debug.Log("Analytics: got purchase " + productId + " " + amount.ToString() + " in " + currencyCode);
    }

    public static void ReportPachinkoSlot(int slotHit)
    {
        // Out-of-range slots send nothing. In range, the slot number is the NUMBERS index, so
        // slotHit 2 sends "NUM_3".
        if (ExtensionsArray.InRange(NUMBERS, slotHit))
        {
            m_slotParams[PARAM_SLOT] = NUMBERS[slotHit];
            Analytics.CustomEvent(EVENT_PACHINKO_SLOT, m_slotParams);
        }
    }

    public static void ReportShareButtonPress(ShareLocation location)
    {        
        // The enum member's name, from ToString, is what gets recorded.
        m_shareParams[PARAM_SHARE_LOCATION] = location.ToString();
        Analytics.CustomEvent(EVENT_SHARE, m_shareParams);
    }

    internal static void ReportAppInvites(int num)
    {
        // Sends the invite count as given, whereas the other count events send 1.
        m_paramsInt[PARAM_COUNT] = num;
        Analytics.CustomEvent(EVENT_APP_INVITE, m_paramsInt);
    }

    internal static void ReportAppInviteInstall()
    {
        m_paramsInt[PARAM_COUNT] = 1;
        Analytics.CustomEvent(EVENT_APP_INVITE_INSTALL, m_paramsInt);
    }

    internal static void ReportInterstitial()
    {
        m_paramsInt[PARAM_COUNT] = 1;
        Analytics.CustomEvent(EVENT_SHOWN_STATIC_INTERSTITIAL, m_paramsInt);
    }



    public static void ReportDailyChallengeSession(bool completedLevel, bool beatWorldAverage)
    {
        m_dailyChallengeSessionParams[DAILY_CHALLENGE_COMPLETED] = completedLevel;
        m_dailyChallengeSessionParams[DAILY_CHALLENGE_BEAT_WORLD_AVERAGE] = beatWorldAverage;
        // The login state is read when the report runs rather than passed in by the caller.
        m_dailyChallengeSessionParams[DAILY_CHALLENGE_IS_LOGGED_INTO_FB] = Backend.IsLoggedInAndOnFacebook();

        AnalyticsResult result = Analytics.CustomEvent(DAILY_CHALLENGE_SESSION, m_dailyChallengeSessionParams);
    }

    public static void ReportDailyChallengeTotalStarsCollected(int totalStars)
    {        
        m_paramsInt[PARAM_COUNT] = totalStars;
        Analytics.CustomEvent(DAILY_CHALLENGE_TOTAl_STARS, m_paramsInt);
    }

    public static void ReportDailyChallengeFriendChallengeSent()
    {        
        m_paramsInt[PARAM_COUNT] = 1;        
        Analytics.CustomEvent(DAILY_CHALLENGE_FRIEND_CHALLENGE_SENT, m_paramsInt);
    }

    public static void ReportDailyChallengeFriendChallengeAcknowledged()
    {      
        m_paramsInt[PARAM_COUNT] = 1;
        Analytics.CustomEvent(DAILY_CHALLENGE_FRIEND_CHALLENGE_RECEIVED, m_paramsInt);      
    }

    public static void ReportDailyChallengeFriendChallengeBeaten()
    {
        m_paramsInt[PARAM_COUNT] = 1;
        Analytics.CustomEvent(DAILY_CHALLENGE_FRIEND_CHALLENGE_BEATEN, m_paramsInt);        
    }

    public static void ReportDailyChallengeRevive(bool revivedByAdvert)
    {        
        // Clearing leaves exactly the two revive keys, and they are always opposites:
        // revivedByAdvert false records a coins revive.
        m_dailyChallengeReviveParams.Clear();
        m_dailyChallengeReviveParams[DAILY_CHALLENGE_REVIVE_BY_COINS] = !revivedByAdvert;
        m_dailyChallengeReviveParams[DAILY_CHALLENGE_REVIVE_BY_ADVERT] = revivedByAdvert;
        Analytics.CustomEvent(DAILY_CHALLENGE_REVIVE, m_dailyChallengeReviveParams);
        
    }

    public static void ReportDailyChallengeOnRollover(bool completedLevel, bool beatWorldAverage, int numAttempts)
    {
        m_dailyChallengeRolloverParams[DAILY_CHALLENGE_COMPLETED] = completedLevel;
        m_dailyChallengeRolloverParams[DAILY_CHALLENGE_BEAT_WORLD_AVERAGE] = beatWorldAverage;
        m_dailyChallengeRolloverParams[DAILY_CHALLENGE_IS_LOGGED_INTO_FB] = Backend.IsLoggedInAndOnFacebook();
        // The attempts argument is stored under the fails key.
        m_dailyChallengeRolloverParams[DAILY_CHALLENGE_NUM_FAILS] = numAttempts;


        AnalyticsResult result = Analytics.CustomEvent(DAILY_CHALLENGE_ROLLOVER, m_dailyChallengeRolloverParams);
    }

    public static void ReportFacebookInvalidToken()
    {
        m_paramsInt[PARAM_COUNT] = 1;
        Analytics.CustomEvent(FACEBOOK_INVALID_AUTH_TOKEN, m_paramsInt);
    }

    public static void ReportFacebookAppinvite(bool wasSucessfull)
    {
        m_paramsBool[FACEBOOK_APP_INVITE_SUCESSFULL] = wasSucessfull;
        Analytics.CustomEvent(FACEBOOK_APP_INVITE, m_paramsBool);
    }
}
