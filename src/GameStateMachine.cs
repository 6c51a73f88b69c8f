/*
 * Holds the game's session states as a serialized array of GameStateBase and routes frame updates,
 * fixed updates, node attach and detach, player deaths, prize and login events to whichever state
 * is current. Init must be called before any other member: it initialises each state, indexes it
 * by GetId, caches one instance of each known state type, and makes the normal-game state current
 * without calling its OnEnter. SwitchState assigns the previous and current states before calling
 * the old state's OnExit and the new state's OnEnter. The mode properties compare the current
 * state with the cached instances by reference.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameStateMachine : MonoBehaviour
{
	// Game Session State-Machine Class


    [SerializeField] private GameStateBase[] m_states;

    /// <summary>
    /// Null until Init runs, so any member that reads it before then throws.
    /// </summary>
    [System.NonSerialized]  private GameStateBase m_currentState;
    /// <summary>
    /// Null until the first SwitchState. The members that read it check for this.
    /// </summary>
    [System.NonSerialized]  private GameStateBase m_prevState;

    [System.NonSerialized]
    private Dictionary<string, GameStateBase>   m_stateLookup 
                                = new Dictionary<string, GameStateBase>();

	private GameStateNormalGame		m_stateNormal;
	private GameStatePachinko		m_statePachinko;
	private GameStateCharSelect		m_stateCharSelect;
	private GameStateDailyChallenge	m_stateDailyChallenge;
	private GameStateLuckySling		m_stateLuckySling;

    /// <summary>
    /// Starts as true. States set it to false once they have been entered.
    /// </summary>
    [System.NonSerialized] private bool  m_firstEntry = true;

	private Transition m_transisioning;
	bool m_allowBlur;

	public string CurrentStateID
	{
		get { return m_currentState.GetId(); }
	}
    public GameStateBase CurrentState 
    {
        get 
        { 
            return m_currentState; 
        }
    }

	public string PrevStateID
	{
		// An empty string before the first switch.
		get { return m_prevState.NotNull() ? m_prevState.GetId () : string.Empty; }
	}


    public void SwitchState( string stateId )
    {
        // stateId must be an id registered by Init, because the dictionary indexer throws for any
        // other id.
        GameStateBase newState = m_stateLookup[stateId];

        if( newState.NotNull() )
        {
            // Both references are updated first, so during the old state's OnExit, CurrentStateID
            // already names the destination, and during OnEnter, PrevStateID names the state being
            // left.
            m_prevState         = m_currentState;
            m_currentState      = newState;

            if( m_prevState != null )
            {
                m_prevState.OnExit();
            }

            m_currentState.OnEnter();
        }
    }

    public void UpdateFSM()
    {
        m_currentState.UpdateState();
    }

    public void UpdateFSMFixed()
    {
        m_currentState.UpdateStateFixed();
    }

    public void Init()
    {
        m_prevState     = null;

        // If two states return the same id, the later one overwrites the earlier one in the
        // lookup.
        for ( int i = 0; i < m_states.Length; i++ )
        {
            m_states[i].Init(this);
            m_stateLookup[ m_states[i].GetId() ] = m_states[i];
        }

		m_stateNormal = GetState<GameStateNormalGame>();
		m_statePachinko = GetState<GameStatePachinko>();
		m_stateCharSelect = GetState<GameStateCharSelect>();
		m_stateDailyChallenge = GetState<GameStateDailyChallenge>();
		m_stateLuckySling = GetState<GameStateLuckySling>();

		// No OnEnter runs for this initial state.
		m_currentState = m_stateNormal;
		
		Game.Backend.OnLoggedInSuccessfully += OnLoggedIn;
    }

	void OnLoggedIn()
	{
		m_currentState.OnLoggedIn();
	}

	internal TSpecificClass GetState<TSpecificClass>() where TSpecificClass : class
	{
		for(int i=0; i<m_states.Length; ++i)
		{
			// Only the exact runtime type matches, so subclasses are not found. The first match
			// wins, and null is returned if there is none.
			if(m_states[i].GetType() == typeof(TSpecificClass))
			{
				return m_states[i] as TSpecificClass;
			}
		}
		return null;
	}


	public bool FirstEntry
	{
		get
		{
			return m_firstEntry;
		}
		set
		{
			m_firstEntry = value;
		}
	}
	public bool PachinkoMode
	{
		get
		{
			return m_currentState == m_statePachinko;
		}
	}
	public bool CharSelectMode
	{
		get
		{
			return m_currentState == m_stateCharSelect;
		}
	}
	public bool PrizeWheelMode
	{
		get
		{
			return m_currentState == m_stateLuckySling;
		}
	}
	public bool NormalMode
	{
		get
		{
			return m_currentState == m_stateNormal;
		}
	}
	public bool DailyChallengeMode
	{
		get
		{
			return m_currentState == m_stateDailyChallenge;
		}
	}
	public bool IsPlaying
	{
		get
		{
			return m_currentState.Playing;
		}
	}
	public bool IsReady
	{
		get
		{
			return m_currentState.Ready;
		}
	}

	internal bool IsComingFromLuckySling()
	{
		return m_prevState.NotNull() && m_prevState.GetId() == GameStateLuckySling.ID;
	}

	internal bool IsComingFromCharacterSelect()
	{
		return m_prevState.NotNull() && m_prevState.GetId() == GameStateCharSelect.ID;
	}

	internal void OnNodeDetach(Character character)
	{
		m_currentState.OnNodeDetach(character);

		// Any detach or attach resets the transition to NONE.
		Game.State.Transisioning = Transition.NONE;
	}

	internal bool OnNodeAttach(Character character, GrabNode newNode)
	{
		Game.Level.OnGrabNode();

		Game.State.Transisioning = Transition.NONE;

		return m_currentState.OnNodeAttach(character, newNode);
	}

	internal void OnNewPrizes()
	{
		m_currentState.OnNewPrizes();
	}

	internal bool CanReceiveDeferredPurchase()
	{
		// A deferred purchase is accepted only in the normal or prize-wheel modes, while ready,
		// outside menus, with a player that is attached.
		return ((NormalMode || PrizeWheelMode)
				&& IsReady
				&& (! Game.UI.InMenus)
				&& Game.Player.NotNull()
				&& Game.Player.IsAttached);
	}

	public bool HasRevived
    {
		get
        {
			if ((m_currentState == m_stateNormal) && m_stateNormal.HasRevived)
				return true;
			return false; 
		}
	}

    public float SessionTime
    {
        get { return CurrentState.SessionTime; }
    }

	internal bool CanChangePrizes()
	{
		if(PachinkoMode)
		{
			GameStateBase currentState = CurrentState;
			// Prizes are locked only while pachinko is playing, ready or finished. In every other
			// mode they may change.
			if(currentState.Playing || currentState.Ready || currentState.Finished)
			{
				return false;
			}
		}
		return true;
	}

	public Scoring Score
	{
		get
		{
			// Always returns the normal-game state's score, whatever state is current.
			return m_stateNormal.Score;
		}
	}

	public Transition Transisioning
	{
		get { return m_transisioning; }
		set { m_transisioning = value; }
	}

	internal void OnPlayerDie(Character character, bool withEffects)
	{
		CurrentState.OnPlayerDie(character, withEffects);
	}

	internal bool HasReviveNode()
	{
		return (m_currentState == m_stateNormal) && m_stateNormal.HasReviveNode();
	}

	internal void ForcePachinkoWin()
	{
		if(m_currentState == m_statePachinko)
		{
			m_statePachinko.ForcePachinkoWin();
		}
	}

	internal void StartPachinko()
	{
		if(m_currentState == m_statePachinko)
		{
			m_statePachinko.StartPachinko();
		}
	}

	internal void RewardRevive()
	{
		if(m_currentState == m_stateNormal)
		{
			m_stateNormal.DoRevive(2.0f);
		}
	}

	public bool AllowBlur
	{
		get 
		{
			// The stored value is kept but reads as false outside the normal and daily modes.
			return (NormalMode || DailyChallengeMode) && m_allowBlur;
		}
		set
		{
			m_allowBlur = value;
		}
	}

	public void ToTitle()
	{
		// The first prize wheel is due only if its tutorial event is unregistered and at least 2
		// sessions are recorded. For example, with 2 sessions and no frenzy active it is shown
		// even when no prize-wheel time is due. An active frenzy always blocks the wheel.
		bool isFirstPrizeWheel = !Game.Save.FirstTimeEvents.IsTutorialEventRegistered("firstPrizeWheel")
								 && Game.Stats.GetStatPersistent("sessions") >= 2;
		bool preventPrizeWheelShow = Game.LiveEvents.IsFrenzyActive();
		bool prizeWheelShouldBeShown = !preventPrizeWheelShow && (isFirstPrizeWheel || Game.Offers.IsPrizeWheelTime());
		if(prizeWheelShouldBeShown)
		{
			SwitchState(GameStateLuckySling.ID);
		}
		else
		{
			SwitchState("IN_GAME");
		}
	}

	public void OnFinishNodeSpawned(float height)
	{
		if(m_currentState == m_stateDailyChallenge)
		{
			// Forwarded only while the daily challenge is current, and ignored otherwise.
			m_stateDailyChallenge.OnFinishNodeSpawned(height);
		}
	}

	internal void ResetPachinko()
	{
		if(m_currentState == m_statePachinko)
		{
			m_statePachinko.ResetPachinko();
		}
	}

	/// <summary>
	/// The direction of the transition in progress, or NONE. It is stored through the Transisioning
	/// property and cleared by each attach and detach.
	/// </summary>
	public enum Transition
	{
		LEFT,
		RIGHT,
		NONE,
		UP,
		SMOOTH
	}
}
