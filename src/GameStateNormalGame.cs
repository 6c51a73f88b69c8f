/*
 * Drives the normal play session as a state of the game state machine. Entering resets the camera
 * and score and builds a new level, except when returning from character select. From READY,
 * grabbing a non-start node (or the head-start launch) starts the session. Death moves the state
 * to DEAD, submits score and stats, and shows results. While PLAYING, each update picks a music
 * level from distance and advances the level. A revive reuses the node chosen at death, restoring
 * the level one second before the player reappears.
 */
using UnityEngine;

public class GameStateNormalGame : GameStateBase
{
    public const string ID = "IN_GAME";

    /// <summary>
    /// Set at death by SetReviveNode. DoRevive and its delayed callbacks read it without a null
    /// check, so a revive relies on HasReviveNode being true.
    /// </summary>
    private GrabNode m_reviveNode = null;
    private bool m_seenFrenzyIntro = false;
    private const string SOUND_SUCCESS = "uiNewBest";
    /// <summary>
    /// Reset by InitSession on every OnEnter. Its Distance drives the music bucket, the
    /// achievements and the submitted event.
    /// </summary>
    private Scoring m_score = new Scoring();

    public override string GetId() { return ID; }
    public Scoring Score { get { return m_score; } }

    public bool SeenFrenzyIntro { get { return m_seenFrenzyIntro; } set { m_seenFrenzyIntro = value; } }

    public override void Init( GameStateMachine parent )
    {
        base.Init( parent );
    }

    public override void OnExit()
    {
        base.OnExit();

        // Keeps the level when leaving for character select. This pairs with the PrevStateID check
        // in OnEnter, so the same level survives the round trip.
        if( m_parent.CurrentStateID != "CHAR_SELECT" )
        {
            Game.Level.ClearLevel();
        }

        // The head-start effect is stopped on every exit, whichever state comes next.
        Game.Level.HeadStartLevelEffect.StopEffectImmediately();
    }

    public override void OnEnter()
    {
        base.OnEnter();

        Game.Camera.ResetMinHeight();
        m_score.InitSession();

        // Both the head-start bonus and the infinite-boost live event put the title into
        // head-start mode.
        if( Game.Inventory.IsBonusActive( GameBonus.HEAD_START ) )
        {
            Game.UI.Title.SetHeadStartMode();
        }

        // Generate a new level unless coming back from the character screen.
        if( m_parent.PrevStateID != "CHAR_SELECT" )
        {
            Game.Level.InitSession();
        }

        if( Game.LiveEvents.IsModifierActive( LiveEventManager.EventDefinition.EventModifierType.INFINITE_BOOST ) )
        {
            Game.UI.Title.SetHeadStartMode();
        }

        OnEnterTitleCommon( false );
        m_parent.FirstEntry = false;
        Game.UI.Scoreboard.InitSessionNormal();
    }

    public bool IsSettledOnTitleScreen()
    {
        // Idle on the title means READY, no menu open, and a player that exists and still hangs
        // from its node.
        return m_state == SessionState.READY && !Game.UI.InMenus && Game.Player.NotNull() && Game.Player.IsAttached;
    }

    internal override void OnLoggedIn()
    {
    }

    public override void UpdateState()
    {
        base.UpdateState();

        // When idle on the title at prize-wheel time outside a frenzy, the update returns to the
        // title UI and skips the rest of this frame.
        if( IsSettledOnTitleScreen() && Game.Offers.IsPrizeWheelTime() && !Game.LiveEvents.IsFrenzyActive() )
        {
            Game.UI.ToTitle();
            return;
        }

        if( m_state == SessionState.PLAYING )
        {
            // Integer division gives 75-unit buckets: distances 0 to 74 map to 0, and 150 maps to
            // 2.
            int bucketLevel = ( Score.Distance / 75 );
            Game.MusicManager.SwitchLevel( bucketLevel );
            Game.Level.UpdateLevel();
        }
    }

    public override void UpdateStateFixed()
    {
        base.UpdateStateFixed();
    }

    internal override void OnNodeDetach( Character player )
    {
        // The first detach from READY begins the sling. With head start active, the session starts
        // here and level fill pauses. Otherwise it starts later, in OnNodeAttach.
        if( m_state == SessionState.READY )
        {
            player.OnStartingSling();

            if( Game.Inventory.IsBonusActive( GameBonus.HEAD_START ) && player.ShouldTriggerStartGameActions() )
            {
                StartSession();

                Game.Camera.SetTarget( player.Transform );
                Game.Camera.OverrideLerpFactor( 0.2f );
                Game.Level.PauseLevelFill();
                Game.Level.HeadStartLevelEffect.StopEffect();
                player.DoBonusHeadStart();
                m_parent.AllowBlur = true;
            }
        }
        else if( Game.State.IsPlaying )
        {
            Game.Camera.SetTarget( player.Transform );
        }
    }
    /// <summary>
    /// PLAYING is set at once. The level restore runs one second before the player respawns,
    /// clamped at zero. The default 2 gives 1 s and 2 s, 2.75 gives 1.75 s and 2.75 s, and 0.5
    /// gives 0 s and 0.5 s.
    /// </summary>
    public void DoRevive( float delay = 2f )
    {
        m_state = SessionState.PLAYING;

        Game.UI.ShowInGame();

        Game.Camera.SetTarget( m_reviveNode.Transform );

        EntityParticle particle = Game.Entities.SpawnParticle( "reviveStartUI", m_reviveNode.transform.position );

        if( particle != null )
        {
            // Parenting the particle keeps it on the revive node if the node moves.
            particle.transform.parent = m_reviveNode.transform;
        }

        LeanTween.delayedCall( Mathf.Max( 0, delay - 1 ), ReviveLevel );
        LeanTween.delayedCall( delay, RevivePlayer );
        m_hasRevived = true;
    }

