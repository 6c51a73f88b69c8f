/*
 * Runs one character that swings on nodes and is slung off them. It builds its sprites, limbs, hat
 * and physics from a CharacterTemplate, lets the player pull it away from a GrabNode and release
 * it to launch, and handles falling, boosts, head starts, collisions and death. Input comes in
 * through OnGrabber and OnGrabberRelease, which store the click and set m_validClick and
 * m_jumping. FixedUpdate then runs UpdatePlayer, which turns that state, the node, drag and any
 * boost into a velocity written straight to the Rigidbody2D. Physics callbacks attach the
 * character to nodes, record squash contacts and call Die, whose result depends on
 * Game.State.CurrentStateID. OnAllocate must run before InitTemplate, which ends by calling
 * InitPlayer.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Template holds the CharacterTemplate read by InitTemplate, InitHat and the effect methods; the
/// transform methods hand a new template to SwitchTemplate.
/// </summary>
public class Character : EntityTemplated<CharacterTemplate>
{
    /// <summary>
    /// Reference comparison with Game.Player, so at most one character reports true even when
    /// several characters are active, as in character select.
    /// </summary>
    public bool IsPlayer { get { return this == Game.Player; } }

    Rigidbody2D m_rigidbody;
    Collider2D m_collision;
    /// <summary>
    /// Template id that Die loads through Game.Inventory when a random character is selected and
    /// the player falls before leaving the start node; OnStartingSling later picks a random
    /// unlocked template.
    /// </summary>
    public const string CHARACTER_TEMPLATE_RANDOM = "magicOrb";
    /// <summary>
    /// Base gravity scale that InitTemplate multiplies by the physics template's gravity; a
    /// multiplier of 1.5 gives a gravityScale of 10.5.
    /// </summary>
    const float BASE_GRAVITY = 7f;
    /// <summary>
    /// Per-step velocity multipliers used while attached: connected while swinging free, grabbin
    /// while pulled. The physics template scales both, and SetupArms and Squash also reuse
    /// BASE_DRAG_CONNECTED as a weight.
    /// </summary>
    const float BASE_DRAG_CONNECTED = 0.9f;
    const float BASE_DRAG_GRABBIN = 0.5f;

    /// <summary>
    /// Maps pull distance to launch speed. InputLower is the least pull that counts as a jump,
    /// InputUpper caps how far a grabbed body can be dragged from the node, and OutputUpper scales
    /// head-start and forced-jump speeds.
    /// </summary>
    [SerializeField]
    RangeNormaliser m_jumpMapping;
	/// <summary>
	/// Used in place of m_jumpMapping only by GetJumpVector in pachinko mode, where the pull is
	/// measured from the body rather than the click.
	/// </summary>
	[SerializeField]
	RangeNormaliser m_jumpMappingPachinko;

	public Rigidbody2D Rigidbody {get{return m_rigidbody;}}

    public Vector2 Velocity { get { return m_rigidbody.velocity; } }

    public void SetVelocity(Vector2 vel)
    {
        m_rigidbody.velocity = vel;
    }

    //Locals
    Vector2 m_startPos = new Vector2(0,-1);
    /// <summary>
    /// Scaled copies of the base constants. InitTemplate recomputes them, and UpdatePlayer,
    /// DetachFromNode and SpecialMode read them.
    /// </summary>
    float m_gravity = BASE_GRAVITY;
    float m_dragConnected = BASE_DRAG_CONNECTED;
    float m_dragGrabbing = BASE_DRAG_GRABBIN;
    /// <summary>
    /// Half-width of the click area; OnGrabber clamps the stored click x to plus or minus this
    /// value.
    /// </summary>
    float m_bounds = 3.75f;

    /// <summary>
    /// Counts down in UpdatePlayer after DetachFromNode sets it to REGRAB_TIME. While above zero,
    /// OnTriggerEnter2D refuses the node whose id is in m_lastGrabbedNodeId, but other nodes can
    /// still be grabbed.
    /// </summary>
    float m_regrabTimer;
    const float REGRAB_TIME = 0.12f;
    int m_lastGrabbedNodeId;
	/// <summary>
	/// Run of tplFast grabs. It is reset by any other grab and by grabbing the same tplFast node
	/// again, and AttachToNode reports an achievement once it reaches 7.
	/// </summary>
	int m_consecutiveHardNodesGrabbed;
    /// <summary>
    /// Kept after detaching so Die can respawn the character below it in character select and lucky
    /// sling.
    /// </summary>
    GrabNode m_lastGrabbedNode;

    // clicks
    Vector3 m_trueClickPos;
    /// <summary>
    /// The click moved into the allowed area. UpdatePlayer pulls toward this point while grabbed,
    /// whereas release distance and jump direction use the unclamped m_trueClickPos.
    /// </summary>
    Vector2 m_boundedClickPos;
	
	// Collision
	const float PACHINKO_COLLISION_RADIUS = 0.8f; 

	/// <summary>
	/// True from DoBonusHeadStart until ApplyHeadStart ends the head start; UpdatePlayer only
	/// applies it while detached.
	/// </summary>
	bool m_bonusHeadStartActive;
	float m_headStartHeight;	// NOTE - Character is launched when his head is at this height. Height is set when character is started in game states.
	[HeavyDutyInspector.Comment("Used if none specified in Template")]
	[SerializeField]
	CharacterDisposition m_defaultDisposition;
    [SerializeField]
    CharacterPhysicsTemplate m_defaultPhysics;
    /// <summary>
    /// The template's own physics when set, otherwise m_defaultPhysics; it supplies stretch,
    /// wobble, inertia and jump power.
    /// </summary>
    CharacterPhysicsTemplate m_currentPhysics;
	public CharacterDisposition DefaultDisposition { get { return m_defaultDisposition; } }
    [NonSerialized]
    string m_currentSortingLayer = "Player";
    void SetShader(Shader shader)
    {
    }

    /// <summary>
    /// True moves the whole hierarchy onto PrizeRender and hides the shadow. False returns it to
    /// Player, then sets the grab handle's object back to GrabHandle after the blanket layer
    /// change.
    /// </summary>
    public void SetRenderMode(bool enable)
    {
        if (enable)
        {
            transform.SetLayerOnAllChildren(LayerMask.NameToLayer("PrizeRender"));
            m_shadow.gameObject.SetActive(!enable);
        }
        else
        {
            transform.SetLayerOnAllChildren(LayerMask.NameToLayer("Player"));
            m_grabber.gameObject.layer = LayerMask.NameToLayer("GrabHandle");
            m_shadow.gameObject.SetActive(!enable);
        }
    }

    /// <summary>
    /// Caches the Rigidbody2D and Collider2D that almost every other method uses, so it must run
    /// before InitTemplate, and initialises the default disposition and the face.
    /// </summary>
    public override void OnAllocate()
    {
		m_rigidbody = GetComponent<Rigidbody2D>();
        m_collision = GetComponent<Collider2D>();
		m_defaultDisposition.Init();
		m_face.Init();
    }
    /// <summary>
    /// Set by OnGrabber when a grab is accepted. It is cleared on release, detach, session reset or
    /// a DeathSquash contact, and UpdatePlayer copies it into m_touching.
    /// </summary>
    bool m_validClick = false;
    /// <summary>
    /// Set on release when the pull passed InputLower; the next UpdatePlayer then calls DoJump.
    /// </summary>
    bool m_jumping = false;
	public bool IsGrabbed { get { return m_validClick; } }
	bool m_touching = false;
    /// <summary>
    /// Mirrors m_validClick after each UpdatePlayer. Impact sounds, shakes and particles are
    /// skipped while it is true.
    /// </summary>
    public bool Touching {
        get { return m_touching; }
        set {
            m_touching = value;
        }
    }
    public bool HasGotPastStart {
        get { return m_hasGotPastStart; }
    }
	/// <summary>
	/// Set by ForceJumpUp. It makes UpdatePlayer launch upward even from a node that has become
	/// ungrabbable.
	/// </summary>
	bool m_forceJumping = false;
	/// <summary>
	/// False while the last node grabbed was tplStart. It decides whether Die ends the run or
	/// respawns, and whether a Cull death plays effects.
	/// </summary>
	bool m_hasGotPastStart = false;
    /// <summary>
    /// Seconds spent detached and slow; Update nudges the player once this passes NUDGE_TIME.
    /// </summary>
    float m_dislogeNudgeTimer = 0;
    const float NUDGE_TIME = 3f;
    //Inits **************************************

    public bool BoostActive {  get { return m_boostActive; } }

    /* 
     * This is called when we create a character - loads its data from its... template.
     * 
     */ 
    Vector2? m_lastGrabbedNodePos;
	float m_lastGrabbedDistanceToNodeSqr;
    /// <summary>
    /// Velocity from the previous fixed step, captured by Die before it detaches.
    /// </summary>
    Vector2 m_velocityDeath = Vector2.zero;
    public Vector2 VelocityDeath { get { return m_velocityDeath; } }
    /// <summary>
    /// Applies the current template. It chooses physics, material and collider radius, derives
    /// gravity and drag, sets up sprites, limbs, hat, face, theme, shadow and the looping particle,
    /// and ends by calling InitPlayer. Every path shown returns true.
    /// </summary>
    public override bool InitTemplate ()
    {
        // Default physics is assigned first, so a template without Physics still has values.
        m_currentPhysics = m_defaultPhysics;
        SetRenderMode(false);
		if (Template.Physics.NotNull())
        {
            m_currentPhysics = Template.Physics;
        }
        // A physics template without its own material falls back to the default physics material.
        if (m_currentPhysics.m_physicsMat != null)
        {
            m_collision.sharedMaterial = m_currentPhysics.m_physicsMat;
        }
		else
		{
			 m_collision.sharedMaterial = m_defaultPhysics.m_physicsMat;
		}

		CircleCollider2D circ = m_collision as CircleCollider2D;

		// The radius is only set on a CircleCollider2D; other collider shapes keep their size.
		if (circ)
		{
			circ.radius = Game.State.PachinkoMode ? PACHINKO_COLLISION_RADIUS : Template.m_collisionRadius;
		}

         // For example, a physics gravity of 2 gives 14, and an m_dragConnected of 1 leaves drag
         // at 0.9.
         m_gravity = BASE_GRAVITY * m_currentPhysics.m_gravity;
         m_dragConnected = BASE_DRAG_CONNECTED * m_currentPhysics.m_dragConnected;
         m_dragGrabbing = BASE_DRAG_GRABBIN * m_currentPhysics.m_dragGrabbing;
         m_rigidbody.mass = m_currentPhysics.m_mass;
        Template.Body.ApplyTo(m_bodySprite, true);
        m_silhouetteSprite.gameObject.SetActive(false);
		
		m_rightArmSprite.sprite = Template.m_spriteGrabbingArmRight;
		// Order -1 draws each arm behind the other renderers on the same sorting layer.
		m_rightArmSprite.sortingOrder = -1;
	
		m_leftArmSprite.sprite = Template.m_spriteGrabbingArmLeft;
		m_leftArmSprite.sortingOrder = -1;
	
		// Clearing the node and the arm trail before InitHat makes IsAttached false there, so the
		// arms start hidden.
		m_node = null;
		m_lastGrabbedNodePos = null;
	
		// Rebuilds the limbs with no hat; EquipHat or GotHat add one later.
		InitHat(HatDefines.HatId.NONE);
		m_face.InitTemplate(Template, this);
        // Re-evaluates the face disposition override for the current hat.
        OnThemeChanged(Game.Inventory.CurrentTheme);
		m_shadow.color = Template.m_shadowColour;
		m_shadow.transform.SetLocalScale(Template.m_shadowScale);
		CreatePersistentParticle();
		InitPlayer();
        return true;
    }
   
    /// <summary>
    /// Assigns the template's non-hat limbs, in order, to the pooled Limb components and returns
    /// how many were filled. It stops when m_limbs is full, so any further template limbs are
    /// dropped. For example, 4 template limbs of which one is a hat fill slots 0 to 2 and return 3.
    /// </summary>
    int InitLimbs()
    {
        int limbCounter = 0;
        for (int i = 0; i < Template.NumLimbs; ++i)
        {
            if (limbCounter >= m_limbs.Length)
                break;

            CharacterTemplateLimb limb = Template.GetLimb(i);
            if (!limb.m_isHat)
            {
                Limb characterLimb = m_limbs[limbCounter];
                InitLimb(characterLimb, limb);
                limbCounter++;
            }
        }
        return limbCounter;
    }

	
	/* *
	 * This initialses a character based on hat data
	 * 
	 * */
	[NonSerialized]
    HatDefines.HatId m_hatId;
	/// <summary>
	/// Index in m_limbs where the hat's limb goes; it equals the number of ordinary limbs filled.
	/// </summary>
	[NonSerialized]
	int m_hatLimb;
    /// <summary>
    /// Sets up the ordinary limbs, the hat sprite and any hat limb for hatId, then passes a null
    /// template to every slot left over. With 3 ordinary limbs, 5 slots and a hat limb, the hat
    /// limb takes slot 3 and slot 4 is cleared; with no hat, slots 3 and 4 are both cleared.
    /// </summary>
    void InitHat(HatDefines.HatId hatId)
	{		
		m_hatId = hatId;
		
		// limb inits
		int limbCounter = InitLimbs();
		
		// save the hat limb position of the array
		m_hatLimb = limbCounter;
		
		// hat inits
		if (m_hatId != HatDefines.HatId.NONE)
		{
			SpriteTemplate hatTemplate = Template.GetHatTemplate(m_hatId);
			
			if (hatTemplate.IsValid)
			{
                // The hat sprite gets the same kind of parent it has in the template: the face
                // transform when the template's hat sits under an object named face, otherwise the
                // body sprite's parent.
                if (hatTemplate.Transform.parent.name == "face")
                {
                    m_hatSprite.transform.SetParent(m_face.transform, true);
                }
                else
                { 
				    m_hatSprite.transform.SetParent(m_bodySprite.parent, true);
                }

				hatTemplate.ApplyTo(m_hatSprite, false);
			}
			else
			{
				// The hat sprite is hidden when the template has no valid sprite for this hat id.
				m_hatSprite.gameObject.SetActive(false);
			}
		}
		else
		{
			m_hatSprite.gameObject.SetActive(false);
		}
		
		
		// Extra Limb Stuff
		int numLimbs = m_hatLimb;
		// A hat limb is only added when a slot is spare after the ordinary limbs.
		if (m_hatId != HatDefines.HatId.NONE && numLimbs < m_limbs.Length)
		{
			CharacterTemplateLimb limb = Template.GetHatLimb(m_hatId);
			if (limb != null)
			{
				// A hat limb may replace an ordinary limb. The first slot whose template matches
				// m_replaceLimb gets a null template, the same call the clearing loop below uses.
				if (limb.m_replaceLimb != null)
				{
					for (int i = 0; i < m_limbs.Length; ++i)
					{
						if (m_limbs[i].Template == limb.m_replaceLimb)
						{
							Limb l = m_limbs[i];
							l.InitTemplate(null, Template);
							break;
						}
						
					}
				}
	            // The hat limb takes slot m_hatLimb, right after the ordinary limbs, and the count
	            // grows so the clearing loop skips it.
	            Limb characterLimb = m_limbs[m_hatLimb];
	            InitLimb(characterLimb, limb);
	            numLimbs++;
			}
		}
		
		
	
	   // Passes a null template to every slot from the current count onward.
	   for (; numLimbs < m_limbs.Length; ++numLimbs)
	   {
	       Limb limbToDisbale = m_limbs[numLimbs];
	       limbToDisbale.InitTemplate(null, Template);
	   }
		
		// The arms follow the attach state: ShowArms hides grabbing limbs while attached, and
		// HideArms shows them again.
		if (IsAttached)
			ShowArms();
		else
			HideArms();
		
		// Limbs and hat that were just reparented take the current sorting layer.
		m_transform.SetSortingLayerOnAllRenderers(m_currentSortingLayer);
	}

    /// <summary>
    /// Parents the limb, links its joint to the face body or to the main rigidbody depending on
    /// whether the template limb sits under an object named face, and then applies the template.
    /// </summary>
    void InitLimb(Limb limb, CharacterTemplateLimb limbTemplate)
    {
        if (limbTemplate.transform.parent.name == "face")
        {
            limb.transform.SetParent(m_face.transform, true);
            limb.Joint.connectedBody = m_face.FaceBody;
        }
        else
        {
            limb.transform.SetParent(m_bodySprite.parent, true);
            limb.Joint.connectedBody = m_rigidbody;
        }
        limb.InitTemplate(limbTemplate, Template);
    }
	
	/// <summary>
	/// Despawns the looping particle and the prize particle, nulling each so later checks skip
	/// them.
	/// </summary>
	public void DespawnPersistentParticles()
	{
		if (m_particlePersistent.NotNullOrDespawned())
		{
			m_particlePersistent.Despawn();
			m_particlePersistent = null;
		}
		
		if (m_rarePachinkoParticles.NotNullOrDespawned())
		{
			m_rarePachinkoParticles.Despawn();
			m_rarePachinkoParticles = null;
		}
	}
	
	/// <summary>
	/// Replaces any existing looping particle with a new one from the template's
	/// m_particlePersistent, if that is set, and parents it to the squash scaler's child so it
	/// moves and squashes with the body.
	/// </summary>
	void CreatePersistentParticle()
	{
		if (m_particlePersistent.NotNullOrDespawned())
		{
			m_particlePersistent.Despawn();
			m_particlePersistent = null;
		}
		
		if (Template.m_particlePersistent.NotNullOrEmpty())
		{
			m_particlePersistent = Game.Entities.SpawnParticle(Template.m_particlePersistent, Transform.position);
			
			if (m_particlePersistent.NotNull())
			{
				// Only looping systems are kept; a one-shot system is logged as an error and
				// despawned at once.
				if (m_particlePersistent.Particle.NotNull() && !m_particlePersistent.Particle.main.loop)
				{
					Debug.LogError("Character particle " + Template.m_particlePersistent + " on " + Template.Id + "doesnt loop.");
					m_particlePersistent.Despawn();
					m_particlePersistent = null;
				}
				else
				{
 
					m_particlePersistent.Transform.SetParent(m_playerScaler.Child);
                    // Keep original scale of particle, since it may be scaled by character.
					m_particlePersistent.transform.SetLocalScale(1);
					// Rotation is reset to match the scaler child, and the particle's layer is
					// matched to the body sprite so it renders with the character.
					m_particlePersistent.transform.localRotation = Quaternion.identity;
		
					m_particlePersistent.transform.SetLayerOnAllChildren(m_bodySprite.gameObject.layer);
				}
			}
		}
	}
	
    public void InitPlayer()
    {
		// Setting SpecialMode runs the property setter, which resets material, sorting, collider,
		// grab handle, inertia and gravity.
		SpecialMode = SpecialModeType.NORMAL;
        m_rigidbody.interpolation = RigidbodyInterpolation2D.Interpolate;
		
		m_bonusHeadStartActive = false;
		m_lastGrabbedNode = null;
	
        m_forceJumping = false;
        m_isDead = false;
        m_regrabTimer = 0;

		// The current position becomes the rest point that NON_INTERACTIVE mode pulls back to in
		// UpdatePlayer.
		m_startPos = Transform.position;
			
        // With no node, this hides the arms and resets collider, inertia, drag, gravity and the
        // regrab lock.
        DetachFromNode(); 
        InitSessionCommon();
        EnableCollision(true);

    }
	
    /* 
	* This is called when user clicks on player.
	*
	*/
    public void OnGrabber(Vector2 mousePosWorld)
    {
        // Handles a press on the grab handle while attached; without a node it does nothing else.
        // It refuses the grab in the cases below, otherwise marks the grab valid and stores the
        // click both raw and bounded. The !m_validClick checks make the title UI and sorting steps
        // run only on the first call of a grab, while later calls just update the click.
        Game.Instance.OnCharacterTouch();
		if (IsAttached)
		{
			// NOTE cache this position as death can happen between this click and the next.
			Vector2 grabberPosition = m_node.Position;
			
			// A node that is not grabbable leaves the grab invalid.
			if (!m_node.IsGrabbable())
			{
				m_validClick = false;
				return;
			}
			
			// On tplCharSelect nodes the grab is refused once a player exists, or while any active
			// character is off its node.
			if (m_node.Template.Id == "tplCharSelect")
			{
				if (Game.Player.NotNullOrDespawned())
				{
					m_validClick = false;
					return;
				}
				
				List<EntityBase>.Enumerator _enum;
				if (Game.Entities.GetActiveEntities("character", out _enum))
				{
					while (_enum.MoveNext())
					{
						Character c = _enum.Current as Character;
						
						if (!c.IsAttached)
						{
							m_validClick = false;
							return;
						}
					}
				}
			}
	
			// On the first press before play starts, the title buttons are disabled and, in normal
			// mode outside menus with recording enabled, a replay starts; the daily challenge
			// title disables UI input instead. OnGrabberRelease undoes this when no jump follows.
			if (!Game.State.IsPlaying && !m_validClick)
			{
				if (Game.State.NormalMode || Game.State.PrizeWheelMode)
				{
					Game.UI.DisableTitleButtons();
					if (Game.State.NormalMode && Replays.IsRecordingEnabled() && !Game.UI.InMenus)
					{
						Replays.StartRecording();
					}
				}
				else if (Game.State.DailyChallengeMode)
				{
					Game.UI.ChallengeTitle.DisableUIInput();
				}
			}
			
			// A DeathSquash contact recorded since the last FixedUpdate blocks grabbing, matching
			// OnCollisionStay2D clearing m_validClick.
			if (this.m_squasherPushVector != null)
			{
				m_validClick = false;
				return;
			}
			
			if (!m_validClick)
			{
				// Lifts the grabbed character to PlayerPrimary; the release or the next attach
				// restores a layer based on the node.
				SetSortingLayer("PlayerPrimary");
			}
			
	        m_validClick = true;
	        m_trueClickPos = mousePosWorld;
	        m_boundedClickPos = m_trueClickPos;
	        // When the click is past a bound, y moves to where the line from node to click meets
	        // that bound. Node (0,0), click (-7.5,-3) and bounds 3.75 give lerpFactor =
	        // -(-3.75-0)/(-7.5-0) = -0.5 and y = 0-(-3)(-0.5) = -1.5; the clamp below then sets x
	        // to -3.75, giving (-3.75,-1.5) on that line.
	        if (m_boundedClickPos.x < -m_bounds)
	        {
	            float lerpFactor = -(-m_bounds - grabberPosition.x) / (m_boundedClickPos.x - grabberPosition.x);
	            m_boundedClickPos.y = (grabberPosition.y - (m_boundedClickPos.y - grabberPosition.y) * lerpFactor);
	        }
	        else if (m_boundedClickPos.x > m_bounds)
	        {
	            float lerpFactor = -(m_bounds - grabberPosition.x) / (m_boundedClickPos.x - grabberPosition.x);
	            m_boundedClickPos.y = (grabberPosition.y - (m_boundedClickPos.y - grabberPosition.y) * lerpFactor);
	        }
	
	
	        // x is clamped only after y has been adjusted, so the y formula above still sees the
	        // original x.
	        m_boundedClickPos.x = Mathf.Clamp(m_boundedClickPos.x, -m_bounds, m_bounds);
	
	        // In pachinko the pull point is kept no more than 0.6 above the node. Its x is then
	        // limited on each side by a bound that grows with the vertical gap from a point 1.2
	        // above the node, using the x/|y| slope of the vectors DegreesToVector gives for 260
	        // and 280 degrees.
	        if ((Game.State.PachinkoMode) && m_node.NotNull())
	        {
				// Set the clamps such that when we release, the character will always end up below the node. (rope above the node)
	
					// clamp pos
				float maxPosForAngleToWork = m_node.Transform.position.y + 0.6f;
				if (this.m_boundedClickPos.y > maxPosForAngleToWork)
				{
					this.m_boundedClickPos.y = maxPosForAngleToWork;
				}
					// clamp left
					float maxPosForAngleAdjusted = m_node.Transform.position.y + 1.2f;
				
					Vector2 leftPull = ExtensionsFloat.DegreesToVector(260);
					float tan = ExtensionsFloat.Abs(this.m_boundedClickPos.y - maxPosForAngleAdjusted) * (leftPull.x / ExtensionsFloat.Abs(leftPull.y));
					if (this.m_boundedClickPos.x < tan)
					{
						this.m_boundedClickPos.x = tan;
					}
				
					//clamp right
					Vector2 rightPull = ExtensionsFloat.DegreesToVector(280);
					float otherX = ExtensionsFloat.Abs(this.m_boundedClickPos.y - maxPosForAngleAdjusted) * (rightPull.x / ExtensionsFloat.Abs(rightPull.y));
					if (this.m_boundedClickPos.x > otherX)
					{
						this.m_boundedClickPos.x = otherX;
					}
						
	        }
			else if (Game.State.CharSelectMode && m_node.NotNull())
			{
				// Character select only caps the height and sets no side limits.
				float maxPosForAngleToWork = m_node.Transform.position.y + 0.6f;
				if (this.m_boundedClickPos.y > maxPosForAngleToWork)
				{
					this.m_boundedClickPos.y = maxPosForAngleToWork;
				}
			}
		}
    }
    /// <summary>
    /// Ends a grab. A valid grab pulled further than InputLower from the node flags a jump for the
    /// next UpdatePlayer, and the sorting layer goes back to the node's type. Before play starts, a
    /// release without a jump re-enables the title UI and stops the replay. m_validClick is cleared
    /// whatever happens.
    /// </summary>
    public void OnGrabberRelease()
    {
		if (m_node.NotNullOrDespawned())
		{
			// Pachinko measures the pull from the body's position and other modes from the raw
			// click, matching GetJumpVector.
			Vector2 releasePosition = Game.State.PachinkoMode ? m_transform.position : m_trueClickPos;
			float dist = Vector2.Distance(m_node.Transform.position, releasePosition);
			
		    if (this.m_validClick && dist > m_jumpMapping.InputLower)
		    {
                m_jumping = true;
            }
			// Nodes with ALL sorting leave the layer as it is and PRIMARY keeps PlayerPrimary;
			// EVEN chooses Player and any other type chooses PlayerOdd.
			if (m_node.GetSortingType() != GrabNode.SetSortingType.ALL)
			{
				if (m_node.GetSortingType() != GrabNode.SetSortingType.PRIMARY)
				{
					SetSortingLayer(m_node.GetSortingType() == GrabNode.SetSortingType.EVEN ? "Player" : "PlayerOdd"); 
				}
			}
		}
        // only take replays when the player releases in menus.
        if (!Game.State.IsPlaying && !m_jumping)
            
        {
            if (Game.State.NormalMode || Game.State.PrizeWheelMode)
            {
                Game.UI.EnableTitleButtons();
                Replays.StopRecording();
            }
            else if (Game.State.DailyChallengeMode)
            {
                Game.UI.ChallengeTitle.EnableUIInput();
            }
        }
		m_validClick = false;

    }
	/// <summary>
	/// Twitch state, applied to the rigidbody while attached, passed to the face on each update and
	/// cancelled when the theme changes.
	/// </summary>
	CharacterTwitchControl m_twitchControl = new CharacterTwitchControl();
	
	/* *
	 * Called from FixedUpdateEntities in the game states,  This applies twitching (used to be snaping at fixed intervals - now applies a random offset, causing it to twitch at the start of the next fixed interval)
	 *  Also updates the character values which rely on the physics timestep - UpdatePlayer
	 * */
	public void FixedUpdate()
	{
		// Clearing here limits the push vectors to contacts reported after this call and before
		// the next one.
		m_squasherPushVector = null;
		m_nonSquasherPushVector = null;
		if (IsAttached)
		{
			m_twitchControl.ApplyTwitch(m_rigidbody);
		}
		UpdatePlayer();

	}


	/// <summary>
	/// Set by SetForceOnScreen and cleared by no method here; it makes IsOnScreen return true so
	/// the face keeps updating.
	/// </summary>
	bool m_forceOnScreen = false;
	public void SetForceOnScreen() { m_forceOnScreen = true; }
	/// <summary>
	/// World point that a detached character is steered toward horizontally; AttachToNode clears
	/// it.
	/// </summary>
	Vector2? m_fallTarget;
	public void SetFallTarget(Vector2? pos)
	{
		m_fallTarget = pos;
	}
    /// <summary>
    /// Per-frame work while alive: the arm sprites, the face for the player or on-screen
    /// characters, the stuck-player nudge in normal and daily challenge modes, and the score
    /// height.
    /// </summary>
    void Update()
    {
		if (!m_isDead)
		{
			SetupArms();
	
	        // Silhouettes get no face update.
	        if (m_face.NotNull() && m_specialMode != SpecialModeType.SILLOUETTE)
	        {
				
				if (IsPlayer || IsOnScreen())
				{
					m_face.UpdateFace(m_twitchControl);
				}
			}
	
	
			// The player is nudged when it sits detached with a squared speed under 40 (about 6.3
			// units a second) for more than 3 seconds; any faster frame resets the timer.
			if (IsPlayer && (Game.State.NormalMode || Game.State.DailyChallengeMode))
			{
				if (!IsAttached)
				{
					if (m_rigidbody.velocity.sqrMagnitude < NUDGE_DETECT_THRESHOLD)
					{
						m_dislogeNudgeTimer += Time.deltaTime;
						if (m_dislogeNudgeTimer > NUDGE_TIME)
						{
							// The impulse pushes sideways by half of NUDGE_FORCE, opposite to the
							// sign of x, and up by the full force. At x = 2, if Sign returns 1,
							// the impulse is (-8, 16).
							m_rigidbody.AddForce(new Vector2(NUDGE_FORCE * ExtensionsFloat.Sign(Transform.position.x) * -0.5f, NUDGE_FORCE), ForceMode2D.Impulse);
							m_dislogeNudgeTimer = 0;
						}
					}
					else
					{
						m_dislogeNudgeTimer = 0;
					}
				}
			}
			// Height goes to the score every frame while alive, attached or not.
			Game.State.Score.SetHeight(this.transform.position.y);
		}
	}
	
	/// <summary>
	/// Passes a padding of -1 to InBoundsPadded2D; SetForceOnScreen makes the result true
	/// regardless.
	/// </summary>
	bool IsOnScreen()
	{
		return m_forceOnScreen || Game.Camera.InBoundsPadded2D(Position, -1);
	}
	/// <summary>
	/// Requires Game.Instance.CharactersAllowedToVocalise, plus either being the player or being on
	/// a node whose template does not forbid vocalising.
	/// </summary>
	public bool IsAllowedToVocalise()
	{
		return ((m_node.NotNull() && !m_node.Template.m_preventCharacterFromVocalising) || IsPlayer)  && Game.Instance.CharactersAllowedToVocalise;
	}

    /// <summary>
    /// Squared speed below which the player counts as stuck, and the size of the nudge impulse.
    /// </summary>
    const float NUDGE_DETECT_THRESHOLD = 40f;
    const float NUDGE_FORCE = 16f;
    /// <summary>
    /// Public route to Die, with no killer object.
    /// </summary>
    public void ForceKill(bool effects)
    {
        Die(effects);
    }

    /// <summary>
    /// Stretch per unit of distance to the node passed to Squash: the flight value while swinging,
    /// the grabbed value while pulled.
    /// </summary>
    const float STRETCH_CONSTANT_FLIGHT = 0.05f;
    const float STRETCH_CONSTANT_GRABBED = 0.1f;
	/// <summary>
	/// Gain that turns the offset to the node into acceleration in UpdatePlayer.
	/// </summary>
	const float CHARACTER_PEAK_SPEED = 40;
    /// <summary>
    /// Fixed-step movement. It builds an acceleration toward the node and, while grabbed, toward
    /// the bounded click, adds it to velocity, and applies boost and then drag or head start. It
    /// then integrates a new position, limits the pull, and writes (new position - current
    /// position) / deltaTime to rigidbody.velocity. It also applies torque and squash, handles node
    /// loss and jumps, and raises the falling expression.
    /// </summary>
    public void UpdatePlayer()
    {
        bool jump;
        jump = true;

        // Counts down the regrab lock; once it reaches zero the last node can be grabbed again.
        if (m_regrabTimer > 0)
            m_regrabTimer -= Time.deltaTime;

        // compute velocity from pointer and node pos
        Vector2 accel = Vector2.zero;
        Vector2 currentPos = m_rigidbody.transform.position;
        Vector2 velocity = m_rigidbody.velocity;

        // connected means we're attached to a GrabNode
        if (m_touching && IsAttached)
        {
            // remove the velocity
            velocity = Vector2.zero;
        }

        // jump is always true here, so this copies m_validClick. The check above used the previous
        // step's value, so velocity is only zeroed from the second step of a grab onward.
        m_touching = m_validClick == jump;

        if (IsAttached)
        {
          
            // modify velocity based on drag to node
            Vector2 nodePos = m_node.Position;
            Vector2 toCentre = nodePos - currentPos;

            // A node that stops being grabbable drops the character unless a forced jump is
            // pending, which DoJump handles instead.
            if (!m_node.Grabbable && !m_forceJumping)
            {
                Game.State.OnNodeDetach(this);
                DetachFromNode();
            }
            else
            {
                // From here on the node's transform position is used; toCentre above came from
                // m_node.Position.
                nodePos = m_node.Transform.position;

                // DoJump replaces velocity with the launch velocity and may detach, in which case
                // the drag step below takes the detached branch.
                if (m_jumping || m_forceJumping)
                {
                    velocity = DoJump(m_forceJumping);
                }
                else if (IsAttached)
                {
                    // Spring-like pull toward the node: an offset of (0,-2) gives an accel of
                    // (0,80), which adds 80 * deltaTime to velocity this step.
                    accel = toCentre * CHARACTER_PEAK_SPEED;

                    // Direction to the node in degrees minus 90, used both as the target rotation
                    // and as the squash direction.
                    float angle = (nodePos - currentPos).ToDegrees() - 90;
                    float setAngle = angle;
                    float distanceToNode = Vector2.Distance(nodePos, currentPos);

                    // The signed shortest turn from the current rotation to the target, times 60,
                    // becomes the torque.
                    angle = ExtensionsFloat.DegreesShortestArcTo(m_rigidbody.rotation, angle) * 60;
                    // modify velocity based on drag to click
                    if (m_touching)
                    {
						// While grabbed, angular drag is high, the torque is ten times stronger,
						// gravity is off and the body is pulled hard toward the bounded click.
						m_rigidbody.angularDrag = 50;
                        angle *= 10;
                        // If the body is already further from the node than the click is, its
                        // velocity is dropped, leaving only the node and click pulls.
                        if (toCentre.sqrMagnitude > (m_boundedClickPos - nodePos).sqrMagnitude)
                            velocity = Vector2.zero;
                        accel += (m_boundedClickPos - currentPos) * 1200;
						
						// Stretch grows with distance: a distance of 3 and an m_stretchGrabbed of
						// 1 give 3 * 0.1 = 0.3.
						m_playerScaler.Squash(setAngle, distanceToNode * STRETCH_CONSTANT_GRABBED * m_currentPhysics.m_stretchGrabbed, 0.5f, BASE_DRAG_CONNECTED);
						m_rigidbody.gravityScale = 0;
						
                    }
                    else
                    {
                        // While swinging free, angular drag is lower, torque is clamped to plus or
                        // minus 6000, the template's gravity is back, and the stretch is softer
                        // and uses the template's wobble.
                        m_rigidbody.angularDrag = 10;
                        float maxAngularVelocity = 6000;
                        angle = ExtensionsFloat.Clamp(angle, -maxAngularVelocity, maxAngularVelocity);

                        m_rigidbody.gravityScale = m_gravity;
						
						m_playerScaler.Squash(setAngle, distanceToNode * STRETCH_CONSTANT_FLIGHT * m_currentPhysics.m_stretchInFlight * 0.5f, m_currentPhysics.m_wobbleSpeed, m_currentPhysics.m_wobbleDampening);
                    }

                    // Torque is scaled by deltaTime before it is applied.
                    m_rigidbody.AddTorque(angle * Time.deltaTime);
                }
            }
        }

        // Acceleration
        Vector2 friction = accel * Time.deltaTime;
        // Here friction is the velocity change accel * deltaTime; half of it is added again in the
        // position step, as in constant-acceleration integration.
        velocity += friction;

        // The boost may end itself, or detach the character and set its vertical speed; see
        // ApplyBoost.
        if (m_boostActive)
        {
            velocity = ApplyBoost(velocity);
        }

        // apply drag
        if (IsAttached)
        {

            // Drag is a multiplier applied every step: an m_dragGrabbing of 0.5 halves the
            // velocity on each fixed step while grabbed.
            if (m_touching)
                velocity *= m_dragGrabbing;
            else
                velocity *= m_dragConnected;

        }
        else if (m_bonusHeadStartActive)
        {
            // The head start only acts once detached.
            velocity = ApplyHeadStart(velocity);
        }


        // Velocity
        currentPos += (velocity + friction/2) * Time.deltaTime;
        // Keeps a grabbed body within InputUpper of the node.
        currentPos = LimitPullDistance(currentPos);
        // apply velocity
        Vector2 Impulse = currentPos - new Vector2(m_transform.position.x, m_transform.position.y);
		
		// With a fall target and no node, the horizontal move becomes a tenth of the gap to the
		// target x each step. A gap of 1 with a deltaTime of 0.02 gives an x velocity of 0.1 /
		// 0.02 = 5.
		if (m_fallTarget != null && !IsAttached)
		{
			Vector2 target = m_fallTarget.Value;
			Impulse.x = (target.x - m_transform.position.x) * STRETCH_CONSTANT_GRABBED;
		}
        // Dividing the displacement by deltaTime gives the velocity that covers it in one step;
        // this overwrites the velocity physics produced.
        m_rigidbody.velocity = Impulse/ Time.deltaTime;

		// Uses the collision that OnCollisionEnter2D stored since the last step, then clears it.
		AddImpactSquash();


		// NON_INTERACTIVE characters are pulled back toward m_startPos once more than 0.2 away,
		// with a random push scaled by the distance.
		if (m_specialMode == SpecialModeType.NON_INTERACTIVE)
		{
			Vector2 restingPull = (m_startPos - m_transform.position.ToVector2());
			float dist = restingPull.magnitude;
			if (dist > 0.2f)
			{
				m_rigidbody.AddForce(restingPull + UnityEngine.Random.insideUnitCircle * dist);
	        }
		}

        // The falling expression fires on the step where vertical velocity turns downward from
        // zero or upward, compared with m_velocityPrev, which is saved last.
        if (!IsAttached && Game.State.NormalMode)
        {
            if (m_rigidbody.velocity.y < 0 && m_velocityPrev.y >= 0)
            {
                TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_FALLING);
            }
        }
        m_velocityPrev = m_rigidbody.velocity;
    }

	Vector2 m_velocityPrev = Vector2.zero;
	
    /// <summary>
    /// Below m_headStartHeight the vertical speed is forced to a launch value on every step. Above
    /// it, an active bonus is consumed and collisions return; otherwise the rise is damped by 4%
    /// per step until vertical speed drops under 60, when level fill resumes and the head start
    /// ends.
    /// </summary>
    Vector2 ApplyHeadStart(Vector2 velocity)
    {
        Vector2 pos = Position;
        if (pos.y> m_headStartHeight)
        {
			// m_bonusHeadStartActive stays true in this branch, so the head start only ends
			// through the branch below once IsBonusActive returns false.
			if (Game.Inventory.IsBonusActive(GameBonus.HEAD_START))
			{
				Game.Inventory.ConsumeBonus(GameBonus.HEAD_START, Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.INFINITE_BOOST));
				
				// Re-enables the Player collisions; Bounds was not disabled by DoBonusHeadStart.
				EnableCollision(true, false);
				if (m_particleHeadStart.NotNullOrDespawned() && m_particleHeadStart.Particle.isPlaying)
				{
					m_particleHeadStart.Particle.Stop();
					Game.UI.InGame.ShowBonusSlingText(false);
					Game.UI.InGame.ShowMegaSling(false);
				}
				
			}
			else
			{
			    Vector2 currentVelocity = Velocity;
				
				// A speed of 80 multiplied by 0.96 per step drops under 60 after 8 steps (80 *
				// 0.96^8 is about 57.7).
				if (currentVelocity.y.Abs() < 60f)
				{
					Game.Level.CommenceLevelFillPostHeadStart(Position.y);
					m_bonusHeadStartActive = false;
				}
				else
				{
					velocity *= 0.96f;
				}
			}
        }
        else
        {
            // A bonus head start launches at 2.8 times OutputUpper and a standard one at 2 times;
            // the launch sound plays on each such step.
            if (m_bonusHeadStart)
            {
                velocity.y = m_jumpMapping.OutputUpper * 2.8f;
				    Sound.Play("headStartLaunch");
            }
            else
            {
                // slow it down a bit.
                velocity.y = m_jumpMapping.OutputUpper * 2f;
                Sound.Play("headStartLaunch");
            }
           
        }
       return velocity;
    }
    bool m_bonusHeadStart;
	
	/// <summary>
	/// Switches template but keeps the character on the node it held, reattaching it silently.
	/// </summary>
	public void EasterEggTransform(CharacterTemplate tpl)
	{
		GrabNode node = m_node;

		SwitchTemplate(tpl);

		if (node.NotNull())
		{
			ForceAttach(node);
		}
	}
	
	
	/// <summary>
	/// Squashes the body along the last collision normal, only while detached. The strength is
	/// relative speed / 150, clamped to 0..0.3, times m_squashImpact: a speed of 30 gives 0.2 and a
	/// speed of 60 gives 0.3.
	/// </summary>
	void AddImpactSquash()
	{
		if (m_lastCollision != null)
		{
			Vector2 impact = m_lastCollision.relativeVelocity;

			if (!IsAttached)
			{
				float mag = impact.magnitude / 150;
				mag = Mathf.Clamp(mag, 0, 0.3f);
				mag *= m_currentPhysics.m_squashImpact;
				m_playerScaler.Squash(m_lastCollision.contacts[0].normal.ToDegrees(), mag, m_currentPhysics.m_wobbleSpeed,  m_currentPhysics.m_wobbleDampening);
			}

			m_lastCollision = null;
		}
	}
	/// <summary>
	/// Most recent collision, kept until the next UpdatePlayer uses it.
	/// </summary>
	Collision2D m_lastCollision;
	
    /// <summary>
    /// Stores the collision for the squash. Unless grabbed, an impact faster than 5 plays a sound,
    /// may shake the camera, bumps the face and spawns a particle. A Death-tagged collider kills
    /// the character.
    /// </summary>
    public void OnCollisionEnter2D(Collision2D coll)
    {
		if (m_isDead || IsNullOrDespawned())
			return;
	
		m_lastCollision = coll;
	
		if (!Touching)
		{
			Vector2 impact = coll.relativeVelocity;
			if (impact.magnitude > 5)
			{
				// Impact strength is the negated relative velocity along the contact normal; the
				// volume is mag / 30 capped at 1, so 15 gives 0.5.
				float mag = -Vector3.Dot(coll.contacts[0].normal, coll.relativeVelocity);
				Sound.Play(Template.m_soundImpact, Mathf.Min(mag / 30f, 1f));
				
	            // The shake amplitude is mag * m_shakeOnImpact / 100.
	            if (Template.m_shakeOnImpact > 0)
	                Game.Camera.Shake.StartShake(mag * Template.m_shakeOnImpact * 0.01f, 1 / 30f, 0.4f, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.COS);
	
	            TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_BUMPED);
				// A relative speed over 32 chooses the big impact particle.
				if (coll.relativeVelocity.magnitude > 32f)
		            Game.Entities.SpawnParticle(Template.m_particleImpactBig, coll.contacts[0].point);
				else
				    Game.Entities.SpawnParticle(Template.m_particleImpactSmall, coll.contacts[0].point);
			}
		}
		// Hit death stuff
		if (coll.collider.CompareTag("Death"))
		{
			Die(true, coll.gameObject);
		}
		
    }

	/// <summary>
	/// Contact normals seen since the last FixedUpdate: one from a DeathSquash collider met while
	/// no other contact was stored, and one from any other collider.
	/// </summary>
	Vector2? m_squasherPushVector;
	Vector2? m_nonSquasherPushVector;
	/// <summary>
	/// Kills the character when it is pressed between two contacts whose normals oppose (see
	/// TestSquash) and at least one is a DeathSquash collider. The first contact's normal is
	/// stored, and the check fires on the second in either order, telling any ObstacleSquasher
	/// above the killing collider.
	/// </summary>
	public void OnCollisionStay2D(Collision2D coll)
	{
		if (m_isDead || IsNullOrDespawned())
			return;

		// squasher
		if (m_squasherPushVector != null && TestSquash(coll.contacts[0].normal, m_squasherPushVector.Value))
		{
			ObstacleSquasher squasher = coll.gameObject.GetComponentInParent<ObstacleSquasher>();
			if (squasher)
			{
                squasher.OnPlayerKill();
            }
			Die(true, coll.gameObject);
		}
		
		// Hit death squash
		if (coll.collider.CompareTag("DeathSquash"))
		{
			if (m_nonSquasherPushVector != null)
			{
				if (TestSquash(coll.contacts[0].normal, m_nonSquasherPushVector.Value))
				{
	
					ObstacleSquasher squasher = coll.gameObject.GetComponentInParent<ObstacleSquasher>();
					if (squasher)
					{
	                    squasher.OnPlayerKill();
	                }
					Die(true, coll.gameObject);
				}
			}
			else
			{
				// First DeathSquash contact: its normal is stored and the grab is cancelled, which
				// also blocks new grabs in OnGrabber.
				m_squasherPushVector = coll.contacts[0].normal;
				m_validClick = false;
			}
		}
		else
		{
			// Each non-DeathSquash contact overwrites the stored normal, so only the latest one is
			// tested.
			m_nonSquasherPushVector = coll.contacts[0].normal;
		}
	}

	/// <summary>
	/// True when the normals point against each other past the threshold: (0,1) and (0,-1) give -1,
	/// so true, while perpendicular normals give 0, so false.
	/// </summary>
	bool TestSquash(Vector2 normal1, Vector2 normal2)
	{
		float val = Vector2.Dot(normal1, normal2);
		return val < -0.2f;
	}
	bool m_isDead = false;
    /// <summary>
    /// When grabbed or on a char-select node, a point further than InputUpper from the node is
    /// moved back along the same line onto that radius. With an InputUpper of 3, a point 5 below
    /// the node ends up 3 below it.
    /// </summary>
    Vector2 LimitPullDistance(Vector2 currentPos)
    {
        if (IsAttached)
        {
            if (Touching || m_node.Template.m_isCharSelectNode)
            {
                if (Vector2.Distance(currentPos, m_node.Transform.position) > m_jumpMapping.InputUpper)
                {
                    Vector3 offset = m_node.Transform.position - new Vector3(currentPos.x, currentPos.y, 0);
                    offset = offset.normalized;
                    offset *= m_jumpMapping.InputUpper;
                    currentPos = m_node.Transform.position - offset;

                }

            }

        }
        return currentPos;
    }


    /// <summary>
    /// Hides the rope arm sprites, shows the in-use limbs marked as grabbing limbs, and ends the
    /// arm trail.
    /// </summary>
    void HideArms()
    {
        m_leftArmSprite.gameObject.SetActive(false);
        m_rightArmSprite.gameObject.SetActive(false);

        for (int i = 0; i < m_limbs.Length; ++i)
        {
            if (m_limbs[i].IsInUse && m_limbs[i].IsGrabbingLimb)
            {
                m_limbs[i].Show();
            }
        }
        m_lastGrabbedNodePos = null;
    }
	/// <summary>
	/// Number of times SetupArms has drawn the arms since ShowArms last reset it.
	/// </summary>
	int m_attachedFrames = 0;
    /// <summary>
    /// Shows the rope arms and hides the in-use grabbing limbs, the reverse of HideArms.
    /// </summary>
    void ShowArms()
    {
		m_attachedFrames = 0;
        m_leftArmSprite.gameObject.SetActive(true);
        m_rightArmSprite.gameObject.SetActive(true);

        for (int i = 0; i < m_limbs.Length; ++i)
        {
            if (m_limbs[i].IsInUse && m_limbs[i].IsGrabbingLimb)
            {
                m_limbs[i].Hide();
            }
        }
    }

    /// <summary>
    /// Draws both arm sprites from the node to the body. After detaching they track the last node's
    /// position for as long as the squared distance keeps shrinking, storing the new distance each
    /// frame; once it grows, the arms are hidden.
    /// </summary>
    void SetupArms()
    {
        if (IsAttached || m_lastGrabbedNodePos.HasValue)
		{
			Vector2 dir;
			float dist;
			Vector2 node;
			
			if (IsAttached)
				node = m_node.Position;
			else
			{
				dir = m_lastGrabbedNodePos.Value - Position;
				dist = dir.sqrMagnitude;
				if (dist < m_lastGrabbedDistanceToNodeSqr)
				{
					node = m_lastGrabbedNodePos.Value;
					m_lastGrabbedDistanceToNodeSqr = dist;
				}
				else
				{
					HideArms();
					return;
				}
				
			}

			
			
	        float targetAngle = (node - m_transform.position.ToVector2()).ToDegrees() - 90;
			// Rope length sets the arms' length; multiplying by 1 leaves it unchanged.
			float ropeLength = Vector2.Distance(node, m_transform.position.ToVector2()) * 1;
			
			// A Lerp weight of 0.9 gives 0.1 * ropeLength + 0.9. A rope of 3 gives 1.2, so the arm
			// width is 1/1.2, about 0.83, and its length is 3; longer ropes thin the arms.
			float stretchFactor = Mathf.Lerp(ropeLength, 1, BASE_DRAG_CONNECTED);
	
	        m_leftArmSprite.transform.position = node;
			// Each arm is splayed 10 degrees from the rope, less 2 degrees per unit of length,
			// with at most 8 taken off. A rope of 3 puts the left arm at target - 4 and the right
			// arm at target + 4.
			m_leftArmSprite.transform.SetAbsoluteRotZ(targetAngle - 10 + Mathf.Min(ropeLength * 2, 8));
	        m_leftArmSprite.transform.SetLocalScale2D(new Vector2(1 / stretchFactor, ropeLength));
	
	
			m_rightArmSprite.transform.position = node;
			m_rightArmSprite.transform.SetAbsoluteRotZ(targetAngle + 10 - Mathf.Min(ropeLength * 2, 8));
			// The negative x scale mirrors the right arm.
			m_rightArmSprite.transform.SetLocalScale2D(new Vector2(-1 / stretchFactor, ropeLength));
			m_attachedFrames++;




		}
	}
    /// <summary>
    /// Touching a Cull trigger while detached and not boosting kills the character. Effects play
    /// only during play past the start node outside pachinko and prize wheel; otherwise it dies
    /// silently.
    /// </summary>
    public void OnTriggerStay2D(Collider2D other)
    {
		if (m_isDead || IsNullOrDespawned() || m_boostActive)
			return;
	
        // Check if our position it out side of bounds, dying if no node.
        if (other.CompareTag("Cull") && !IsAttached)
        {
            if (Game.State.IsPlaying && m_hasGotPastStart && !Game.State.PachinkoMode && !Game.State.PrizeWheelMode)
			{
                Die(true, other.gameObject);
            }
			else
			{
                Die(false);
            }
        }
		
        
    }
    /// <summary>
    /// A Grab trigger attaches the character when the node is grabbable, the character is free and
    /// either the regrab lock has run out or the node differs from the last one. Death triggers
    /// kill during play unless boosting, transition triggers start a title screen switch, and Cull
    /// may trigger an event save.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D other)
    {
		if (m_isDead || IsNullOrDespawned())
			return;
	
        // Grabber
        if (other.CompareTag("Grab"))
        {
            GrabNode node = other.gameObject.GetComponentInParent<GrabNode>();

            if (node.NotNullOrDespawned() && node.Grabbable && !IsAttached)
            {
                if ((this.m_regrabTimer <= 0) || (node.InstanceId != this.m_lastGrabbedNodeId))
                {
                    // The game state may refuse the grab, and the node is checked again after that
                    // call.
                    bool canGrab = Game.State.OnNodeAttach(this, node);
					
					if (canGrab && node.NotNullOrDespawned())
					{
	                    AttachToNode(node);
					}
                }
            }
        }
        else if (other.CompareTag("Death") )
        {
            if (Game.State.IsPlaying && !m_boostActive)
            {
                Die(true, other.gameObject);
            }
        }
        else if (other.CompareTag(TagDefines.TRANSITION_TO_CHALLENGE) && Game.State.Transisioning  == GameStateMachine.Transition.NONE)
        { 
            // Setting the transition flag first keeps further transition triggers from starting
            // another switch until it is back to NONE.
            Game.State.Transisioning = GameStateMachine.Transition.RIGHT;
            
            Game.UI.SwitchScreen(Game.UI.Title, Game.UI.ChallengeTitle, Game.UI.Title.SwitchToChallenge, true);

        }
        else if (other.CompareTag(TagDefines.TRANSITION_TO_MAIN) && Game.State.Transisioning == GameStateMachine.Transition.NONE)
        { 
            Game.State.Transisioning = GameStateMachine.Transition.LEFT;
            Game.UI.SwitchScreen(Game.UI.ChallengeTitle, Game.UI.Title, Game.UI.ToTitle, true);
        
        }
        else if (other.CompareTag("Cull"))
        {
            float modifierValue;
            // Under the BOOST_AFTER_DEATH modifier the player is boosted out up to
            // (int)modifierValue times; a value of 2.0 allows two saves, counted since
            // InitSessionCommon reset the counter.
            if(Game.State.NormalMode && Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.BOOST_AFTER_DEATH, out modifierValue) && m_eventBoostedAfterDeathCounter < (int)modifierValue)
            {
                EventSavePlayerFromFallingDeath();
            }
        }
        

    }
	int m_eventBoostedAfterDeathCounter = 0;
    /// <summary>
    /// Counts the save, boosts upward through DoBoost and shows the revive text.
    /// </summary>
    public void EventSavePlayerFromFallingDeath()
    {
        m_eventBoostedAfterDeathCounter++;
        DoBoost();
        Game.UI.InGame.ShowReviveText(true);
        Sound.Play("megaSling");
    }
    /// <summary>
    /// Zeroes velocity and releases the node, either by using it or by detaching it, then detaches
    /// with the arms hidden at once.
    /// </summary>
    public void ForceDetach(bool useNode)
    {
        if (IsAttached)
        {
            m_rigidbody.velocity = Vector2.zero;

            if (useNode)
                m_node.UseNode();
            else
                m_node.Detach();

            DetachFromNode(true);
        }
    }
	/// <summary>
	/// Silent attach, with no grab sound or particle.
	/// </summary>
	internal void ForceAttach(GrabNode node)
	{
		AttachToNode(node, true);
	}

    GrabNode m_node;
    public GrabNode Node { get { return m_node; } }
    /// <summary>
    /// Attached means m_node is set and not despawned, so a despawned node counts as detached even
    /// before m_node is cleared.
    /// </summary>
    public bool IsAttached { get { return m_node.NotNullOrDespawned(); } }
	/// <summary>
	/// Binds the character to newNode. It notifies the node, tracks start-node and tplFast
	/// progress, and sets the grab handle, collider, arms, sorting, inertia and prize particle.
	/// </summary>
	void AttachToNode(GrabNode newNode, bool isSilent = false)
    {
		// Grabbing cancels any fall target.
		m_fallTarget = null;
		
        newNode.OnGrab(this);
        m_node = newNode;
		
		m_lastGrabbedNode = newNode;
		
		// Grabbing tplStart sets the flag back to false, so regrabbing the start node counts as
		// not yet started.
		if(newNode.Template.Id != "tplStart")
        {
            m_hasGotPastStart = true;
        }
        else
        {
            m_hasGotPastStart = false;
        }

        bool isCharSelectNode = newNode.Template.m_isCharSelectNode;
		bool isPrize = newNode.Template.Id == "tplPrize";
		// Prize nodes turn the grab handle off. Other nodes turn it on for interactive characters,
		// with the smaller non-player radius on char-select and start nodes.
		if (isPrize)
		{
			m_grabber.SetActive(false);
		}
		else
		{
			m_grabber.SetActive(IsInteractive());
			m_grabber.SetRadius(isCharSelectNode || IsOnStartNode() ? m_grabberRadiusNonPlayer : m_grabberRadiusPlayer);
		}

        // Regrabbing the same tplFast node takes the else branch and resets the run to 0, as any
        // other node does.
        if ((newNode.Template.Id == "tplFast") && (m_lastGrabbedNodeId != newNode.InstanceId))
        {
			m_consecutiveHardNodesGrabbed++;
			if(m_consecutiveHardNodesGrabbed >= 7)
			{
				GameServices.ReportAchievementCombined("ACHIEVEMENT_ID_NOT_MADE_FOR_SOFT_PEOPLE");
			}
        }
        else
        {
			m_consecutiveHardNodesGrabbed = 0;
        }

		// The body collider is off on char-select and prize nodes.
		m_collision.enabled = !isCharSelectNode && !isPrize;

		
		ShowArms();
		if (!isSilent)
		{
			Sound.Play(Template.m_soundGrab);
	
			if (Template.m_particleGrabNode.NotNullOrEmpty())
				Game.Entities.SpawnParticle(Template.m_particleGrabNode, newNode.Transform.position);
		}
		
        // Silhouettes keep the PlayerShadow layer.
        if (m_specialMode != SpecialModeType.SILLOUETTE)
        {
			if (newNode.GetSortingType() != GrabNode.SetSortingType.ALL)
			{
				if (newNode.GetSortingType() == GrabNode.SetSortingType.PRIMARY)
				{
					SetSortingLayer("PlayerPrimary");
				}
				else
				{
					SetSortingLayer(newNode.GetSortingType() == GrabNode.SetSortingType.EVEN ? "Player": "PlayerOdd");
				}
			}
		}
		// Inertia drops to 60% while attached but not below 0.4: 1 gives 0.6 and 0.5 gives 0.4.
		// DetachFromNode restores the full value.
		m_rigidbody.inertia = Mathf.Max(0.4f, m_currentPhysics.m_inertia * 0.6f);
		// On prize nodes, the template's pachinko particle is parented to the body; DetachFromNode
		// and OnDespawn remove it.
		if (Template.m_particlePersistentPachinko.NotNullOrEmpty() && newNode.Template.Id == "tplPrize")
		{
			m_rarePachinkoParticles = Game.Entities.SpawnParticle(Template.m_particlePersistentPachinko, Position);
			if (m_rarePachinkoParticles.NotNullOrDespawned())
				m_rarePachinkoParticles.Transform.SetParent(Transform);
		}

        // Stored last so that the tplFast check above compares against the previous node.
        m_lastGrabbedNodeId = newNode.InstanceId;

    }

    /// <summary>
    /// Records the node being left for the arm trail, clears the node and jump flags, restores
    /// collider, inertia, angular drag and gravity, hides the grab handle and starts the regrab
    /// lock. With no live node, or with forceHideArms, the arms hide immediately.
    /// </summary>
    void DetachFromNode(bool forceHideArms = false)
    {
		if (m_node.NotNullOrDespawned())
		{
			m_lastGrabbedNodePos = m_node.Position;
			m_lastGrabbedDistanceToNodeSqr = (m_lastGrabbedNodePos.Value - Position).sqrMagnitude;
			if (forceHideArms)
			{
				HideArms();
			}
		}
		else
		{
			HideArms();
		}
        m_node = null;

        m_jumping = false;
        m_forceJumping = false;

        m_collision.enabled = true;
		m_rigidbody.inertia = m_currentPhysics.m_inertia;

        m_validClick = false;
        m_rigidbody.angularDrag = 1;


        m_rigidbody.gravityScale = m_gravity;
		m_grabber.SetActive(false);
        m_regrabTimer = REGRAB_TIME;
        m_dislogeNudgeTimer = 0;
		
		if (m_rarePachinkoParticles.NotNullOrDespawned())
		{
			m_rarePachinkoParticles.Despawn();
			m_rarePachinkoParticles = null;
		}
    }
    [SerializeField]
    float m_grabberRadiusPlayer = 3.22f;
    [SerializeField]
    float m_grabberRadiusNonPlayer = 1.4f;

    /// <summary>
    /// Sets a face stimulus, with a fixTime of -1 by default, and refreshes the face at once.
    /// </summary>
    public void TriggerExpressionStimulus(CharacterDisposition.StimulusType stimulus, float fixTime = -1)
    {
		m_face.TriggerStimulus(stimulus, fixTime);
		m_face.UpdateFace(m_twitchControl);
    }
	
	public override void OnDespawn()
	{
		base.OnDespawn();
		// The looping particle is unparented and stopped. It is despawned now only when the
		// template sets m_despawnPersistentImmediately; otherwise the reference stays.
		if (m_particlePersistent.NotNullOrDespawned())
		{
			m_particlePersistent.Transform.SetParent(null);
			m_particlePersistent.Particle.Stop(true);
			if (Template.m_despawnPersistentImmediately)
			{
				m_particlePersistent.Despawn();
				m_particlePersistent = null;
			}
		}
		
		if (m_rarePachinkoParticles.NotNullOrDespawned())
		{
			m_rarePachinkoParticles.Despawn();
			m_rarePachinkoParticles = null;
		}

	}

    /// <summary>
    /// Handles a death in the current game state and does nothing on the start node or when already
    /// dead. In menus, or for an unplayable char-select character, it only despawns. Otherwise it
    /// plays effects if asked, detaches, keeps the last velocity, and either ends the run or
    /// respawns below a node.
    /// </summary>
    void Die(bool withEffects, GameObject killer = null)
    {
        if (IsOnStartNode() || m_isDead)
            return;

		if (Game.UI.InMenus || (Game.State.CharSelectMode && !Template.IsPlayable))
		{
			DespawnPlayer();
			return;
		}

		if (withEffects)
		DoDeathEffects();
		
		ForceDetach(false);
			m_velocityDeath = m_velocityPrev;
			switch (Game.State.CurrentStateID)
			{
				// Past the start node this is a real death: the character is marked dead and
				// passed with the killer to ResultsRender. Before that, the player respawns below
				// the start node, as the random template again if a random character is selected.
				case "IN_GAME":
					if (m_hasGotPastStart)
					{
						m_isDead = true;
						m_playerScaler.ReduceSquash();
						if (Random.Range(0f, 1f) < Template.m_chanceOfDeathPhotoTrigger)
						{
							TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_PHOTO);
						}
						Game.UI.ResultsRender.SetPlayer(this, killer);
						Game.State.OnPlayerDie(this, withEffects);
					}
					else
					{
						GrabNode node = Game.Level.GetStartNode();
						if (node.NotNullOrDespawned())
						{
							if (Game.Instance.HasRandomCharacterSelected())
							{
								SwitchTemplate(Game.Inventory.GetCharacterTemplate(CHARACTER_TEMPLATE_RANDOM));
							}
							JumpToNode(node, CharacterDefines.SpawnLocations.BELOW);
						}
						else
						{
							DespawnPlayer();
						}
						Replays.StopRecording();
					}
	
					break;
				// Pachinko reports the death and despawns the character with no respawn.
				case "PACHINKO":
					Game.State.OnPlayerDie(this, withEffects);
					DespawnPlayer();
					break;
				case "CHAR_SELECT":
					// Respawns below the last char-select node if it is still free and is not
					// tplStart.
					GrabNode charSelectNode = m_lastGrabbedNode;
					if (charSelectNode.NotNullOrDespawned() && !charSelectNode.IsGrabbed && charSelectNode.Template.Id != "tplStart")
					{
						JumpToNode(charSelectNode, CharacterDefines.SpawnLocations.BELOW);
					}
					else
					{
						DespawnPlayer();
					}
					
					break;
				case "LUCKY_SLING":
					// Lucky sling respawns below the last node once past the start, otherwise
					// below the start node; this case does not mark the character dead.
					GrabNode slingNode = m_hasGotPastStart ? m_lastGrabbedNode : Game.Level.GetStartNode();
					if (slingNode.NotNullOrDespawned())
					{
						JumpToNode(slingNode, CharacterDefines.SpawnLocations.BELOW);
					}
					else
					{
						DespawnPlayer();
					}
					Replays.StopRecording();
				break;
				
				// Matches IN_GAME, but also despawns the character after reporting the death.
				case "CHALLENGE":
					if (m_hasGotPastStart)
					{
						m_isDead = true;
						m_playerScaler.ReduceSquash();
						if (Random.Range(0f, 1f) < Template.m_chanceOfDeathPhotoTrigger)
						{
							TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_PHOTO);	
						}
						Game.UI.ResultsRender.SetPlayer(this, killer);
						Game.State.OnPlayerDie(this, withEffects);
						DespawnPlayer();
					}
					else
					{
						GrabNode node = Game.Level.GetStartNode();
						if (node.NotNullOrDespawned())
						{
							if (Game.Instance.HasRandomCharacterSelected())
							{
								SwitchTemplate(Game.Inventory.GetCharacterTemplate(CHARACTER_TEMPLATE_RANDOM));
							}
							JumpToNode(node, CharacterDefines.SpawnLocations.BELOW);
						}
						else
						{
							DespawnPlayer();
						}
						Replays.StopRecording();
	
					}
					break;
					
	                // An unknown state logs an error; the effects and the detach have already
	                // happened.
	                default:
	                    Debug.LogError("Character.Die Unhandled Session Mode " + Game.State.CurrentStateID);
	                    break;
			}
    }
    /// <summary>
    /// Spawns the death particle, 16 gibs and the death sound at the body, raised to the camera's
    /// south bound if below it, and nudges the camera zoom.
    /// </summary>
    void DoDeathEffects()
    {
        // death effects
        float deathY = transform.position.y;
		bool didExtend = false;
        // A death below the camera is shown at its bottom edge with a fall sound.
        if (Game.Camera.BoundSouth > deathY)
        {
            deathY = Game.Camera.BoundSouth;
			Sound.Play("deathFall");
			didExtend = true;
        }
        Vector2 deathPos = new Vector2(transform.position.x, deathY);

        Game.Entities.SpawnParticle(Template.m_particleDeath, deathPos);
        if (Template.m_gibs.NotNull())
        {
            // The gibs' base velocity is the body velocity / 40, or (-x/4, 1) for a death below
            // the camera; x = 2 gives (-0.5, 1), sending them back toward x = 0.
            Vector2 velocity = m_rigidbody.velocity / 40;
			if (didExtend)
				velocity = new Vector2(-Position.x / 4, 1);

            const int GIB_COUNT = 16;
            for (int i = 0; i < GIB_COUNT; ++i)
            {
				Gib gib = Game.Entities.Spawn("gib", Template.m_gibs.Id, deathPos, Transform.rotation) as Gib;

                if (gib.NotNull())
                {
                    // Gib directions are spaced 360/16 = 22.5 degrees apart.
                    gib.Send((360f * i / GIB_COUNT).DegreesToVector(), velocity);
                }
            }
        }

        Sound.Play(Template.m_soundDie);

        Game.Camera.NudgeZoom.StartNudge(this.Position);
    }

    /// <summary>
    /// Places the character at an offset from a live node, extending the node first. NODE attaches
    /// silently; BELOW, LEFT and RIGHT launch the character with a speed from m_jumpMapping and a
    /// random rotation.
    /// </summary>
    public void JumpToNode(GrabNode node, CharacterDefines.SpawnLocations spawnLocation)
    {
		if (node.NotNullOrDespawned())
		{
	        node.ExtendNode(true);
	
	        Vector2 snapPos = (Vector2)node.Transform.position;
	        switch (spawnLocation)
	        {
	
	            case CharacterDefines.SpawnLocations.NODE:
	                snapPos += CharacterDefines.NODE;
	                AttachToNode(node, true);
	                break;
	            case CharacterDefines.SpawnLocations.BELOW:
	                snapPos += CharacterDefines.BELOW;
	
	
	                // Respawns at the start node get up to 1.25 of random horizontal spread.
	                if (node.Template.name == "tplStart")
	                {
		                snapPos.x += (Random.Range(-1.25f, 1.25f));
	                }
	                // Upward speed from the middle of the mapping's range, normalised 0.4 to 0.6.
	                float output = m_jumpMapping.GetOutputFromNormalised(Random.Range(0.4f, 0.6f));
	                m_rigidbody.velocity = new Vector3(0, output, 0);
	                m_rigidbody.rotation = Random.Range(-180f, 180f);
	                break;
	            case CharacterDefines.SpawnLocations.LEFT:
	                snapPos += CharacterDefines.LEFT;
	                m_rigidbody.velocity = new Vector3(m_jumpMapping.GetOutputFromNormalised(0.2f), 0, 0);
	
	                m_rigidbody.rotation = Random.Range(-180f, 180f);
	                break;
	            case CharacterDefines.SpawnLocations.RIGHT:
	                snapPos += CharacterDefines.RIGHT;
	                m_rigidbody.velocity = new Vector3(-m_jumpMapping.GetOutputFromNormalised(0.2f), 0, 0);
	
	                m_rigidbody.rotation = Random.Range(-180f, 180f);
	                break;
	   }
	        // Position is set after the velocity and any attach.
	        Transform.position = snapPos;
		}
    }

	/// <summary>
	/// Despawns, then clears Game.Player if this was the player.
	/// </summary>
	public void DespawnPlayer()
    {
         Despawn();
        if (IsPlayer)
            Game.Instance.SetPlayer(null);
    }
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Only reactivates a spawned character; a despawned one logs an error instead.
	/// </summary>
	public void Show()
	{
		if (IsSpawned)
			gameObject.SetActive(true);
		else
			Debug.LogError("Trying to Show a despawned player", this);
	}
	
    /// <summary>
    /// Launch velocity: its direction runs from the release point to the node, and its length is
    /// the jump mapping of the pull distance, times m_jumpPower outside pachinko.
    /// </summary>
    Vector2 GetJumpVector()
    {
		Vector2 releasePosition = Game.State.PachinkoMode ? (Vector2)m_transform.position : (Vector2)m_trueClickPos;
        Vector2 jump = m_node.transform.position.ToVector2() - releasePosition;
        float dist = jump.magnitude;
        jump = jump.normalized;
	
		if (Game.State.PachinkoMode)
		{
			jump *= m_jumpMappingPachinko.GetOutput(dist);
		}
		else
		{
		    jump *= m_jumpMapping.GetOutput(dist) * m_currentPhysics.m_jumpPower;
		}
        return jump;
    }
    
    /// <summary>
    /// Launches from the node. A normal jump uses GetJumpVector; for unplayable characters in
    /// menus, Game.Instance.TestCode can take the sling, and the method then returns zero before
    /// the sound, particle and detach steps. A forced jump aims along (-x, 14), normalised, times
    /// 1.2 * OutputUpper, so from x = 0 it goes straight up. Detachable nodes are used and left;
    /// otherwise the jump flags are cleared and the character stays on the node.
    /// </summary>
    Vector2 DoJump(bool forceJumpUp = false)
    {

        // The old rigidbody velocity is dropped; UpdatePlayer writes the returned velocity through
        // its own position step.
        m_rigidbody.velocity = Vector2.zero;

		Vector2 velocity = Vector2.zero;
		
		if (!forceJumpUp)
		{
			
    	    TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_SLUNG);
			velocity = GetJumpVector();
			if (!Template.IsPlayable && Game.UI.InMenus)
			{
				bool advance = false;
				if (Game.Instance.TestCode(this, MapDirection.ToDirection(-velocity), out advance))
				{
					return Vector2.zero;
				}
			}
		}
		else
		{
			velocity.x = -Transform.position.x;
			velocity.y = 14;
			velocity = velocity.normalized * m_jumpMapping.OutputUpper * 1.2f;
		}
		
		if (Game.State.PachinkoMode)
		{
    	     Sound.Play("pachinkoLaunch");
		}
        Sound.Play(Template.m_soundSling);
		

		if (Template.m_particleSling.NotNullOrEmpty())
		{
			EntityBase p = Game.Entities.SpawnParticle(Template.m_particleSling, Transform.position);
			if (p.NotNull())
			{
				p.Transform.SetParent(Transform);
			}
		}

        if (m_node.IsDetachable())
        {
            m_node.UseNode();
            Game.State.OnNodeDetach(this);
            DetachFromNode();

        }
        else
        {
            m_jumping = false;
            m_forceJumping = false;
        }
        return velocity;
    }

    //Session**********************************
    void InitSessionCommon()
    {
	    // Per-session reset shared by InitPlayer and InitSessionPlayer: the revive counter,
	    // motion, click and jump flags, squash and node.
	    m_eventBoostedAfterDeathCounter = 0;
        m_rigidbody.velocity = Vector2.zero;
        m_rigidbody.rotation = 0;
        m_validClick = false;
        m_jumping = false;
        m_playerScaler.Reset();
        m_node = null;
    }
    //for grabin session (eventually a character might use both).
    public void InitSessionPlayer(GrabNode node, CharacterDefines.SpawnLocations spawnLocation)
    {
        // Activates and resets the character, then places it through JumpToNode.
        gameObject.SetActive(true);
        InitSessionCommon();
        JumpToNode(node, spawnLocation);
		
    }

    // For jumpin (no active session yet, just init the model)
    public void StartSession()
    {
		
    }
	
	
    public Vector2 GetRigidbodyVelocity()
    {
        return m_rigidbody.velocity;
    }

    /// <summary>
    /// Shakes the camera and overrides velocity; UpdatePlayer's next write starts from this
    /// velocity.
    /// </summary>
    public void Bump(Vector2 vel)
    {
        Game.Camera.Shake.StartShake(0.06f, 1 / 25f, 0.3f, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.STEPPED);
        m_rigidbody.velocity = vel;
    }

    /// <summary>
    /// Takes effect in the next UpdatePlayer while attached.
    /// </summary>
    internal void ForceJumpUp()
    {
        m_forceJumping = true;
    }

    EntityParticle m_particlePersistent;
    EntityParticle m_particleHeadStart;
	EntityParticle m_rarePachinkoParticles;

    /// <summary>
    /// Compares the template's name, not its Id, with tplStart.
    /// </summary>
    internal bool IsOnStartNode()
    {
        if (m_node != null && m_node.Template.name == "tplStart")
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Head-start heights: the standard height plus up to the variation, with the bonus height
    /// added on a mega launch.
    /// </summary>
    float m_headStartStandardHeight = 80;
    float m_headStartBonusHeight = 70;
    float m_headStartVariation = 40;

    /// <summary>
    /// Cheers after a one-second LeanTween delay; DoCheer checks that the character still exists.
    /// </summary>
    internal void OnWonInPachinko()
    {
        LeanTween.delayedCall(1f, DoCheer);
    }

	internal void OnSelected()
	{
		LeanTween.delayedCall(0.2f, DoCheer);
	}
    public void DoCheer()
    {
        if (this.NotNullOrDespawned())
        {
            TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_CHEER);
        }
    }

    internal Vector2 GetShadowScale()
    {
        return m_transform.localScale.ToVector2() * Template.m_shadowScale;
    }

    /// <summary>
    /// Distance DoBoost adds to the current height to get m_boostHeight.
    /// </summary>
    float m_boostDistance = 50;

    bool m_boostActive = false;
    float m_boostHeight;

    /// <summary>
    /// Sets up a head start with level and grab-node collisions off. The target height is 80 plus 0
    /// to 40, times any BOOST_DISTANCE modifier. With about a 30% chance it becomes the bonus
    /// version: 70 more height, a stronger shake, the bonus flame and the mega sling UI.
    /// </summary>
    internal void DoBonusHeadStart()
    {
        m_bonusHeadStartActive = true;
        m_bonusHeadStart = false;
        
		float modifierValue;
		if(Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.BOOST_DISTANCE, out modifierValue))
		{
			// A roll of 20 with a modifier of 1.5 gives 150; a bonus then adds 70 after the
			// multiply, giving 220.
			m_headStartHeight = (m_headStartStandardHeight + Random.Range(0, m_headStartVariation)) * modifierValue;
			Game.UI.InGame.ShowBonusSlingText(true);
		}
		else
		{
			m_headStartHeight = m_headStartStandardHeight + Random.Range(0, m_headStartVariation);
		} 
        
        EnableCollision(false);
        Game.Camera.SetCollisionGame();
        // Random.value above 0.7 picks the bonus about 30% of the time.
        if (UnityEngine.Random.value > 0.7f)
        {
            m_headStartHeight += m_headStartBonusHeight;
            m_bonusHeadStart = true;
            Game.Camera.Shake.StartShake(0.2f, 0.03f, 2.5f, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.STEPPED);
			m_particleHeadStart = Game.Entities.SpawnParticle(ParticleDefines.HEAD_START_BONUS_FLAME, Position);
			if (m_particleHeadStart.NotNull())
            {
				m_particleHeadStart.Transform.SetParent(Transform);
            }

			Sound.Play("megaSling");
            Game.UI.InGame.ShowBonusSlingText(false);
            Game.UI.InGame.ShowMegaSling(true);
			
			GameServices.ReportAchievementCombined("ACHIEVEMENT_ID_DOWN_THE_COILSPRING");
        }
        else
        {
            Game.Camera.Shake.StartShake(0.1f, 0.04f, 2.5f, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.STEPPED);
			m_particleHeadStart = Game.Entities.SpawnParticle(ParticleDefines.HEAD_START_FLAME, Position);
			if (m_particleHeadStart.NotNull())
			{
				m_particleHeadStart.transform.SetParent(transform);
			}
        }
    }

    /// <summary>
    /// 0 when free; otherwise the distance to the node, normalised by m_jumpMapping.
    /// </summary>
    internal float GetStretchFactor()
    {
        if (IsAttached)
        {
            Vector2 toNode = m_node.Position - Position;

            float dist = toNode.magnitude;

            return m_jumpMapping.Normalise(dist);
        }
        return 0;
    }

    internal void OnPhotoTaken()
    {
        if (Random.Range(0f, 1f) < Template.m_chanceOfPhotoTrigger)
        {
            TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_PHOTO);
        }
    }
	
	/// <summary>
	/// On the opening sling, with a random character selected and a pull that passes
	/// ShouldTriggerStartGameActions, this plays death effects and a trail, switches to a random
	/// unlocked template and hat, and cheers. The last used character is saved either way.
	/// </summary>
	public void OnStartingSling()
	{
		if (Game.Instance.HasRandomCharacterSelected() && ShouldTriggerStartGameActions())
		{
			DoDeathEffects();
			
			EntityParticle fireTrail = Game.Entities.SpawnParticle(ParticleDefines.MAGIC_ORB_TRAIL, transform.position);
			if (fireTrail != null)
			{
				fireTrail.transform.parent = transform;
			}
	
			CharacterTemplate tpl = Game.Inventory.GetRandomUnlocked();
			SwitchTemplate(tpl);
			EquipHat(Game.Inventory.GetRandomUnlockedHatIncludingNoHat(Template));
			LeanTween.delayedCall(0.35f, DoCheer);
		}
		Game.Inventory.SetLastUsedCharacter(Template);
	}
	
    /// <summary>
    /// Keeps velocity and node across the template switch, reattaches silently and cheers after 0.4
    /// s; SwitchTemplate is called on Game.Player.
    /// </summary>
    public void SwitchCharacter(CharacterTemplate character)
    {
        Vector2 velocity = m_rigidbody.velocity;
		GrabNode node = m_node;
        Game.Player.SwitchTemplate(character);
        m_rigidbody.velocity = velocity;
        LeanTween.delayedCall(0.4f, DoCheer);

		if (node.NotNull())
		{
			ForceAttach(node);
		}
    }
	
	/// <summary>
	/// Switches to the named template, stores it as selected, and plays slow motion and a revive
	/// particle.
	/// </summary>
	public void SeasonalTransform(string character)
	{
        SwitchCharacter(Game.Entities.GetTemplate<CharacterTemplate>("character", character));
        Game.Instance.SetSelectedCharacter(character);
        Game.Instance.SlowMoEffect.DoSloMo(SlowMoDefines.SEASONAL_TRANSFORM);
    	EntityParticle p = Game.Entities.SpawnParticle("revive", Position);
		if (p.NotNullOrDespawned())
		{
			p.Transform.SetParent(m_transform);
		}
	}
	
	/// <summary>
	/// Only runs when the inventory has a pachinko special prize, which is unlocked before the
	/// switch.
	/// </summary>
	public void PachinkoTransform()
	{
		CharacterTemplate tpl = Game.Inventory.GetPachinkoSpecialPrize();
		if (tpl.NotNull())
		{
			Game.Inventory.UnlockCharacter(tpl, false, 1);
			
            SwitchCharacter(tpl);
            Game.Instance.SetSelectedCharacter(tpl.Id);
            Game.Instance.SlowMoEffect.DoSloMo(SlowMoDefines.SEASONAL_TRANSFORM);
        	EntityParticle p = Game.Entities.SpawnParticle("revive", Position);
			if (p.NotNullOrDespawned())
			{
				p.Transform.SetParent(m_transform);
			}
		}
	}

	// In interim - only active/drop hats are randomized 
    internal void GotHat(HatDefines.HatId hat)
    {
		// NONE means a random locked hat for this template is picked.
		if (hat == HatDefines.HatId.NONE)
			hat = Game.Inventory.GetRandomLockedHat(Template);
		
        Game.Inventory.UnlockHat(Template, hat);
        Game.Inventory.SetHatEquipped(Template, hat);
		
		GameServices.ReportAchievementCombined("ACHIEVEMENT_ID_HAT_COLLECTION");
		
        InitHat(hat);
        TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_CHEER);

        // Slow motion starts 0.06 s later through LeanTween.
        LeanTween.delayedCall(0.06f, DelayedGetHat);
    }
	void DelayedGetHat()
	{
        Game.Instance.SlowMoEffect.DoSloMo(SlowMoDefines.GET_HAT);
	}

    /// <summary>
    /// Advances the equipped hat and rebuilds only when the inventory reports a change.
    /// </summary>
    public void EquipNextHat()
    {
        if (Game.Inventory.SetEquippedHatNext(Game.Player.Template))
        {
            var hatId = Game.Inventory.GetHatEquipped(Template);
            m_hatId = hatId;
            InitHat(hatId);
        }
    }
	
	/// <summary>
	/// Ignores hats that the template does not support.
	/// </summary>
	public void EquipHat(HatDefines.HatId hat)
	{
		if (Template.HasHatSupport(hat))
		{
	        m_hatId = hat;
	        InitHat(hat);
		}
	}

    // For theming
    internal void OnThemeChanged(ThemeTemplate theme)
    {
        // The theme's disposition override applies only while the equipped hat is the theme's hat;
        // twitching is cancelled either way.
        if (m_hatId == theme.ThemeHat && theme.DispositionOverride.NotNull())
        {
            m_face.SetDispositionOverride(theme.DispositionOverride);
        }
        else
        {
            m_face.SetDispositionOverride(null);
        }
		m_twitchControl.Cancel();
    }
	

    /// <summary>
    /// Starts or renews a boost, except on tplFinish or when dead. It spawns a flame only if no
    /// boost is running, sets m_boostHeight 50 above (times any modifier), detaches, disables
    /// collisions and pauses level fill; ApplyBoost then drives the rise.
    /// </summary>
    internal void DoBoost()
    {
        if (m_node != null && m_node.Template.name == "tplFinish")
        {
            // no boost on the last node to avoid bugs and feel weird.
        }
		else if (m_isDead)
		{
			// nothing - dont boost the corpse
		}
        else
        {
			if (!m_boostActive)
			{
				m_particleBooster = Game.Entities.SpawnParticle(ParticleDefines.BOOSTER_FLAME, Position);
	            if (m_particleBooster.NotNull())
	            {
		            m_particleBooster.Transform.SetParent(Transform);
	            }
			}

			float modifierValue;
			if(Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.BOOST_DISTANCE, out modifierValue))
			{
			    m_boostHeight = this.transform.position.y + m_boostDistance * modifierValue;
				Game.UI.InGame.ShowBonusSlingText(true);
			}
			else
			{
				m_boostHeight = this.transform.position.y + m_boostDistance;
			}


            // The game state hears of the detach before ForceDetach clears m_node.
            Game.State.OnNodeDetach(this);
            ForceDetach(false);

            EnableCollision(false);

            m_boostActive = true;
            Game.State.AllowBlur = true;
            Rigidbody.velocity = Vector2.zero;


            Sound.Play("booster");

            Game.Camera.Shake.StartShake(0.15f, 0.03f, 1f, CameraShake.ShakeFade.LINEAR, CameraShake.ShakeMovement.STEPPED);

            Game.Level.PauseLevelFill();
        }
    }

	EntityParticle m_particleBooster;

    /// <summary>
    /// Above m_boostHeight the boost ends. Below m_boostHeight minus a quarter of m_boostDistance,
    /// the character is detached and driven up at 70. Starting at y 10 gives a height of 60, a push
    /// below 47.5 and a coast from 47.5 to 60; with a modifier of 2 the height is 110, but the
    /// quarter stays 12.5, so the push stops at 97.5.
    /// </summary>
    Vector2 ApplyBoost(Vector2 velocity)
    {
       Vector3 pos = transform.position;
        if (pos.y > m_boostHeight)
        {
            StopBoosting();
            Game.UI.InGame.ShowReviveText(false);
            Game.UI.InGame.ShowBonusSlingText(false);
        }
        else if (transform.position.y < m_boostHeight - m_boostDistance * 0.25f)
        {
            Game.State.OnNodeDetach(this);
            ForceDetach(false);
            velocity.y = 70;
        }

        return velocity;
    }

    /// <summary>
    /// Stops the flame, resumes level fill at the current height and restores all four Player
    /// collisions.
    /// </summary>
    public void StopBoosting()
    {
		
		if (m_particleBooster.NotNullOrDespawned() && m_particleBooster.Particle.isPlaying)
		{
			m_particleBooster.Particle.Stop();
		}
		Game.Level.CommenceLevelFillPostHeadStart(Position.y);
        EnableCollision(true);
        m_boostActive = false;
        Game.State.AllowBlur = false;
    }

    /// <summary>
    /// Turns Player-layer collisions with Death, Level and GrabNode on or off as a set. Bounds is
    /// restored on enable but only ignored when affectBoundsCollision is true. These are global
    /// layer settings, so they affect every object on the Player layer.
    /// </summary>
    public void EnableCollision(bool value, bool affectBoundsCollision = false)
    {
        if (value)
        {
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Death"), false);
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Level"), false);
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("GrabNode"), false);
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Bounds"), false);
        }
        else
        {
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Death"));
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Level"));
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("GrabNode"));
            if (affectBoundsCollision)
            {
                Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Bounds"));
            }
        }
    }

    /// <summary>
    /// Compares the template's name with tplFinish.
    /// </summary>
    internal bool IsOnFinishNode()
    {
        if (m_node != null && m_node.Template.name == "tplFinish")
        {
            return true;
        }
        return false;
    }
    internal void SetUpHatForLocal()
    {
        HatDefines.HatId hatId = HatDefines.HatId.NONE;
		
		hatId = Game.Inventory.GetHatEquipped(Template);

		EquipHat(hatId);
    }

    /// <summary>
    /// Drops the character through everything, including bounds, and releases the node.
    /// </summary>
    internal void Drop()
    {
        EnableCollision(false, true);
        ForceDetach(false);
        Sound.Play("uiButtonPop");
    }

    /// <summary>
    /// True with no node. Otherwise the pull from the click to the node must be at least half the
    /// jump range, and its angle from ToDegrees must lie between 67 and 112 degrees inclusive.
    /// </summary>
    internal bool ShouldTriggerStartGameActions()
    {
        if (m_node.NotNull())
        {
            Vector2 offset = m_node.Position - m_trueClickPos.ToVector2();

            float distCheck = m_jumpMapping.Normalise(offset.magnitude);
			if (distCheck < 0.5f)
				return false;
            float angle = offset.ToDegrees();
            if (angle < 67 || angle > 112)
				return false;
        }
        return true;
    }

    public bool IsInteractive()
    {
        return m_specialMode == SpecialModeType.NORMAL;
    }
	
	
	/// <summary>
	/// NORMAL is the only interactive mode. NON_INTERACTIVE has no gravity and is pulled back to
	/// its start point; SILLOUETTE uses the silhouette sprite and material.
	/// </summary>
	public enum SpecialModeType
	{
		NORMAL,
		NON_INTERACTIVE,
		SILLOUETTE
	}
	
	SpecialModeType m_specialMode = SpecialModeType.NORMAL;
	/// <summary>
	/// The setter reapplies material, silhouette sprite, looping particle visibility, sorting
	/// layer, collider, grab handle, inertia and gravity for the new mode.
	/// </summary>
	public SpecialModeType SpecialMode {
		get { return m_specialMode; }
		set {
			m_specialMode = value;
			
			m_silhouetteSprite.gameObject.SetActive(false);
			
			Material mat = Game.Instance.SpriteMaterial;
			
			string sortingLayer = "Player";
			
			switch (m_specialMode)
			{
				case SpecialModeType.NON_INTERACTIVE:
				break;
				case SpecialModeType.SILLOUETTE:
				   mat = Game.Instance.SpriteMaterialSilouette;
					
		            Template.Silhouette.ApplyTo(m_silhouetteSprite, false);
					
					sortingLayer = "PlayerShadow";
	            	if (m_particlePersistent.NotNullOrDespawned())
					{
						m_particlePersistent.gameObject.SetActive(false);
					}
				break;
				default:
					if (m_particlePersistent.NotNullOrDespawned())
					{
						m_particlePersistent.gameObject.SetActive(true);
					}
				break;
			}
			
			m_transform.SetMaterialOnAllSpriteRenderers(mat); 
			
			SetSortingLayer(sortingLayer);
			
			bool enable = m_specialMode == SpecialModeType.NON_INTERACTIVE;
			m_shadow.material = Game.Instance.SpriteMaterial;
			
			bool isInteractive = IsInteractive();
			// Collider and grab handle are only on in NORMAL.
			m_collision.enabled = isInteractive;
			m_grabber.SetActive(isInteractive);
			m_rigidbody.inertia = m_currentPhysics.m_inertia;
			// NON_INTERACTIVE has zero gravity.
			m_rigidbody.gravityScale = enable ? 0 : m_gravity;
		}
	}
	
	/// <summary>
	/// Every sorting change goes through here so m_currentSortingLayer stays in step.
	/// </summary>
	void SetSortingLayer(string layer)
	{
		m_transform.SetSortingLayerOnAllRenderers(layer); 
		m_currentSortingLayer = layer;
	}

    /// <summary>
    /// Squash-and-stretch driver; its child is the parent of the looping particle.
    /// </summary>
    [SerializeField]
    SquashAndStretch m_playerScaler;


    [SerializeField]
    Transform m_bodySprite;

    [SerializeField]
    Transform m_silhouetteSprite;

    [SerializeField]
    SpriteRenderer m_leftArmSprite;
    [SerializeField]
    SpriteRenderer m_rightArmSprite;

    [SerializeField]
    Transform m_hatSprite;
	
	/// <summary>
	/// Grab handle that AttachToNode turns on and sizes and DetachFromNode turns off.
	/// </summary>
	[SerializeField]
	GrabHandle m_grabber;

    [SerializeField]
    CharacterFace m_face;

    [SerializeField]
    SpriteRenderer m_shadow;


    /// <summary>
    /// Pooled limb components; InitHat assigns templates to them in order and clears the rest.
    /// </summary>
    [SerializeField]
    Limb[] m_limbs;

}
