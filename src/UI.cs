/*
 * Central MonoBehaviour that holds references to every UI screen, canvas and render helper, and
 * hands them out through read-only properties. Init has to run once before the rest is used. It
 * binds the canvases to the game camera, instantiates the prize and results renders, allocates the
 * screenshot render texture and fades in from a fully opaque fader. Each frame, Update drives the
 * waiting-for-server overlay, the dialogs, title visibility by camera height and the Escape quit
 * prompt, and LateUpdate recomputes whether any blocking UI is active. Screen transitions go
 * through SwitchScreen, which stores a from/to pair and a callback that ScreenChangeover later
 * runs and clears.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class UI : MonoBehaviour 
{
	/// <summary>
	/// Width and height in pixels of the square render texture that Init creates.
	/// </summary>
	public const int SCREENSHOT_RESOLUTION = 512;

	[SerializeField] private Texture2D m_defaultPlayerPic;
	[SerializeField] private Canvas m_backgroundCanvas;
	[SerializeField] private Canvas m_screenSpaceCanvas;
	[SerializeField] private Canvas m_screenSpaceTopCanvas;
	[SerializeField] private UITitle m_title;
	[SerializeField] private UIInGame m_inGame;
	[SerializeField] private UIChallenge m_challengeTitle;
	[SerializeField] private UIInGameChallenge m_inGameChallenge;
	[SerializeField] private UIChallengeResults m_challengeResults;
	[SerializeField] private UIPause m_pause;
	[SerializeField] private UIResults m_results;
	[SerializeField] private UIPachinko m_pachinko;
	[SerializeField] private UIOptions m_options;
	[SerializeField] private UIReminders m_reminders;
	[SerializeField] private UICredits m_credits;
	[SerializeField] private UILanguageSelect m_languageSelect;
	[SerializeField] private RawImage m_levelBlur;
	/// <summary>
	/// ShowParticles toggles these objects together; a null array is skipped.
	/// </summary>
	[SerializeField] private GameObject[] m_particlesToHide;
	[SerializeField] private UIPurchases m_purchases;
	[SerializeField] private UIRedeem m_redeemScreen;
	[SerializeField] private UIDialog m_dialog;
	[SerializeField] private UIScoreboard m_scoreboard;
	[SerializeField] private UIPhotoDialog m_photoDialog;
	[SerializeField] private RectTransform m_fader;

	[SerializeField] private CoinTallyProps m_coinTallyTiming;
	[SerializeField] private CoinTallyProps m_coinSpendTiming;
	[SerializeField] private CoinTallyProps m_coinPurchaseTiming;
	[SerializeField] private UIScroller m_characterSelect;
	[SerializeField] private PrizeRender m_prizeRenderPrefab;
	private PrizeRender m_prizeRender;

	/// <summary>
	/// LateUpdate polls these objects' activeInHierarchy to set m_isBlocking; their order only
	/// decides when that loop stops early.
	/// </summary>
	[SerializeField] private List<GameObject> m_gameBlockingUI;
	[SerializeField] private GameObject m_waitingForServer;
	[SerializeField] private Text m_waitingForServerText;
	[SerializeField] private Sprite m_defaultEventIcon;
	[SerializeField] private ResultsRender m_resultsRenderPrefab;
	private ResultsRender m_resultsRender;
    [SerializeField]
    private UINameEntry m_nameEntry;

    [SerializeField] private AnimationCurvePrefab m_bounceUp;
	[SerializeField] private AnimationCurvePrefab m_bounceDown;

	private bool m_isBlocking = false;

	public Texture2D DefaultPlayerPic { get { return m_defaultPlayerPic; } }
	public UITitle Title { get { return m_title; } }
	public UIInGame InGame { get { return m_inGame;}}
	public UIChallenge ChallengeTitle {get { return m_challengeTitle;}}
	public UIInGameChallenge InGameChallenge {get {return m_inGameChallenge;}}
	public UIChallengeResults ChallengeResults { get {return m_challengeResults;}}
	public UIOptions Options { get { return m_options; } }
	public UIReminders Reminders { get { return m_reminders; } }
	public UICredits Credits { get { return m_credits; } }
	public UILanguageSelect LanguageSelect { get { return m_languageSelect; } }
	public RawImage LevelBlur { get { return m_levelBlur; } }
	public UIPurchases Purchases { get { return m_purchases; } }
	public UIRedeem RedeemScreen { get { return m_redeemScreen;} }
	public UIScoreboard Scoreboard { get { return m_scoreboard;}}
	public UIDialog Dialog { get { return m_dialog; } }
	public UIPhotoDialog PhotoDialog { get { return m_photoDialog; } }
	public RectTransform Fader { get { return m_fader; } }
	public CoinTallyProps CoinPurchaseTiming { get { return m_coinPurchaseTiming; } }
	public Sprite DefaultEventIcon { get { return m_defaultEventIcon; } }
	public PrizeRender PrizeRender {get {return m_prizeRender;}}
	public ResultsRender ResultsRender { get { return m_resultsRender;}}
	public UIScroller CharacterSelect {get {return m_characterSelect;}}
	public CoinTallyProps CoinSpendProps { get{ return m_coinSpendTiming; } }
	public UIPachinko Pachinko { get{ return m_pachinko; }}
	public CoinTallyProps CoinTallyProps { get{ return m_coinTallyTiming; } }
	/// <summary>
	/// Returns the same RectTransform as Fader, so the flash effects and the screen fades share one
	/// overlay and one tween target.
	/// </summary>
	public RectTransform WhiteFlash { get{ return m_fader; } }
	public AnimationCurvePrefab BounceUp{get{ return m_bounceUp; }}
	public AnimationCurvePrefab BounceDown{get{ return m_bounceDown; }}

	public RenderTexture ScreenieRenderTex { get { return m_screenieTex; } }
	[System.NonSerialized]
	private RenderTexture m_screenieTex;
	/// <summary>
	/// True while any game-blocking UI was active at the last LateUpdate, or while the current game
	/// state has not settled; IsDialogBlocking drops the state check.
	/// </summary>
	public bool IsBlockingPlayerInput
	{
		get { return m_isBlocking || !Game.State.CurrentState.Settled ; }
	}
	public bool IsDialogBlocking { get { return m_isBlocking; } }

	/// <summary>
	/// UIButton adds back buttons here on enable and removes them on disable, so the last element
	/// is the most recently enabled back button, and only that one answers Escape.
	/// </summary>
	private List<UIButton> m_backButtonStack = new List<UIButton>();
	public List<UIButton> BackButtonStack { get { return m_backButtonStack; } set { m_backButtonStack = value; } }

	/// <summary>
	/// Backs InMenus. ShowPurchases sets it true, and HideTitleScreensIfPlaying reads it to stop
	/// title toggling in normal mode.
	/// </summary>
	private bool m_inOptions;
	public void Init()
	{
		m_dialog.Init();

		m_backgroundCanvas.worldCamera = Game.Camera.Camera;
		m_title.Show();
		m_title.OnHeadingToTitle();
		// The title tutorial is shown only until the mainTutorial event has been registered.
		if(Game.Save.FirstTimeEvents.IsTutorialEventRegistered("mainTutorial"))
		{
			m_title.ShowTutorial(false);
		}
		else
		{
			m_title.ShowTutorial(true);
		}
		m_scoreboard.Init(Game.Scoreboard);

		m_inGame.Init();
		m_challengeTitle.Init();

		m_isBlocking = false;
        
        // The name entry is toggled only when the services object is a ProtoNet; with any other
        // type it keeps the active state it has in the scene.
        ProtoNet protoNet = Game.GameServices as ProtoNet;
        if (protoNet != null)
        {
            m_nameEntry.gameObject.SetActive(!protoNet.IsLoggedIn());

        }

		// Both renders are created once here and start hidden; the PrizeRender and ResultsRender
		// properties return null until Init has run.
		m_prizeRender = GameObject.Instantiate<PrizeRender>(m_prizeRenderPrefab);
		m_prizeRender.Hide();

		m_resultsRender = GameObject.Instantiate<ResultsRender>(m_resultsRenderPrefab);
		m_resultsRender.Hide();

		m_screenSpaceCanvas.worldCamera = Game.Camera.Camera;
		m_screenSpaceTopCanvas.worldCamera = Game.Camera.Camera;

		// 512x512 ARGB32 with a 16-bit depth buffer.
		m_screenieTex = new RenderTexture(SCREENSHOT_RESOLUTION, SCREENSHOT_RESOLUTION, 16, RenderTextureFormat.ARGB32);

		// The fader starts fully opaque, then after 0.1 s fades to 0 over 1 s; HideFader then
		// deactivates it and unloads unused assets.
		ShowFader();
		m_fader.GetComponent<CanvasGroup>().alpha = 1;
		LeanTween.alpha(m_fader, 0, 1).setDelay(0.1f).setEase(LeanTweenType.easeInOutQuart).setOnComplete(HideFader).setRecursive(false);


		Title.DisableButtons(false);
		m_levelBlur.texture = Game.Inventory.CurrentTheme.GetLoadedResources().m_backgroundBlur;

		// The overlay starts hidden, and from then on Update owns its state.
		m_waitingForServer.SetActive(false);
	}

	void Update()
	{
		// A store wait takes precedence over the backend blocker, so only one message is shown.
		if(Game.StoreManager.IsWaitingForStore)
		{
			m_waitingForServer.SetActive(true);
			m_waitingForServerText.text = StringTable.Localise("GAME/CONNECTING_TO_STORE");
		}
		else if(Game.Backend.ShouldShowUIBlocker())
		{
			m_waitingForServer.SetActive(true);
			m_waitingForServerText.text = StringTable.Localise("GAME/PLEASE_WAIT");
			
		}
		else
		{
			m_waitingForServer.SetActive(false);
		}

		m_dialog.UpdateDialogs();

		HideTitleScreensIfPlaying();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Game.State.NormalMode || Game.State.PrizeWheelMode)
            {
                // The quit prompt opens only when the state has settled, the title is showing, the
                // game is ready, and no dialog, purchase, redeem or game services screen is up.
                if (Game.State.CurrentState.SettleConditionMet() && m_title.IsShowing() && Game.State.IsReady && !Dialog.IsShowingDialog() && !m_purchases.IsShowing() && !m_redeemScreen.IsShowing() && !m_title.GameServicesScreen.IsShowing())
                {
                    Dialog.ShowDialogYesNo("GAME/QUIT", "GAME/QUIT_CONFIRM", OnClickedQuit, UIDialog.LocaliseFlags.ALL, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyCurious));
                }

            }
        }
	}

	/// <summary>
	/// Titles are hidden once the camera rises above this height and shown again only below 25. The
	/// 5-unit band keeps the screen from flickering; for example, at y=27 a hidden title stays
	/// hidden.
	/// </summary>
	private float m_titleHideThreshold = 30;

	/// <summary>
	/// In normal mode, hiding the title also deactivates the level base and hides the prize rack,
	/// but showing it again only calls Title.Show. In daily challenge mode the base is reactivated
	/// together with the challenge title.
	/// </summary>
	private void HideTitleScreensIfPlaying()
	{
		if(Game.State.NormalMode && !InMenus)
		{
			if(Game.Camera.transform.position.y > m_titleHideThreshold)
			{
				if(m_title.gameObject.activeSelf)
				{
					Title.Hide();
					Game.Level.SetBaseActive(false);
					Game.Level.PrizeRack.Hide();
				}
			}
			else if(Game.Camera.transform.position.y < m_titleHideThreshold - 5 && !m_title.gameObject.activeSelf)
			{
				Title.Show();
			}
		}
		else if(Game.State.DailyChallengeMode)
		{
			if(Game.Camera.transform.position.y > m_titleHideThreshold)
			{
				if(m_challengeTitle.gameObject.activeSelf)
				{
					m_challengeTitle.Hide();
					Game.Level.SetBaseActive(false);
				}
			}
			else if(Game.Camera.transform.position.y < m_titleHideThreshold - 5 && !m_challengeTitle.gameObject.activeSelf)
			{
				m_challengeTitle.Show();
				Game.Level.SetBaseActive(true);
			}
		}
		
	}

	void OnClickedQuit (UIDialog.ButtonPressed button)
	{
		// Only BUTTON_0 quits; any other button does nothing here.
		if(button == UIDialog.ButtonPressed.BUTTON_0)
		{
            Debug.Log("Back Button Quit");
            Game.Instance.Quit();
		}
	} 

	public void ShowParticles(bool visible = true)
	{
		if(m_particlesToHide != null)
		{
			for(int i = 0; i < m_particlesToHide.Length; ++i)
			{
				m_particlesToHide[i].SetActive(visible);
			}
		}
	}

    /// <summary>
    /// Runs after every Update, so IsBlockingPlayerInput gives the blocking state from the end of
    /// the previous frame to code in the next frame's Update.
    /// </summary>
    void LateUpdate()
    {
	m_isBlocking = false;

	for(int i = 0; i < m_gameBlockingUI.Count; ++i)
	{
		if(m_gameBlockingUI[i].activeInHierarchy)
		{
			m_isBlocking = true;
			break;
		}
	}
    }

	/// <summary>
	/// The game state changes first, then the title screen is told. The character arrows fade out
	/// only if they are currently active.
	/// </summary>
	public void ToTitle()
	{
		Game.State.ToTitle();

		m_title.OnHeadingToTitle();

		if(Title.CharacterSelectArrows.gameObject.activeSelf)
			Title.CharacterSelectArrows.FadeOut();

	}

	public void ResultsRetry()
	{
		m_results.TransitionOut();

		// When the title is active, the camera offset is applied after 0.4 s, letting the results
		// transition play first.
		if(Game.UI.Title.isActiveAndEnabled)
		{
			LeanTween.delayedCall(0.4f, SetCameraForTitle);
		}

		ToTitle();
		Title.DisableButtons(false);

		Game.Level.OnReturnToBase();
	}

	void SetCameraForTitle()
	{
		Game.Camera.SetupPassageOffset(GameCamera.OffsetType.RIGHT, false);
	}
	public void ResultsRevive()
	{
		m_results.TransitionOut();
	}

	public void ShowResults()
	{
		m_inGame.Hide();
		m_results.Show();
	}

	public void ShowPachinkoResults()
	{
		m_pachinko.ShowResults();
	}

	public void ShowInGame()
	{
		m_inGame.InitSession();
		m_inGame.Show();
	}



	public void EnableTitleButtons()
	{
		if(m_title.IsShowing())
		{
			m_title.EnableButtons();
		}
	}

	public void DisableTitleButtons()
	{
		if(m_title.IsShowing())
		{
			m_title.DisableButtons(true);
		}
	}

	public bool InMenus { get { return m_inOptions; } set { m_inOptions = value; } }

	/// <summary>
	/// Acts only while a player exists and is attached. It detaches the player, disables the title
	/// buttons, enters CHAR_SELECT and shows the arrows, which flash on a 2 s cycle that includes
	/// an off step.
	/// </summary>
	public void ToCharacterSelect()
	{
		if(Game.Player.NotNull() && Game.Player.IsAttached)
		{
            Game.Player.ForceDetach(false);
            
            m_title.DisableButtons(true);

            
            Game.State.SwitchState("CHAR_SELECT");
            m_characterSelect.Show();

            Title.CharacterSelectArrows.Show();
		    Title.CharacterSelectArrows.StartFlashing(2.0f, true);
		    Title.NameGroup.SetActive(false);
		}
	}

	public void CharactersBack()
	{

	}

	public enum ShareLocation
	{
		PACHINKO,
		CHAR_SELECT,
		RESULTS,
		RESULTS_REPLAY
	}

	private ShareLocation m_location = ShareLocation.CHAR_SELECT;

	/// <summary>
	/// Hides the in-game HUD and the scoreboard around the switch into the PACHINKO state.
	/// </summary>
	public void ToPachinkoChangeover()
	{
		m_inGame.Hide();
		Game.State.SwitchState("PACHINKO");
		m_scoreboard.Hide();
	}

	public void PachinkoBack()
	{
		// PachinkoBackChangeover runs mid-fade, after the pachinko screen hides and before the
		// title shows.
		SwitchScreen(m_pachinko, m_title, PachinkoBackChangeover);
	}

	void PachinkoBackChangeover()
	{
		ToTitle();
		Game.MusicManager.PlayMusic("songAmbient");
	}

	public void ShowPlayer()
	{
		Game.Player.Show();
	}
	public void HidePlayer()
	{
		Game.Player.Hide();
	}

	void ShowFader()
	{
		m_fader.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Runs when each fader tween completes, so every fade or flash ends with an unused-asset
	/// unload.
	/// </summary>
	void HideFader()
	{
		m_fader.gameObject.SetActive(false);
		Resources.UnloadUnusedAssets();
	}

	public void OnClickCoinBuy()
	{
		ShowPurchases(true);
	}

	/// <summary>
	/// Needs a ready store and network reachability. Otherwise it stays silent unless
	/// promptIfNotReady is set, which OnClickCoinBuy does. Purchases opens with no from screen and
	/// sets InMenus.
	/// </summary>
	public void ShowPurchases(bool promptIfNotReady = false)
	{
		if(Game.StoreManager.IsReady() && Application.internetReachability!= NetworkReachability.NotReachable)
		{
			SwitchScreen(null, m_purchases);
			InMenus = true;
		}
		else
		{
			if(promptIfNotReady)
			{
				NativeUtils.ShowMessage(StringTable.GetString("GAME/BUY_FAIL_TITLE"), StringTable.GetString("GAME/BUY_FAIL_MSG"));
			}
		}
	}

	public void PlayWhooshSound()
	{
		Sound.Play("menuWhoosh");
	}

	public void PlayWhooshOutSound()
	{
		Sound.Play("menuWhooshOut");
	}

	public void PlayBounceSound()
	{
		Sound.Play("menuBounce");
	}

	/// <summary>
	/// Photo flash and revive flash both tween the fader from 1 to 0, over 0.1 s and 0.4 s
	/// respectively.
	/// </summary>
	public void DoPhotoFlash()
	{
		ShowFader();
		LeanTween.alpha(m_fader, 0, 0.1f).setFrom(1).setOnComplete(HideFader).setRecursive(false);
	}

	public void DoReviveFlash()
	{
		ShowFader();
		LeanTween.alpha(m_fader, 0, 0.4f).setFrom(1).setOnComplete(HideFader).setRecursive(false);
	}

	/// <summary>
	/// Only one transition can be pending; a second SwitchScreen before the changeover overwrites
	/// these and drops the first callback.
	/// </summary>
	private UIScreen m_fromScreen;
	private UIScreen m_toScreen;

	private float m_screenTransitionDelay = 0.2f;
	const string SOUND_UI_FADER = "uiMenuFader";
	private System.Action m_screenChangeOverFunction;

	/// <summary>
	/// In quick mode the changeover and the unload happen at once. Otherwise the fader tweens from
	/// 0 toward 1.3 over 0.2 s and ping-pongs back once, and the changeover is scheduled at 0.2 s,
	/// at the peak, while the screen is covered.
	/// </summary>
	public void SwitchScreen(UIScreen fromScreen, UIScreen toScreen, System.Action changeoverFunction = null, bool quick = false)
	{
		m_fromScreen = fromScreen;
		m_toScreen = toScreen;
		m_screenChangeOverFunction = changeoverFunction;
		
		if(quick)
		{
			ScreenChangeover();
			Resources.UnloadUnusedAssets();
		}
		else
		{
			ShowFader();

			LeanTween.alpha(m_fader, 1.3f, m_screenTransitionDelay).setFrom(0).setLoopPingPong(1).setEase(LeanTweenType.easeInQuad).setOnComplete(HideFader).setRecursive(false);

			LeanTween.delayedCall(m_screenTransitionDelay, ScreenChangeover);
			Sound.Play(SOUND_UI_FADER);
		}
	}

	/// <summary>
	/// Order: hide the from screen, run the callback, show the to screen; each step is skipped if
	/// null. All three are then cleared so a later changeover cannot repeat them.
	/// </summary>
	void ScreenChangeover()
	{
		if(m_fromScreen != null)
		{
			m_fromScreen.Hide();
		}

		if(m_screenChangeOverFunction != null)
		{
			m_screenChangeOverFunction();
		}

		if(m_toScreen != null)
		{
			m_toScreen.Show();
		}

		m_fromScreen = null;
		m_toScreen = null;
		m_screenChangeOverFunction = null;
	}



	/// <summary>
	/// These go through Game.Instance.SetGamePaused; SetPaused is what shows or hides the pause
	/// screen itself.
	/// </summary>
	public void ShowPauseScreen()
	{
		Game.Instance.SetGamePaused(true);
	}

	public void HidePauseScreen()
	{
		Game.Instance.SetGamePaused(false);
	}

	public void SetPaused(bool paused)
	{
		if(paused)
		{
			m_pause.Show();
		}
		else
		{
			m_pause.Hide();
		}
	}

    public void OnApplicationQuit()
    {
        m_screenieTex = null;
    }
    /// <summary>
    /// Places the challenge results at world y = height, with x and z at 0.
    /// </summary>
    internal void ShowChallengeResults(float height)
    {
        m_challengeResults.Show();
        m_challengeResults.transform.position = new Vector3(0, height, 0);
    }
}
