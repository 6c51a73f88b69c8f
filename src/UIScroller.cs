/*
 * Runs the character-select overlay. It slides and labels the page backings for each character
 * set, shows a premium random-bundle panel in place of the camera, takes photos of the scene, and
 * previews themes and theme bundles in a sliding info panel. SetPage, SetPageTexture and SetPos
 * update the pages. The theme arrow handlers step through Game.Offers theme offers and route each
 * result through OnThemeOfferChanged and then OnThemeChanged. Show must run each time the screen
 * opens: it decides which prompts appear and re-arms the Escape exit that Update checks. Two flags
 * track the info panel's show and hide tweens, so repeated calls do not restart a running
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScroller : MonoBehaviour
{
	public UIButton m_buttonLeft;
	public UIButton m_buttonRight;
	public UIButton m_buttonThemeLeft;
	public UIButton m_buttonThemeRight;
	public UIButton m_photoButton;
    [SerializeField]
    private UICharacterSelectBacking[] m_rects;
    [SerializeField]
    private GameObject m_retakeIcon;
    [SerializeField]
    private GameObject m_cameraIcon;
    [SerializeField]
    private Text m_pageTitle;
    [SerializeField]
    private Text m_themeTitle;
    [SerializeField]
    private Text m_themeStatus;
    [SerializeField]
    private Text m_rareText;
    [SerializeField]
    private UIDotNavigation m_dots;
    [SerializeField]
    private RectTransform m_premiumInfo;
    [SerializeField]
    private Text m_premiumPrice;
    [SerializeField]
    private Text m_themeDesc;
    [SerializeField]
    private Text m_themePrice;
    [SerializeField]
    private GameObject m_themeSelect;
    [SerializeField]
	private GameObject m_slingToSelect;
    [SerializeField]
    private GameObject m_singleTheme;
    [SerializeField]
    private GameObject m_themeBundle;
    [SerializeField]
    private Text m_themeBundleDesc;
    [SerializeField]
    private GameObject m_themeInfo;
    [SerializeField]
    private GameObject m_themeHint;
    [SerializeField]
    private Text m_themeHintText;
    [SerializeField]
    private GameObject m_themeBonus;
    [SerializeField]
    private Text m_themeBundleBonusCoins;
	[SerializeField]
	private GameObject m_newTheme;

	private Vector2 m_themeInfoOriginalPos;
	private bool m_showingThemeInfo;
    private bool m_hidingThemeInfo;

	private const float MATTYS_MAGIC_EIGHTY = 80;
	
	public UIDotNavigation Dots {
		get { return m_dots; }
	}

	void Awake()
	{
		// The panel's resting position is cached before any tween moves it. ShowThemeInfo and
		// HideThemeInfo slide to and from a point 700 units below it.
		m_themeInfoOriginalPos = new Vector2(m_themeInfo.transform.localPosition.x,m_themeInfo.transform.localPosition.y);
        // Fills the theme title, status and info panel for the theme active at startup, before any
        // offer has been browsed.
        OnThemeChanged(Game.Inventory.CurrentTheme);
    }

    /// <summary>
    /// Set by SetSkipToThemeBundle and consumed in Update only once no character is swinging, so
    /// the jump to the bundle waits for characters to settle. Show also withholds the theme hint
    /// while it is set.
    /// </summary>
    private bool m_skipToThemeBundle = false;

	void Update()
	{
		// Check if character swinging
		bool isCharacterMoving = false;
		System.Collections.Generic.List<EntityBase>.Enumerator it;
		// A character counts as moving when any active "character" entity is not attached. The
		// first detached one found ends the scan.
		if (Game.Entities.GetActiveEntities("character", out it))
		{
			while (it.MoveNext())
			{
				Character ch = it.Current as Character;
				if(!ch.IsAttached)
				{
					isCharacterMoving = true;
					break;
				}
			}
		}
		
		// Escape is ignored while the photo dialog is open. Otherwise it always dismisses the
		// theme hint, but it leaves for the title only when no character is swinging.
		if (Input.GetKeyDown(KeyCode.Escape) && !Game.UI.PhotoDialog.IsOpen()) 
		{
			if(m_themeHint.NotNull() && m_themeHint.activeSelf) m_themeHint.SetActive(false);

			if(!isCharacterMoving && !m_transitioningOut)
			{
				GoBackToTitle();
				// Blocks further Escape presses from calling GoBackToTitle again until Show clears
				// the flag.
				m_transitioningOut = true;
			}
		}
		
		// Disable swiping while character moving
		m_buttonLeft.interactable = !isCharacterMoving && Game.Level.CharSelect.GetNumAvailable() > 1;
		// Character paging needs more than one available character and no swinging character.
		// Theme paging only needs no swinging character.
		m_buttonRight.interactable = !isCharacterMoving && Game.Level.CharSelect.GetNumAvailable() > 1;
		m_buttonThemeLeft.interactable = !isCharacterMoving;
		m_buttonThemeRight.interactable = !isCharacterMoving;

        UpdateRandomCharacterInfo();
        
        if (m_skipToThemeBundle && !isCharacterMoving)
        {
            m_skipToThemeBundle = false;
            SkipToThemeBundle();
        }
	}
	
	public void OnClickThemeUnlock()
	{
		ThemeTemplate newTheme = Game.Inventory.CurrentTheme;

		Game.Offers.AcceptCurrentOffer();
	}

	public void OnClickBackFromTheme()
	{
		// Reverts the previewed theme to the selected one and refreshes the labels for it before
		// the offer is cleared.
		Game.Inventory.SetThemeToSelected();
		OnThemeChanged(Game.Inventory.CurrentTheme);
		Game.Offers.ClearCurrentOffer();
	}
	
	public void GoBackToTitle()
	{
		// The same revert as OnClickBackFromTheme, done before switching to the title screen.
		Game.Inventory.SetThemeToSelected();
		Game.UI.ToTitle();
		Game.Offers.ClearCurrentOffer();
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);

        ShowRetakeIcon(false);

		// The theme selector appears once at least two themes are unlocked, or once the
		// "seenThemes" tutorial event is registered.
		if(Game.Inventory.GetNumUnlockedThemes(true) >= 2 || Game.Save.FirstTimeEvents.IsTutorialEventRegistered("seenThemes"))
		{
			m_themeSelect.SetActive(true);
		}
		else
		{
			m_themeSelect.SetActive(false);
		}

		bool enableButtons = Game.Level.CharSelect.GetNumAvailable() > 1;
		m_buttonLeft.interactable = enableButtons;
		m_buttonRight.interactable = enableButtons;

		// With three or more unlocked characters and a pending free-theme prompt, the hint names
		// that theme and the prompt is acknowledged. This branch takes priority over the ordinary
		// theme hint.
		if(Game.Inventory.UnlockedCharacters.Count >= 3 && Game.Offers.ShouldShowFreeThemePrompt())
		{
			OfferManager.ThemeOffer theme = Game.Offers.GetCurrentFreeTheme();

			m_themeSelect.SetActive(true);
			m_themeHint.SetActive(true);
            m_themeHintText.text = string.Format(StringTable.Localise("GAME/FREE_THEME_HINT"), StringTable.Localise(theme.m_theme.DisplayName));
			Game.Offers.AcknowledgeFreeTheme();
		}
		else if(m_themeHint != null)
        {
            // The ordinary hint is shown or hidden only when no bundle jump is pending. If a jump
            // is pending, the hint keeps whatever state it already had.
            if(!m_skipToThemeBundle) //Don't show hint if we're about to jump to bundle
            {
            	if (NeedsThemeHint())
            	{
            		m_themeSelect.SetActive(true);
            		m_themeHint.SetActive(true);
                	m_themeHintText.text = StringTable.Localise("GAME/THEME_HINT");
            	}
            	else
            	{
            		m_themeHint.SetActive(false);
            	}
            }
        }
		
		// The sling-to-select prompt is shown exactly when the theme selector is hidden, after
		// every branch above has settled the selector.
		m_slingToSelect.SetActive(!m_themeSelect.activeSelf);

		UpdateNewThemeBadge();

		m_transitioningOut = false;
	}
	
	private bool NeedsThemeHint()
	{
		// Requires four or more unlocked characters, "seenThemes" not yet registered, and
		// CharSelect not skipping to premium. Dismissing an active hint in OnClickNextTheme
		// registers "seenThemes", which turns this off.
		return Game.Inventory.UnlockedCharacters.Count >= 4 &&
			  !Game.Save.FirstTimeEvents.IsTutorialEventRegistered("seenThemes") &&
			  !Game.Level.CharSelect.SkippingToPremium;
	}

    /// <summary>
    /// Changes state of the photo icon to whether we can currently take a photo or reset it for the user
    /// </summary>
    public void ShowRetakeIcon(bool visible = true)
    {
        // Show passes false and TakeScreenie uses the default true. SetUpRandomPurchase hides the
        // icon directly on premium pages.
        m_retakeIcon.SetActive(visible);
    }

    public virtual void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public void SetPos(int index, float distance) 
	{
		// Distance is measured in page widths: a distance of 0.5 on a rect 800 wide gives x = 400.
		// The y position is left unchanged.
		float xDif = distance * m_rects[index].Transform.sizeDelta.x;
		m_rects[index].Transform.anchoredPosition = new Vector2(xDif, m_rects[index].Transform.anchoredPosition.y);
	}
	
	internal void SetPremiumPanelPos(float distance)
	{
	}
	
	internal void SetPage(int page, CharacterSet set) 
	{
        // Stored first, because the title, rare label and SetUpRandomPurchase all read
        // m_currentSet.
        m_currentSet = set;
        if (m_dots.NotNull())
        {
        	m_dots.SetSelectedPage(page);
        }
        // Update title box
        if (m_pageTitle)
        {
        	m_pageTitle.SetLocalisionTerm(m_currentSet.DisplayName);
        }
		// Update info boxes
		if (m_currentSet.Occurence == CharacterTemplate.OccurenceType.RARE || m_currentSet.Occurence == CharacterTemplate.OccurenceType.SEASONAL)
		{
			m_rareText.SetLocalisionTerm(TermDefines.RARE);
			m_rareText.gameObject.SetActive(true);
		}
		else
		{
			m_rareText.gameObject.SetActive(false);
		}
		
		SetUpRandomPurchase();
	}
	
	internal void SetPageTexture(int pageIndex, CharacterSet currentSet)
	{
		if (currentSet.Occurence == CharacterTemplate.OccurenceType.PREMIUM)
		{
			// The premium info panel is reparented under the premium page's rect so it scrolls
			// with that page. Passing false keeps its local layout rather than its world position.
			m_premiumInfo.SetParent(m_rects[pageIndex].transform, false);
		}
		
		m_rects[pageIndex].SetBacking(currentSet);
	}
	
	private void SetNextPageTexture(CharacterSet nextSet)
	{
		// Of the first two rects, the one farther from local x = 0 gets the next set's backing. A
		// tie goes to m_rects[0].
		UICharacterSelectBacking newRectSelect = m_rects[0];
		
		Vector3 pos = m_rects[1].Transform.localPosition;
		if (pos.x.Abs() > m_rects[0].Transform.localPosition.x.Abs())
		{
			newRectSelect = m_rects[1];
		}
		
		newRectSelect.SetBacking(nextSet);
	}
	
	public void TakeScreenie()
	{
		// A premium page counts only while "magicOrb" is still locked. On such a page the photo
		// button buys the random bundle instead of taking a picture.
		bool isPremium = m_currentSet.NotNull() && 
						 m_currentSet.Occurence == CharacterTemplate.OccurenceType.PREMIUM &&
						 !Game.Inventory.IsCharacterUnlocked("magicOrb", false);
		
		if (isPremium)
		{
			Game.Offers.BuyRandomBundle();
		}
		else 
		{
        	ShowRetakeIcon();
            Game.UI.DoPhotoFlash();
            // m_shareString is passed by reference so CharSelect can fill it. OnScreenieComplete
            // then hands it to the photo dialog with the captured texture.
            Game.Level.CharSelect.TakeScreenie(ref m_shareString, OnScreenieComplete);
        }

        
	}
	
	// We got a screenie! copy it into the screenie texture
	void OnScreenieComplete(RenderTexture tex)
	{
		Game.UI.PhotoDialog.Show(tex, m_shareString, UI.ShareLocation.CHAR_SELECT);
	}
	
	public void OnPurchasedRandom()
	{
		// Runs only while the scroller is active in the hierarchy. The CharSelect purchase
		// handling follows 0.6 seconds after the title is notified.
		if(gameObject.activeInHierarchy) //We're not may be deep into a theme transition already (i.e. other prompts have shown)
		{
			Game.UI.Title.OnPurchasedBundle();
			LeanTween.delayedCall(0.6f, RandomBundlePurchase1);
		}
	}
	
	void RandomBundlePurchase1()
	{
		Game.Level.CharSelect.OnPurchasePremiumCharacter();
	}

	private void SetUpRandomPurchase()
	{
		bool isPremium = m_currentSet.NotNull() && 
						 m_currentSet.Occurence == CharacterTemplate.OccurenceType.PREMIUM &&
						 !Game.Inventory.IsCharacterUnlocked("magicOrb", false);

		// The premium panel and its price show only on a locked premium page, which also hides the
		// camera icon and the retake icon.
		m_premiumInfo.gameObject.SetActive(isPremium);

		string price = Game.StoreManager.GetProductPriceById("com.torlavan.sling.random");
		// A null or empty store price is shown as "---".
		if (price.NotNullOrEmpty())
		{
			m_premiumPrice.text = price;

		} 
		else 
		{
			m_premiumPrice.text = "---";
		}

		m_premiumPrice.gameObject.SetActive(isPremium);

		m_cameraIcon.SetActive(!isPremium);

		if (isPremium) {
			m_retakeIcon.SetActive(false);
		}
	}

	[SerializeField] private Image m_buyButtonSprite;
	[SerializeField] private Gradient m_buyButtonColourCycle;

	private void UpdateRandomCharacterInfo()
	{
		if(m_premiumInfo.gameObject.activeSelf)
		{
			// Cycles the buy button through the gradient once per second. At 12.25 seconds since
			// level load, the gradient is sampled at 0.25.
			m_buyButtonSprite.color = m_buyButtonColourCycle.Evaluate(Time.timeSinceLevelLoad % 1.0f);
		}
	}

    private void SkipToThemeBundle()
    {
        OfferManager.ThemeOffer themeOffer = Game.Offers.SelectThemeBundleOffer();
        OnThemeOfferChanged(themeOffer);
    }

	public void OnClickNextTheme()
	{
        // Steps one offer forward. OnClickPrevTheme steps with -1.
        OfferManager.ThemeOffer themeOffer = Game.Offers.SelectNextThemeOffer(1);
        OnThemeOfferChanged(themeOffer);

        if (Game.UI.PhotoDialog.IsOpen())
        {
            Game.UI.PhotoDialog.Hide();
        }
		
        // Dismissing a visible hint by browsing forward registers "seenThemes". Browsing backward
        // does not.
        if (m_themeHint != null && m_themeHint.activeSelf)
        {
            m_themeHint.SetActive(false);
			Game.Save.FirstTimeEvents.RegisterTutorialEvent("seenThemes");
		}
	}
	
	public void OnClickPrevTheme()
	{
        OfferManager.ThemeOffer themeOffer = Game.Offers.SelectNextThemeOffer(-1);
        OnThemeOfferChanged(themeOffer);

        if (Game.UI.PhotoDialog.IsOpen())
        {
            Game.UI.PhotoDialog.Hide();
        }        
	}

    private void OnThemeOfferChanged(OfferManager.ThemeOffer themeOffer)
    {
        // The offer is marked viewed before any refresh, so the new-theme badge updated below
        // already accounts for it.
        themeOffer.SetViewed();

        // An offer with no single theme is treated as a bundle. It gets the bundle layout, a store
        // price looked up by its product id, and a coin reward.
        if (themeOffer.m_theme != null)
        {
            OnThemeChanged(themeOffer.m_theme);
        }
        else
        {
            //Bundle
            ShowThemeInfo();
            m_themeStatus.gameObject.SetActive(false);
            m_themeTitle.SetLocalisionTerm("GAME/SPECIAL");
            m_themeBundle.SetActive(true);
            m_singleTheme.SetActive(false);
            m_themeBonus.SetActive(false);
            m_themePrice.text = Game.StoreManager.GetProductPriceById(themeOffer.ProductId);

            // Null bundle entries leave null slots. The string[] is passed to string.Format as its
            // argument array, so {0}, {1} and so on map to the bundle's themes in order.
            string[] themeNames = new string[themeOffer.m_bundledThemes.Length];
            for (int i = 0; i < themeOffer.m_bundledThemes.Length; ++i)
            {
                if (themeOffer.m_bundledThemes[i].NotNull())
                {
                    //Hacky string insertion to lcalise to lower
                    string uppercaseName = themeOffer.m_bundledThemes[i].DisplayName + "_LOWER";
                    themeNames[i] = StringTable.Localise(uppercaseName);
                }
            }

            string bundleDesc = string.Format(StringTable.Localise("THEME/BUNDLE_DESC_2"), themeNames);
            m_themeBundleDesc.text = bundleDesc;
            m_themeBundleBonusCoins.text = themeOffer.m_coinReward.ToString();
            UpdateNewThemeBadge();
        }
    }
    
    private void UpdateNewThemeBadge()
    {
        if(m_newTheme != null)
        {
            // The badge is shown while Game.Offers reports any unviewed theme.
            m_newTheme.SetActive(Game.Offers.HasUnviewedThemes());
        }
    }

	private void OnThemeChanged(ThemeTemplate theme)
	{
        // A null theme updates only the new-theme badge.
        if (theme != null)
        {
            m_themeTitle.SetLocalisionTerm(theme.DisplayName);

            // Lock status is read from the inventory's current theme, not from the theme argument.
            if (Game.Inventory.IsThemeUnlocked(Game.Inventory.CurrentTheme, true))
            {
                if (Game.LiveEvents.IsTrialItem(Game.Inventory.CurrentTheme.Id))
                {
                    m_themeStatus.gameObject.SetActive(true);
                    m_themeStatus.color = theme.GetColor(ThemeTemplate.ColorType.THEME_NAME);
                    // An unlocked trial theme shows a free-theme status carrying the live event's
                    // title in upper case. Other unlocked themes show no status. Either way the
                    // info panel is hidden.
                    m_themeStatus.text = string.Format(StringTable.Localise("GAME/FREE_THEME"), Game.LiveEvents.GetTitle().ToUpper());
                }
                else
                {
                    m_themeStatus.gameObject.SetActive(false);
                }

                HideThemeInfo();
            }
            else
            {
                m_themeBundle.SetActive(false);
                m_singleTheme.SetActive(true);
                ShowThemeInfo();
                m_themeStatus.gameObject.SetActive(true);
                m_themeStatus.color = theme.GetColor(ThemeTemplate.ColorType.THEME_NAME);
                m_themeStatus.SetLocalisionTerm("GAME/THEME_LOCKED");
                m_themeDesc.SetLocalisionTerm(theme.DisplayDescription);
                // The bonus row appears only for a trial item whose bonus coin amount is above
                // zero.
                m_themeBonus.SetActive(Game.LiveEvents.IsTrialItem(theme.Id) && Game.LiveEvents.GetTrialItemBonusCoins(theme.Id) > 0);
                m_themePrice.text = Game.Offers.GetPriceForTheme(theme);
            }
        }
		
		UpdateNewThemeBadge();
    }

	/// <summary>
	/// Completion callback for both the show and hide tweens. Only a finished hide deactivates the
	/// panel, and both flags end up false.
	/// </summary>
	private void DestroyThemeInfoTween()
	{
		m_showingThemeInfo = false;
        
        if (m_hidingThemeInfo)
        {
            m_themeInfo.SetActive(false);
            m_hidingThemeInfo = false;
        }
		LeanTween.cancel(m_themeInfo);
	}


	internal void OnThemeUnlocked()
	{
        // Runs only while this object is active. It commits the current theme as selected, then
        // refreshes and leaves for the title.
        if (gameObject.activeSelf)
        {
            Game.Inventory.SetCurrentThemeAsSelected();
            OnThemeChanged(Game.Inventory.CurrentTheme);
            GoBackToTitle();
        }
	}

	private void ShowThemeInfo()
	{
        // Guarded so repeated calls during a show do not restart the bounce. The panel is placed
        // 700 units below its rest position and the sounds play only when it was inactive.
        if (!m_showingThemeInfo)
        {
			if (!m_themeInfo.activeSelf)
			{
				m_themeInfo.SetActive(true);
				m_themeInfo.transform.localPosition = m_themeInfoOriginalPos - new Vector2(0, 700);
				Game.UI.PlayWhooshSound();
                LeanTween.delayedCall(0.15f, Game.UI.PlayBounceSound);
			}

            // Cancels any running hide tween on the panel before starting the move back up.
            LeanTween.cancel(m_themeInfo);


			LeanTween.moveLocal(m_themeInfo, m_themeInfoOriginalPos, 0.5f)
				.setEase(LeanTweenType.easeOutBounce)
				.setOnComplete(DestroyThemeInfoTween);

			m_showingThemeInfo = true;
            m_hidingThemeInfo = false;
            Game.Instance.HushCharacters();

		}
	}

	private void HideThemeInfo()
	{
        // Guarded so a hide already running is not restarted. The panel is deactivated only when
        // the tween completes, in DestroyThemeInfoTween.
        if (!m_hidingThemeInfo)
        {

            LeanTween.cancel(m_themeInfo);
			LeanTween.moveLocal(m_themeInfo, m_themeInfoOriginalPos - new Vector2(0,700), 0.5f)
				.setEase(LeanTweenType.easeInExpo)
				.setOnComplete(DestroyThemeInfoTween);	
			
			if (m_themeInfo.activeSelf)
			{
				// The whoosh-out sound is scheduled only if the panel is visible.
				LeanTween.delayedCall(0.2f, Game.UI.PlayWhooshOutSound);
			}

			m_showingThemeInfo = false;
			m_hidingThemeInfo = true;
        }
	}

    /// <summary>
    /// Set when Escape triggers GoBackToTitle and cleared in Show, so each visit leaves for the
    /// title at most once.
    /// </summary>
    private bool m_transitioningOut = false;

    /// <summary>
    /// Null until the first SetPage call. TakeScreenie and SetUpRandomPurchase check it before
    /// reading the occurrence.
    /// </summary>
    CharacterSet m_currentSet = null;

    private string m_shareString;

    internal void SetSkipToThemeBundle()
    {
        m_skipToThemeBundle = true;
    }
}
