/*
 * Presents a won prize: Show activates the panel and spawns a grab node, Drop spawns the named
 * character falling into view and styles the backing, vignette and name by its rarity, and Hide
 * despawns both and deactivates the panel. TakeScreenie captures through the screenshot camera
 * while the live render camera is off, then hands the texture to the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PrizeRender : MonoBehaviour
{
    public Transform m_nodePos;
    public Transform m_charPos;
    public Camera m_renderCam;
    public ScreenshotCamera m_screenieCam;

    [SerializeField] Image m_backing;
    [SerializeField] Image m_vignette;

    [SerializeField] private Color m_regularVignetteColor;
    [SerializeField] private Color m_regularTextOutlineColor;

    [SerializeField] Sprite m_regularBacking;
    [SerializeField] Sprite m_regularVignette;

    public Text m_characterName;
    [SerializeField] private Text m_rareText;
    private string m_charId;
    private Character m_char;
    public Character Character { get { return m_char; } }

    private GrabNode m_node;

    /// <summary>
    /// Holds only the latest TakeScreenie callback; a second call before the first capture
    /// completes replaces it.
    /// </summary>
    private Action<RenderTexture> OnComplete;

    public void OnTakePhoto()
    {
        if (m_char.NotNullOrDespawned())
        {
            m_char.OnPhotoTaken();
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);

        m_node = Game.Entities.Spawn("grabNode", "tplPrizeWon", m_nodePos.position) as GrabNode;
    }

    public void Drop(string character)
    {
        m_charId = character;
        // The spawn result is cast with as, so anything other than a Character leaves m_char null
        // and all the styling below is skipped.
        m_char = Game.Entities.Spawn("character", m_charId, m_charPos.position) as Character;

        if (m_char.NotNullOrDespawned())
        {
            m_char.SetForceOnScreen();
            m_characterName.SetLocalisionTerm(m_char.Template.DisplayName);
            // A downward velocity of 10 units so the character drops into the frame.
            m_char.SetVelocity(new Vector2(0, -10));

            var characterSet = Game.Inventory.GetCharacterSet(m_char.Template.m_characterSet);
            var outline = m_characterName.GetComponent<Outline>();
           
            // Only playable characters of rare, premium or seasonal occurrence get the set-themed
            // look. Common or unplayable characters fall to the regular branch.
            if ((m_char.Template.Occurence == CharacterTemplate.OccurenceType.RARE ||
                m_char.Template.Occurence == CharacterTemplate.OccurenceType.PREMIUM ||
				m_char.Template.Occurence == CharacterTemplate.OccurenceType.SEASONAL) && 
                m_char.Template.IsPlayable)
            {
                m_backing.sprite = characterSet.BgTex;
                m_vignette.sprite = characterSet.BgDetail;
                m_vignette.color = characterSet.DetailColor;
                // Both branches set the same sprite, colour, size, tiling, text and outline
                // properties, so styling from a previous Drop never lingers when the panel is
                // reused.
                m_vignette.rectTransform.sizeDelta = new Vector2(318, 318);
                m_vignette.type = Image.Type.Tiled;

                m_characterName.resizeTextMaxSize = 50;
                m_characterName.color = characterSet.TextColor;
                m_characterName.GetComponent<Gradient>().enabled = false;
                outline.effectColor = characterSet.TextOutlineColor;
                outline.effectDistance = Vector2.one * 3;

                // Seasonal shares the rare label and premium gets the set-special term; the outer
                // condition lets no other occurrence reach here.
                switch (m_char.Template.Occurence)
                {
                    case CharacterTemplate.OccurenceType.RARE:
                    case CharacterTemplate.OccurenceType.SEASONAL:
                        {
                            m_rareText.SetLocalisionTerm(TermDefines.RARE);
                        }
                        break;
                    case CharacterTemplate.OccurenceType.PREMIUM:
                        {
                            m_rareText.SetLocalisionTerm(TermDefines.SET_SPECIAL);
                        }
                        break;
                    
                }
                m_rareText.gameObject.SetActive(true);
            }
            else
            {
                m_backing.sprite = m_regularBacking;
                m_vignette.sprite = m_regularVignette;
                m_vignette.color = m_regularVignetteColor;
                m_vignette.rectTransform.sizeDelta = new Vector2(438, 438);
                m_vignette.type = Image.Type.Sliced;

                m_characterName.resizeTextMaxSize = 40;
                m_characterName.color = Color.white;
                m_characterName.GetComponent<Gradient>().enabled = true;

                outline.effectColor = m_regularTextOutlineColor;
                outline.effectDistance = Vector2.one;

                m_rareText.gameObject.SetActive(false);
            }
        }
    }

    void Update()
    {
    }

    public void Hide()
    {
        m_screenieCam.Release();
        // Each reference is despawned only if still live and then cleared, so calling Hide twice
        // does not despawn the same entity again.
        if (m_char.NotNullOrDespawned())
        {
            m_char.Despawn();
            m_char = null;
        }

        if (m_node.NotNullOrDespawned())
        {
            m_node.Despawn();
            m_node = null;
        }
        
        gameObject.SetActive(false);
    }

    public void TakeScreenie(Action<RenderTexture> inOnComplete)
    {
        OnComplete = inOnComplete;

        // The render camera stays off while the screenshot camera captures; OnScreenieComplete
        // turns it back on before passing the texture on.
        m_renderCam.enabled = false;

        m_screenieCam.TakeScreenie(OnScreenieComplete);
    }

    private void OnScreenieComplete(RenderTexture tex)
    {
        m_renderCam.enabled = true;

        // TakeScreenie may be given null, in which case completion only restores the render
        // camera.
        if(OnComplete != null)
        {
            OnComplete(tex);
        }
    }

}
