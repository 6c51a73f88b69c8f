/*
 * Tracks the daily challenge and its saved progress. Server JSON for the current and next
 * challenge enters through ApplyDailyChallengeServerUpdate and is parsed by
 * DailyChallengeServerInfo; a changed seed resets per-challenge state and sets up the level.
 * UpdateManager compares the clock with the rollover time and either promotes the next challenge
 * or asks the backend to refetch. Updates that arrive mid-run wait in m_incomingServerUpdate until
 * OnChallengeModeSettle replays them. Lives, best score, stars and the world-score flag are kept
 * in Game.Save, and scores travel as encoded longs where lower is better.
 */
using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;
using static GameServices;

public class DailyChallengeManager {
	private const string		KEY_DAILY_CHALLENGE_CURRENT				 = "dailyChallengeCurrent";
	private const string		KEY_DAILY_CHALLENGE_NEXT				 = "dailyChallengeNext";

	/// <summary>
	/// Moves from UNBEATEN to one of the two BEATEN_GOT states in SubmitScore, to BEATEN_COMPLETE
	/// in OnDidBeatWorldBestFanfare, and back to UNBEATEN on rollover.
	/// </summary>
	public enum BeatWorldScoreState {
		UNBEATEN,
		BEATEN_GOT_CROWN,
		BEATEN_GOT_COINS,
		BEATEN_COMPLETE,
	}
	
	/// <summary>
	/// Holds the parsed current and next challenges plus the rollover time taken from the current
	/// one's endTime.
	/// </summary>
	public class DailyChallengeServerInfo
	{
		/// <summary>
		/// JsonUtility fills these public fields by matching JSON key names.
		/// </summary>
		public class DailyChallengeInfo
		{
			public int 		seed;
			public string 	name;
			public string	scoreTarget;
			/// <summary>
			/// Milliseconds after the epoch, turned into a DateTime by
			/// GetRollOverTimeFromChallengeMillis.
			/// </summary>
			public long 	endTime = 0;
			public int 		distance = 100;
			public int 		pointsStart = 10;
			public int 		pointsChunk = 10;
			public int		themeIndex;
			public int 		version;
			public string[] cats;
			
			public string[] nameLocal;

			public string GetLocalisedName()
			{
				return BackendManager.LocaliseFromArray(nameLocal);
			}
		}
		
		DailyChallengeInfo		m_current;
		DailyChallengeInfo 		m_next;
		DateTime 				m_rolloverTime;

		public DailyChallengeServerInfo()
		{
		}

		public DailyChallengeInfo Current
		{
			get { return m_current; }
		}

		public DailyChallengeInfo Next
		{
			get { return m_next; }
		}

		/// <summary>
		/// With no current challenge this reports one day from now in local time instead of the
		/// stored value.
		/// </summary>
		public DateTime RolloverTime
		{
			get {
				if (m_current != null) {
					return m_rolloverTime;
				}
				return DateTime.Now.AddDays(1);
			}
		}

		/// <summary>
		/// Changes nothing and returns false unless both strings parse to objects. Returns true
		/// only when no challenge was held or the seed differs; a repeat of seed 41 still refreshes
		/// both challenges and the rollover time but returns false, so the caller skips setup.
		/// </summary>
		public  bool Update(string current, string next)
		{
			Debug.Log("Got Daily Challenge: \n" + current);
			DailyChallengeInfo updatedChallenge = JsonUtility.FromJson <DailyChallengeInfo>(current);
			DailyChallengeInfo updatedNext = JsonUtility.FromJson <DailyChallengeInfo>(next);
			
			if (updatedChallenge != null && updatedNext != null) {
				bool ifGeneratedNewChallenge = m_current == null || updatedChallenge.seed != m_current.seed;
				m_current = updatedChallenge;
				m_next = updatedNext;
				SetRolloverTime();
				return ifGeneratedNewChallenge;
			}
			
			UnityEngine.Debug.LogError("Bad Daily challenge Update");
			return false;
		}
		
