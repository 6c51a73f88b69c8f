using UnityEngine;
#if UNITY_IOS
#endif
#if User_PlayFabSDK
using PlayFab;
using PlayFab.ClientModels;
#endif

public class GameServicesDefines
{
	public const int SCORE_UNSET = -1;
	
	// leaderboards
	private const string BOARD_ID_SCORE = "easy";
	private const string BOARD_ID_CHARACTERS = "characters";
	private const string BOARD_ID_DAILY_CHALLENGE = "dailyChallengeTime";
	private const string BOARD_ID_SCORE_GOOGLE = "CgkIkI2d8vcCEAIQBg";
	private const string BOARD_ID_CHARACTERS_GOOGLE = "CgkIkI2d8vcCEAIQBw";
	public const string BOARD_ID_SCORE_PLAYFAB = "distance";

	public enum Leaderboards
	{
		DISTANCE,
		TOTAL_CHARACTERS,
		DAILY_CHALLENGE,
		DAILY_STARS,
		TOTAL
	}
	
	public class LeaderboardRecord
	{
		public string m_gamecenterId;
		public string m_playId;
		public string m_playfabId;
		public ComparisonType m_submissionComparison;
	}

	private static LeaderboardRecord[] m_leaderboardRecords = new []	// must match the indexing in Leaderboards enum above
	{
		new LeaderboardRecord{ m_gamecenterId=BOARD_ID_SCORE, m_playId=BOARD_ID_SCORE_GOOGLE, m_playfabId=BOARD_ID_SCORE_PLAYFAB, m_submissionComparison=ComparisonType.GREATER },
		new LeaderboardRecord{ m_gamecenterId=BOARD_ID_CHARACTERS, m_playId=BOARD_ID_CHARACTERS_GOOGLE, m_playfabId=BOARD_ID_CHARACTERS, m_submissionComparison=ComparisonType.GREATER },
		new LeaderboardRecord{ m_gamecenterId=BOARD_ID_DAILY_CHALLENGE, m_playId=string.Empty, m_playfabId="dailyChallenge", m_submissionComparison=ComparisonType.LESS },
		new LeaderboardRecord{ m_gamecenterId="dailyStars", m_playId=string.Empty, m_playfabId="dailyStars", m_submissionComparison=ComparisonType.GREATER }
	};

	public static string GetPlatformLeaderboardId(Leaderboards leaderboard, GameServices.GameServicesProvider provider)
	{
		if(leaderboard >= 0 && leaderboard < Leaderboards.TOTAL)
		{
			switch (provider)
			{
				case GameServices.GameServicesProvider.PLAYFAB:
				{
					// Daily Challenge is a special case: the PlayFab id comes from the daily challenge manager.
					if(leaderboard == Leaderboards.DAILY_CHALLENGE)
					{
						return (Game.DailyChallengeManager.CurrentLeaderboardId);
					}

					return m_leaderboardRecords[(int)leaderboard].m_playfabId;
				}
				case GameServices.GameServicesProvider.GOOGLE_PLAY:
				{
					return m_leaderboardRecords[(int)leaderboard].m_playId;
				}
				default:
				{
					return m_leaderboardRecords[(int)leaderboard].m_gamecenterId;
				}
			}
		}

		return string.Empty;
	}

	public static Leaderboards GetIdFromPlatformLeaderboard(string leaderboardId, GameServices.GameServicesProvider provider)
	{
		for(int index = 0; index < (int)Leaderboards.TOTAL; ++index)
		{
			if(GetPlatformLeaderboardId((Leaderboards)index, provider) == leaderboardId)
			{
				return (Leaderboards)index;
			}
		}

		return Leaderboards.TOTAL;
	}

	public static ComparisonType GetLeaderboardComparison(Leaderboards leaderboard)
	{
		return m_leaderboardRecords[(int)leaderboard].m_submissionComparison;
	}

	public static string GetLeaderboardIdScore(GameServices.GameServicesProvider provider)
	{
		return GetPlatformLeaderboardId(Leaderboards.DISTANCE, provider);
	}

	public static string GetLeaderboardIdCharacters(GameServices.GameServicesProvider provider)
	{
		return GetPlatformLeaderboardId(Leaderboards.TOTAL_CHARACTERS, provider);
	}

	public static string GetLeaderboardIdDailyChallenge(GameServices.GameServicesProvider provider)
	{
		return GetPlatformLeaderboardId(Leaderboards.DAILY_CHALLENGE, provider);
	}
}
