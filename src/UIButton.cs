/*
 * Extends Unity's Button with a mechanical press look: while the button is held, a base image
 * swaps sprite and size and a sticker image darkens and shrinks. The sticker colour comes from the
 * current theme or live event, chosen by m_colorType, and is refreshed on enable and on
 * theme-change events. Back buttons sit in Game.UI.BackButtonStack while enabled, and only the
 * topmost one turns an Escape press into a submit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class UIButton : Button 
{
	[SerializeField]
	private Image m_unpressedButton;
	[SerializeField]
	private Image m_sticker;
    [SerializeField]
    private Sprite m_pressedSprite;
    [SerializeField]
    private Sprite m_unPressedSprite;
	[SerializeField]
	private bool m_isBackButton;
	[SerializeField]
	private ThemeTemplate.ButtonColorType m_colorType;
	[SerializeField]
	private bool m_isMechanicalButton = true;

	private RectTransform m_rectTrans;
	private float m_timer;
	/// <summary>
	/// Pixels taken off each dimension at full press. Init turns this into a scale; a 100x50 rect
	/// gives (90/100, 40/50) = (0.9, 0.8).
	/// </summary>
	private float m_fullDownReduction = 10f;
	private Vector2 m_fullDownScale;
	private Sprite m_originalSticker;
	private bool m_buttonInitialized;

	public bool IsBackButton { get { return m_isBackButton; } set { m_isBackButton = value; } }

	private Color m_stickerColor;
	private bool m_disabled = false;

    protected override void Awake()
    {
        base.Awake();

		if(Application.isPlaying)
		{
			Init();
		}
    }

	void OnThemeChanged(ThemeTemplate theme)
	{
		SetThemeColor(theme);
	}

	public void SetButtonType(ThemeTemplate.ButtonColorType type)
	{
		m_colorType = type;
		SetThemeColor(Game.Inventory.CurrentTheme);
	}

	public void SetLocalizedText(string key)
	{
		Text text = GetComponentInChildren<Text>();
		if(text != null)
		{
			text.SetLocalisionTerm(key);
		}
	}

	private void SetThemeColor(ThemeTemplate theme)
	{
		if(m_colorType != ThemeTemplate.ButtonColorType.NONE)
		{
			// EVENT buttons use the live event colour, or else the SUBTLE colour of
			// Game.Inventory.CurrentTheme rather than the theme passed in.
			if(m_colorType == ThemeTemplate.ButtonColorType.EVENT)
			{
				if(Game.LiveEvents.IsEventLive())
				{
					m_stickerColor = Game.LiveEvents.GetEventColor();
				}
				else
				{
					m_stickerColor = Game.Inventory.CurrentTheme.GetButtonColor(ThemeTemplate.ButtonColorType.SUBTLE);
				}
			}
			else
			{
				m_stickerColor = theme.GetButtonColor(m_colorType);
			}
			m_sticker.color = m_stickerColor;
		}
	}

	public void SetStickerColor(Color color)
	{
		m_stickerColor = color;
		m_sticker.color = m_stickerColor; 
	}

	/// <summary>
	/// Guarded so it runs once, from Awake at play time or from EnableButton. It subscribes to
	/// theme changes only when a colour type is set, and OnDestroy unsubscribes.
	/// </summary>
	public void Init()
    {
		if(!m_buttonInitialized)
		{
	        m_rectTrans = GetComponent<RectTransform>();
	        // The press scale is computed from the rect size at first Init; later size changes do
	        // not update it.
	        m_fullDownScale = new Vector2((m_rectTrans.rect.width - m_fullDownReduction) / m_rectTrans.rect.width, (m_rectTrans.rect.height - m_fullDownReduction) / m_rectTrans.rect.height);

	        if (m_sticker.NotNull())
	        {
	            m_originalSticker = m_sticker.sprite;
				m_stickerColor = m_sticker.color;
	        }
			m_buttonInitialized = true;
			if(m_colorType != ThemeTemplate.ButtonColorType.NONE)
				Game.Inventory.OnThemeChangedAction += OnThemeChanged;

			m_disabled = false;
		}

    }

	void Update()
	{
		if(m_isBackButton)
		{
			PointerEventData eventData = new PointerEventData(EventSystem.current);

			
			// Escape submits only when the fader is inactive, the challenge title is interactable,
			// this button is last in the stack and no rewarded video is showing. Going through
			// ExecuteEvents runs the button's normal submit handling.
			if(Input.GetKeyDown(KeyCode.Escape) && !Game.UI.Fader.gameObject.activeSelf && Game.UI.ChallengeTitle.IsInteractable() && Game.UI.BackButtonStack[Game.UI.BackButtonStack.Count-1] == this)
			{
				if(!Game.AdManager.IsShowingRewardedVideo())
				{
					ExecuteEvents.Execute(gameObject, eventData, ExecuteEvents.submitHandler);
				}
			}
		}
	}

    public void Click()
    {
		if(IsInteractable())
			Sound.Play("uiButtonClick");
    }

    public void ButtonUp()
    {
		if(IsInteractable())
		{
			SetButtonUnpressed();
			Sound.Play("uiButtonUp");
		}
    }

	public void ButtonDown()
    {
		if(IsInteractable())
		{
			SetButtonPressed();
			Sound.Play("uiButtonDown");
		}
    }

	/// <summary>
	/// Leaves the button looking pressed and not interactable; ProtrudeButton restores the raised
	/// look and makes it interactable again.
	/// </summary>
	public void RetractButton()
	{
		m_unpressedButton.sprite = m_pressedSprite;
        m_unpressedButton.rectTransform.sizeDelta = new Vector2(0f, 0f);
        m_timer = 0f;
		m_sticker.color = m_stickerColor * UIDefines.DARKENED;
        m_sticker.transform.SetLocalScale2D(m_fullDownScale);
		interactable = false;
	}

	public bool ButtonEnabled 
	{
		get
		{
			return interactable;
		}
		set
		{
			if(value)
			{
				EnableButton();
			}
			else
			{
				DisableButton();
			}
		}
	}

	/// <summary>
	/// m_disabled makes SetButtonUnpressed keep the sticker grey after a release.
	/// </summary>
	public void DisableButton()
	{
        m_sticker.color = Color.grey;
		m_disabled = true;
		interactable = false;
	}

	public void EnableButton()
	{
		Init();
		m_sticker.color = m_stickerColor;
		interactable = true;
		m_disabled = false;
	}

	public void ProtrudeButton()
	{
        m_unpressedButton.sprite = m_unPressedSprite;
        m_unpressedButton.rectTransform.sizeDelta = new Vector2(40f, 40f);
        m_timer = 0f;
        m_sticker.color = m_stickerColor;
        m_sticker.transform.localScale = Vector3.one;
		interactable = true;
	}

    void SetButtonUnpressed()
    {
		// The base image changes only for mechanical buttons, but the sticker is always reset.
		if(m_isMechanicalButton)
		{
			m_unpressedButton.sprite = m_unPressedSprite;
			m_unpressedButton.rectTransform.sizeDelta = new Vector2(40f, 40f);
			m_unpressedButton.transform.SetLocalScale2D(Vector2.one);
		}
		if(!m_disabled)
		{
			m_sticker.color = m_stickerColor;
		}
		else
		{
			m_sticker.color = Color.gray;
		}
		
        m_sticker.transform.localScale = Vector3.one;
    }

    void SetButtonPressed()
    {
		if(m_isMechanicalButton)
		{
			m_unpressedButton.sprite = m_pressedSprite;
	        m_unpressedButton.rectTransform.sizeDelta = new Vector2(0f, 0f);
	        m_unpressedButton.transform.SetLocalScale2D(m_fullDownScale);
		}
        m_sticker.color = m_stickerColor * UIDefines.DARKENED;
        m_sticker.transform.SetLocalScale2D(m_fullDownScale);
    }
	protected override void OnEnable()
	{
		base.OnEnable();
		if(Application.isPlaying)
		{
			if(m_isBackButton)
			{
				// Enabling in hierarchy order fixes the stack order, and that order decides which
				// back button takes Escape.
				Game.UI.BackButtonStack.Add(this);
			}

			//This is here to make sure it gets updated.
			SetThemeColor(Game.Inventory.CurrentTheme);
			SetButtonUnpressed();
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if(Application.isPlaying)
		{
			if(m_isBackButton)
			{
				Game.UI.BackButtonStack.Remove(this);
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if(Application.isPlaying)
		{
			Game.Inventory.OnThemeChangedAction -= OnThemeChanged;
		}
	}
} 
