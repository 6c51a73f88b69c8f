/*
 * Modal dialog with up to three buttons that queues requests while another dialog is up or the
 * game state doesn't allow one. ShowDialogOk and ShowDialogYesNo wrap ShowDialog, which packs its
 * arguments into a UIDialogSetup and either shows it at once through SetUpButton or appends it to
 * m_dialogStack. A click dismisses the box with a slide-out tween whose completion shows the next
 * queued setup, so the list drains first in, first out. UpdateDialogs is polled from outside to
 * start the queue once the game is ready. Init must run before any dialog shows, since it wires
 * the button listeners and finds their labels.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UIDialog : MonoBehaviour
{
    /// <summary>
    /// Bits choose which of title, body and button labels are treated as localisation terms; a part
    /// with its bit clear shows its string as given. For example, TITLE | BUTTONS localises the
    /// title and buttons but shows the body raw.
    /// </summary>
    [Flags]
    public enum LocaliseFlags
    {
        TITLE       = (1 << 0),
        MESSAGE     = (1 << 1),
        BUTTONS     = (1 << 2),

        ALL         = (TITLE | MESSAGE |BUTTONS),
    }

    /// <summary>
    /// Index of the pressed slot, matching the button0, button1 and button2 arguments of
    /// ShowDialog.
    /// </summary>
    public enum ButtonPressed
    {
        BUTTON_0,
        BUTTON_1,
        BUTTON_2,
    }

    [SerializeField] RectTransform m_dialogBox;

    [SerializeField] GameObject m_generalInfo;
    [SerializeField] GameObject m_reminderInfo;

    [SerializeField] UIButton m_button0;
    [SerializeField] Image m_button0Icon;
    [SerializeField] UIButton m_button1;
    [SerializeField] UIButton m_button2;

    /// <summary>
    /// Label texts found under each button by Init; they are null until Init has run.
    /// </summary>
    Text m_txtButton0;
    Text m_txtButton1;
    Text m_txtButton2;

    [SerializeField] Text m_title;
    [SerializeField] Text m_body;

    [SerializeField] Image m_dialogImageTop;
    [SerializeField] RawImage m_dialogImageBody;

    [SerializeField] GameObject m_eventBanner;
    [SerializeField] GameObject m_eventTimer;

    /// <summary>
    /// Camera offset captured when a dialog appears and put back by Dismiss.
    /// </summary>
    GameCamera.OffsetType m_previousOffset;
    /// <summary>
    /// Resting position of the box, read in Awake; the show and dismiss tweens are measured down
    /// from it.
    /// </summary>
    Vector2 m_originalPosition;

    /// <summary>
    /// Callback of the dialog currently shown, replaced each time SetUpButton runs.
    /// </summary>
    Action<ButtonPressed> m_action;

    /// <summary>
    /// Pending setups. Despite the name it works as a queue: new ones go on the end and index 0 is
    /// shown first.
    /// </summary>
    [NonSerialized]
    List<UIDialogSetup> m_dialogStack = new List<UIDialogSetup>();


    void Awake()
    {
        m_originalPosition = m_dialogBox.anchoredPosition;
    }

    /// <summary>
    /// Tracks the camera's vertical position every frame so the dialog stays in view as the camera
    /// moves.
    /// </summary>
    void LateUpdate()
    {
        transform.SetAbsolutePosY(Game.Camera.Position.y);
    }

    /// <summary>
    /// Active state stands for "a dialog is up". It stays true through the slide-out until
    /// OnScaleOut, so requests made during that time are queued.
    /// </summary>
    public bool IsShowingDialog()
    {
        return gameObject.activeSelf;
    }

    public void Init()
    {
        m_button0.onClick.AddListener(() => {
            OnClick(ButtonPressed.BUTTON_0);
        });

        m_button1.onClick.AddListener(() => {
            OnClick(ButtonPressed.BUTTON_1);
        });

        m_button2.onClick.AddListener(() => {
            OnClick(ButtonPressed.BUTTON_2);
        });


        m_txtButton0 = m_button0.transform.GetComponentInChildrenPrefab<Text>();
        m_txtButton1 = m_button1.transform.GetComponentInChildrenPrefab<Text>();
        m_txtButton2 = m_button2.transform.GetComponentInChildrenPrefab<Text>();

    }

    /// <summary>
    /// Dismiss runs before the callback. A dialog opened from the callback therefore finds this one
    /// still active, is queued, and appears once the slide-out ends.
    /// </summary>
    void OnClick(ButtonPressed button)
    {
        Dismiss();
        if(m_action!=null)
        {
            m_action(button);
        }
    }

    public void ShowDialogOk(string title, string body, Action<ButtonPressed> action, LocaliseFlags localise = LocaliseFlags.ALL, Sprite dialogSprite = null, bool isEventDialog=false, bool isEventAnnouncement=false)
    {
        // Only button0 is filled, so it also becomes the back button.
        ShowDialog(title, body, action, "GAME/OK", null, null, localise, false, dialogSprite, null, isEventDialog, isEventAnnouncement);
    }

    public void ShowDialogYesNo(string title, string body, Action<ButtonPressed> action, LocaliseFlags localise = LocaliseFlags.ALL, Sprite dialogSprite = null)
    {
        // Yes is button0 and No is button1; No becomes the back button.
        ShowDialog(title, body, action, "GAME/YES", "GAME/NO", null, localise, false, dialogSprite);
    }

    public void ShowDialog(string title, string body, Action<ButtonPressed> action, string button0, string button1, string button2, LocaliseFlags localise = LocaliseFlags.ALL, bool isReminderDialog=false, Sprite dialogSprite = null, Texture2D bodyImage=null, bool isEventDialog=false, bool isEventAnnouncement=false)
    {
        UIDialogSetup info = default(UIDialogSetup);
        info.bodyImage = bodyImage;

        info.isReminder = isReminderDialog;
        info.isEvent = isEventDialog;

        info.title = title;
        info.body = body;

        info.isEventAnnouncement = isEventAnnouncement;

        info.button0 = button0;
        info.button1 = button1;
        info.button2 = button2;

        // Falls back to the friendly monkey sticker when no sprite is given.
        info.image = dialogSprite != null ? dialogSprite : UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyFriendly);
        info.m_localiseFlags = localise;
        info.action = action;

        // A queued setup waits until UpdateDialogs or the end of the current dismissal shows it.
        if(IsShowingDialog() || !CanShowDialog())
        {
            m_dialogStack.Add(info);
        }
        else
        {
            SetUpButton(info);
        }
    }

    /// <summary>
    /// Dialogs may appear in menus, or in normal, daily challenge or prize wheel mode once the
    /// state reports ready.
    /// </summary>
    private bool CanShowDialog()
    {
        return (Game.UI.InMenus || 
            ((Game.State.NormalMode || Game.State.DailyChallengeMode || Game.State.PrizeWheelMode) && Game.State.IsReady));
    }

    void SetUpButton(UIDialogSetup info)
    {
        // The camera offset is saved when the dialog shows, not when it is queued, so Dismiss restores the one it had.
        m_previousOffset = Game.Camera.CurrentOffsetType;
        Game.Camera.SetupPassageOffset(GameCamera.OffsetType.NORMAL, false);
        // Set up while inactive, so each button leaves or joins the back-button stack by its new role when shown.
        gameObject.SetActive(false);
        // Reminder dialogs swap the general info and title for the reminder panel. An event
        // announcement also hides the general info and shows the timer.
        m_generalInfo.SetActive(!info.isReminder);
        m_title.gameObject.SetActive(!info.isReminder);
        m_reminderInfo.SetActive(info.isReminder);

        m_eventTimer.SetActive(info.isEventAnnouncement);
        if (info.isEventAnnouncement)
        {
            m_generalInfo.SetActive(false);
        }

        // Box height depends on the dialog kind, all at width 960: 430 for reminders, 510 for
        // event announcements and 650 otherwise. A reminder that is also an announcement gets 430.
        if(info.isReminder)
        {
            m_dialogBox.sizeDelta = new Vector2(960f, 430f);
        }
        else if (info.isEventAnnouncement)
        {
            m_dialogBox.sizeDelta = new Vector2(960f, 510f);
        }
        else
        {
            m_dialogBox.sizeDelta = new Vector2(960f, 650f);
        }

        if(m_title != null)
        {
            // Each part tests its own flag; ALL localises everything, while MESSAGE alone
            // localises only the body.
            if((info.m_localiseFlags & LocaliseFlags.TITLE) > 0)
            {
                m_title.SetLocalisionTerm(info.title);
            }
            else
            {
                m_title.SetTextNonLocalised(info.title);
            }
        }

        if(m_body != null)
        {
            if((info.m_localiseFlags & LocaliseFlags.MESSAGE) > 0)
            {
                m_body.SetLocalisionTerm(info.body);
            }
            else
            {
                m_body.SetTextNonLocalised(info.body);
            }
        }

        if((info.m_localiseFlags & LocaliseFlags.BUTTONS) > 0)
        {
            m_txtButton0.SetLocalisionTerm(info.button0);
            m_txtButton1.SetLocalisionTerm(info.button1);
            m_txtButton2.SetLocalisionTerm(info.button2);
        }
        else
        {
            m_txtButton0.SetTextNonLocalised(info.button0);
            m_txtButton1.SetTextNonLocalised(info.button1);
            m_txtButton2.SetTextNonLocalised(info.button2);
        }

        if((info.bodyImage)!=null)
        {
            m_dialogImageBody.gameObject.SetActive(true);
            m_dialogImageBody.texture = info.bodyImage;
        }
        else
        {
            m_dialogImageBody.gameObject.SetActive(false);
        }

        // A button's whole parent is hidden when its label is null or empty, so passing null for a
        // label removes that slot.
        m_button0.transform.parent.gameObject.SetActive(info.button0.NotNullOrEmpty());
        m_button1.transform.parent.gameObject.SetActive(info.button1.NotNullOrEmpty());
        m_button2.transform.parent.gameObject.SetActive(info.button2.NotNullOrEmpty());

        m_button0.IsBackButton = false;
        m_button1.IsBackButton = false;
        m_button2.IsBackButton = false;

        // The last filled button becomes the back button: button0 when only it is set, button1
        // when button0 and button1 are set, otherwise button2. The check reads slots in order and
        // expects them filled from 0 upward.
        if(info.button1.IsNullOrEmpty())
        {
            m_button0.IsBackButton = true;
        }
        else if(info.button2.IsNullOrEmpty())
        {
            m_button1.IsBackButton = true;
        }
        else
        {
            m_button2.IsBackButton = true;
        }

        // Buttons stay non-interactive until the slide-in finishes and EnableButtons runs, so taps
        // during the animation do nothing.
        DisableButtons();

        m_action = info.action;

        if(m_dialogImageTop!=null)
        {
            m_dialogImageTop.sprite = info.image;
        }

        gameObject.SetActive(true);
        // Starts 1000 units below rest and eases up over 0.4 s after a 0.25 s delay. The backdrop
        // fades from 0 to 0.5 alpha over 0.5 s without touching children, and the whoosh plays at
        // 0.3 s.
        m_dialogBox.anchoredPosition = new Vector2(m_originalPosition.x, m_originalPosition.y - 1000f);
        LeanTween.move(m_dialogBox, m_originalPosition, 0.4f).setEase(LeanTweenType.easeOutQuint).setDelay(0.25f).setOnComplete(EnableButtons);
        LeanTween.alpha(GetComponent<RectTransform>(), 0.5f, 0.5f).setFrom(0f).setRecursive(false);
        LeanTween.delayedCall(0.3f, Game.UI.PlayWhooshSound);

        // Facebook login and link buttons take the Facebook colour and show the icon; in every
        // other case the icon is hidden.
        if(info.button0.NotNullOrEmpty() &&
            (info.button0==TermDefines.FACEBOOK_LOGIN ||
            info.button0==TermDefines.FACEBOOK_LINK))
        {
            m_button0.SetStickerColor(UIDefines.FACEBOOK_COLOR);

            m_button0Icon.gameObject.SetActive(true);
        }else
        {
            m_button0Icon.gameObject.SetActive(false);
        }
        m_eventBanner.SetActive(info.isEvent);
    }

    void EnableButtons()
    {
        m_button0.interactable = true;
        m_button1.interactable = true;
        m_button2.interactable = true;
    }

    void DisableButtons()
    {
        m_button0.interactable = false;
        m_button1.interactable = false;
        m_button2.interactable = false;
    }

    void Dismiss()
    {
        // Slides the box 850 units below rest and fades the backdrop to zero, then OnScaleOut
        // either shows the next queued dialog or deactivates. The camera offset is restored at
        // once, not when the tween ends.
        LeanTween.move(m_dialogBox, new Vector2(m_originalPosition.x, m_originalPosition.y - 850f), 0.4f).setEase(LeanTweenType.easeInQuint).setOnComplete(OnScaleOut);
        LeanTween.alpha(GetComponent<RectTransform>(), 0f, 0.5f).setRecursive(false);
        Game.UI.PlayWhooshOutSound();
        Game.Camera.SetupPassageOffset(m_previousOffset, false);
        DisableButtons();
    }

    /// <summary>
    /// Shows the oldest queued dialog once the state allows it and nothing is showing.
    /// </summary>
    internal void UpdateDialogs()
    {
        if(IsDialogsOnStack() && CanShowDialog() && !IsShowingDialog())
        {
            PopDialog();
        }
    }

    bool IsDialogsOnStack()
    {
        return m_dialogStack.Count > 0;
    }

    /// <summary>
    /// With nothing queued, the object is deactivated and the image references are dropped before
    /// unloading unused assets, so those textures are no longer referenced by the dialog.
    /// </summary>
    void OnScaleOut()
    {
        if(!PopDialog())
        {
            gameObject.SetActive(false);

            m_dialogImageBody.texture = null;
            m_dialogImageTop.sprite = null;

            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Shows the oldest setup and then removes it; returns false when the queue is empty.
    /// </summary>
    bool PopDialog()
    {
        if(IsDialogsOnStack())
        {
            SetUpButton(m_dialogStack[0]);
            m_dialogStack.RemoveAt(0);
            return true;
        }
        return false;
    }
}
