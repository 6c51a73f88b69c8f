/*
 * Runs the daily challenge as a timed climb. OnEnter rebuilds the challenge level, the score and
 * the finish data. When the camera settles at the start, OnStateSettled spawns the player. The
 * first grab of a node other than the start or finish starts the timed session, and the run ends
 * either by dying (ModeFail) or by reaching the finish (ModeComplete), which happens by attaching
 * to the finish node or by boosting above FinishHeight. Both endings schedule ReturnToStartNode,
 * which switches back into this same state. In that case PrevStateID equals ID, so the theme and
 * camera setup are skipped, and m_needToReturnToBase and m_allowImmidiatePlayerSpawn carry over
 * from the run that just ended. A score is submitted only if the challenge seed has not changed
 * since the session started.
 */
using UnityEngine;

public class GameStateDailyChallenge : GameStateBase
{
	public const string ID = "CHALLENGE";

    // Constructors
    public GameStateDailyChallenge() { }

	/// <summary>
	/// Captured in OnStartSession. It stays -1 until the first session starts, so a completion with
	/// no recorded start never matches a real seed.
	/// </summary>
	private int m_targetLeaderboardSeedOnStart = -1;
	/// <summary>
	/// Null until OnFinishNodeSpawned reports a height, and reset to null on every entry. While it
	/// is null, boosting cannot finish the run.
	/// </summary>
	private float? m_finishHeight;
	private GrabNode m_finishNode;

	/// <summary>
	/// Passed to InitForGame on each entry. It is reset to true only on a fresh entry from another
	/// state, and it is cleared when a star is awarded.
	/// </summary>
	private bool m_needToReturnToBase = true;
	/// <summary>
	/// A one-shot veto. When it is false, the next OnStateSettled skips spawning the player and
	/// sets it back to true.
	/// </summary>
	private bool m_allowImmidiatePlayerSpawn = true;

	private ScoringTimed m_score = new ScoringTimed();
	public float? FinishHeight
	{
		get
		{
			return m_finishHeight;
		}
		set
		{
			m_finishHeight = value;
		}
	}
	public GrabNode FinishNode
	{
		get
		{
			return m_finishNode;
		}
		set
		{
			m_finishNode = value;
		}
	}
	// interface
	//
	public override string GetId()
	{
		return ID;
	}

	public ScoringTimed Score
	{
		get
		{
			return m_score;
		}
	}
	public override void Init(GameStateMachine parent) 
	{
		base.Init(parent);

		// The handler rebuilds the level only while this state is current, but it always refreshes
		// the challenge title.
		Game.DailyChallengeManager.OnChallengeUpdated += OnChallengeRollover;
	}

	private void OnChallengeRollover()
	{
		Game.UI.ChallengeTitle.OnChallengeRollover();

		if(Game.State.DailyChallengeMode)
		{
			Game.Level.ClearLevel();
			Game.Level.InitSessionDaily();
		}
	}

	public override void OnEnter()
	{
		base.OnEnter();

		// SwitchState assigns the previous state before calling OnEnter. When ReturnToStartNode
		// re-enters this state, this block is therefore skipped and the flags set by the last run
		// are kept.
		if(Game.State.PrevStateID != ID)
		{
			Game.Inventory.SetTheme("themeChallenge", "songAmbient");
			Game.Camera.SetupPassageOffset(GameCamera.OffsetType.LEFT, true);
			m_needToReturnToBase = true;
			m_allowImmidiatePlayerSpawn = true;
		}

		Game.Level.ClearLevel();
		Game.Level.InitSessionDaily();

		InitForGame(m_needToReturnToBase);
		Game.Camera.ResetMinHeight();

		m_score.InitSession();
		FinishNode = null;
		FinishHeight = null;

		Game.Camera.SetCollisionChallengeTitle();
		// Caps the camera at 0 until OnFinishNodeSpawned raises the cap to the finish height.
		Game.Camera.SetMaxHeight(0);

		if(! Game.DailyChallengeManager.IsModeReady())
		{
			// Falls back to the default colours while the challenge mode reports that it is not
			// ready.
			Game.Level.SetDefaultChallengeColors();
		}
		if(!Game.DailyChallengeManager.NeedToAwardStar)
		{
			Game.UI.ChallengeResults.Hide();
		}
		Game.UI.Scoreboard.InitSessionDaily();
		Game.UI.ChallengeTitle.SetUpScreen();
		m_parent.FirstEntry  = false;
	}

	public override void OnExit()
	{
		base.OnExit();

		if(Game.Player.NotNull() )
		{
			Game.Player.DespawnPersistentParticles();
			Game.Player.DespawnPlayer();
		}

		Game.Level.ClearLevel();
	}

