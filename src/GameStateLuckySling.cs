/*
 * Runs the lucky-sling prize wheel as a title-screen mode. On entry from any state other than
 * character select it builds the prize-wheel level; coming from the daily challenge it also spawns
 * the player at once, and otherwise the player spawns when the camera settles. Grabbing the launch
 * node while the spinner is idle starts a drum roll and, 0.6 s later, the spin. Grabbing the prize
 * node awards coins, records stats, and 3 s later runs OnPrizeWheelComplete, which drops the
 * player toward the start node after one more second. Once a prize is won, further grabs are
 * refused, and the state switches to IN_GAME when the camera comes back within 0.2 of its start
 * height.
 */
using UnityEngine;

public class GameStateLuckySling : GameStateBase
{
    public const string ID = "LUCKY_SLING";

    /// <summary>
    /// Set by the prize-node grab and cleared on every entry. It gates both the grab handling and
    /// the switch to IN_GAME.
    /// </summary>
    bool m_hasWonPrize = false;
   

    // Constructors
    public GameStateLuckySling() { }

    // interface
    //
    public override string GetId() 
    {
        return ID; 
    }

    public override void Init(GameStateMachine parent) 
    {
        base.Init(parent);
    }

    public override void OnEnter()
    {
        base.OnEnter();
		m_parent.AllowBlur = true;
        m_hasWonPrize = false;

        // Coming back from character select keeps the current level, matching OnExit, which skips
        // ClearLevel when the next state is character select.
        if(m_parent.PrevStateID != GameStateCharSelect.ID)
        {
	        Game.Level.InitSessionPrizeWheel();
	        Sound.Play("luckySlingSpawn");
	        if(m_parent.PrevStateID == GameStateDailyChallenge.ID)
	        {
	        	SpawnPlayer();
	        }
	    }

        Game.UI.Title.SetupEventButtons();

        OnEnterTitleCommon(true);

        Game.UI.Title.Show();

		m_parent.FirstEntry = false;
		
		Game.UI.Scoreboard.InitSessionLuckySling();
    }

    public override void OnExit()
    {
        base.OnExit();

		// SwitchState sets the new state before calling OnExit, so this check already sees the
		// destination state.
		if(m_parent.CurrentStateID != GameStateCharSelect.ID)
		{
        	Game.Level.ClearLevel();
        }
    }

	internal override void OnStateSettled()
	{
		base.OnStateSettled();
		// Spawns the player on every settle, even after an immediate spawn on entry from the daily
		// challenge.
		SpawnPlayer();
		Game.UI.Title.OnTitleSettled();
	}

    public override void UpdateState()
    {
        base.UpdateState();

        if( m_hasWonPrize )
        {
            // The threshold here is 0.2, tighter than the 1-unit settle check, so the switch waits
            // for the camera to come almost fully home after the drop.
            if(Mathf.Abs(Game.Camera.Position.y - Game.Camera.StartPos) < 0.2f)
            {
                Game.State.SwitchState("IN_GAME");
            }
        }
    }

    public override void UpdateStateFixed()
    {
        base.UpdateStateFixed();
    }

    // MonoBehaviours events
    //        

    internal override void OnNodeDetach(Character character) 
    {
        if( m_state == SessionState.READY )
        {
        }
    }

    void OnPrizeWheelComplete()
    {
        // Timeline from the prize grab at 0 s: effects and start-node extension at 3 s, then the
        // drop at 4 s.
        LeanTween.delayedCall(1, () => PrizeWheelDropPlayer());
        Game.Level.PrizeSpinner.GivePrizeEffects();
        Game.Level.GetStartNode().ExtendNode(true);
        Game.UI.Title.SetPrizeWheelMode(false);
    }

    void PrizeWheelDropPlayer()
    {
        Game.Camera.SetTarget(Game.Level.GetStartNode().Transform, false);
        // The player is force-detached from the prize node and aimed at the start node's position.
        Game.Player.ForceDetach(true);
        Game.Player.SetFallTarget(Game.Level.GetStartNode().Position);        
        Game.Player.TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_CHEER);
    }

    public override bool SettleConditionMet()
    {
        // Both conditions are needed: the camera within 1 unit of its start height and more than
        // 1.2 s since the level loaded.
        return Mathf.Abs(Game.Camera.Position.y - Game.Camera.StartPos) < 1 && Time.timeSinceLevelLoad > 1.2f;
    }

    internal override bool OnNodeAttach(Character grabber, GrabNode node)
    {
        if( !m_hasWonPrize )
        {
            // The launch node starts the spin only while the spinner is idle, so grabbing it
            // during a spin does nothing special.
            if( node.Template.Id == "tplLuckySlingLaunch"
                && Game.Level.PrizeSpinner.IsIdle )
            {
                Game.Level.PrizeSpinner.StartDrumroll();
                Game.MusicManager.StopMusic();
                LeanTween.delayedCall(0.6f, () => Game.Level.PrizeSpinner.StartSpin());
                Game.UI.Title.PrizeWheelArrows.StartFlashing(1);
                node.AllowGrab();
                Game.Camera.SetTarget(node.Transform, false);
            }
            else if( node.Template.Id == "tplGamePrize" )
            {
                m_hasWonPrize = true;
                Game.Level.PrizeSpinner.OnPlayerAttached( node );
                // The coins are first added as session coins and then applied to the inventory.
                Game.Inventory.AddSessionCoins( Game.Level.PrizeSpinner.GetPrizeCoinsAmount() );
                Game.Offers.RegisterPrizeWheelPlayed();
                Game.Stats.AdjustStat( "luckySessions", 1, true );
                Game.Backend.ReportLuckySling((int)Game.Stats.GetStatPersistent("luckySessions") );
                PlayEvents.SubmitEvent("EVENT_ID_PLACEHOLDER", 1);
                AnalyticsEvents.FinishedSessionLuckySling(Game.Level.PrizeSpinner.GetPrizeCoinsAmount());
                Game.Inventory.ApplySessionCoins();
                Game.UI.Title.SetCountUpCoins();

                LeanTween.delayedCall(3, () => OnPrizeWheelComplete());
            }
            else if( node.Template.Id == "tplStart" )
            {
                Game.UI.EnableTitleButtons();
            }
            // Before a win every grab is accepted, including grabs of unrecognised nodes.
            return true;
        }
        else if( node.Template.Id == "tplStart" )
        {
            // After a win, landing on the start node goes to the title and refuses the grab.
            Game.UI.ToTitle();
            return false;
        }
        else
        {
            return false;
        }

    }
    
}