		/// <summary>
		/// Adds the milliseconds as ticks to the epoch tick count: 1000 ms is 10,000,000 ticks, one
		/// second after the epoch. The result has DateTimeKind.Unspecified, and callers compare it
		/// with UTC now.
		/// </summary>
		public static DateTime GetRollOverTimeFromChallengeMillis(long millis)
		{
			long epoch = Utils.GetTotalTicksTillEpoch();
			return new DateTime(epoch + millis * TimeSpan.TicksPerMillisecond);
		}
		
		void SetRolloverTime()
		{
			m_rolloverTime = GetRollOverTimeFromChallengeMillis(m_current.endTime);
			Debug.Log("SetRolloverTime " + m_rolloverTime.ToString());
		}
		
		/// <summary>
		/// Promotes the next challenge; if there was none, current becomes null, so IsModeReady
		/// turns false and RolloverTime falls back until the server sends data again.
		/// </summary>
		internal void RollOver()
		{
			m_current = m_next;
			m_next = null;
			if (m_current != null) {
				SetRolloverTime();
			}
		}

		internal bool HasNextChallenge()
		{
			return m_next != null;
		}

		/// <summary>
		/// Leaves m_rolloverTime as it was; RolloverTime ignores it while current is null.
		/// </summary>
		internal void ClearChallenges()
		{
			m_current = m_next = null;
		}
	}

	/// <summary>
	/// Raw JSON of an update parked while a run is in progress.
	/// </summary>
	public class ServerUpdate
	{
		public string challengeCurrent;
		public string challengeNext;
	}
	
	/// <summary>
	/// ApplyChallengeStats accepts challengeSeed 0 for any challenge. The avg field becomes the
	/// world score, and SubmitScore treats its -1 default as no world score.
	/// </summary>
	public class DailyChallengeStats
	{
		public int challengeSeed;
		
		public int entries;
		public int avg = -1;
		public int top = -1;
		public float difficulty = 0.5f;
	}

	/// <summary>
	/// Not saved, so it starts at UNBEATEN, the enum's zero value, after each launch.
	/// </summary>
	BeatWorldScoreState m_beatWorldBestState;

	/// <summary>
	/// Starting with empty lambdas lets these be invoked without a null check.
	/// </summary>
	public System.Action OnChallengeUpdated = ()=>{};
	public System.Action OnWorldScoreUpdated = ()=>{};

	public System.Action OnChallengeError = ()=>{};
	
	int						m_numberOfLives = 3;

	string 					m_multiDayPrizeWon = null;

	/// <summary>
	/// Counted by OnFail, sent with the next submitted score, then reset to zero.
	/// </summary>
	int						m_failsOnThisChallenge = 0;
	bool					m_errorGettingChallenge = false;
	
	GameServices.LeaderboardBase m_starLeaderboard;

	int						m_temporaryWorldScore = -1;

	bool					m_wasLastSubmittedScoreNewBest = false;
	
	bool					m_needToAwardStar = false;
	bool					m_needToAwardMultidayPrize = false;
	
	DailyChallengeServerInfo m_serverInfo = new DailyChallengeServerInfo();
	/// <summary>
	/// -1 means no finished run on this challenge; IsCompleted and the best-score comparisons
	/// depend on it.
	/// </summary>
	long					m_prevBest = -1;

	ServerUpdate m_incomingServerUpdate = null;

	bool m_hasSeenChallenge = false;
	
	DailyChallengeStats m_currentChallengeInfo = null;

	public bool ErrorGettingChallenge
	{
		get { return m_errorGettingChallenge; }
	}
	
	public string LastMultiDayPrize
	{
		get { return m_multiDayPrizeWon; }
	}
	
	public bool IsCompleted()
	{
		return m_prevBest != -1;
	}
	
	public int NumberOfLives
	{
		get { return m_numberOfLives; }
	}

