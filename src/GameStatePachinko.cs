/*
 * Runs the prize-drop mode. Entering despawns the player and all entities, builds the pachinko
 * level and waits in MENUS. StartPachinko spawns the character on the start node and sets READY,
 * and the first detach from READY starts the session. Each grab before a win resolves a prize slot
 * through the prize rack. After a win only the prize-won node accepts a grab. Player death ends
 * the run in PachinkoComplete, which shows results and sets SUCCESS.
 */
using UnityEngine;

public class GameStatePachinko : GameStateBase
{
    public const string ID = "PACHINKO";

    public override string GetId() { return ID; }

    /// <summary>
    /// Set by a non-empty prize id or by ForcePachinkoWin, and cleared in InitPachinko. Once set,
    /// it limits grabs to the prize-won node.
    /// </summary>
    private bool m_hasWonPrize = false;

    public override void Init( GameStateMachine parent )
    {
        base.Init( parent );
    }

    internal override void OnStateSettled()
    {
        // Holds in MENUS until StartPachinko moves the state to READY.
        m_state = SessionState.MENUS;
        Game.State.AllowBlur = false;
    }
    
    private void InitPachinko()
    {
        // The player and its persistent particles go first. Then all entities are despawned and
        // the pachinko level is rebuilt.
        InitSessionCommon();

        Game.MusicManager.PlayMusic( "songPachinko" );

        if( Game.Player.NotNullOrDespawned() )
        {
            Game.Player.DespawnPersistentParticles();
            Game.Player.DespawnPlayer();
        }

        Game.Offers.ClearRecentPrize();

        m_state = SessionState.MENUS;
        Game.UI.PrizeRender.Hide();

        Game.Entities.DespawnAll();
        Game.Level.InitSessionPachinko();
        Game.Offers.ClearRecentPrize();

        m_hasWonPrize = false;
    }

    /// <summary>
    /// Rebuilds the mode in place and re-aims the camera at the start target.
    /// </summary>
    internal void ResetPachinko()
    {
        InitPachinko();
        Game.Camera.SetTarget( Game.Level.CamTargetPachinkoStart );
    }

    public override void OnEnter()
    {
        base.OnEnter();

        InitPachinko();

        Game.Camera.SetCollisionGame();

        Game.Camera.SetTarget( Game.Level.CamTargetPachinkoStart, true );
    }

    public override void OnExit()
    {
        Game.Level.ClearLevel();
    }

    public override void UpdateState()
    {
        base.UpdateState();

        // While playing, landing on a node starts a timer. After more than 0.4 s the player is
        // forced off, which is about 25 frames at 60 fps. OnNodeAttach resets the timer, so each
        // landing gets its own 0.4 s.
        if( Game.Player.NotNull() && Game.Player.IsAttached && m_state == SessionState.PLAYING )
        {
            m_sessionEndTimer += Time.deltaTime;

            if( m_sessionEndTimer > 0.4f )
            {
                Game.Player.ForceDetach( true );
            }
        }
    }

    public override void UpdateStateFixed()
    {
        base.UpdateStateFixed();
    }

    /// <summary>
    /// No settle wait in this mode.
    /// </summary>
    public override bool SettleConditionMet()
    {
        return true;
    }

    internal override void OnNodeDetach( Character player )
    {
        // Only the first detach from READY starts the session and notifies offers. The camera
        // follows the player on every detach.
        if( m_state == SessionState.READY )
        {
            player.OnStartingSling();
            StartSession();

            Game.Offers.OnPachinkoStart();
        }

        Game.Camera.SetTarget( player.Transform );
    }

