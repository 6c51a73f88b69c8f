/*
 * Wraps PlayerPrefs, storing each KeyInt, KeyString or KeyFloat value under its enum member's
 * name, for example KeyInt.COINS under "COINS". String overloads bypass the enums and use raw key
 * names. Writes reach PlayerPrefs immediately, and ForceWrite calls PlayerPrefs.Save to flush them
 * to storage. Init loads the first-time event record, and SaveFirstTimeEvents writes it back.
 */
using UnityEngine;

public class GameSave
{
	/// <summary>
	/// Members are stored by name and looked up by declared position, so renaming one orphans its
	/// saved value, and explicit numbering breaks the lookup.
	/// </summary>
	public enum KeyInt
	{
        COINS,
        HAS_FREE_PACHINKO,
        BEST_SCORE,
        LEVEL_PROGRESS,
        NOTIFICATION_STATE,
        OPTION_ENABLED_MUSIC,
        OPTION_ENABLED_SFX,
        RATE_US_STATUS,
        NEXT_RATE_US_PROMPT,
        NEWS_SEQ,
        OPTION_ENABLED_GAME_SERVICES,
        OPTION_ENABLED_HEAD_START,
        SESSION_COINS,
        OPTION_ENABLED_REPLAYS,
        NETWORK_TIME_OFFSET,
        SEASONAL_COLLECTIBLE,
        REFRESHES_NEXT_SPECIAL_PACHINKO,
        DAILY_BEST_SCORE,
        DAILY_NUM_LIVES,
        DAILY_TOTAL_STARS,
        DAILY_CHALLENGE_CUMULATIVE_DAYS,
        DAILY_CHALLENGE_SEEN,
        DAILY_BEAT_WORLD_SCORE,
        DAILY_LAST_SEED,
        DAILY_PRIZE_DAYS,
        HAS_HAD_RESTORE_PROMPT
	}

	public enum KeyString
	{
        SELECTED_CHAR,
        DAILY_WINNABLE,
        DAILY_WINNABLE_NEXT,
        LAST_PRIZE_UPDATE_TIME,
        USERNAME,
        FIRST_TIME_EVENTS,
        LAST_WHEEL_UPDATE_TIME,
        STATS,
        LAST_PLAYED_VERSION,
        NEWS,
        DEFERRED_PURCHASES,
        SELECTED_THEME,
        EQUIPPED_HATS,
        SEASONAL_COLLECTIBLES_IDS,
        LAST_SEASONAL_CHAR,
        PACHINKO_COLLECTIBLES,
        GUEST_USER_ID,
        CONNECTED_FACEBOOK_ID,
        PACHINKO_SPECIAL_PRIZE,
        LIVEOPS_DATA,
        DAILY_MULTIDAY_PRIZE,
        DAILY_WORLD_AVG_PRIZE,
        DAILY_FRIEND_CHALLENGES,
        INVENTORY,
        EVENT_CURRENT,
        EVENT_STATE,
        PENDING_GIFT,
        CURRENT_ACCOUNT,
        ACCOUNTS
	}

    public enum KeyFloat
    {
        /// <summary>
        /// Shares the name COINS with KeyInt.COINS, so both map to the same PlayerPrefs key.
        /// </summary>
        COINS,
        AD_INTERVAL,
        AD_INTERVAL_STATIC,
    }

	/// <summary>
	/// Indexed by the enum's integer value, so order matches declaration order.
	/// </summary>
	private static readonly string[] m_keyStringsInt = System.Enum.GetNames (typeof(KeyInt));
	private static readonly string[] m_keyStringsString = System.Enum.GetNames (typeof(KeyString));
	private static readonly string[] m_keyStringsFloat = System.Enum.GetNames (typeof(KeyFloat));

    public enum NotificationState
    {
        UNREQUESTED,
        ACCEPTED,
        DECLINED_NEVER_REQUESTED,
        DECLINED_REQUESTED,
        NOTIFICATIONS_OFF
    };

    private FirstTimeEventControl m_firstTimeEvents = new FirstTimeEventControl();
    public FirstTimeEventControl FirstTimeEvents   { get { return m_firstTimeEvents; } }

    public void Init()
    {
        m_firstTimeEvents.Init(this.GetStringValue(KeyString.FIRST_TIME_EVENTS));
    }

    public void SetNotificationState(NotificationState state)
    {
        this.SetIntValue(KeyInt.NOTIFICATION_STATE, (int)state);
    }

    public NotificationState GetNotificationState()
    {
        // A missing key reads as PlayerPrefs' default 0, which maps to UNREQUESTED.
        return (NotificationState)this.GetIntValue(KeyInt.NOTIFICATION_STATE);
    }

	public int GetIntValue(KeyInt key)
	{
		return PlayerPrefs.GetInt(m_keyStringsInt[(int)key]);
	}

	public void SetIntValue(KeyInt key, int val)
	{
        PlayerPrefs.SetInt(m_keyStringsInt[(int)key], val);
    }

	public void AdjustIntValue(KeyInt key, int delta)
	{
		string keyString = m_keyStringsInt [(int)key];
		// A missing key counts as 0, so adjusting by 5 stores 5.
		PlayerPrefs.SetInt (keyString, PlayerPrefs.GetInt (keyString) + delta);
	}

    public int GetIntValue(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public void SetIntValue(string key, int val)
    {
        PlayerPrefs.SetInt(key, val);
    }

    public float GetFloatValue(KeyFloat key)
    {
        return PlayerPrefs.GetFloat(m_keyStringsFloat[(int)key]);
    }

    public void SetFloatValue(KeyFloat key, float val)
    {
        PlayerPrefs.SetFloat(m_keyStringsFloat[(int)key], val);
    }

    public string GetStringValue(KeyString key)
    {
        return PlayerPrefs.GetString(m_keyStringsString[(int)key]);
    }

    public string GetStringValue(string key)
    {
        return PlayerPrefs.GetString(key);
    }

	public void SetStringValue(KeyString key, string val)
	{
        PlayerPrefs.SetString(m_keyStringsString[(int)key], val);
    }

    public void SetStringValue(string key, string val)
    {
        PlayerPrefs.SetString(key, val);
    }

    public string GetStringArray(KeyString key)
    {
        // Returns the stored JSON text unparsed; the caller decodes it.
        return PlayerPrefs.GetString(m_keyStringsString[(int)key]);
    }

    public void SetStringArray(KeyString key, string[] array)
    {
        // Elements are written in array order as one JSON array string under the given key.
        JSONObject newArray = JSONObject.Create();

        for (int i = 0; i < array.Length; ++i)
        {
            newArray.Add(array[i]);
        }

        this.SetStringValue(key, newArray.Print(false));
    }

    public void SaveFirstTimeEvents()
    {
        m_firstTimeEvents.SaveTutorialEvents(this);
    }

    internal void ForceWrite()
    {
        PlayerPrefs.Save();
    }

    public bool HasKey(KeyString key)
    {
        return PlayerPrefs.HasKey(m_keyStringsString[(int)key]);
    }
}