	/// <summary>
	/// Clamps to 0..3 and saves: 3 plus 1 stays 3, and 0 minus 1 stays 0.
	/// </summary>
	void ChangeLives(int delta)
	{
		m_numberOfLives += delta;
		m_numberOfLives = m_numberOfLives.Clamp(0, 3);
		Game.Save.SetIntValue(GameSave.KeyInt.DAILY_NUM_LIVES, m_numberOfLives);
	}

	/// <summary>
	/// Enabled needs at least 5 unlocked non-premium characters, and accessible needs at least 2
	/// unlocked characters; the rollover notification and the title sound require both.
	/// </summary>
	public bool IsModeEnabled()
	{
		return Game.Inventory.GetNumUnlockedNonPremium () >= DailyChallengeDefines.MIN_CHARACTERS_TO_UNLOCK;
	}
	
	public  bool IsModeAccessible()
	{
		return Game.Inventory.UnlockedCharacters.Count >= 2;
	}

	/// <summary>
	/// Pushes the challenge into the spawner, scoreboard and level colours; the challenge theme is
	/// applied only when the game is already in challenge mode.
	/// </summary>
	public void SetUpChallenge (DailyChallengeServerInfo.DailyChallengeInfo challengeInfo) {
		
		Game.Level.GetSpawnerChallenge().SetUpDailyChallenge(challengeInfo);
		
		Game.UI.Scoreboard.SetApproximateChallengeDistance(challengeInfo.distance);
		Game.Level.InitChallengeColors(challengeInfo.distance, challengeInfo.themeIndex);
		
		if (Game.State.DailyChallengeMode) {
			Game.Inventory.SetTheme(DailyChallengeDefines.CHALLENGE_THEME, null);
		}
	}

	public string CurrentChallengeName {
		get {
			if (m_serverInfo.Current.NotNull()) {
				return m_serverInfo.Current.GetLocalisedName();
			}
			return string.Empty;
		}
	}

