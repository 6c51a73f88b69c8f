/*
 * Manages the play area. Init creates a container transform for level entities, initialises both
 * spawners and both backgrounds, and selects the normal pair. The session entry points then pick
 * which spawner and background are current for normal, daily challenge, pachinko or prize wheel
 * play. Spawning is driven from outside through UpdateLevel. LateUpdate advances the background
 * and reconciles persistent sounds, which must be reported again every frame to stay audible.
 * Entity-wide operations scan the container's children in reverse, so a child leaving the
 * container mid-loop does not shift the indices still to be visited. Init must run before any
 * session, fill or update call, because m_entities, m_spawner and m_background are first assigned
 * there.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using I2.Loc;
using UnityEngine;

public class Level : MonoBehaviour
{
	/// <summary>
	/// Init calls Init(this) on both spawners. m_spawner then refers to one of them, depending on
	/// the session type.
	/// </summary>
	[SerializeField] LevelSpawnerNormal m_spawnerPrefab;
	[SerializeField] LevelSpawnerChallenge m_spawnerChallengePrefab;
	/// <summary>
	/// Stays null until Init. CommenceLevelFill, PauseLevelFill, UpdateLevel and
	/// ClearLevelAboveStart all dereference it.
	/// </summary>
	LevelSpawnerBase m_spawner;

	[SerializeField] LevelBackground m_backgroundNormal;
	[SerializeField] LevelBackground m_backgroundPachinko;

	[SerializeField] Transform m_camTargetPachinkoStart;
	[SerializeField] Transform m_camTargetPachinkoWin;
	[SerializeField] Transform m_camTargetPachinkoLose;
	[SerializeField] Transform m_camTargetPachinkoWait;

	/// <summary>
	/// Only IncrementLevelProgress changes this value, and it writes each new value to the save.
	/// </summary>
	[NonSerialized] int m_levelProgress;

	[SerializeField] SpriteRenderer m_initialFader;

	[SerializeField] LevelHeadStartEffect m_headStartLevelEffect;

	[SerializeField] ChallengeColors m_challengeColors;

    [SerializeField] FriendKongRender m_friendKongRender;

	#region Particles

	[SerializeField] MeshRenderer m_topSolidMesh;
	[SerializeField] MeshRenderer m_bottomSolidMesh;
	[SerializeField] MeshRenderer m_topGradientMesh;
	[SerializeField] MeshRenderer m_middleGradientMesh;
	[SerializeField] MeshRenderer m_bottomGradientMesh;

	[SerializeField] ParticleSystem m_sideBeams;
	[SerializeField] ParticleSystem m_sideStars;
	
	[SerializeField] ParticleSystem m_baseBeams;
	
	/// <summary>
	/// Index into ChallengeColors.ColorSchemes. SetDefaultChallengeColors sets it to 0, and
	/// InitChallengeColors sets it to a value from 1 to Length-1.
	/// </summary>
	int m_currentScheme;
	bool m_showPassage;

	/// <summary>
	/// Serves as the top gradient's Y scale, and half of it offsets the gradient's position.
	/// </summary>
	float m_gradientTopHeight = 30f;

	#endregion
	
	public int CurrentScheme
	{
		get { return m_currentScheme; }
	}
	public LevelHeadStartEffect HeadStartLevelEffect { get { return m_headStartLevelEffect; } }

	public LevelBackground BackgroundNormal
	{
		get { return m_backgroundNormal; }
	}
	public Transform CamTargetPachinkoWin
	{
		get { return m_camTargetPachinkoWin; }
	}
	public Transform CamTargetPachinkoLose
	{
		get { return m_camTargetPachinkoLose; }
	}
	public Transform CamTargetPachinkoWait
	{
		get { return m_camTargetPachinkoWait; }
	}
	public ChallengeColors ChallengeColors
	{
		get { return m_challengeColors; }
	}
    public FriendKongRender FriendKongRender => m_friendKongRender;

    /// <summary>
    /// Reset to false by every session init through InitSessionCommon.
    /// </summary>
    bool m_bossInPlay;
	public bool IsBossInPlay { get { return m_bossInPlay; } }
	public bool IsPassageVisible { get { return m_showPassage; } }

	public LevelSpawnerChallenge GetSpawnerChallenge()
	{
		return m_spawnerChallengePrefab;
	}
	public LevelSpawnerNormal GetSpawnerNormal()
	{
		return m_spawnerPrefab;
	}

	public void CommenceLevelFill()
	{
		m_spawner.CommenceLevelFill();
	}

	public void CommenceLevelFillPostHeadStart(float yPos)
	{
		m_spawner.CommenceLevelFillPostHeadStart(yPos);
	}

	public void PauseLevelFill()
	{
		m_spawner.PauseLevelFill();
	}

	#region LevelProps

	public Transform CamTargetPachinkoStart
	{
		get { return m_camTargetPachinkoStart; }
	}

	[SerializeField] Transform m_camTargetCharSelect;
	public Transform CamTargetCharSelect {
		get { return m_camTargetCharSelect; }
	}

	LevelPrizeSpinner m_prizeSpinner;
	public LevelPrizeSpinner PrizeSpinner { 
		get { return m_prizeSpinner; }
	}
	public void OnPrizeSpinnerSpawn(LevelPrizeSpinner spinner)
	{
		m_prizeSpinner = spinner;
	}
	/// <summary>
	/// Clears only when the despawning spinner is the registered one, so a late despawn of an older
	/// spinner cannot drop a newer registration.
	/// </summary>
	public void OnPrizeSpinnerDespawn(LevelPrizeSpinner spinner)
	{
		if (spinner == m_prizeSpinner) {
			m_prizeSpinner = null;
		}
	}
	
	/// <summary>
	/// Despawns only entities strictly above the current spawner's ChunkSpawnHeight. Entities at or
	/// below that height stay.
	/// </summary>
	public void ClearLevelAboveStart()
	{
		//find everything in the entities folder and kill it
		for (int i = m_entities.childCount - 1; i >= 0; i--)
		{
            // Children without a LevelEntity component return null from GetComponent and fail the
            // check that follows.
            var ent = m_entities.GetChild(i).GetComponent<LevelEntity>();
            if (ent.NotNullOrDespawned())
            {
                if (ent.Transform.position.y > m_spawner.ChunkSpawnHeight)
                {
                    ent.Despawn();
                }
            }
		}

	}

	/// <summary>
	/// Unlike ClearLevelAboveStart, this ignores height and despawns every live LevelEntity under
	/// the container.
	/// </summary>
	public void ClearLevel()
	{
		//find everything in the entities folder and kill it
		for (int i = m_entities.childCount - 1; i >= 0; i--)
		{
            var ent = m_entities.GetChild(i).GetComponent<LevelEntity>();
            if (ent.NotNullOrDespawned())
            {
                ent.Despawn();
            }
		}
	}
    #endregion



    LevelBackground m_background;

	[SerializeField] CharacterPages m_carousel;

	[SerializeField] CharacterPrizeRack m_prizeRack;
	public CharacterPrizeRack PrizeRack
	{
		get { return m_prizeRack; }
	}

	public CharacterPages CharSelect {
		get { return m_carousel; }
	}
	//START
	GrabNode m_startNode;
	/// <summary>
	/// InitSessionCommon clears the start node. Until a spawned node calls RegisterStartNode, this
	/// logs an error and returns the origin.
	/// </summary>
	public Vector2 GetStartPos()
	{
		if (m_startNode.NotNull())
		{
			return (Vector2)m_startNode.Transform.position;
		}
		Debug.LogError("Didnt find a start node");
		return Vector2.zero;
	}
	public GrabNode GetStartNode()
	{
		return m_startNode;
	}
	GrabNode m_challengeStartNode;
	public GrabNode GetChallengeStartNode()
	{
		return m_challengeStartNode;
	}



	bool m_prizeRackShown;

	/// <summary>
	/// Records whether the prize rack was active, so Show can restore it. If Show is called before
	/// any Hide, the rack stays inactive because the flag starts false.
	/// </summary>
	public void Hide()
	{
		m_entities.gameObject.SetActive(false);
		m_prizeRackShown = m_prizeRack.IsActive();
		m_prizeRack.gameObject.SetActive(false);
	}

	public void Show()
	{
		m_entities.gameObject.SetActive(true);
		m_prizeRack.gameObject.SetActive(m_prizeRackShown);
	}

	#region Persistent Sounds

	/// <summary>
	/// volume holds the value reported since the last LateUpdate. m_cue holds the play result while
	/// the sound is running.
	/// </summary>
	class SoundRecord
	{
		public float volume;
		public PlaySoundResult m_cue;
	}

	/// <summary>
	/// Keyed by sound name, so reports of the same sound from several sources share one record.
	/// </summary>
	Dictionary<string, SoundRecord> m_persistentSoundRecords = new Dictionary<string, SoundRecord>();

	#endregion

	public LevelSpawnerBase CurrentSpawner
	{
		get { return m_spawner; }
	}

	Transform m_transform;
	int m_pointsOfInterestMask;
	public Transform Transform
	{
		get { return m_transform; }
	}

	private void Awake()
	{
		m_transform = transform;
		// The mask is built once and limits GetPointsOfInterest to the Death, GrabNode, Player and
		// Collectible layers.
		m_pointsOfInterestMask = LayerMask.GetMask(new[] {"Death", "GrabNode", "Player", "Collectible"});
	}

	public void UpdateLevel()
	{
		m_spawner.UpdateSpawner();
	}

	/// <summary>
	/// Fixed size of 10, so GetPointsOfInterest reports at most 10 colliders per query.
	/// </summary>
	Collider2D[] m_pointsOfInterestCache = new Collider2D[10];

	Transform m_entities;
	public Transform LevelEntityContainer
	{
		get { return m_entities; }
	}

	/// <summary>
	/// Sound volumes reported during this frame's Update calls are applied here, then zeroed for
	/// the next frame.
	/// </summary>
	private void LateUpdate()
	{
		m_background.UpdateBackground();

		UpdatePersistentSounds();
	}

	/// <summary>
	/// Order matters: the container must exist before spawners are initialised with this level. The
	/// normal background is chosen and its session started before any session call. The fader
	/// starts opaque white, fades to zero alpha over one second after a 0.1 second delay, and is
	/// then deactivated.
	/// </summary>
	public void Init()
	{
		m_entities = new GameObject("levelEntities").transform;
		m_entities.SetParent(Transform);
		m_spawnerPrefab.Init(this);
		m_spawnerChallengePrefab.Init(this);
		m_spawner = m_spawnerPrefab;

		m_backgroundNormal.Init();
		m_backgroundPachinko.Init();
		m_background = m_backgroundNormal;
		m_background.InitSession();
		m_carousel.Init();
		m_initialFader.gameObject.SetActive(true);
		m_initialFader.color = Color.white;
		LeanTween.alpha(m_initialFader.gameObject, 0f, 1f).setDelay(0.1f).setEase(LeanTweenType.easeInOutQuart).setOnComplete(
			HideInitialFader);
	}

	void HideInitialFader()
	{
		m_initialFader.gameObject.SetActive(false);
	}

	public void PostInit()
	{
		m_carousel.PostInit();
	}

	#region SESSION
	public void IncrementLevelProgress()
	{
		++m_levelProgress;
		Game.Save.SetIntValue(GameSave.KeyInt.LEVEL_PROGRESS, m_levelProgress);
	}
	/// <summary>
	/// Clears the boss flag and both start nodes, so the new session's spawned nodes can register
	/// without tripping the duplicate-start log. The five challenge meshes are shown only in daily
	/// challenge mode.
	/// </summary>
	void InitSessionCommon()
	{
		m_bossInPlay = false;
		m_startNode = null;
		m_challengeStartNode = null;

		bool challenge = Game.State.DailyChallengeMode;
		
		m_bottomSolidMesh.gameObject.SetActive(challenge);
		m_bottomGradientMesh.gameObject.SetActive(challenge);
		m_topSolidMesh.gameObject.SetActive(challenge);
		m_topGradientMesh.gameObject.SetActive(challenge);
		m_middleGradientMesh.gameObject.SetActive(challenge);
	}

	/// <summary>
	/// Switches to the challenge spawner and hides the prize rack. It also swaps back from the
	/// pachinko background if that was active.
	/// </summary>
	public void InitSessionDaily()
	{
		InitSessionCommon();
		m_spawner = m_spawnerChallengePrefab;
		m_spawner.InitSession();


		m_prizeRack.Hide();

		if (m_background == m_backgroundPachinko)
		{
			m_background.gameObject.SetActive(false);
			m_background = m_backgroundNormal;
			m_background.gameObject.SetActive(true);
			m_background.InitSession();
		}
	}

	public void InitSession()
	{
		InitSessionCommon();
		m_spawner = m_spawnerPrefab;
		m_spawner.InitSession();

		if (m_background == m_backgroundPachinko)
		{
			m_background.gameObject.SetActive(false);
			m_background = m_backgroundNormal;
			m_background.gameObject.SetActive(true);
			m_background.InitSession();
		}
	}

	/// <summary>
	/// Leaves m_spawner unchanged but prepares the normal spawner for pachinko. It switches to the
	/// pachinko background only when the normal one is current.
	/// </summary>
	internal void InitSessionPachinko()
	{
		InitSessionCommon();
		m_spawnerPrefab.InitSessionPachinko();
		m_prizeRack.InitSession();
		m_prizeRack.EnableRenderMode(false, false);

		if (m_background == m_backgroundNormal)
		{
			m_background.gameObject.SetActive(false);
			m_background = m_backgroundPachinko;
			m_background.gameObject.SetActive(true);
			m_background.InitSession();
		}
        
    }

	internal void StartSessionPachinko()
	{
		m_prizeRack.StartSession();
	}

	/// <summary>
	/// Like InitSessionPachinko, this uses the normal spawner and leaves m_spawner alone, but it
	/// restores the normal background instead.
	/// </summary>
	internal void InitSessionPrizeWheel()
	{
		InitSessionCommon();
		m_spawnerPrefab.InitSessionPrizeWheel();
        
		if (m_background == m_backgroundPachinko)
		{
			m_background.gameObject.SetActive(false);
			m_background = m_backgroundNormal;
			m_background.gameObject.SetActive(true);
			m_background.InitSession();
		}
	}

	#endregion
	#region GRABNODES
	/// <summary>
	/// A second registration logs an error, but the later node still replaces the earlier one.
	/// </summary>
	public void RegisterStartNode(GrabNode node)
	{
		if (m_startNode.NotNull())
		{
			Debug.LogError("RegisterStartNode Multiple start Points");
		}
		m_startNode = node;
	}
	#endregion

	#region GRABNODES
	internal void RegisteChallengeStartNode(GrabNode node)
	{
		if (m_challengeStartNode.NotNull())
		{
			Debug.LogError("RegisteChallengeStartNode: Multiple challenge start Points");
		}
		m_challengeStartNode = node;
	}
	#endregion

	/// <summary>
	/// points is the shared cache array and is overwritten by the next query, so read only the
	/// first returned-count entries before calling again. Entries past that count may hold results
	/// from an earlier call.
	/// </summary>
	public int GetPointsOfInterest(Vector2 pos, float radius, out Collider2D[] points)
	{
		points = m_pointsOfInterestCache;

		return Physics2D.OverlapCircleNonAlloc(pos, radius, m_pointsOfInterestCache, m_pointsOfInterestMask);
	}

	/// <summary>
	/// Every active grab node except the start template is extended with false, and the node the
	/// player revives at is first made easy.
	/// </summary>
	internal void OnPlayerRevivedStart(GrabNode reviveNode)
	{
		List<EntityBase>.Enumerator iter;
		Game.Entities.GetActiveEntities("grabNode", out iter);

		while (iter.MoveNext())
		{
			var node = iter.Current as GrabNode;
			if (node.NotNullOrDespawned())
			{
				if (node.Template.Id != "tplStart")
				{
					if (node == reviveNode)
					{
						node.ChangeToEasy();
					}
					node.ExtendNode(false);
				}
			}
		}
	}

	/// <summary>
	/// Runs three passes. Entities below the camera's north bound get OnRevive. Decorations below
	/// that bound whose linked entity is gone are unlinked. All projectiles are despawned
	/// regardless of height.
	/// </summary>
	internal void OnPlayerRevivedAppear()
	{
		for (int i = m_entities.childCount - 1; i >= 0; i--)
		{
            var ent = m_entities.GetChild(i).GetComponent<LevelEntity>();
            if (ent.NotNullOrDespawned())
            {
                var pos = ent.Transform.position;

                if (pos.y < Game.Camera.BoundNorth)
                {
                    ent.OnRevive();
                }
            }
        }

        for (int i = m_entities.childCount - 1; i >= 0; i--)
        {
            var decor = m_entities.GetChild(i).GetComponent<LevelDecorationCircle>();
            if (decor.NotNullOrDespawned())
            {
                if (decor.Transform.position.y < Game.Camera.BoundNorth && decor.GetLinkedEnt().IsNullOrDespawned())
                {
                    decor.LinkToLevelEnt(null);
                }
            }
        }

        ///get rid of any projectiles
        for (int i = m_entities.childCount - 1; i >= 0; i--)
        {
            var proj = m_entities.GetChild(i).GetComponent<LevelProjectile>();
            if (proj.NotNullOrDespawned())
            {
                proj.Despawn();
            }
        }
    }

	internal void ShiftBackgroundPanels(float p)
	{
		m_backgroundNormal.Shift(p);
	}

	/// <summary>
	/// A call that does not change the state logs a message, but the value is still assigned.
	/// </summary>
	internal void SetBossInPlay(bool p)
	{
		if (p == m_bossInPlay)
		{
			Debug.Log("SetBossInPlay Error " + (m_bossInPlay ? "Already a boss" : "No Boss"));
		}
		m_bossInPlay = p;
	}

	/// <summary>
	/// Starts a sound when its volume exceeds 0.05 and nothing is playing, and stops it when the
	/// volume is 0 or less. The live variation then receives the volume. Resetting volume to 0
	/// afterwards means an unreported sound stops next frame. For example, a report of 0.03 with
	/// nothing playing starts nothing, but a playing sound would be adjusted to 0.03.
	/// </summary>
	void UpdatePersistentSounds()
	{
		var iter = m_persistentSoundRecords.GetEnumerator();
		while (iter.MoveNext())
		{
			SoundRecord record;

			record = iter.Current.Value;
			bool notNull = record.m_cue.NotNull() && record.m_cue.ActingVariation.NotNull();
			if (record.volume > 0.05f && !notNull)
			{
				record.m_cue = Sound.PlayAndRemember(iter.Current.Key);
			}
			else if (record.volume <= 0f)
			{
				if (notNull)
				{
					record.m_cue.ActingVariation.Stop(false);
					record.m_cue = null;
				}
			}
			if (record.m_cue.NotNull() && record.m_cue.ActingVariation.NotNull())
			{
				record.m_cue.ActingVariation.AdjustVolume(record.volume);
			}
			record.volume = 0;
		}
	}

	/// <summary>
	/// The stored volume is the height falloff times volume. Later reports in the same frame
	/// overwrite earlier ones instead of adding to them.
	/// </summary>
	internal void ReportPersistentSound(string sound, float height, float volume = 1f, float pitch = 1f)
	{
		SoundRecord record;
		if (!m_persistentSoundRecords.TryGetValue(sound, out record))
		{
			record = new SoundRecord();
			m_persistentSoundRecords[sound] = record;
		}
		record.volume = Game.Instance.GetVolumeFalloff(height) * volume;
	}

	/// <summary>
	/// Picks the nearest grab node by squared distance among nodes above the camera's south bound,
	/// excluding the start template. Returns null when none qualify.
	/// </summary>
	internal GrabNode GetReviveNode(Vector2 pos)
	{
		GrabNode node = null;
		float minDist = float.MaxValue;


		var bottom = Game.Camera.BoundSouth;
		for (int i = m_entities.childCount - 1; i >= 0; i--)
		{
            var tempNode = m_entities.GetChild(i).GetComponent<GrabNode>();
            if (tempNode.NotNullOrDespawned())
            {
                if (tempNode.Position.y > bottom && tempNode.Template.Id != "tplStart")
                {
                    var dist = (tempNode.Position - pos).sqrMagnitude;
                    if (dist < minDist)
                    {

                        minDist = dist;
                        node = tempNode;
                    }
                }
            }

        }
		return node;
	}


	public void OnGrabNode()
	{
		m_background.OnGrabNode();
	}

	internal void OnReturnToBase()
	{
		m_background.ResetPersistentParticles();
		// Mathf.Lerp clamps its factor, so a camera at y 75 gives volume 0.4, y 150 or above gives
		// 0.7, and y 0 or below gives 0.1.
		Sound.Play(SoundDefines.RETURN_TO_BASE_WHOOSH,
			Mathf.Lerp(0.1f, 0.7f, Game.Camera.Position.y / 150f));
	}

	public void Update()
	{
	}

	/// <summary>
	/// The passage is forced hidden unless the daily challenge mode is accessible. The background
	/// passage and both effect sets are then rebuilt from the new flag.
	/// </summary>
	public void ShowPassage(bool visible)
	{
		if (Game.DailyChallengeManager.IsModeAccessible())
		{
			m_showPassage = visible;
		}
		else
		{
			m_showPassage = false;
		}

		m_background.SetupPassage();
		Game.Level.SetupPassageEffects();
		Game.Level.SetupBaseBeams();
	}

	/// <summary>
	/// The top gradient runs from colour 1 to colour 0, the middle from 0 to 1, and the bottom from
	/// 1 to 2. The solid meshes take colours 1 and 2, so each scheme needs at least three gradient
	/// colours.
	/// </summary>
	void SetChallengeColors()
	{
		m_topGradientMesh.material.SetColor(TermDefines.COLOR1, m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[1]);
		m_topGradientMesh.material.SetColor(TermDefines.COLOR2, m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[0]);
		m_middleGradientMesh.material.SetColor(TermDefines.COLOR1, m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[0]);
		m_middleGradientMesh.material.SetColor(TermDefines.COLOR2, m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[1]);
		m_bottomGradientMesh.material.SetColor(TermDefines.COLOR1, m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[1]);
		m_bottomGradientMesh.material.SetColor(TermDefines.COLOR2, m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[2]);
		m_topSolidMesh.material.color = m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[1];
		m_bottomSolidMesh.material.color = m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[2];

		SetEffectColors();
	}
	void SetEffectColors()
    {
		m_sideStars.startColor = m_challengeColors.GetEffectsColor();
		m_sideBeams.startColor = m_challengeColors.GetEffectsColor();

	}

	public void SetupBaseBeams()
	{
		m_baseBeams.startColor = Game.Level.ChallengeColors.GetEffectsColor();
		m_baseBeams.gameObject.SetActive(false);	//deactive first to reset emissions
		m_baseBeams.gameObject.SetActive(Game.State.DailyChallengeMode);

	}
	/// <summary>
	/// Both side effects are hidden first. In challenge mode they take a fixed gold tone and show
	/// only during prize wheel time. Otherwise they take the scheme's effect colour and show when
	/// the challenge is enabled, ready and not yet completed.
	/// </summary>
	public void SetupPassageEffects()
    {

		m_sideStars.gameObject.SetActive(false);
		m_sideBeams.gameObject.SetActive(false);

		if (Game.UI.Title.gameObject.activeSelf)
        {
			Game.UI.Title.SetupChallengeLight();
		}

		if (Game.State.DailyChallengeMode)
        {
			var prizeWheelColor = new Color(0.8f, 0.6f, 0.1f);

			m_sideStars.startColor = prizeWheelColor;
			m_sideBeams.startColor = prizeWheelColor;

			m_sideStars.gameObject.SetActive(Game.Offers.IsPrizeWheelTime());
			m_sideBeams.gameObject.SetActive(Game.Offers.IsPrizeWheelTime());
		}
        else
        {
			SetEffectColors();
			bool show = Game.DailyChallengeManager.IsModeEnabled()
				&& Game.DailyChallengeManager.IsModeReady()
				&& !Game.DailyChallengeManager.IsCompleted();

			m_sideStars.gameObject.SetActive(show);
			m_sideBeams.gameObject.SetActive(show);
		}
	}
	internal void InitChallengeColors(float levelHeight, int themeIndex)
	{
		// Adding one after the modulo skips scheme 0, which the default path uses. For example,
		// with 5 schemes and themeIndex 6: 6 % 4 = 2, plus 1 gives scheme 3. There must be at
		// least two schemes, or the modulo divides by zero.
		int index = (themeIndex) % (Game.Level.ChallengeColors.ColorSchemes.Length-1);
		++ index;
		m_currentScheme = index;

		//set position and size of gradient
		BackgroundNormal.ChallengeColorTop.SetAbsolutePosY(levelHeight + m_gradientTopHeight * 0.5f	-30f);
		BackgroundNormal.ChallengeColorTop.SetLocalScaleY(m_gradientTopHeight);

		// For example, levelHeight 200 with the middle gradient at y 20 gives a scale of (200 - 20
		// - 30) / 9 ≈ 16.7.
		BackgroundNormal.ChallengeColorMiddle.SetLocalScaleY((levelHeight - BackgroundNormal.ChallengeColorMiddle.transform.position.y - 30f) / 9f);

		SetChallengeColors();
	}

	/// <summary>
	/// Uses scheme 0 and a fixed level height of 50, which puts the top gradient's centre at 35
	/// before the middle scale is derived the same way.
	/// </summary>
	internal void SetDefaultChallengeColors()
	{
		int index = 0;
		m_currentScheme = index;

		float levelHeight = 50f;
		//set position and size of gradient
		BackgroundNormal.ChallengeColorTop.SetAbsolutePosY(levelHeight + m_gradientTopHeight * 0.5f - 30f);
		BackgroundNormal.ChallengeColorTop.SetLocalScaleY(m_gradientTopHeight);

		BackgroundNormal.ChallengeColorMiddle.SetLocalScaleY((levelHeight - BackgroundNormal.ChallengeColorMiddle.transform.position.y - 30f) / 9f);
		SetChallengeColors();
	}

	/// <summary>
	/// Acts on whichever background is current, so the result depends on the last session init.
	/// </summary>
	internal void SetBaseActive(bool active)
	{
		m_background.Bottom.SetActive(active);
	}
}