	public override void UpdateState()
	{
		base.UpdateState ();

		if(Playing)
		{
			// Elapsed time accumulates one frame delta at a time for the whole session. This is
			// the time later encoded into the leaderboard score.
			m_score.AddTime(Time.deltaTime);

			Game.Level.UpdateLevel();
			if(Game.Player != null && Game.Player.BoostActive)
			{
				if(FinishHeight.HasValue)
				{
					float? finishHeight = FinishHeight;
					// For example, with FinishHeight 120 a boosting player at y 120.5 stops
					// boosting, is attached to the finish node if one is known, and completes the
					// run.
					if(finishHeight.HasValue && (Game.Player.Position.y > finishHeight.Value))
					{
						Game.Player.StopBoosting();
						if(m_finishNode != null)
						{
							Game.Player.ForceAttach(m_finishNode);
						}
						ModeComplete();
					}
				}
			}
		}
		else if ( Game.State.CurrentState.SettleConditionMet() 
				 && Game.Player != null
				 && Game.Level.GetChallengeStartNode() != null
				 && Game.IsOnline()
				 && Game.DailyChallengeManager.IsModeEnabled()
				 && Game.DailyChallengeManager.IsModeReady()
				 && Game.DailyChallengeManager.NumberOfLives > 0
				 && Game.Player.IsAttached
				 )
		{
				Game.Level.GetChallengeStartNode().ExtendNode(true);
		}
	}

	public override void UpdateStateFixed()
	{
		base.UpdateStateFixed();
	}
		
	// MonoBehaviours events
	//        

	internal override bool OnNodeAttach(Character grabber, GrabNode node)
	{
        // A node that is already held refuses any grabber, including non-players.
        if (node.IsGrabbed)
        {
            return false;
        }

		if(grabber.IsPlayer)
		{
			// Landing on the start node resumes level fill and title input, and marks that the
			// next entry should return to base.
			if( node.Template.Id == "tplStart" )
			{
				Game.Level.CommenceLevelFill();
				Game.Camera.SetCollisionChallengeTitle();
				Game.UI.ChallengeTitle.EnableUIInput();
				Game.UI.ChallengeResults.Hide();
				m_needToReturnToBase = true;
			}
			else if( node.Template.Id == "tplFinish" )
			{
				ModeComplete();
			}
			else if(m_state == SessionState.READY)
			{
				Game.MusicManager.PlayMusic("songMain");
				StartSession();
				Game.UI.InGameChallenge.Show();
				Game.UI.ChallengeTitle.DisableUIInput();
				Game.DailyChallengeManager.ChallengeAttempt();
				Game.UI.Scoreboard.StartDailyMode();
			}

			Game.Camera.SetTarget(node.transform, false);
			Game.Level.ClearLevelAboveStart();
			m_parent.AllowBlur = false;
		}
		return true;
	}

    internal override void OnNodeDetach(Character player)
    {
        // A detach while READY is the sling off the start node. A detach during play makes the
        // camera follow the player.
        if (m_state == SessionState.READY)
        {
            player.OnStartingSling();
        }
        else if (Game.State.IsPlaying)
        {
            Game.Camera.SetTarget(player.Transform, false);
        }
    }

	private void ModeFail(Character chara, bool delayResults)
    {
		// Marks the run dead and suppresses the immediate spawn when the camera next settles.
		m_state = SessionState.DEAD;
		m_allowImmidiatePlayerSpawn = false;
		Game.State.Transisioning = GameStateMachine.Transition.UP;

		Game.UI.ChallengeTitle.DisableUIInput();
		Game.Camera.SetTarget(null, false);

        float replayRecordDelay = 1.1f; // a bit greater than OnDeath() delay for explode effects & quake (see Character.cs:Die())
        LeanTween.delayedCall(replayRecordDelay, () => Replays.StopRecording());

		Game.UI.InGameChallenge.Hide();
		Game.DailyChallengeManager.OnFail();

        // The return happens 1.5 s after death, which is later than the 1.1 s replay stop.
        LeanTween.delayedCall(1.5f, ReturnToStartNode);

        m_numPlays++;
		Game.State.Transisioning = GameStateMachine.Transition.UP;
		Game.MusicManager.PlayMusic("songAmbient");

        AnalyticsEvents.ReportDailyChallengeSession(false, false);
    }

	/// <summary>
	/// Reached through GameStateMachine.OnFinishNodeSpawned. It supplies the height used by the
	/// boost finish check and raises the camera cap to that height.
	/// </summary>
	public void OnFinishNodeSpawned(float height)
	{
		Game.UI.ShowChallengeResults(height);
		FinishHeight = height;
		Game.Camera.SetMaxHeight(height);
		Game.UI.Scoreboard.SetExactChallengeDistance(height);
	}

