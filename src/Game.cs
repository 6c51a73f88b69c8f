/*
 * Bootstraps and drives the game from one MonoBehaviour that stores itself in a static field on
 * Awake, so the static properties below reach the subsystems through that one instance. Init
 * builds the subsystems in a fixed order: save data and stats, then state machine, entities,
 * store, inventory, offers, camera, game services, level, sound, UI and ads. Version-update hooks
 * are split around that build, and music starts after a one-second delay. Update ticks the
 * subsystems each frame and runs the state machine only outside menus. Focus loss and quitting
 * save data and record the pause time that GetTimeSincePause measures against.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;
using I2.Loc;
using HeavyDutyInspector;
using System.Linq;

/// <summary>
/// Master file for the entire game. 
/// Manages all subsystems that control the game.
/// </summary>
public class Game : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so Instance and the static accessors are null-backed until then.
	/// </summary>
	protected static Game s_instance;			// static singleton game object
	[SerializeField][Comment("Determines compatability with Daily Challenges")]
	private int m_dailyChallengeVersion;			// determines whether the daily challenge is valid
	[SerializeField]
	private MasterAudio m_soundPrefab;			// sound prefab used to initiate the DarkTonic MasterAudio system.
	[SerializeField]
	private EntityManager m_entitiesPrefab;		// all entities in the game (enemies, coins, etc); spawned from a prefab
	/// <summary>
	/// Scene copy cloned from m_entitiesPrefab in Init and parented under this object; Entities
	/// returns this copy, not the prefab.
	/// </summary>
	private EntityManager m_entities;


	[SerializeField]
	private UI m_uiPrefab;					// user interface manager (GUI)
	private UI m_ui;


	[SerializeField]
	private GameCamera m_cameraPrefab;			// controls player camera movement, and various visual effects
	private GameCamera m_camera;

	private Character m_player;					// access point for the player character
	[SerializeField]
	private Level m_levelPrefab;					// game level management
	private Level m_level;

	[SerializeField]
	private SlowMoControl m_slowMo;				// dynamic slowmotion manager
	[SerializeField]
	private GameStateMachine m_gameState;			// executes game states and transitions
	[SerializeField]
	private Inventory m_inventory;				// character unlocking system
	[SerializeField]
	private OfferManager m_offers;				// cross sell offers
	[SerializeField]
	private int m_version;						// version used for invalidating earlier saves on a change to the available value types in save data.
	[SerializeField]
	private Material m_spriteMaterial;				// sprite material to use in certain cases (i.e. not shared between different atlases)
	[SerializeField]
	private StoreSettings m_storeSettings;
	[SerializeField]
	private RateMeSettings m_rateUsStrings;
	[SerializeField]
	private NewsClient m_news;					// news, and other related helpers.
	/// <summary>
	/// Set by both Quit and OnApplicationQuit; once true, OnApplicationFocus ignores focus changes.
	/// </summary>
	private bool m_quitting;						// have we quitted the application?
	[NonSerialized]
	private bool m_newVersion;					// is this the first time in this version?
	/// <summary>
	/// In Time.timeSinceLevelLoad seconds; read by CharactersAllowedToVocalise and moved by
	/// OnCharacterTouch and HushCharacters.
	/// </summary>
	private float m_timeOfLastTouch;
	private const float TIME_TILL_QUIET_TIME = 60f;	// nobody shuts up for a whole minute!

	private StoreManager m_storeManager;
	[SerializeField]
	private EasterEggCode m_codeMatt;
	[SerializeField]
	private EasterEggCode m_codeDean;
	/// <summary>
	/// Refreshed by Update on any touch or held left mouse button, independently of
	/// m_timeOfLastTouch; GetTimeSinceLastTouch measures from it.
	/// </summary>
	private float m_lastTouchTime;
	[SerializeField]
	private Material m_spriteMaterialSilouette;

	/// <summary>
	/// These plain objects are constructed with the component, before Awake calls their Init
	/// methods.
	/// </summary>
	private LiveOps	m_liveOps = new LiveOps();
	private GameSave	m_save = new GameSave();
	private DailyChallengeManager		m_dailyChallenge = new DailyChallengeManager();
	private BackendManager			m_backend = new BackendManager();
	private Stats	m_stats = new Stats();
	private LiveEventManager m_liveEvents = new LiveEventManager();

	[SerializeField]
	private ProtoNetSettings m_protonetSettings;

	[SerializeField]
	private Scoreboard		m_scoreboard;

	[SerializeField]
	private TorlavanAdManager m_adManager;

	[SerializeField]
	private MusicManager	m_musicManagerPrefab;		// music player. (prefab)
	private MusicManager	m_musicManager;

	/// <summary>
	/// Starts as an empty delegate, so EnablePlayfabGameServices can invoke it without a null
	/// check.
	/// </summary>
	public Action			OnPrimaryGameServicesChange = new Action(()=>{});

	/// <summary>
	/// The primary service; InitGameServices points it at the native one and
	/// EnablePlayfabGameServices swaps it between the two.
	/// </summary>
	private GameServices	m_gameServices;
	private GameServices	m_gameServicesNative;
	private GameServices	m_gameServicesPlayfab;
	/// <summary>
	/// Set last in Init; until then GetTimeSincePause returns zero.
	/// </summary>
	private bool			m_isInited = false;

	[SerializeField]
	private RangeNormaliser	m_soundFalloffMapping;

	public static Game Instance { get { return s_instance; } }
	public int				DailyChallengeVersion { get { return m_dailyChallengeVersion; } }
	public static DailyChallengeManager	DailyChallengeManager { get { return Game.s_instance.m_dailyChallenge; } }
	public static BackendManager	Backend { get { return Game.s_instance.m_backend; } }
	public bool				NewVersion { get { return m_newVersion; } }
	public bool				IsQuitting { get { return m_quitting; } }

	public bool CharactersAllowedToVocalise
	{
		get {
			// The last touch must be less than 60 seconds ago; e.g. touched at t=100, at t=150 the
			// gap is 50 so true, at t=161 it is 61 so false.
			return !UI.IsDialogBlocking && Time.timeSinceLevelLoad - m_timeOfLastTouch < TIME_TILL_QUIET_TIME;
		}
	}
	/// <summary>
	/// Backdates the last touch by the whole window, so the gap is at least 60 and the strict
	/// less-than check fails at once.
	/// </summary>
	public void HushCharacters()
	{
		m_timeOfLastTouch = Time.timeSinceLevelLoad - TIME_TILL_QUIET_TIME; // should force the noLongerShutUp event to fire straight away if it isn't already.
	}
	public void OnCharacterTouch()
	{
		m_timeOfLastTouch = Time.timeSinceLevelLoad;
	}

	public string			SKU  { get { return "google"; } }
	internal NewsClient	News { get { return m_news; } }

	public RateMeSettings	RateUsStrings { get { return m_rateUsStrings; } }

	public float			GetTimeSinceLastTouch() { return Time.timeSinceLevelLoad - m_lastTouchTime; }

	public static LiveOps	LiveOps { get { return Game.s_instance.m_liveOps; } }
	public static LiveEventManager LiveEvents { get { return Game.s_instance.m_liveEvents; } }

	/// <summary>
	/// Feeds one direction input to the easter egg code for the character's template; only "jordan"
	/// and "casey" have a code, other templates return false with advance false.
	/// </summary>
	public bool				TestCode(Character c, MapDirection.Id cond, out bool advance)
	{
		EasterEggCode code = null;
		advance = false;
		if (c.Template.Id == "jordan")
		{
			code = m_codeMatt;
		}
		else if (c.Template.Id == "casey")
		{
			code = m_codeDean;
		}

		// Only the two recognised templates reach this; advance reports whether this direction
		// matched the next step of the sequence.
		if (code.NotNull())
		{
			advance = code.Test(cond);

			// A completed sequence with a live player resets the code so it can be entered again,
			// transforms the player with the touched character's template and detaches that
			// character; only this path returns true.
			if (advance && code.IsComplete() && Player.NotNull())
			{
				code.Reset();
				Player.EasterEggTransform(c.Template);
				c.ForceDetach(true);
				Sound.Play("characterRollover");
				return true;
			}
		}

		return false;
	}
	/// <summary>
	/// Checks completion for a template id without feeding input; other ids return false.
	/// </summary>
	public bool				TestCodeComplete(string tpl)
	{
		if (tpl == "jordan")
		{
			return m_codeMatt.IsComplete();
		}
		else if (tpl == "casey")
		{
			return m_codeDean.IsComplete();
		}
		return false;
	}

	public static StoreManager		StoreManager { get { return Game.Instance.m_storeManager; } }
	public static Stats				Stats { get { return Game.Instance.m_stats; } }

	public Material					SpriteMaterial { get { return m_spriteMaterial; } }
	public Material					SpriteMaterialSilouette { get { return m_spriteMaterialSilouette; } }
	public static MusicManager		MusicManager { get { return Instance.m_musicManager; } }
	public static TorlavanAdManager	AdManager { get { return Instance.m_adManager; } }
	public static Scoreboard		Scoreboard { get{ return Instance.m_scoreboard; } }

	public static GameServices		GameServices { get { return Instance.m_gameServices; } }
	public static GameServices		GameServicesNative { get { return Instance.m_gameServicesNative; } }
	public static GameServices		GameServicesPlayfab { get { return Instance.m_gameServicesPlayfab; } }

	/// <summary>
	/// Swaps only when the current service differs from the one requested, but raises
	/// OnPrimaryGameServicesChange on every call, even when nothing changed.
	/// </summary>
	public void						EnablePlayfabGameServices(bool enabled)
		{
			Debug.Log("EnablePlayfabGameServices " + enabled);

		if (enabled && m_gameServices == m_gameServicesNative)
		{
			m_gameServices = m_gameServicesPlayfab;
		}
		else if (!enabled && m_gameServices != m_gameServicesNative)
		{
			m_gameServices = m_gameServicesNative;
		}

		OnPrimaryGameServicesChange();
	}
	public int						Version { get { return m_version; } }

	public SlowMoControl			SlowMoEffect { get { return m_slowMo; } }
	public static Inventory			Inventory { get { return Instance.m_inventory;} }
	public static OfferManager		Offers { get { return Instance.m_offers; } }

	public static Character			Player { get { return Instance.m_player; } }
	public static GameSave			Save { get { return Game.Instance.m_save; } }
	public static Level				Level { get { return Game.Instance.m_level;} }
	public static GameCamera		Camera { get { return Game.Instance.m_camera; } }
	public static GameStateMachine	State { get { return Game.Instance.m_gameState; } }
	public static EntityManager		Entities { get { return Game.Instance.m_entities; } }
	public static UI				UI { get { return Game.Instance.m_ui; } }

	private void			Awake()
	{
		// Set before Init so subsystems initialised inside Init can already use the static
		// accessors.
		s_instance = this;
		name = "game";
		InitGameSettings();
		Init();
	}

	private void			InitGameSettings()
	{
		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = false;
	}

	private void			Init()
	{
		m_newVersion = false;

		// Save data loads first because stats, the first-play check and the version check all read
		// from it.
		m_save.Init();
		m_stats.Init(m_save.GetStringValue(GameSave.KeyString.STATS));

		// The registered event keeps the first-play defaults from being written on later launches.
		if (!m_save.FirstTimeEvents.IsTutorialEventRegistered("firstStartup"))
		{
			OnFirstPlay();
			m_save.FirstTimeEvents.RegisterTutorialEvent("firstStartup");
		}

		string		version = m_save.GetStringValue( GameSave.KeyString.LAST_PLAYED_VERSION );
		
		// The pre-init hook lets the inventory adjust before the subsystems initialise; the
		// post-init half runs near the end of Init.
		if (version != Application.version)
		{
			m_newVersion = true;
			m_save.SetStringValue( GameSave.KeyString.LAST_PLAYED_VERSION, Application.version);
			OnVersionUpdatePreInit();
		}

		m_liveOps.Init();

		// Reset on each launch; OnReturningToApp does the same when focus returns.
		Stats.SetStat("sessionsContiguous", 0, true);

		m_news.Init();

		LeanTween.init();

		m_slowMo.Init();
		m_gameState.Init();
		NativeUtils.Init();
		m_entities = Instantiate<EntityManager>( m_entitiesPrefab );
		// Objects cloned from prefabs are renamed to the prefab name, dropping Unity's "(Clone)"
		// suffix.
		m_entities.name = m_entitiesPrefab.name;
		m_entities.transform.parent = transform;
		m_entities.Init();
		InitStore();
		m_liveEvents.Init();
		m_inventory.Init();

		m_offers.Init();
		m_camera = Instantiate<GameCamera>( m_cameraPrefab );
		m_camera.name = m_cameraPrefab.name;
		m_camera.Init();

		InitGameServices();

		m_scoreboard.Init();

		m_level = Instantiate<Level>(m_levelPrefab);
		m_level.name = m_levelPrefab.name;
		m_level.Init();

		m_dailyChallenge.Init();

		InitSound();

		m_ui = Instantiate<UI>(m_uiPrefab);
		m_ui.Init();

		LocalizationManager.LocalizeAll(); // needs to be done post GUI init
		AnalyticsEvents.Init();

		InitAds();

		// The title screen is shown only after the UI has been created above.
		UI.ToTitle();
		Level.PostInit();

		m_liveEvents.PostInit();

		if (m_newVersion)
		{
			OnVersionUpdatePostInit();
		}

		CloudInit();
		m_backend.Init();

		// Delayed through LeanTween; the music manager already exists from InitSound.
		LeanTween.delayedCall(1.0f, StartMusic);

		// Gives GetTimeSincePause a baseline from launch; m_isInited follows so that method
		// returns zero during Init.
		m_timePaused = Offers.GetNow();
		m_isInited = true;
	}
	private void			OnVersionUpdatePreInit()
	{
		Inventory.OnVersionUpdatePreInit();
	}
	public void				OnVersionUpdatePostInit()
	{
		// Each new version resets the rate-us status to not-yet and sets a new reminder, then lets
		// inventory and offers react.
		Save.SetIntValue(GameSave.KeyInt.RATE_US_STATUS, (int)RateUsStatus.NOT_YET);
		NativeUtils.SetRateUsReminder();

		Inventory.OnVersionUpdatePostInit();

		m_offers.OnVersionUpdate();
	}

	private void			CloudInit()
	{
		GoogleSaveManager.Init();
	}

	private void			InitStore()
	{
		// The store backend is fixed to the Google Play implementation.
		m_storeManager = new StoreManagerGooglePlay();
		m_storeManager.Init(m_storeSettings);
	}

	private void			InitSound()
	{
		MasterAudio ma = Instantiate<MasterAudio>( m_soundPrefab );
		ma.name = m_soundPrefab.name;
		Sound.SetSFXEnabled(Sound.IsSFXEnabled()); // force a switch so that other factors are taken into account (i.e. mute all on start)
		m_musicManager = Instantiate<MusicManager>(m_musicManagerPrefab);
	}

	private void			StartMusic()
	{
		MusicManager.PlayMusic("songAmbient");
	}

	private void			InitAds()
	{
		m_adManager.RegisterAdProvider(new AdProviderMoPub());

		m_adManager.Init();
	}

	private void			InitGameServices()
	{
		// A DebugOptions object in the scene with m_forceProtoNet set replaces the native service
		// with a ProtoNet instance; otherwise GameServicesGPGS is used.
		DebugOptions debugOptions = FindObjectOfType<DebugOptions>();
		if (debugOptions != null && debugOptions.m_forceProtoNet)
		{
			ProtoNet protoNet = new ProtoNet();
			protoNet.Init(m_protonetSettings);
			m_gameServicesNative = protoNet;
		}
		else
		{
			m_gameServicesNative = new GameServicesGPGS();
			m_gameServicesNative.Init();
		}
		m_gameServicesPlayfab = new GameServicesPlayfab();
		m_gameServicesPlayfab.Init();

		// Both services report to the same handler, so OnLoginChanged may run for either.
		m_gameServicesPlayfab.OnLoginChanged += OnLoginChanged;
		m_gameServicesNative.OnLoginChanged += OnLoginChanged;

		m_gameServices = m_gameServicesNative;
	}

	private void			Update()
	{
		if ( m_liveEvents.NotNull() )
		{
			m_liveEvents.UpdateEvents(false);
		}

		// Any touch or held left button this frame refreshes m_lastTouchTime.
		if ( Input.touchCount > 0 || Input.GetMouseButton(0) )
			m_lastTouchTime = Time.timeSinceLevelLoad;

		// The time scale receives the pause flag kept by SetGamePaused.
		m_slowMo.UpdateTimeScale(m_gamePaused);

		// Only the state machine is skipped in menus; the remaining subsystems tick every frame.
		if (!UI.InMenus)
		{
			m_gameState.UpdateFSM();
		}

		m_offers.UpdateOffers();
		m_storeManager.UpdateStore();
		// Services and ads are told each frame whether a run is in progress.
		m_gameServicesPlayfab.UpdateService(Game.State.IsPlaying);
		m_gameServicesNative.UpdateService(Game.State.IsPlaying);
		m_adManager.UpdateAds(Game.State.IsPlaying);
		m_backend.UpdateBackend();
		m_dailyChallenge.UpdateManager();
		m_inventory.UpdateInventory();
		m_news.Update();

		UpdateSound();
	}

	private void			UpdateSound()
	{
		// Reapplied each frame, so music mutes while the ad manager asks for suppression and
		// unmutes after.
		m_musicManager.Mute = AdManager.ShouldSuppressAudio();
	}

	internal void SetPlayer(Character player)
	{
		m_player = player;
	}

	internal string		GetSelectedCharacter()
	{
		string tpl = Save.GetStringValue(GameSave.KeyString.SELECTED_CHAR);
		// A saved id that is not unlocked falls back to "monkey"; the next check also covers null
		// or empty.
		if (!Inventory.IsCharacterUnlocked(tpl, true))
		{
			tpl = "monkey";
		}

		// edge case
		if (string.IsNullOrEmpty(tpl))
		{
			tpl = "monkey";
		}
		return tpl;
	}

	public void			SetSelectedCharacter(string charId)
	{
		Save.SetStringValue(GameSave.KeyString.SELECTED_CHAR, charId);
	}

	public void			ResetGamePositions()
	{
		// this will shift everything such that the player sits at the bottom of the level.
		if (Player != null)
		{
			// The shift is minus the camera's y, minus 10 more; e.g. camera at y=250 gives
			// shiftAmount -260 for both camera and background panels.
			float shiftAmount = -Camera.Position.y;
			shiftAmount -= 10;

			Camera.ShiftPosition(shiftAmount);
			Level.ShiftBackgroundPanels(shiftAmount);
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
	}

	public void OnApplicationFocus(bool focus)
	{
		// Focus changes during shutdown are ignored.
		if (m_quitting)
			return;


		if (focus)
			OnReturningToApp();
		else
			OnLeavingApp();
	}

	/// <summary>
	/// Records the pause time, notifies offers and live events, and saves without forcing a write.
	/// </summary>
	private void OnLeavingApp()
	{
		m_timePaused = Offers.GetNow();				// time now will not be updated if the game is minimised until the game regains focus, or is quit.
		Offers.OnLeavingApp();
		LiveEvents.OnLeavingApp();
		SaveData();
	}
	private void OnReturningToApp()
	{
		// Regaining focus counts as a new contiguous session; the pause only takes effect in the
		// modes and state SetGamePaused checks.
		Stats.SetStat("sessionsContiguous", 0, true);
		Backend.OnReturnToApp();
		SetGamePaused(true);				// give the player a chance to get back into the game 
		State.CurrentState.OnReturnToApp();
	}

	/// <summary>
	/// Saves and marks quitting before the app exits 0.1 seconds later through LeanTween.
	/// </summary>
	public void		Quit()
	{
		Debug.Log("OnApplicationQuit");
		Offers.UpdateNotifications();
		SaveData();
		m_quitting = true;
		float timeDelay = 0.100f;                 // need to allow a few frames on android apparently.
		LeanTween.delayedCall(timeDelay, Application.Quit);
	}

	public void		OnApplicationQuit()
	{
		// Cancels tweens and tears down inventory, offers, store and replays; SaveData is not
		// called here.
		m_quitting = true;
		LeanTween.cancelAll(false);
		m_inventory.Destroy();
		m_offers.Destroy();
		m_storeManager.Destroy();
		Replays.Destroy();

	}

	/// <summary>
	/// Writes inventory, the stats string, first-time events and friend challenges into the save
	/// object; only forceWrite triggers ForceWrite.
	/// </summary>
	public void SaveData(bool forceWrite = false)
	{
		m_inventory.Save();
		m_save.SetStringValue(GameSave.KeyString.STATS, m_stats.GetSaveString());
		m_save.SaveFirstTimeEvents();
		m_backend.SaveFriendChallenges();

		if (forceWrite)
		{
			m_save.ForceWrite();
		}
	}

	public static void OpenFeedbackPage()
	{
	}

	/// <summary>
	/// Called once from Init, before the version check: enables music, sound effects and head start
	/// and sets a rate-us reminder.
	/// </summary>
	public void OnFirstPlay()
	{
		NativeUtils.SetRateUsReminder();
		Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC, 1);
		Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_SFX, 1);
		Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_HEAD_START, 1);
	}

	internal float		GetVolumeFalloff(float worldYPos)
	{
		// The input is the vertical distance from the camera, never negative; e.g. y=30 with the
		// camera at y=10 maps an input of 20.
		return m_soundFalloffMapping.GetOutput(ExtensionsFloat.Abs(worldYPos - Camera.Position.y));
	}

	DateTime m_timePaused;
	public TimeSpan GetTimeSincePause()
	{
		if (m_isInited)
		{
			// Measured on the offers clock from launch or from the last OnLeavingApp.
			return Offers.GetNow() - m_timePaused;
		}
		return new TimeSpan(0);
	}

	bool m_gamePaused = false;
	internal void SetGamePaused(bool paused)
	{
		// Outside normal or daily-challenge mode, or when not playing, the call changes nothing,
		// including m_gamePaused.
		if (Game.State.NormalMode || Game.State.DailyChallengeMode)
		{
			if (Game.State.IsPlaying)
			{
				UI.SetPaused(paused);

				if (paused)
				{
					// Pausing stops all MasterAudio sounds and quiets the music; unpausing
					// restores both.
					MasterAudio.PauseEverything();
					m_musicManager.Quiet = true;
				}
				else
				{
					MasterAudio.UnpauseEverything();
					m_musicManager.Quiet = false;
				}

				m_gamePaused = paused;
			}
		}
	}

	internal bool		HasRandomCharacterSelected()
	{
		// Compares the resolved selection, so a locked "magicOrb" yields false after the fallback.
		return GetSelectedCharacter() == "magicOrb";
	}

	[NonSerialized]
	bool m_hasSubmittedTotalCharacters = false;
	private void OnLoginChanged(GameServices service)
	{
		int numPurchased = Inventory.GetNumUnlockedNonPremium();

		// Submits the unlocked non-premium character count to the total-characters leaderboard
		// once per run, on the first logged-in report from either service.
		if (service.IsLoggedIn() && !m_hasSubmittedTotalCharacters)
		{
			m_hasSubmittedTotalCharacters = true;
			service.SubmitScore(numPurchased, GameServicesDefines.Leaderboards.TOTAL_CHARACTERS);
		}
	}

	internal bool AndroidAllowSharing()
	{
		return true;
	}

	public static bool IsOnline()
	{
		// Reports only whether some network is reachable, not whether any server answers.
		return (Application.internetReachability != NetworkReachability.NotReachable);
	}




}