    private void ReviveLevel()
    {
        Game.Level.OnPlayerRevivedStart( m_reviveNode );
    }

    /// <summary>
    /// Undoes what death changed: the Level bus goes back from 0.05 to 1, the main song restarts,
    /// and replay recording resumes after ModeFail stopped it.
    /// </summary>
    private void RevivePlayer()
    {
        Game.Entities.SpawnParticle( "revive", m_reviveNode.Transform.position );

        SpawnPlayerForSession( m_reviveNode, CharacterDefines.SpawnLocations.NODE, true );

        Game.Camera.SetTarget( m_reviveNode.Transform );

        Game.UI.DoReviveFlash();
        Game.Level.OnPlayerRevivedAppear();

        Sound.SetBusVolume( "Level", 1 );

        Game.MusicManager.PlayMusic( "songMain" );

        Replays.StartRecording();
    }

    internal bool HasReviveNode()
    {
        return m_reviveNode.NotNullOrDespawned();
    }

    /// <summary>
    /// Picks the level's revive node for the character's current position and reports whether that
    /// node is usable.
    /// </summary>
    public bool SetReviveNode( Character chara )
    {
        m_reviveNode = Game.Level.GetReviveNode( chara.Position );
        return m_reviveNode.NotNullOrDespawned();
    }

    public void BonusRevivePlayer()
    {
        // Music is stopped first, and the longer 2.75 s delay gives 1.75 s before the level
        // restore.
        Game.MusicManager.StopMusic();
        DoRevive( 2.75f );
    }

    internal override bool OnNodeAttach( Character grabber, GrabNode node )
    {
        // A start-template node enables the title buttons and a credits node changes nothing. Any
        // other node grabbed while READY starts the session and the main song.
        if( node.Template.Id == "tplStart" )
        {
            Game.UI.EnableTitleButtons();
        }
        else if( node.Template.Id != "tplCredits" )
        {
            if( m_state == SessionState.READY )
            {
                StartSession();

                Game.MusicManager.PlayMusic( "songMain" );
            }
        }

        if( grabber.IsPlayer )
        {
            Game.Camera.SetTarget( node.transform );
        }

        // Every grab clears the level above the start and turns blur off again after a head start
        // enabled it.
        Game.Level.ClearLevelAboveStart();
        m_parent.AllowBlur = false;

        if( node.Template.Id == "tplStart" )
        {
            // Restarts the level fill that the head start paused.
            Game.Level.CommenceLevelFill();
            Game.UI.EnableTitleButtons();
        }

        // Always true, so every grab is accepted in this mode.
        return true;
    }

    internal override void OnPlayerDie( Character character, bool delayResults )
    {
        ModeFail( character, delayResults );
        // The Level bus stays ducked to 0.05 until RevivePlayer raises it back to 1.
        Sound.SetBusVolume( "Level", 0.05f );
    }

    public override bool SettleConditionMet()
    {
        // Settles once the camera is within one unit of its start height and more than 1.2 s have
        // passed since level load.
        return Mathf.Abs( Game.Camera.Position.y - Game.Camera.StartPos ) < 1f && Time.timeSinceLevelLoad > 1.2f;
    }

    internal override void OnStateSettled()
    {
        base.OnStateSettled();

        // The player is spawned only after settling, and the title's settled step is skipped
        // during a frenzy.
        SpawnPlayer();

        if( !Game.LiveEvents.IsFrenzyActive() )
        {
            Game.UI.Title.OnTitleSettled();
        }
    }

    private void ModeFail( Character chara, bool delayResults )
    {
        // DEAD is set first so UpdateState stops level and music updates. The revive node is taken
        // from the death position before anything else runs.
        m_state = SessionState.DEAD;

        SetReviveNode( chara );

        Score.Submit();
        Game.Stats.AdjustStat( "totalDist", Score.Distance, true );

        // The persistent total already includes this run, so the run that crosses 20000 reports
        // the achievement. The distance test is strictly greater than 300.
        if( Game.Stats.GetStatPersistent( "totalDist" ) > 20000 )
        {
            GameServices.ReportAchievementCombined( "<ACHIEVEMENT_ID_TOTAL_DIST_20000>" );
        }
        if( Score.Distance > 300 )
        {
            GameServices.ReportAchievementCombined( "<ACHIEVEMENT_ID_SCORE_300>" );
        }

        PlayEvents.SubmitEvent( "<EVENT_ID_MAX_DISTANCE>", Score.Distance );

        Game.Scoreboard.RefreshScores();

        Game.Save.FirstTimeEvents.RegisterTutorialEvent( "mainTutorial" );
        Game.UI.Title.ShowTutorial( false );

        Game.Camera.SetTarget( null );

        float timeDelay = 1.1f;

        // Replay recording continues 1.1 s past death before it stops.
        LeanTween.delayedCall( timeDelay, Replays.StopRecording );

        Game.UI.ShowResults();

        // Counts finished runs in the base class field, once per death.
        m_numPlays++;


        Game.Stats.AdjustStat( "sessions", 1, true );
        Game.Stats.AdjustStat( "sessionsContiguous", 1, true );

        Game.Stats.AdjustStat( "sessionsSincePurchaseOffer", 1, true );

        if( !Game.LiveEvents.IsFrenzyActive() )
        {
            Game.MusicManager.PlayMusic( "songAmbient" );
        }
    }
}
