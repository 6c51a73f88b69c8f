/*
 * Shows character sets as a sideways scrolling strip that reuses three page objects, each holding
 * five selection slots. Init must run first because it creates those pages. InitSession builds the
 * list of sets the player may browse, picks the starting set and places the pages at the previous,
 * current and next positions. Each FixedUpdate either steers a character arriving from play onto a
 * free node of the centre page, or eases m_scroll toward the target page; Scroll and SetPage then
 * move whichever page fell behind to the far side. Slots spawn and despawn their grab nodes and
 * characters as they cross the screen edge.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;
using System.Linq;
using System;
using HeavyDutyInspector;

public class CharacterPages : MonoBehaviour
{
	/// <summary>
	/// Horizontal scroll in world units; page n is centred when m_scroll equals -n * PAGE_WIDTH, so
	/// page 2 sits at -18.
	/// </summary>
	private float m_scroll;
	/// <summary>
	/// Page the scroll is nearest to; it is not bounded by the set count, and GetCurrentSet wraps
	/// it before indexing m_availableSets.
	/// </summary>
	private int m_page;
	/// <summary>
	/// Page the scroll eases toward; the arrow buttons change it one step per click.
	/// </summary>
	private int m_targetPage;
	private float m_scrollSpeed;
	private const float PAGE_WIDTH = 9f;
	[SerializeField]
	private float m_speedMax = 20f;

	[SerializeField]
	private ScreenshotCamera m_screenieCam;
	[SerializeField]
	private Text m_screenieTextName;
	[SerializeField]
	private Text m_screenieTextInfo;
	[SerializeField]
	private Image m_screenieBGTex;
	[SerializeField]
	private Image m_screenieDetail;
	[SerializeField]
	private Image m_screenieVignette;
	[SerializeField]
	private RectTransform m_canvas;
	private StringBuilder m_shareTextBuild = new StringBuilder(128);

	/// <summary>
	/// The three reused pages for the previous, centre and next set; m_centerPageIndex says which
	/// element is currently centred.
	/// </summary>
	private CharacterPage[] m_pages = new CharacterPage[NUM_ACTUAL_PAGES];
	private List<CharacterSet> m_availableSets = new List<CharacterSet>();

	private const int NUM_ACTUAL_PAGES = 3;

	private int m_centerPageIndex;
	/// <summary>
	/// Character carried over from play that drops into a free slot on the centre page; while it is
	/// set, the arrows are ignored and paged scrolling does not run.
	/// </summary>
	private Character m_characterLanding;
	private bool m_skipToPremium;

	private void Awake()
	{
	}

	public void InitSession()
	{
		// The active player is kept as the landing character before the game's player is cleared.
		m_characterLanding = Game.Player;
		Game.Instance.SetPlayer(null);

		gameObject.SetActive(true);

		var sets = Game.Inventory.CharacterSets;
		m_availableSets.Clear();
		Game.UI.CharacterSelect.Dots.SetNumPages(sets.Count);
		int setIndex = 0;
		for (int i = 0; i < sets.Count; i++)
		{
			var set = sets[i];
			// A set is browsable if any of its characters is unlocked, or it is premium and the
			// bundlePrompt tutorial event is registered. Dot states use i, the position among all
			// sets, not the position in m_availableSets.
			if (set.HasUnlockedCharacters() || (set.Occurence == CharacterTemplate.OccurenceType.PREMIUM && Game.Save.FirstTimeEvents.IsTutorialEventRegistered("bundlePrompt")))
			{
				if (m_skipToPremium && set.Occurence == CharacterTemplate.OccurenceType.PREMIUM)
				{
					// When skipping to premium, the start index becomes that set's position in
					// m_availableSets; with several premium sets the last one wins.
					setIndex = m_availableSets.Count;
				}

				m_availableSets.Add(sets[i]);

				if (set.IsRare || set.Occurence == CharacterTemplate.OccurenceType.PREMIUM || set.Occurence == CharacterTemplate.OccurenceType.SEASONAL)
				{
					Game.UI.CharacterSelect.Dots.SetPageState(i, UIDotNavigation.DotStateType.RARE);
				}
				else
				{
					Game.UI.CharacterSelect.Dots.SetPageState(i, set.HasLockedCharacters() ? UIDotNavigation.DotStateType.LOCKED : UIDotNavigation.DotStateType.UNLOCKED);
				}
			}
			else
			{
				Game.UI.CharacterSelect.Dots.SetPageState(i, set.IsRare || set.Occurence == CharacterTemplate.OccurenceType.SEASONAL ? UIDotNavigation.DotStateType.FUTURE_RARE : UIDotNavigation.DotStateType.FUTURE);
			}
		}
		if (!m_skipToPremium)
		{
			var player = Game.Instance.GetSelectedCharacter();
			// Otherwise the search runs from index 0 to the first browsable set holding the
			// selected character; if none holds it, setIndex ends equal to the list count.
			for (; setIndex<m_availableSets.Count; setIndex++)
			{
				if (m_availableSets[setIndex].IsCharacterInSet(player))
				{
					break;
				}
			}
		}
		// Element 1 starts as the centre, so element i shows set m_page + i - 1; with m_page 3 the
		// offsets are 18, 27 and 36 and m_scroll is -27.
		m_centerPageIndex = 1;
		m_targetPage = m_page = setIndex;
		SetDotNav();
		m_scroll = -m_page * PAGE_WIDTH;

		for (int i = 0; i < m_pages.Length; i++)
		{
			m_pages[i].InitSession();
			m_pages[i].SetOffset((PAGE_WIDTH) * (m_page + (i - 1)));
			var set = m_availableSets[(m_page+(i-1)).Wrap(0,m_availableSets.Count)];
			// The landing character's template id flags its slot as free so the slot does not
			// spawn a second copy; when skipping to premium no slot is flagged.
			var freeSlotCharacter = m_skipToPremium ? null : m_characterLanding != null ? m_characterLanding.Template.Id : null;
			m_pages[i].SetCharacterPage(set,freeSlotCharacter);
			Game.UI.CharacterSelect.SetPageTexture(i,set);
		}
		SetPagePositions();
	}

	public void ReleaseSession()
	{
		// Guarded by the active flag so a second call does not release the slots again.
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
			for (int i = 0; i < m_pages.Length; i++)
			{
				m_pages[i].Release();
			}
		}
	}

	public void Init()
	{
		// Creates the three pages once; InitSession and the scroll code index m_pages and would
		// hit null pages if this had not run.
		gameObject.SetActive(false);

		for (int i = 0; i < m_pages.Length; i++)
		{
			m_pages[i] = new CharacterPage(transform);
		}
	}

	public void PostInit()
	{
		Game.UI.CharacterSelect.m_buttonLeft.onClick.AddListener(OnButtonLeft);
		Game.UI.CharacterSelect.m_buttonRight.onClick.AddListener(OnButtonRight);
	}

	private void OnButtonLeft()
	{
		// Ignored while a character is landing, and accepted only while the target is less than
		// two pages from the current page, so repeated clicks run the target at most two pages
		// ahead of the scroll.
		if (m_characterLanding == null && ((m_targetPage - m_page)).Abs() < 2)
		{
			ShiftTargetPage(-1);
		}
	}

	private void OnButtonRight()
	{
		if (m_characterLanding == null && ((m_targetPage - m_page)).Abs() < 2)
		{
			ShiftTargetPage(+1);
		}
	}

	private void ShiftTargetPage(int shift)
	{
		m_targetPage += shift;
	}

	public void Scroll(float scrollAmount)
	{
		m_scroll += scrollAmount;
		// The page is the nearest whole page to -m_scroll / PAGE_WIDTH; m_scroll -13.6 gives 1.51
		// and page 2, so pages change at the half-way point.
		SetPage((-m_scroll / PAGE_WIDTH).RoundToClosestInt());
	}

	private void FixedUpdate()
	{
		// While a landing character exists and has not attached, each step aims its fall at the
		// centre page's first free node; once it attaches, or no node is free, landing ends and
		// paged scrolling resumes on the next step.
		if (m_characterLanding.NotNullOrDespawned())
		{
			if (!m_characterLanding.IsAttached)
			{
				var page = m_pages[m_centerPageIndex];
				var node = page.GetFreeNode();
				if (node.NotNull())
				{
					m_characterLanding.SetFallTarget(node.Transform.position);
				}
				else
				{
					m_characterLanding = null;
				}
			}
			else
			{
				m_characterLanding = null;
			}
		}
		else
		{
			PagedScrolling();
			m_scrollSpeed = m_scrollSpeed.Clamp(-m_speedMax, m_speedMax);
		}

		// Steps shorter than 0.001 units count as settled: movement is zeroed and the photo button
		// enabled, while any larger step disables it.
		var scrollDist = m_scrollSpeed * Time.deltaTime;
		if (scrollDist.Abs() < 0.001f)
		{
			scrollDist = 0f;
			Game.UI.CharacterSelect.m_photoButton.EnableButton();
		}
		else
		{
			Game.UI.CharacterSelect.m_photoButton.DisableButton();
		}

		Scroll(scrollDist);
		for (int i = 0; i < m_pages.Length; i++)
		{
			// Each page's position relative to the screen in page widths: 0 for the centred page
			// and about -1 or +1 for its neighbours.
			Game.UI.CharacterSelect.SetPos(i, (m_pages[i].Offset + m_scroll) / PAGE_WIDTH);

			if (m_pages[i].IsPremium())
			{
				Game.UI.CharacterSelect.SetPremiumPanelPos(m_pages[i].Offset + m_scroll);
			}
		}

		SetPagePositions();
	}

	private void Update()
	{
	}

	/// <summary>
	/// Speed is ten times the remaining distance to the target: target page 2 with m_scroll -9
	/// gives (-18 + 9) * 10 = -90, which FixedUpdate clamps to -20 with the default m_speedMax.
	/// </summary>
	private void PagedScrolling()
	{
		m_scrollSpeed = 0f;
		var dist = -m_targetPage * PAGE_WIDTH;
		m_scrollSpeed = dist - m_scroll;
		m_scrollSpeed *= 10f;
	}

	/// <summary>
	/// One character position on a page; it owns the grab node spawned for it and the character
	/// attached there, creating them only while the slot is on screen and destroying them when it
	/// leaves.
	/// </summary>
	public class SelectionSlot
	{
		public GrabNode m_node;
		private const float OFF_SCREEN_DIST = 3f;
		public int m_slotIndex;
		/// <summary>
		/// Template name of the character shown here; null marks an unused slot that CheckOnScreen
		/// ignores.
		/// </summary>
		private string m_char;
		private bool m_unlocked;
		/// <summary>
		/// True for the slot reserved for the landing character; OnScreen spawns no character for
		/// it and OffScreen clears it.
		/// </summary>
		private bool m_freeSlot;
		/// <summary>
		/// Starts true so the first CheckOnScreen that finds the slot visible calls OnScreen.
		/// </summary>
		private bool m_offScreen = true;
		private Transform m_parent;
		private Vector2 m_pos = Vector2.zero;

		public bool IsUsed()
		{
			return m_char != null;
		}

		public string GetCharacter()
		{
			return m_char;
		}

		public void Init(Vector2 pos, Transform parent, int slotIndex)
		{
			m_pos = pos;
			m_parent = parent;
			m_slotIndex = slotIndex;
		}

		public void SetPos(Vector2 pos)
		{
			m_pos = pos;
		}

		public bool HasCharacterAttached()
		{
			return m_node.NotNullOrDespawned() && m_node.Grabber.NotNull();
		}

		public void SetCharacter(string character, bool unlocked, bool freeSlot)
		{
			m_unlocked = unlocked;
			m_char = character;
			m_offScreen = true;
			m_freeSlot = freeSlot;
		}

		public void RespawnCharacter()
		{
			if (m_node.NotNullOrDespawned() && m_char.NotNull())
			{
				// Spawns half a unit below the node and force-attaches, the same placement
				// OnScreen uses.
				var newChar = (Character)Game.Entities.Spawn("character", m_char, m_node.Transform.position + new Vector3(0f, -0.5f, 0f));
				if (newChar.NotNullOrDespawned())
				{
					newChar.SetUpHatForLocal();
					newChar.ForceAttach(m_node);
				}
			}
		}

		private void OnScreen()
		{
			if (m_node.IsNullOrDespawned())
			{
				// The node template depends on whether the character is unlocked, and odd and even
				// slot indices get different sorting types.
				m_node = (GrabNode)Game.Entities.Spawn("grabNode", m_unlocked ? "tplCharSelect" : "tplCharSelectLocked", m_parent.position + m_pos.ToVector3());
				m_node.Transform.SetParent(m_parent);
				m_node.SetSorting(m_slotIndex.IsOdd() ? GrabNode.SetSortingType.ODD : GrabNode.SetSortingType.EVEN);
			}

			if (!m_freeSlot && m_char.NotNull())
			{
				// No character is spawned for the free slot or when the current player already
				// uses this template, so the same character is not shown twice.
				if (Game.Player == null || Game.Player.Template.name != m_char)
				{
					var character = (Character)Game.Entities.Spawn("character", m_char, m_node.Transform.position + new Vector3(0f, -0.5f, 0f));
					if (character.NotNullOrDespawned())
					{
						// Locked characters appear as a silhouette, except premium ones, which are
						// shown in full with their hat set up.
						if (!m_unlocked && character.Template.Occurence != CharacterTemplate.OccurenceType.PREMIUM)
						{
							character.SpecialMode = Character.SpecialModeType.SILLOUETTE;
						}
						else
						{
							character.SetUpHatForLocal();
						}
						character.ForceAttach(m_node);
					}
				}
			}
		}

		private void OffScreen()
		{
			if (m_node.NotNullOrDespawned())
			{
				// The attached character is despawned and detached before the node itself is
				// despawned.
				if (m_node.Grabber.NotNull())
				{
					m_node.Grabber.Despawn();
					m_node.Detach();
				}
				m_node.Despawn();
			}
			m_node = null;
			// Clearing the free flag makes the slot spawn its character normally if it scrolls
			// back into view.
			m_freeSlot = false;
		}

		internal void Release()
		{
			OffScreen();
		}

		internal void CheckOnScreen()
		{
			if (IsUsed())
			{
				float pos;
				// World x of the slot is the page container's x plus the slot's own x; beyond
				// ±7.425 it counts as off screen, and only a change of state spawns or despawns
				// anything.
				pos = m_parent.position.x + m_pos.x;

				bool offScreen = pos < -7.425f || pos > 7.425f;

				if (offScreen != m_offScreen)
				{
					if (offScreen)
					{
						OffScreen();
					}
					else
					{
						OnScreen();
					}
				}
				m_offScreen = offScreen;
			}
		}

		internal GrabNode GetNode()
		{
			return m_node;
		}
	}

	/// <summary>
	/// Read by the next InitSession, which then starts on the premium set and flags no slot as
	/// free.
	/// </summary>
	internal void SetSkipToPremium(bool p)
	{
		m_skipToPremium = p;
	}

	public bool SkippingToPremium
	{
		get
		{
			return m_skipToPremium;
		}
	}

	private void SetPage(int p)
	{
		if (p != m_page)
		{
			// direction is the signed number of pages moved; the dots are updated before the pages
			// are recycled.
			int direction = p - m_page;
			m_page = p;
			SetDotNav();
			ShiftPages(direction);
		}
	}

	private void SetDotNav()
	{
		int setIndex;
		var currSet = GetCurrentSet(out setIndex);
		Game.UI.CharacterSelect.SetPage(setIndex, currSet);
	}

	private void ShiftPages(int direction)
	{
		// The page behind the move jumps three widths ahead and is refilled: centre 1 with
		// direction +1 picks element 0, adds 27 to its offset, loads set m_page + 1 and makes
		// element 2 the centre.
		int index = (m_centerPageIndex - direction).Wrap(0, m_pages.Length);
		m_pages[index].ShiftOffset(PAGE_WIDTH * m_pages.Length * direction);
		int setIndex = (m_page + direction).Wrap(0, m_availableSets.Count);
		// Refilled pages get no free slot, so only pages filled by InitSession carry the landing
		// character's reserved slot.
		m_pages[index].SetCharacterPage(m_availableSets[setIndex],null);
		Game.UI.CharacterSelect.SetPageTexture(index, m_availableSets[setIndex]);
		m_centerPageIndex += direction;
		m_centerPageIndex = m_centerPageIndex.Wrap(0, m_pages.Length);
	}

	private void SetPagePositions()
	{
		for (int i = 0; i < m_pages.Length; i++)
		{
			// SetScroll also runs each slot's on-screen check, so this call is what spawns and
			// despawns slot contents.
			m_pages[i].SetScroll(m_scroll);
		}
	}

	public void OnMouseUp()
	{
	}

	public void OnMouseDrag()
	{
	}

	internal void RespawnOnEmpty(CharacterTemplate characterTemplate)
	{
		// Acts only when no page change is pending; the centre page then respawns the template
		// into any slot holding it without an attached character.
		if (m_targetPage == m_page)
		{
			m_pages[m_centerPageIndex].RespawnOnEmpty(characterTemplate);
		}
	}

	internal int GetNumAvailable()
	{
		return m_availableSets.Count;
	}

	private CharacterPage GetCurrentPage()
	{
		return m_pages[m_centerPageIndex];
	}

	private CharacterSet GetCurrentSet(out int setIndex)
	{
		// m_page can be any integer, so it is wrapped into the list before indexing.
		setIndex = m_page.Wrap(0, m_availableSets.Count);
		return m_availableSets[setIndex];
	}

	public void TakeScreenie(ref string shareString, Action<RenderTexture> OnComplete)
	{
		int setIndex;
		var currSet = GetCurrentSet(out setIndex);
		// Attached characters are told a photo is being taken before the capture is set up.
		GetCurrentPage().OnTakePhoto();

		if (m_screenieTextName.NotNull())
		{
			m_screenieTextName.SetLocalisionTerm(currSet.DisplayName);
			m_screenieTextName.color = currSet.TextColor;
			m_screenieTextName.GetComponent<Outline>().effectColor = currSet.TextOutlineColor;
		}

		int numCurrentUnlocked = currSet.NumUnlockedCharacters();
		var unlockNum = numCurrentUnlocked.ToString();

		int numCurrentTotal = currSet.GetNumCharacters();
		var totalNum = numCurrentTotal.ToString();

		if (m_screenieTextInfo.NotNull())
		{
			if (currSet.IsRare)
			{
				m_screenieTextInfo.SetLocalisionTerm(TermDefines.RARE);
			}
			else
			{
				// Non-rare sets show progress as unlocked over total, so 3 of 5 becomes "3 / 5".
				m_screenieTextInfo.SetTextNonLocalised(string.Format("{0} / {1}", unlockNum, totalNum));
			}
			m_screenieTextInfo.color = currSet.TextColor;
			m_screenieTextInfo.GetComponent<Outline>().effectColor = currSet.TextOutlineColor;
		}

		string customMsg = StringTable.GetString("GAME/SHARE_CHARACTERSET_MSG");
		if (customMsg.NotNullOrEmpty())
		{
			m_shareTextBuild.Clear();
			// The localised format gets the title-cased set name, the unlocked count and the
			// total; a space and a fixed address follow.
			m_shareTextBuild.AppendFormat(customMsg, StringTable.Localise(currSet.DisplayName).ToTitleCase(), unlockNum, totalNum);
		}
		m_shareTextBuild.Append(' ');
		m_shareTextBuild.Append("http://link.example/game");

		shareString = m_shareTextBuild.ToString();

		if (m_screenieBGTex.NotNull() && currSet.BgTex.NotNull())
		{
			m_screenieBGTex.sprite = currSet.BgTex;
		}

		if (m_screenieDetail.NotNull() && currSet.BgDetail.NotNull())
		{
			// Rare, premium and seasonal sets use the rare detail size, canvas scale 0.009375 and
			// orthographic size 3, others 0.0125 and 4; both pairs give scale over size of
			// 0.003125, so the canvas covers the same share of the view.
			if (currSet.Occurence == CharacterTemplate.OccurenceType.RARE ||
			    currSet.Occurence == CharacterTemplate.OccurenceType.PREMIUM ||
			    currSet.Occurence == CharacterTemplate.OccurenceType.SEASONAL) //Wanting the rare size.
			{
				m_screenieDetail.rectTransform.sizeDelta = UIDefines.m_detailSizeRarePhoto;
				m_canvas.SetLocalScale2D(new Vector2(0.009375f, 0.009375f));
				m_screenieCam.GetComponent<Camera>().orthographicSize = 3f;
			}
			else
			{
				m_screenieDetail.rectTransform.sizeDelta = UIDefines.m_detailSizeRegularPhoto;
				m_canvas.SetLocalScale2D(new Vector2(0.0125f, 0.0125f));
				m_screenieCam.GetComponent<Camera>().orthographicSize = 4f;
			}

			m_screenieDetail.sprite = currSet.BgDetail;
			m_screenieDetail.color = currSet.DetailColor;
		}


		if (m_screenieVignette.NotNull() && currSet.BgTex.NotNull())
		{
			m_screenieVignette.color = currSet.VignetteColor;
		}

		// OnComplete goes to the camera, which delivers the rendered texture; ReleaseScreenShot
		// calls the camera's Release.
		m_screenieCam.TakeScreenie(OnComplete);
	}

	internal void ReleaseScreenShot()
	{
		m_screenieCam.Release();
	}

	/// <summary>
	/// Makes the first attached character on the centre page jump; nothing happens if no slot has
	/// one.
	/// </summary>
	internal void OnPurchasePremiumCharacter()
	{
		var page = GetCurrentPage();
		var character = page.GetFirstCharacter();
		if (character.NotNull())
		{
			character.ForceJumpUp();
		}
	}

	/// <summary>
	/// One page of five slots under its own container object; m_offset places it along the strip
	/// and SetScroll moves the container to scroll + offset.
	/// </summary>
	public class CharacterPage
	{
		private const float BASE_Y = 0.2f;
		private const float BASE_Y_RARE = -0.4f;
		private const float BASE_X_PREMIUM = -2.14f;
		private const float BASE_Y_PREMIUM = -0.58f;
		private const float STAGGER_Y = -1.4f;
		private float SPACING = 1.4f;
		private float m_offset;
		private CharacterSet m_currentSet;
		private SelectionSlot[] m_slots = new SelectionSlot[5];

		GameObject m_container;

		public CharacterPage(Transform trans)
		{
			Init(trans);
		}

		public float Offset
		{
			get
			{
				return m_offset;
			}
		}

		public void Init(Transform trans)
		{
			m_container = new GameObject("page");
			m_container.transform.SetParent(trans, false);
			for (int i = 0; i < m_slots.Length; i++)
			{
				m_slots[i] = new SelectionSlot();
			}
		}

		public void InitSession()
		{
			for (int i = 0; i < m_slots.Length; i++)
			{
				var y = (i % 2) != 0 ? STAGGER_Y : BASE_Y;
				// Five slots at spacing 1.4 give x of -2.8, -1.4, 0, 1.4 and 2.8, with odd slots
				// lowered to -1.4 and even ones at 0.2.
				var x = (i - (m_slots.Length / 2)) * SPACING;
				m_slots[i].Init(new Vector2(x, y), m_container.transform, i);
			}
		}

		public bool IsPremium()
		{
			return m_currentSet.Occurence == CharacterTemplate.OccurenceType.PREMIUM;
		}

		public void SetCharacterPage(CharacterSet set,string freeSlotCharacter)
		{
			m_currentSet = set;
		    int i;
			for (i=0;i<m_slots.Length;i++)
			{
				// Slot i takes the set's character i; an empty name leaves the slot unused so it
				// shows nothing.
				var character = set.GetCharacter(i);
				if (character.NotNullOrEmpty())
				{
					m_slots[i].SetCharacter(character, Game.Inventory.IsCharacterUnlocked(character), character == freeSlotCharacter);
				}
				else
				{
					m_slots[i].SetCharacter(null, false, false);
				}
			}

			// NORMAL restores the staggered row; rare, seasonal and premium sets move only slot 0,
			// and a premium set with no unlocked character puts it at (-2.14, -0.58) instead of
			// (0, -0.4). Other slots keep their earlier positions.
			switch (set.Occurence)
			{
				case CharacterTemplate.OccurenceType.NORMAL:
					{
						for (i = 0; i < m_slots.Length; i++)
						{
							var y = (i % 2) != 0 ? STAGGER_Y : BASE_Y;
							var x = (i - (m_slots.Length / 2)) * SPACING;
							m_slots[i].SetPos(new Vector2(x, y));
						}
					}
					break;
				case CharacterTemplate.OccurenceType.RARE:
				case CharacterTemplate.OccurenceType.SEASONAL:
					{
						m_slots[0].SetPos(new Vector2(0,BASE_Y_RARE));
					}
					break;
				case CharacterTemplate.OccurenceType.PREMIUM:
					{
						if (set.HasUnlockedCharacters())
						{
							m_slots[0].SetPos(new Vector2(0, BASE_Y_RARE));
						}
						else
						{
							m_slots[0].SetPos(new Vector2(BASE_X_PREMIUM, BASE_Y_PREMIUM));
						}
					}
					break;
			}


		}

		internal void SetOffset(float p)
		{
			m_offset = p;
		}

		internal void ShiftOffset(float p)
		{
			m_offset += p;
		}

		internal void SetScroll(float scroll)
		{
			m_container.transform.SetLocalPosX(scroll + m_offset);
			for (int i = 0; i < m_slots.Length; i++)
			{
				m_slots[i].CheckOnScreen();
			}
		}

		internal void Release()
		{
			for (int i = 0; i < m_slots.Length; i++)
			{
				m_slots[i].Release();
			}
		}

		/// <summary>
		/// Returns the node of the first slot without an attached character; that node is null when
		/// the slot is unused or off screen, which FixedUpdate treats as no free node.
		/// </summary>
		internal GrabNode GetFreeNode()
		{
			for (int i = 0; i < m_slots.Length; i++)
			{
				if (!m_slots[i].HasCharacterAttached())
				{
					return m_slots[i].GetNode();
				}
			}
			return null;
		}

		internal void RespawnOnEmpty(CharacterTemplate characterTemplate)
		{
			for (int i = 0; i < m_slots.Length; i++)
			{
				// Matches the slot's name against the template id and skips slots that already
				// have a character attached.
				if (m_slots[i].GetCharacter() == characterTemplate.Id && !m_slots[i].HasCharacterAttached())
				{
					m_slots[i].RespawnCharacter();
				}
			}
		}

		internal void OnTakePhoto()
		{
			for (int i = 0; i < m_slots.Length; i++)
			{
				if (m_slots[i].HasCharacterAttached())
				{
					m_slots[i].m_node.Grabber.OnPhotoTaken();
				}
			}
		}

		internal Character GetFirstCharacter()
		{
			for (int i = 0; i < m_slots.Length; i++)
			{
				if (m_slots[i].HasCharacterAttached())
				{
					// Grabber is the character attached to the node.
					return m_slots[i].GetNode().Grabber;
				}
			}
			return null;
		}
	}
}