    internal override bool OnNodeAttach( Character grabber, GrabNode node )
    {
        // Returning false rejects the grab, so after a win every node except the prize-won one is
        // refused.
        if( m_hasWonPrize )
        {
            //we have won: you can only grab the prize won node
            if( node.Template.Id == "tplPrizeWon" )
            {
                grabber.OnWonInPachinko();
                node.TurnOnLight();
                return true;
            }
            return false;
        }

        // Every grab before a win triggers the prize slow-motion.
        Game.Instance.SlowMoEffect.DoSloMo( SlowMoDefines.PRIZE );

        //attaching to a node in the prize rack wins its prize
        int prizeSlot;

        string prizeId = Game.Level.PrizeRack.WinPrizeSlot( node, out prizeSlot );

        // A null or empty id means the node paid nothing. WinPrize is still called with it, and
        // more grabs stay allowed.
        m_hasWonPrize = prizeId.NotNullOrEmpty();

        Game.Offers.WinPrize( prizeId, prizeSlot );

        // Whoever holds the node, normally the grabber itself, is knocked off.
        Character grabberCharacter = node.Grabber;

        if( grabberCharacter.NotNull() )
        {
            grabberCharacter.ForceDetach( false );
        }

        Game.Camera.SetTarget( null );

        m_sessionEndTimer = 0f;
        return true;
    }

    /// <summary>
    /// Marks a win without the prize rack, so from then on only the prize-won node can be grabbed.
    /// </summary>
    internal void ForcePachinkoWin()
    {
        m_hasWonPrize = true;

        Game.Offers.WinSpecialPachinkoPrize();

        Game.Camera.SetTarget( null );

        m_sessionEndTimer = 0f;
    }

    private void PachinkoComplete()
    {
        Replays.StopRecording();

        Game.UI.ShowPachinkoResults();

        // The camera target depends on whether a prize unlock was recorded. Only the losing path
        // stops the drumroll, plays the lose sounds and reports the achievement.
        if( Game.Offers.RecentPrizeUnlock != null )
        {
            Game.Camera.SetTarget( Game.Level.CamTargetPachinkoWin );
        }
        else
        {
            Game.Camera.SetTarget( Game.Level.CamTargetPachinkoLose );

            Game.UI.Pachinko.StopDrumroll();
            Game.UI.Pachinko.PlayLoseSounds();
            GameServices.ReportAchievementCombined( "<ACHIEVEMENT_ID_ZERO_PACHISLOTS>" );
        }

        // The stat and the event are counted once per completed run, win or lose.
        Game.Stats.AdjustStat( "pachinkoSessions", 1, true );

        PlayEvents.SubmitEvent( "<EVENT_ID_PACHINKO_RUNS>", 1 );

        m_state = SessionState.SUCCESS;
    }

    internal override void OnPlayerDie( Character character, bool withEffects )
    {
        // Only the player's death ends the run. Other characters dying do nothing here.
        if( character.IsPlayer )
        {
            PachinkoComplete();
        }
    }

    internal override void OnNewPrizes()
    {
        // New prizes rebuild the level only outside READY and PLAYING, so a run in progress is not
        // replaced.
        if( m_state != SessionState.PLAYING && m_state != SessionState.READY )
        {
            Game.Entities.DespawnAll();
            Game.Level.InitSessionPachinko();
        }
    }

    public void StartPachinko()
    {
        Game.Level.PrizeRack.OnStartPachinko();

        Game.Level.StartSessionPachinko();

        Game.UI.Pachinko.StartDrumroll();

        GrabNode start = Game.Level.GetStartNode();

        // Subtracting (0, -1) adds one to y, so a start node at (2, 5) spawns the character at (2,
        // 6).
        Character character = Game.Entities.Spawn( "character", Game.Instance.GetSelectedCharacter(), ( start.Transform.position.ToVector2() - new Vector2( 0f, -1f ) ) ) as Character;
        character.SetUpHatForLocal();
        Game.Instance.SetPlayer( character );
        Game.Player.InitSessionPlayer( start, CharacterDefines.SpawnLocations.NODE );

        if( Game.Player.NotNullOrDespawned() )
        {
            Game.Entities.SpawnParticle( ParticleDefines.NEW_PRIZE_EFFECT, Game.Player.transform.position );
        }

        Sound.Play( SoundDefines.CHARACTER_ROLLOVER );

        // READY is set last, so the next detach calls StartSession.
        m_state = SessionState.READY;
    }
}
