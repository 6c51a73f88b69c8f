/*
 * Holds development switches set in the Unity inspector: character unlock overrides, offer and
 * level generation overrides, cloud, analytics, store and ad toggles, and daily challenge
 * parameters.
 */
using UnityEngine;
using HeavyDutyInspector;

public class DebugOptions : MonoBehaviour {
	/// <summary>
	/// The Comment attribute from HeavyDutyInspector shows this note above the field in the
	/// inspector.
	/// </summary>
	[Comment("Copy debug_default to debug_local for your very own version.")]
	public CharacterUnlockOverride m_charUnlockOverride = CharacterUnlockOverride.NONE;
	public string m_overrideCharacter = "";
	public int m_forceOfferChoice = -1;
	public bool m_disableSmartChunkSelection = false;
	public bool m_outputSpawnInfo = false;
	public int m_overrideLevelProgress = -1;
	public int m_mirroringOverride = 0;
	
	public bool m_debugTestDailyRollover = false;
	
	// Misc
	public bool m_fly = false;
	public bool m_disablePlayfabCloudRestore = false;
	public bool m_disableLiveEventUpdate = false;
	public bool m_forceShortLevels = false;
	public bool m_freeStuff = false;
	
	public bool m_disableAnalytics = false;
	public bool m_disableCloudLoad = false;
	public bool m_forceDebugStore = false;
	public bool m_forceProtoNet = false;
	public bool m_forceDebugAds = false;

	public bool m_staticInterstitialIsShortTimer = false;
	public bool m_reduceAdInterval = false;

	
	// DailyChallengeManager
	public float m_gameSpeedOverride = 0;
	
	public int m_dailyChallengeSeedOverride = 0;
	public int m_dailyChallengeDistanceOverride;
	public int m_dailyChallengeStartPointsOverride;
	public int m_dailyChallengeChunkPointsOverride;
	public int m_dailyChallengeGenerateInterval;
	public string[] m_dailyChallengeCategoryOverride;
	public bool m_dailyChallengeShortCycle = false;
	
	public bool m_enableAdvertTestSuite = false;
	
	/// <summary>
	/// Choices for m_charUnlockOverride, which defaults to NONE.
	/// </summary>
	public enum CharacterUnlockOverride {
		NONE,
		LOCK,
		UNLOCK,
	}
}
