/*
 * Builds the results picture of how the player died. SetPlayer must run first: it maps the killer
 * object to a DeathCause, turns on the layout group at that index plus one random child of it, and
 * keeps the character. Show then styles the backing, detail, vignette and score from the
 * character's set, and places the score and logo from the chosen layout. TakeScreenie moves the
 * rig onto the character, draws the speed streak and asks the screenshot camera for a render. Hide
 * releases the camera's texture and despawns whatever is still held.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultsRender : MonoBehaviour
{
    /// <summary>
    /// Values are used as indices into m_layouts, so their order must match that array; DEFAULT is
    /// last and covers every killer that is not recognized.
    /// </summary>
    public enum DeathCause
    {
        FALL = 0,
        SQUASHER,
        FLAMER,
        FIREBALL,
        SAW,

        DEFAULT
    }

    [SerializeField]
    private Image m_backing;
    [SerializeField]
    private Image m_detail;
    [SerializeField]
    private Image m_vignette;


    [SerializeField]
    private Image m_streak;

    [SerializeField]
    private Text m_scoreText;

    [SerializeField]
    private GameObject m_logo;

    [SerializeField, HeavyDutyInspector.Comment("In order of DeathCause")]
    private GameObject[] m_layouts;


    private Outline m_outlineColor;
    private Gradient m_textGradient;

        [SerializeField]
        private ScreenshotCamera m_screenieCam;
    

    private string m_charId;
    private Character m_char;
    private GrabNode m_node;

    private UIResultsLayout m_selectedLayout;

    private Character m_character;



    private void Awake()
    {
        m_textGradient = m_scoreText.GetComponent<Gradient>();
        m_outlineColor = m_scoreText.GetComponent<Outline>();
    }

    public Character Character { get { return m_character; } }

    public void Show()
    {
        gameObject.SetActive(true);

        if (m_character != null)
        {
            // Rare and seasonal characters get the detail image at 0.8 scale, and every other
            // occurrence type gets it at full scale.
            if (m_character.Template.Occurence == CharacterTemplate.OccurenceType.RARE || m_character.Template.Occurence == CharacterTemplate.OccurenceType.SEASONAL)
            {
                m_detail.transform.SetLocalScale(0.8f);
            }
            else
            {
                m_detail.transform.SetLocalScale(1);
            }

            // The rig and the camera's orthographic size scale by the same zoom, so framed content
            // keeps its on-screen size while the view widens: zoom 1.5 gives a size of 3.2 × 1.5 =
            // 4.8.
            transform.SetLocalScale(m_selectedLayout.CameraZoom);
            m_screenieCam.GetComponent<Camera>().orthographicSize = 3.2f * m_selectedLayout.CameraZoom;

            var set = Game.Inventory.GetCharacterSet(m_character.Template.m_characterSet);
            // A character set that is not found falls back to set 0.
            if (set == null)
            {
                set = Game.Inventory.GetCharacterSet(0);
            }

            m_backing.sprite = set.BgTex;
            m_vignette.color = set.VignetteColor;

            m_detail.sprite = set.BgDetail;
            m_detail.color = set.DetailColor;

            if (m_selectedLayout != null)
            {
                m_textGradient.TopColor = set.ScoreColorTop;
                m_textGradient.BottomColor = set.ScoreColorBottom;
                m_outlineColor.effectColor = set.ScoreColorOutline;

                m_scoreText.transform.position = m_selectedLayout.ScoreTransform.position;
                m_scoreText.transform.rotation = m_selectedLayout.ScoreTransform.rotation;

                m_logo.transform.position = m_selectedLayout.LogoTransform.position;
                m_logo.transform.rotation = m_selectedLayout.LogoTransform.rotation;

                m_scoreText.text = Game.State.Score.Distance.ToString();
            }
            

        }
    }

    public void Hide()
    {
            m_screenieCam.Release();

        if (m_character.NotNullOrDespawned())
        {
            m_character.Despawn();
            m_character = null;
        }
        if (m_node.NotNullOrDespawned())
        {
            m_node.Despawn();
            m_node = null;
        }

        

        gameObject.SetActive(false);
    }

    public void TakeScreenie(System.Action<RenderTexture> OnComplete)
    {
        if (m_character.NotNull() && m_selectedLayout.NotNull())
        {
            // Places the rig so the layout's CharPos marker sits on the character by subtracting
            // the marker's offset from the character position; a character at (10, 5) with the
            // marker 2 units right of the rig puts the rig at (8, 5).
            transform.position = m_character.Position.ToVector3() - (m_selectedLayout.CharPos.position - transform.position);
            m_streak.transform.SetLocalScale(1 / m_selectedLayout.CameraZoom);
            m_streak.transform.position = m_character.Position;
            m_streak.transform.SetLocalRotZ(m_character.VelocityDeath.ToDegrees());
            // Opacity is the squared speed over 2000, capped at 1: speed 30 gives 900 / 2000 =
            // 0.45, and any speed above about 44.7 is fully opaque.
            m_streak.color = new Color(1,1,1, (m_character.Velocity.sqrMagnitude / 2000f).ClampToCeiling(1));
        }

            // The caller's callback is kept in a field because the camera reports later, through
            // OnScreenieTaken, which forwards the texture.
            OnScreenieComplete = OnComplete;
            m_screenieCam.TakeScreenie(OnScreenieTaken);
        
    }

        System.Action<RenderTexture> OnScreenieComplete;

        void OnScreenieTaken(RenderTexture tex)
        {
            // The player is despawned and the reference cleared before the caller gets the
            // texture, so a later Hide does not despawn it again.
            if(m_character.NotNullOrDespawned())
            {
                m_character.DespawnPlayer();
                m_character = null;
            }
            if(OnScreenieComplete != null) {
                OnScreenieComplete(tex);
            }
        }

    internal void SetPlayer(Character character, GameObject killer)
    {
        // When NotNullOrDespawned fails, nothing changes, and the previous layout and character
        // stay selected.
        if (character.NotNullOrDespawned())
        {
            // With interpolation off, the body's transform sits at its physics position rather
            // than a smoothed one between steps.
            character.Rigidbody.interpolation = RigidbodyInterpolation2D.None;
            var causeOfDeath = FindCauseOfDeath(killer);

            SelectLayout(causeOfDeath);

            m_character = character;
        }
    }

    private DeathCause FindCauseOfDeath(GameObject obj)
    {
        // A null killer gives DEFAULT and the Cull tag means a fall. Otherwise the LevelEntity on
        // the object decides by its type; if the object has none, the first one found on a parent
        // is used.
        if (obj)
        {
            if (obj.CompareTag("Cull"))
            {
                return DeathCause.FALL;
            }
            else
            {
                //Get LevelEntity
                LevelEntity entity = obj.GetComponent<LevelEntity>();
                if (entity == null)
                {
                    entity = obj.GetComponentInParent<LevelEntity>();
                }

                if (entity)
                {
                    if (entity is ObstacleDeathGun)
                    {
                        return DeathCause.FLAMER;
                    }
                    else if(entity is ObstacleSquasher)
                    {
                        return DeathCause.SQUASHER;
                    }
                    else if(entity is LevelProjectile)
                    {
                        return DeathCause.FIREBALL;
                    }
                    else if(entity is ObstacleSaw)
                    {
                        return DeathCause.SAW;
                    }
                }
            }
        }

        return DeathCause.DEFAULT;
    }

    private void SelectLayout(DeathCause cause)
    {

        //Index to actually draw
        int index = m_layouts.ClampRange((int)cause);

        //Flip all off, then flip one on
        for(int i = 0; i < m_layouts.Length; i++)
        {
            m_layouts[i].gameObject.SetActive(i == index);
        }

        //Then flip the layout based on the index;
        var trans = m_layouts[index].transform;
        // Random.Range with ints excludes the upper bound, so with 3 children the pick is 0, 1 or
        // 2, drawn anew each time SetPlayer runs.
        var childIndex = Random.Range(0, m_layouts[index].transform.childCount);
        for(int i = 0; i < trans.childCount; i++)
        {
            trans.GetChild(i).gameObject.SetActive(i == childIndex);
        }

        //Set current stuff
        m_selectedLayout = trans.GetChild(childIndex).GetComponent<UIResultsLayout>();
    }

}