	public string CurrentLeaderboardId
	{
		get
		{
			if (m_serverInfo.Current.NotNull())
			{
				return m_serverInfo.Current.scoreTarget;
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// Falls back to 20 when no challenge is loaded.
	/// </summary>
	public float CurrentChallengeHeight
	{
		get {
			if (m_serverInfo.Current.NotNull())
			{
				return m_serverInfo.Current.distance;
			}
			return 20;
		}
	}

	/// <summary>
	/// 0 with no challenge, which then only matches stats whose challengeSeed is 0.
	/// </summary>
	public int CurrentChallengeSeed
	{
		get {
			if (m_serverInfo.Current.NotNull())
			{
				return m_serverInfo.Current.seed;
			}
			return 0;
		}
	}

	#region Init and Leaderboards

	/// <summary>
	/// Must run before leaderboard callbacks or GetFriendStars, which use m_starLeaderboard. A
	/// stored best of 0 or less becomes -1, meaning not completed. The saved life count is taken as
	/// is; ChangeLives clamps only on the next change.
	/// </summary>
	internal void Init () {
		m_starLeaderboard = Game.GameServicesPlayfab.CreateLeaderboard ();
		m_starLeaderboard.Init (GameServicesDefines.Leaderboards.DAILY_STARS, UserScope.FriendsOnly, TimeScope.AllTime);
		m_starLeaderboard.OnRefreshResult += OnStarLeaderboardLoaded;

		OnChallengeUpdated += Game.Level.SetupPassageEffects;

		Game.Backend.m_onFacebookLoginComplete += OnFacebookLogin;
		
		m_prevBest = Game.Save.GetIntValue (GameSave.KeyInt.DAILY_BEST_SCORE);
		if (m_prevBest <= 0)
		{
			m_prevBest = -1;
		}

		m_hasSeenChallenge = Game.Save.GetIntValue(GameSave.KeyInt.DAILY_CHALLENGE_SEEN) > 0;

		m_currentChallengeInfo = null;

		// Get saves numLives
		m_numberOfLives = Game.Save.GetIntValue(GameSave.KeyInt.DAILY_NUM_LIVES);
	}
	
	/// <summary>
	/// Copies the player's own star total from the friends leaderboard into the save, but only when
	/// the row is the current user's and holds a score.
	/// </summary>
	void OnStarLeaderboardLoaded (LeaderboardBase.LoadResult state) {
		if (state == LeaderboardBase.LoadResult.LOADED) {
			var index = m_starLeaderboard.GetPlayerIndex ();
			if (index >= 0) {
				var row = m_starLeaderboard.GetRow (index);
				if (row.PlayerId == Game.Backend.UserId && row.Score != GameServicesDefines.SCORE_UNSET) {
					Game.Save.SetIntValue (GameSave.KeyInt.DAILY_TOTAL_STARS, (int)row.Score);
				}
			}
		}
	}

	/// <summary>
	/// A successful login refreshes star scores; a failed one flags a challenge error and fires
	/// OnChallengeError.
	/// </summary>
	void OnFacebookLogin (BackendManager.FacebookLoginResult result) {
		if (result == BackendManager.FacebookLoginResult.SUCCESS) {
			m_starLeaderboard.RefreshScores ();
		}
		else if (result == BackendManager.FacebookLoginResult.ERROR)
		{
			RegisterErrorGettingChallenge();
		}
	}


	#endregion

	/// <summary>
	/// Each attempt costs a life and ChallengeCompleted returns one, so a finished run leaves the
	/// count unchanged.
	/// </summary>
	internal void ChallengeAttempt() {
		ChangeLives(-1);
	}
	
	/// <summary>
	/// The prize is set up only while IsCompleted is false, and SubmitScore makes it true through
	/// SetNewBest. This must therefore run before the score is submitted for a first completion to
	/// earn the star.
	/// </summary>
	public void ChallengeCompleted() {
		ChangeLives(1);
		
		if (!IsCompleted()) {
			SetupChallengePrize();
		}
	}
	
	void SetupChallengePrize () {
		m_needToAwardStar = true;
		
		// Multiple-day completion
		if (GetDaysCompleted() >= Game.Offers.StarsRequiredForDailyPrize - 1) {
			m_needToAwardMultidayPrize = true;
			Debug.Log("Got multiday prize!");
			m_multiDayPrizeWon = "coins";
		}
	}
	
	/// <summary>
	/// Adds a day and a star to the save, then submits the new star total only for Facebook users.
	/// NeedToAwardStar stays true until this runs.
	/// </summary>
	public void FinalizeDailyPrize () {
		Game.Save.AdjustIntValue(GameSave.KeyInt.DAILY_CHALLENGE_CUMULATIVE_DAYS, 1);
		Game.Save.AdjustIntValue(GameSave.KeyInt.DAILY_TOTAL_STARS, 1);
		AnalyticsEvents.ReportDailyChallengeTotalStarsCollected(GetTotalStars());
		if (Game.Backend.IsLoggedInAndOnFacebook()) {
			Game.GameServicesPlayfab.SubmitScore(GetTotalStars(), GameServicesDefines.Leaderboards.DAILY_STARS, null, 0);
		}
		m_needToAwardStar = false;
	}
	
	/// <summary>
	/// Zeroes the day count; if FinalizeDailyPrize runs afterwards, the count restarts at 1
	/// instead.
	/// </summary>
	public void FinalizeMultidayPrize () {
		Game.Save.SetIntValue(GameSave.KeyInt.DAILY_CHALLENGE_CUMULATIVE_DAYS, 0);
		m_needToAwardMultidayPrize = false;
	}

	/// <summary>
	/// Only a BEATEN_GOT state advances; any other state is logged and kept.
	/// </summary>
	public void OnDidBeatWorldBestFanfare()
	{
		if (m_beatWorldBestState == BeatWorldScoreState.BEATEN_GOT_CROWN || m_beatWorldBestState == BeatWorldScoreState.BEATEN_GOT_COINS)
		{
			m_beatWorldBestState = BeatWorldScoreState.BEATEN_COMPLETE;
		}
		else
		{
			UnityEngine.Debug.LogError("OnDidBeatWorldBestFanfare incorrect state");
		}
	}
	
	public int GetDaysCompleted () {
		return Game.Save.GetIntValue(GameSave.KeyInt.DAILY_CHALLENGE_CUMULATIVE_DAYS);
	}
	
	public int GetTotalStars () {
		return Game.Save.GetIntValue(GameSave.KeyInt.DAILY_TOTAL_STARS);
	}
	
	int GetCurrentDay () {
		return (int)(Game.Offers.GetNow().ToUniversalTime() - new DateTime(0, DateTimeKind.Utc)).TotalDays;
	}
	
	public bool IsModeReady()
	{
		return m_serverInfo.Current != null;
	}

	/// <summary>
	/// The server's challenge version must not exceed the version this client supports.
	/// </summary>
	public bool IsValidVersion()
	{
		return m_serverInfo.Current != null && m_serverInfo.Current.version <= Game.Instance.DailyChallengeVersion;
	}
	
	/// <summary>
	/// Acts only outside a run, with a challenge loaded and the clock past rollover. If the next
	/// challenge has itself already ended, for example after two days away, both are dropped and
	/// title data is refetched; otherwise it rolls over. With no next challenge, current becomes
	/// null and the per-challenge reset waits for the next server update, which brings a new seed.
	/// </summary>
	public void UpdateManager () {
		DateTime theTime = Game.Offers.GetNow().ToUniversalTime();
		if (IsReadyToChangeChallenge() && m_serverInfo.Current != null && theTime > m_serverInfo.RolloverTime) {
			
			if (m_serverInfo.HasNextChallenge()) {
				if (GetTimeTillEndTimeInMillis(m_serverInfo.Next.endTime).TotalSeconds < 0) {
					m_serverInfo.ClearChallenges();
					Game.Backend.TriggerTitleDataRefresh();
				} else {
					ChallengeRollover();
				}
			} else {
				m_serverInfo.RollOver();

				if (!m_errorGettingChallenge)
				{
					Game.Backend.TriggerTitleDataRefresh();
				}
			}
		}
	}
	
	/// <summary>
	/// Negative once rollover has passed, which makes SubmitScore ignore scores.
	/// </summary>
	public TimeSpan GetTimeTillRollover() {
		var now = Game.Offers.GetNow().ToUniversalTime();
		var rollover = m_serverInfo.RolloverTime;
		var diff = rollover - now;
		return diff;
	}

	/// <summary>
	/// RollOver must come first so that RolloverChallengeVars saves the new seed and
	/// SetUpNewChallenge builds the new challenge. The refetch waits a random 8 to 23 whole hours,
	/// since integer Random.Range excludes its upper bound: 10 gives 36,000 seconds.
	/// </summary>
	void ChallengeRollover()
	{
		m_serverInfo.RollOver();
		RolloverChallengeVars();
		
		SetUpNewChallenge();
		
		LeanTween.delayedCall(UnityEngine.Random.Range(8, 24) * 60 * 60, OnPostRolloverFetch);
	}

	void OnPostRolloverFetch()
	{
		Game.Backend.TriggerTitleDataRefresh();
	}
	
	void RolloverChallengeVars()
	{
		// Reported before the reset below, because it reads completion and the world-score flag.
		AnalyticsEvents.ReportDailyChallengeOnRollover(Game.DailyChallengeManager.IsCompleted(), Game.DailyChallengeManager.HasBeatenWorldScore, Game.State.CurrentState.NumPlays);
		
		m_currentChallengeInfo = null;
		
		ResetLives ();
		m_failsOnThisChallenge = 0;
		m_hasSeenChallenge = false;
		Game.Save.SetIntValue(GameSave.KeyInt.DAILY_CHALLENGE_SEEN, 0);
		
		m_prevBest = -1;
		Game.Save.SetIntValue(GameSave.KeyInt.DAILY_BEST_SCORE, 0);
		ClearBeatWorldScore ();
		// With stats just cleared, this sets the world score to -1.
		UpdateWorldScore();
		
		m_beatWorldBestState = BeatWorldScoreState.UNBEATEN;
	
		// Saving the seed lets ApplyDailyChallengeServerUpdate skip this reset when the same
		// challenge arrives again, such as after a restart.
		Game.Save.SetIntValue(GameSave.KeyInt.DAILY_LAST_SEED, m_serverInfo.Current.seed);

		Game.Offers.InitWorldAvgReward(true);

		Game.Backend.FacebookClearChallenges();
	}

	static void ClearBeatWorldScore()
	{
		Game.Save.SetIntValue(GameSave.KeyInt.DAILY_BEAT_WORLD_SCORE, 0);
	}
	
	public void SetNotificationChallengeRollover()
	{
		if (!m_serverInfo.IsNull() && IsModeAccessible() && IsModeEnabled())
		{
			// Local now plus the time remaining until rollover.
			DateTime dt = DateTime.Now.Add(Game.DailyChallengeManager.GetTimeTillRollover ());
			dt = NativeUtils.AdjustPushToReasonableTime(dt);
			
			NativeUtils.NotificationSet (
				NotificationDefines.NOTIFY_ID_DAILY_CHALLENGE_ROLLOVER,
				StringTable.Localise(TermDefines.CHALLENGE_PUSH_BODY),
				StringTable.Localise(TermDefines.CHALLENGE_PUSH_TITLE),
				NotificationDefines.NOTIFY_SOUND_PRIZES,
				NotificationDefines.NOTIFY_ICON,
				1,
				dt,
				DateTime.Now);
		}
	}
	
	/// <summary>
	/// Needs a current challenge. Stats are requested only when none are held, such as after
	/// RolloverChallengeVars or a fresh launch.
	/// </summary>
	void SetUpNewChallenge()
	{
		SetUpChallenge(m_serverInfo.Current);
		
		m_multiDayPrizeWon = null;
		m_wasLastSubmittedScoreNewBest = false;
		
		Game.GameServicesPlayfab.ClearRecentScores ();
		OnChallengeUpdated();

		if (m_currentChallengeInfo.IsNull())
		{
			Game.Backend.FetchChallengeStats();
		}

		// On the title screen the sound plays only if the mode is usable and unfinished; elsewhere
		// it always plays.
		if (Game.UI.Title.gameObject.activeSelf)
		{
			if (Game.DailyChallengeManager.IsModeAccessible() && Game.DailyChallengeManager.IsModeEnabled() && !Game.DailyChallengeManager.IsCompleted())
			{
				Sound.Play(SoundDefines.CHALLENGE_ROLLOVER_TITLE, 1.0f);
			}
		}
		else
		{
			Sound.Play(SoundDefines.CHALLENGE_ROLLOVER, 1.0f);
		}
	}
	
	public bool WasLastSubmittedScoreNewBest
	{
		get { return m_wasLastSubmittedScoreNewBest; }
	}
	
	public bool NeedToAwardStar
	{
		get { return m_needToAwardStar; }
	}
	
	public bool NeedToAwardMultidayPrize
	{
		get { return m_needToAwardMultidayPrize; }
	}
	
	public bool NeedToAwardBeatWorldBest
	{
		get { return m_beatWorldBestState == BeatWorldScoreState.BEATEN_GOT_CROWN || m_beatWorldBestState == BeatWorldScoreState.BEATEN_GOT_COINS; }
	}

	public bool NeedToAwardWorldBestCrown
	{
		get { return m_beatWorldBestState == BeatWorldScoreState.BEATEN_GOT_CROWN; }
	}
	
	public void OnFail () {
		m_failsOnThisChallenge ++;
	}
	
	/// <summary>
	/// Ignored with no challenge or once rollover time has passed. Otherwise the fail count goes
	/// along with the score and is then reset.
	/// </summary>
	public void SubmitScore (long encodedScore, CharacterTemplate character) {
		if (m_serverInfo.Current != null)
		{
			if (GetTimeTillRollover().TotalSeconds > 0)
			{
				string leaderboard = m_serverInfo.Current.scoreTarget;
				
				Game.GameServicesPlayfab.SubmitScore(encodedScore, GameServicesDefines.Leaderboards.DAILY_CHALLENGE, leaderboard, (ulong)m_failsOnThisChallenge);
				m_failsOnThisChallenge = 0;

				int worldScore = GetCurrentWorldScore ();
				// Without a world average, the target becomes the player's own score plus one, so
				// this run beats it: decoded 5 gives 6.
				if(worldScore <= 0)
					worldScore = CharacterDefines.DecodeScore(encodedScore)+1;
				// Beating the world score counts once per challenge, since the saved flag is
				// checked first. A crown is awarded if the last used character lacks one;
				// otherwise the state records coins.
				if (!HasBeatenWorldScore && CharacterDefines.DecodeScore(encodedScore) < worldScore)
				{
					if(!Game.Inventory.HasLastUsedCharacterGotHat(HatDefines.HatId.CROWN)){
						Game.Inventory.AwardCrownOnCharacter(character);
						m_beatWorldBestState = BeatWorldScoreState.BEATEN_GOT_CROWN;
					}
					else{
						m_beatWorldBestState = BeatWorldScoreState.BEATEN_GOT_COINS;
					}
					SetBeatWorldScore ();
				}

				// Lower is better, and whole encoded values are compared, so equal scores are
				// ordered by the character and hat bits. The new-best flag is set only when an
				// earlier best is replaced.
				if (m_prevBest == -1 || encodedScore < m_prevBest) 
				{
					if (m_prevBest != -1)
					{
						m_wasLastSubmittedScoreNewBest = true;
					}
					SetNewBest(encodedScore, false);
				}
			}
		}
	}

	static void SetBeatWorldScore()
	{
		Game.Save.SetIntValue(GameSave.KeyInt.DAILY_BEAT_WORLD_SCORE, 1);
	}
	
	void OnAdComplete()
	{
		ResetLives();
		AnalyticsEvents.ReportDailyChallengeRevive(true);
	}
	
	void SetNewBest (long score, bool fromServer)
	{
		m_prevBest = score;
		Game.Save.SetIntValue(GameSave.KeyInt.DAILY_BEST_SCORE, (int)score);
	}
	
	internal void ResetLives()
	{
		ChangeLives(3);
		Game.UI.ChallengeTitle.ResetLives();
	}

	bool IsReadyToChangeChallenge()
	{
		return !Game.State.DailyChallengeMode || Game.State.IsReady;
	}

	public void RegisterErrorGettingChallenge()
	{
		m_errorGettingChallenge = true;
		OnChallengeError();
	}

	TimeSpan GetTimeTillEndTimeInMillis(long endTime)
	{
		DateTime rolloverTime = DailyChallengeServerInfo.GetRollOverTimeFromChallengeMillis(endTime);
		
		var now = Game.Offers.GetNow().ToUniversalTime();
		return rolloverTime - now;
	}
	
	internal void ApplyDailyChallengeServerUpdate(string currentChallenge, string nextChallenge)
	{
		m_errorGettingChallenge = false;
		
		// Mid-run, only the latest update is kept, overwriting any earlier parked one.
		if (!IsReadyToChangeChallenge())
		{
			m_incomingServerUpdate = new ServerUpdate();
			m_incomingServerUpdate.challengeCurrent = currentChallenge;
			m_incomingServerUpdate.challengeNext = nextChallenge;
			return;
		}
		
		bool ifGeneratedNewChallenge = m_serverInfo.Update(currentChallenge, nextChallenge);
		
		// A next challenge that has already ended marks the whole update as stale, so both
		// challenges are dropped and an error is raised. Update has already replaced them by this
		// point.
		if (m_serverInfo.Next != null)
		{
			if (GetTimeTillEndTimeInMillis(m_serverInfo.Next.endTime).TotalSeconds < 0)
			{
				RegisterErrorGettingChallenge();
				m_serverInfo.ClearChallenges();
				return;
			}
		}
		
		// Only setup new challenge if generated new challenge is true. This is so we could still get updated info (like next challenge) after setting up a new challenge (due to a weird case where client sent scores after getting new challenge but before actually processing challenge rollover code) and not setup repeated challenges
		if (ifGeneratedNewChallenge)
		{
			// A seed matching the saved last seed, as after a restart, keeps lives, best score and
			// flags; setup still runs.
			int lastSeed = Game.Save.GetIntValue(GameSave.KeyInt.DAILY_LAST_SEED);
			if (m_serverInfo.Current.seed != lastSeed)
			{
				RolloverChallengeVars ();
			}
			SetUpNewChallenge();
		}
	}

	/// <summary>
	/// Replays a parked update and discards it, then clears the new-best flag for the next run.
	/// </summary>
	public void OnChallengeModeSettle()
	{
		if (m_incomingServerUpdate != null)
		{
			ApplyDailyChallengeServerUpdate(m_incomingServerUpdate.challengeCurrent, m_incomingServerUpdate.challengeNext);
			m_incomingServerUpdate = null;
		}
		
		m_wasLastSubmittedScoreNewBest = false;
	}

	public void UpdateWorldScore()
	{
		if (m_currentChallengeInfo.NotNull())
		{
			m_temporaryWorldScore = m_currentChallengeInfo.avg;
		}
		else
		{
			m_temporaryWorldScore = -1;
		}
	}

	public int GetCurrentWorldScore()
	{
		return m_temporaryWorldScore;
	}

	internal long GetBestScore()
	{
		return m_prevBest;
	}
	
	internal DailyChallengeStats GetCurrentChallengeStats()
	{
		return m_currentChallengeInfo;
	}

	public bool HasBeatenWorldScore
	{
		get { return Game.Save.GetIntValue(GameSave.KeyInt.DAILY_BEAT_WORLD_SCORE) > 0; }
	}

	public bool HasSeenChallenge()
	{
		return m_hasSeenChallenge;
	}

	internal void NotifyHasSeenChallenge()
	{
		m_hasSeenChallenge = true;
		Game.Save.SetIntValue(GameSave.KeyInt.DAILY_CHALLENGE_SEEN, 1);
	}
	
	/// <summary>
	/// A parse exception, or stats for another seed, leaves the current stats untouched.
	/// </summary>
	internal void ApplyChallengeStats(string challengeStatsUpdate)
	{
		try
		{
			DailyChallengeStats challengeInfo = JsonUtility.FromJson <DailyChallengeStats>(challengeStatsUpdate);
			if (challengeInfo != null && (challengeInfo.challengeSeed == 0 || challengeInfo.challengeSeed == CurrentChallengeSeed))
			{
				m_currentChallengeInfo = challengeInfo;
				if (m_currentChallengeInfo.NotNull())
				{
					OnWorldScoreUpdated();
				}
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Only the leaderboard matching the current scoreTarget counts. A lower score there replaces
	/// the best without setting the new-best flag.
	/// </summary>
	internal void UpdateBestScoreFromLeaderboard(LeaderboardBase lb)
	{
		if (lb.PlatformLeaderboardId == CurrentLeaderboardId)
		{
			int playerIndex = lb.GetPlayerIndex ();
			if (playerIndex >= 0) {
				var row = lb.GetRow(playerIndex);
				long score = row.Score;

				if (m_prevBest == -1 || score < m_prevBest)
				{
					SetNewBest(score, true);
				}
			}
		}
	}

	/// <summary>
	/// Returns -1 when the star leaderboard isn't loaded or the returned row belongs to someone
	/// else.
	/// </summary>
	internal int GetFriendStars(string friendId)
	{
		if (m_starLeaderboard.Loadstate == LeaderboardBase.LoadResult.LOADED)
		{
			LeaderboardBase.GameServicesLeaderboardRow row = m_starLeaderboard.GetRowByPlayerId(friendId);
			if (row.PlayerId == friendId)
			{
				return (int)row.Score;
			}
		}
			
		return -1;
	}

	internal void ClearError()
	{
		m_errorGettingChallenge = false;
	}
}
