using UnityEngine;

/// <summary>
/// Base of the states held by GameStateMachine. A state settles once its SettleConditionMet turns
/// true after OnEnter, and OnStateSettled then runs once. A session goes READY, then PLAYING from
/// StartSession, and the state ends it as DEAD or SUCCESS.
/// </summary>
public abstract class GameStateBase : MonoBehaviour
{
	public enum SessionState
	{
		MENUS,
		READY,
		PLAYING,
		DEAD,
		SUCCESS
	}

	protected GameStateMachine m_parent;
	protected SessionState m_state = SessionState.MENUS;
	protected int m_numPlays;
	protected float m_sessionEndTimer;
	protected bool m_hasRevived;

	private float m_sessionTime;
	private bool m_settled;

	public bool Playing { get { return m_state == SessionState.PLAYING; } }
	public bool Ready { get { return m_state == SessionState.READY; } }
	public bool Finished { get { return m_state == SessionState.DEAD || m_state == SessionState.SUCCESS; } }
	public bool Settled { get { return m_settled; } }
	public bool HasRevived { get { return m_hasRevived; } }
	public int NumPlays { get { return m_numPlays; } }

	/// <summary>
	/// Seconds played since StartSession; it stops counting when the session ends.
	/// </summary>
	public float SessionTime { get { return m_sessionTime; } }

	public abstract string GetId();

	public virtual void Init(GameStateMachine parent)
	{
		m_parent = parent;
	}

	/// <summary>
	/// Every entry, including re-entering the same state, waits again for the settle condition.
	/// </summary>
	public virtual void OnEnter()
	{
		m_settled = false;
	}

	public virtual void OnExit()
	{
	}

	public virtual void UpdateState()
	{
		if (Playing)
		{
			m_sessionTime += Time.deltaTime;
		}

		if (!m_settled && SettleConditionMet())
		{
			m_settled = true;
			OnStateSettled();
		}
	}

	public virtual void UpdateStateFixed()
	{
	}

	public virtual bool SettleConditionMet()
	{
		return true;
	}

	internal virtual void OnStateSettled()
	{
	}

	internal virtual bool OnNodeAttach(Character character, GrabNode node)
	{
		return true;
	}

	internal virtual void OnNodeDetach(Character character)
	{
	}

	internal virtual void OnPlayerDie(Character character, bool withEffects)
	{
	}

	internal virtual void OnNewPrizes()
	{
	}

	internal virtual void OnLoggedIn()
	{
	}

	public virtual void OnReturnToApp()
	{
	}

	/// <summary>
	/// Starts a new session: the session coins and the bonuses used last session are reset here,
	/// before the title of the new run checks which bonuses are active.
	/// </summary>
	protected void InitSessionCommon()
	{
		m_state = SessionState.MENUS;
		m_sessionTime = 0f;
		m_sessionEndTimer = 0f;
		m_hasRevived = false;

		Game.Inventory.InitSession();
	}

	/// <summary>
	/// Readies a session at the start node. With returnToBase the camera travels back to the node.
	/// </summary>
	protected void InitForGame(bool returnToBase)
	{
		InitSessionCommon();

		GrabNode startNode = GetSessionStartNode();
		if (returnToBase && startNode.NotNull())
		{
			Game.Camera.SetTarget(startNode.Transform, false);
		}

		m_state = SessionState.READY;
	}

	protected void OnEnterTitleCommon(bool prizeWheel)
	{
		InitForGame(true);

		Game.UI.Title.SetPrizeWheelMode(prizeWheel);
	}

	protected void StartSession()
	{
		m_state = SessionState.PLAYING;
		m_sessionTime = 0f;

		// Only the normal game shows the in-game score; the other modes have their own screens.
		if (m_parent.NormalMode)
		{
			Game.UI.ShowInGame();
		}

		OnStartSession();
	}

	protected virtual void OnStartSession()
	{
	}

	/// <summary>
	/// A new player of the selected character is put on the session's start node.
	/// </summary>
	protected void SpawnPlayer()
	{
		SpawnPlayerForSession(GetSessionStartNode(), CharacterDefines.SpawnLocations.NODE, false);
	}

	/// <summary>
	/// With keepPlayer the current player, if still spawned, is put on the node (a revive);
	/// otherwise any player is despawned and a new one spawned.
	/// </summary>
	protected void SpawnPlayerForSession(GrabNode node, CharacterDefines.SpawnLocations location, bool keepPlayer)
	{
		if (node.IsNull())
		{
			return;
		}

		Character player = Game.Player;
		if (!keepPlayer || !player.NotNullOrDespawned())
		{
			if (player.NotNullOrDespawned())
			{
				player.DespawnPersistentParticles();
				player.DespawnPlayer();
			}

			player = Game.Entities.Spawn("character", Game.Instance.GetSelectedCharacter(), node.Transform.position.ToVector2()) as Character;
			player.SetUpHatForLocal();
			Game.Instance.SetPlayer(player);
		}

		player.InitSessionPlayer(node, location);
	}

	/// <summary>
	/// The start node in every mode: in the daily challenge the player waits there, under the
	/// challenge start node that extends once the challenge can be played.
	/// </summary>
	private GrabNode GetSessionStartNode()
	{
		return Game.Level.GetStartNode();
	}
}