	internal override void OnPlayerDie(Character character, bool delayResults)
    {
        // Only the player's death during play fails the run. Other deaths, and deaths outside
        // play, are ignored.
        if (character.IsPlayer && Game.State.IsPlaying)
        {
            ModeFail(character, delayResults);

            // mute game sound
            Sound.SetBusVolume("Level", 0.05f);
        }
    }

	public override bool SettleConditionMet()
	{
		// The state is settled when the camera is within 1 unit of its start height. For example,
		// 0.6 off settles and 1.0 off does not.
		return Mathf.Abs(Game.Camera.Position.y - Game.Camera.StartPos) < 1;
	}

	private void ModeComplete()
	{
		Game.UI.ChallengeTitle.EnableUIInput();

		Game.UI.ChallengeResults.PulseTimer();

		m_state = SessionState.SUCCESS;

		Sound.Play(SoundDefines.DAILY_STAR_FINISH);
		if(FinishNode != null)
		{
			Game.Camera.SetTarget(FinishNode.transform, false);
		}

		Replays.StopRecording();

		Game.UI.InGameChallenge.Hide();
		Game.DailyChallengeManager.ChallengeCompleted();
		// If the challenge rolled over during the run, the seeds differ and no score is submitted.
		bool completedSameSeed = m_targetLeaderboardSeedOnStart == Game.DailyChallengeManager.CurrentChallengeSeed;

		if(completedSameSeed)
		{
			// The time, the character index and the equipped hat are packed into one long value
			// for the leaderboard.
			long leaderboardScore = CharacterDefines.EncodeScore(
				m_score.Time, Game.Inventory.GetCharacterIndex(Game.Player.Template.Id), Game.Inventory.GetHatEquipped(Game.Player.Template));
			Game.DailyChallengeManager.SubmitScore(leaderboardScore, Game.Player.Template);
		}

		// Awarding a star suppresses the next immediate spawn, and it makes the next entry pass
		// false to InitForGame.
		if(Game.DailyChallengeManager.NeedToAwardStar)
		{
			LeanTween.delayedCall(0.1f, ()=> Game.UI.ChallengeResults.DoStarCollect());
			m_needToReturnToBase = false;
			m_allowImmidiatePlayerSpawn = false;
		}
		else if (Game.DailyChallengeManager.NeedToAwardBeatWorldBest)
		{
			if(completedSameSeed)
			{
				m_allowImmidiatePlayerSpawn = false;
			}
		}

		// The player drops 0.75 s before the return: at 1.25 s normally, or at 1.85 s after a new
		// best, which uses a 2.6 s return.
		float returnDelay = 2.0f;

		if(Game.DailyChallengeManager.WasLastSubmittedScoreNewBest)
		{
			LeanTween.delayedCall(0.4f, () => Game.UI.ChallengeResults.DoNewBest());
			returnDelay = 2.6f;
		}

		m_numPlays++;
		Game.MusicManager.PlayMusic("songAmbient");
		LeanTween.delayedCall(returnDelay - 0.75f, () => Game.Player.Drop());
		LeanTween.delayedCall(returnDelay, () => ReturnToStartNode());		

        AnalyticsEvents.ReportDailyChallengeSession(true, Game.DailyChallengeManager.HasBeatenWorldScore);
    }

	private void ReturnToStartNode()
	{
		Game.State.AllowBlur = true;

		if(Game.UI.ChallengeTitle.isActiveAndEnabled)
		{
			Game.Camera.SetupPassageOffset(GameCamera.OffsetType.LEFT, false);
		}

		Game.State.Transisioning = GameStateMachine.Transition.UP;
		// Session time is added to the leaderboard refresh ticker before SwitchState runs OnExit,
		// which despawns the player and clears the level.
		Game.UI.ChallengeTitle.Leaderboard.WorldScoreRefreshTicker += Game.State.SessionTime;
		Game.State.SwitchState(GameStateDailyChallenge.ID);
		Game.Level.OnReturnToBase();
	}

	protected override void OnStartSession()
	{
		m_targetLeaderboardSeedOnStart = Game.DailyChallengeManager.CurrentChallengeSeed;
		Game.Level.FriendKongRender.Release();
	}

	internal override void OnStateSettled ()
	{
		base.OnStateSettled();

		// so level doesn't extend when player jumps on it
		Game.Level.GetChallengeStartNode().RetractNode(true);
		// A false value vetoes only this one settle, and the flag is re-armed for the next one.
		if(m_allowImmidiatePlayerSpawn)
		{
			SpawnPlayer();
		}
		else
		{
			m_allowImmidiatePlayerSpawn = true;
		}

		Game.UI.ChallengeTitle.SetupLives();
		Game.DailyChallengeManager.OnChallengeModeSettle();
	}

	/// <summary>
	/// Spawns the player and re-arms immediate spawning for the following settles.
	/// </summary>
	internal void RespawnPlayer()
	{
		SpawnPlayer();
		m_allowImmidiatePlayerSpawn = true;
	}
}
