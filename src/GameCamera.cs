/*
 * Drives a 2D orthographic camera rig. LateUpdate eases a stored base position toward a followed
 * transform, applying per-mode offsets, floors, a speed limit and a finish cap. It then adds
 * shake, nudge and zoom-nudge offsets to the child camera's local position. m_position and
 * m_positionPrev hold this frame's and last frame's base position; UpdateBlur turns their vertical
 * difference into a scrolling blur overlay. Update fades the background flash that BackgroundFlash
 * starts. SetupPassageOffset changes the framing offset, the target ortho size and which one of
 * three collision objects is active. The bounds helpers test points against the visible rectangle.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GameCamera : MonoBehaviour
{
    protected Transform m_transform;
    protected float m_z;
    private float m_startPos = 4.42f;
    private Color m_baseBgCol;
    private Color m_flashCol;
    private float m_flashTime;
    private float m_flashAmount;
    private float m_flashTicker;
    private float m_minHeight;
    private Vector2 m_offset;
    const float DEFAULT_LERP = 0.08f;
    /// <summary>
    /// When null, the DEFAULT_LERP follow rate is used; SetTarget overwrites this on every call.
    /// </summary>
    private float ? m_lerpOverride;
    public float StartPos { get { return m_startPos; } }
    private CameraNudge m_nudge = new CameraNudge();
    private CameraShake m_shake = new CameraShake();
    private CameraZoomNudge m_nudgeZoom = new CameraZoomNudge();
    private float m_challengeFinishHeight;
    private float m_minBlurSpeed = 0.6f;
    private float m_maxBlurSpeed = 1.5f;
    /// <summary>
    /// Largest vertical move of the base position in one frame, in world units.
    /// </summary>
    private float m_maxSpeed = 12.799999f;

    public void OverrideLerpFactor(float ? lerp) { m_lerpOverride = lerp; }
    public OffsetType CurrentOffsetType { get { return m_currentOffsetType; } }
    public CameraZoomNudge NudgeZoom { get { return m_nudgeZoom; } }
    public Vector2 Position { get { return m_position; } }

    public enum OffsetType
    {
        NORMAL = 0,
        LEFT = 1,
        RIGHT = 2,
    }

    private OffsetType m_currentOffsetType = OffsetType.NORMAL;
    private Transform m_target;
    private Vector2 m_position;
    private Vector2 m_positionPrev;
    private float m_panThreshold = 2.5f;
    private float m_panAmount = 0.6f;

    [SerializeField] private GameObject m_collisionGame = null;
    [SerializeField] private GameObject m_collisionMainTitle = null;
    [SerializeField] private GameObject m_collisionChallengeTitle = null;

    public Camera Camera { get { return m_camera; } }

    [SerializeField] private Camera m_camera = null;
    [SerializeField] private GameObject m_particleColliders = null;

    public CameraNudge Nudge { get { return m_nudge; } }
    public CameraShake Shake { get { return m_shake; } }

    private float m_aspectRatio;
    private float m_originalOrthoSize = 1.0f;      // default orthographic size
    private float m_targetOrthoSize = 1.0f;        // final target orthographic size
    /// <summary>
    /// Stays at 1.0 after Awake, so on the first frames the ortho size eases from 1.0 toward the
    /// captured size.
    /// </summary>
    private float m_currentOrthoSize = 1.0f;       // current orthographic size
    private void Awake()
    {
        m_transform = base.transform;
        m_z = m_transform.localPosition.z;
        m_baseBgCol = m_camera.backgroundColor;
        m_position = new Vector2(0.0f, m_startPos);

        m_originalOrthoSize = m_targetOrthoSize = m_camera.orthographicSize;
        // Measured once here. SetupPassageOffset's narrow-screen checks do not see later
        // resolution changes.
        m_aspectRatio = (float)Screen.width / (float)Screen.height;
    }

    public void EnableWalls(bool enable)
    {
        m_collisionGame.gameObject.SetActive(enable);
    }

    public void EnableParticleCollision(bool enable)
    {
        m_particleColliders.SetActive(enable);
    }

    private void Update()
    {
        // The lerp weight falls from m_flashAmount to 0 over m_flashTime seconds. For example,
        // time 0.5 and amount 1 give weight 0.5 when 0.25 s remain. A zero time leaves the ticker
        // at 0, so no flash shows.
        if (m_flashTicker > 0)
        {
            m_flashTicker -= Time.deltaTime;
            m_camera.backgroundColor = Color.Lerp(m_baseBgCol, m_flashCol, m_flashAmount * m_flashTicker / m_flashTime);
        }
        else
        {
            m_camera.backgroundColor = m_baseBgCol;
        }
    }

    public void ResetPosition()
    {
        m_positionPrev = m_position = new Vector2(0f, m_startPos);
    }

    public void LateUpdate()
    {
        // Captured before any change so UpdateBlur and the per-frame speed clamp compare against
        // last frame's base position.
        m_positionPrev = m_position;
        Vector2 newPosition = m_position;

        if (m_target)     // follow player's position
        {
            Vector2 position = m_target.position;
            // Following is vertical only; x is rebuilt below just for the grabbed pan case.
            position.x = 0;

            if (Game.State.PachinkoMode)
            {
                if (Game.Player != null)
                {
                    if (Game.Player.IsAttached)
                    {
                        position += m_offset + new Vector2(0, 4);
                    }
                    else
                    {
                        // A loose player is framed ahead by a tenth of its vertical velocity, then
                        // 2 below. For example, y 30 falling at -20 gives 30 - 2 - 2 = 26.
                        position.y += Game.Player.GetRigidbodyVelocity().y * 0.1f;
                        position.y -= 2;
                    }

                    position.y = Mathf.Max(position.y, Game.Level.CamTargetPachinkoWait.position.y);
                }
                // Applied even without a player, keeping the view between the win target and 41.2.
                position.y = Mathf.Clamp(position.y, Game.Level.CamTargetPachinkoWin.position.y, 41.2f);
            }
            else
            {
                position += m_offset + new Vector2(0, 3.5f);
                if (Game.Player != null && (m_target == Game.Player.transform && (Game.State.NormalMode || Game.State.DailyChallengeMode)) && Game.State.IsPlaying)
                {
                    position.y += Game.Player.GetRigidbodyVelocity().y * 0.05f;
                    // m_minHeight only rises, so the camera never returns more than 10 below the
                    // highest point it has reached. Reaching y 50 sets a floor of 40. m_startPos
                    // is an absolute floor.
                    m_minHeight = Mathf.Max(m_transform.position.y - 10.0f, m_minHeight);
                    position.y = Mathf.Max(m_minHeight, position.y, m_startPos);
                }
                else if (Game.Player != null && Game.Player.IsGrabbed && Game.State.IsPlaying && m_camera.aspect < 0.65f)
                {
                    Vector2 playerPos = Game.Player.Transform.position;
                    // Only the excess beyond 2.5 from centre pans, scaled by 0.6 and by the sign
                    // of x. For example, x = 4 gives 1.5 * 0.6 = 0.9.
                    position.x = Mathf.Max(0, Mathf.Abs(playerPos.x) - m_panThreshold);
                    position.x *= playerPos.x.Sign() * m_panAmount;
                }
            }

            // Scaled by 60 * deltaTime so the easing speed is independent of frame rate. At 60 fps
            // each frame closes 8% of the gap; at 30 fps it closes 16%.
            float lerpFactorClamped = ((m_lerpOverride.HasValue ? m_lerpOverride.Value : DEFAULT_LERP) * 60.0f * Time.deltaTime).ClampToCeiling(1.0f);
            newPosition.x = Mathf.Lerp(newPosition.x, position.x, lerpFactorClamped);
            newPosition.y = Mathf.Lerp(newPosition.y, position.y, lerpFactorClamped);
        }
        else if (newPosition.x != 0.0f) // we don't have a target to follow. set our x to 0
        {
            // This return to centre uses the fixed 0.08 without frame-time scaling.
            newPosition.x = ExtensionsFloat.Lerp(newPosition.x, 0.0f, DEFAULT_LERP);
        }

        // don't go too fast beyond the range of y pos reported by last frame
        newPosition.y = newPosition.y.Clamp(m_positionPrev.y - m_maxSpeed, m_positionPrev.y + m_maxSpeed);

        // keep the camera just under the end trigger if it exceeds it
        if (Game.State.DailyChallengeMode && m_challengeFinishHeight > 0.0f)
        {
            // A finish height of 0 or less disables this cap.
            newPosition.y = Mathf.Min(newPosition.y, m_challengeFinishHeight - 1.0f);
        }

        m_position = newPosition;
        // Only the base position goes on the rig; shake and zoom offsets go on the child camera
        // below, so they never feed back into the follow.
        m_transform.SetAbsolutePos2D(newPosition);

        UpdateBlur();

        //shake
        Vector2 shakeOffset = Vector2.zero;

        m_shake.UpdateShake();
        shakeOffset += m_shake.Offset;

        m_nudge.UpdateNudge();
        shakeOffset += m_nudge.Offset;

        m_nudgeZoom.UpdateNudge();
        // Eases at a fixed rate per frame; fastCut in SetupPassageOffset skips the easing by
        // setting the current size directly.
        m_currentOrthoSize = Mathf.Lerp(m_currentOrthoSize, m_targetOrthoSize, DEFAULT_LERP);
        m_camera.orthographicSize = m_nudgeZoom.CamSizeMult * m_currentOrthoSize;
        // Shifts the view toward the nudge target as the view shrinks, so the zoom centres on the
        // target. For example, a multiplier of 0.8 with the target 2 units above gives an offset
        // of 0.4 upward.
        shakeOffset += (m_nudgeZoom.Target - m_position) * (1.0f - m_nudgeZoom.CamSizeMult);

        m_camera.transform.SetLocalPos2D(shakeOffset);
    }

    private void UpdateBlur()
    {
        // Units moved this frame, not a per-second speed, so the blur threshold depends on frame
        // rate.
        float speed = this.m_position.y - this.m_positionPrev.y;

        if (Game.State.AllowBlur && (Mathf.Abs(speed) > m_minBlurSpeed))
        {
            RawImage blur = Game.UI.LevelBlur;

            if (!blur.gameObject.activeSelf)
            {
                blur.gameObject.SetActive(true);
            }

            // Opacity rises from 0 at 0.6 units per frame to 1 at 1.5, passed through
            // ClampToCeiling(0.8f). For example, a speed of 1.05 gives 0.5.
            float blurRatio = (Mathf.Abs(speed) - m_minBlurSpeed) / (m_maxBlurSpeed - m_minBlurSpeed);
            blur.color = new Color(1, 1, 1, (blurRatio).ClampToCeiling(0.8f));

            float y = blur.uvRect.y;
            // Scrolls the texture by the fraction of a view height moved, so the blur pattern
            // tracks the camera's vertical motion.
            float offset = speed * blur.uvRect.size.y / this.Height;
            blur.uvRect = new Rect(new Vector2(0, y + offset), blur.uvRect.size);

            blur.rectTransform.position = new Vector3(this.m_camera.transform.position.x, this.m_camera.transform.position.y, 0);
        }
        else if (Game.UI.LevelBlur.gameObject.activeSelf)
        {
            Game.UI.LevelBlur.gameObject.SetActive(false);
        }
    }

    public void ClearShakes()
    {
        m_shake.Clear();
        m_nudge.Clear();
    }

    public void BackgroundFlash(float time, Color col, float amount = 1.0f)
    {
        m_flashAmount = amount;
        // A new flash replaces any flash still running and restarts the full duration.
        m_flashCol = col;
        m_flashTime = time;
        m_flashTicker = m_flashTime;
    }

    public bool InBounds2D(Vector2 pos)
    {
        // These overloads use the child camera's world position, so shake and zoom offsets count.
        // The bounds are strict, so points on an edge are out.
        Vector2 camPos = this.m_camera.transform.position;

        return ((pos.x > camPos.x - this.m_camera.orthographicSize * this.m_camera.aspect) && (pos.x < camPos.x + this.m_camera.orthographicSize * this.m_camera.aspect) &&
            (pos.y > camPos.y - this.m_camera.orthographicSize) && (pos.y < camPos.y + this.m_camera.orthographicSize));
    }

    public bool InBounds2D(float yPos)
    {
        Vector2 camPos = this.m_camera.transform.position;

        return(yPos > camPos.y - this.m_camera.orthographicSize && yPos < camPos.y + this.m_camera.orthographicSize);
    }

    public bool InBoundsPadded2D(Vector2 pos, float padding)
    {
        Vector2 camPos = this.m_camera.transform.position;

        return ((pos.x > camPos.x - (this.m_camera.orthographicSize * this.m_camera.aspect + padding)) && (pos.x < camPos.x + (this.m_camera.orthographicSize * this.m_camera.aspect + padding)) &&
            (pos.y > camPos.y - (this.m_camera.orthographicSize + padding)) && (pos.y < camPos.y + (this.m_camera.orthographicSize + padding)));
    }

    public bool InBoundsPadded2DVertical(float posY, float padding)
    {
        Vector2 camPos = this.m_camera.transform.position;

        return (posY > camPos.y - (this.m_camera.orthographicSize + padding)) && (posY < camPos.y + (this.m_camera.orthographicSize + padding));
    }

    public bool InBounds2D(Vector2 pos, out MapDirection.Bits violatingDir)
    {
        // Uses the rig's local position, which excludes the child camera's shake offset. West/east
        // and south/north are exclusive per axis, so at most two bits are set.
        Vector2 camPos = this.transform.localPosition;
        violatingDir = MapDirection.Bits.NONE;

        if (pos.x < camPos.x - this.m_camera.orthographicSize * this.m_camera.aspect)
        {
            violatingDir |= MapDirection.Bits.WEST;
        }
        else if (pos.x > camPos.x + this.m_camera.orthographicSize * this.m_camera.aspect)
        {
            violatingDir |= MapDirection.Bits.EAST;
        }

        if (pos.y < camPos.y - this.m_camera.orthographicSize)
        {
            violatingDir |= MapDirection.Bits.SOUTH;
        }
        else if (pos.y > camPos.y + this.m_camera.orthographicSize)
        {
            violatingDir |= MapDirection.Bits.NORTH;
        }
        
        return (violatingDir == MapDirection.Bits.NONE);
    }

    /// <summary>
    /// The Bound properties also use the rig's local position, so they ignore shake and zoom
    /// offsets.
    /// </summary>
    public float BoundEast
    {
        get { return (m_transform.localPosition.x + this.m_camera.orthographicSize * this.m_camera.aspect); }
    }

    public float BoundWest
    {
        get { return (m_transform.localPosition.x - this.m_camera.orthographicSize * this.m_camera.aspect); }
    }

    public float BoundSouth
    {
        get { return (m_transform.localPosition.y - this.m_camera.orthographicSize); }
    }

    public float BoundNorth
    {
        get { return (m_transform.localPosition.y + this.m_camera.orthographicSize); }
    }

    public float Height
    {
        get { return (this.m_camera.orthographicSize * 2.0f); }
    }

    public float Width
    {
        get { return (this.m_camera.orthographicSize * this.m_camera.aspect * 2.0f); }
    }

    public Vector2 RandomPosOnScreen()
    {
        // Picks from the unshaken visible rectangle using the current ortho size.
        return new Vector2(UnityEngine.Random.Range(BoundWest, BoundEast), UnityEngine.Random.Range(BoundSouth, BoundNorth));
    }

    public void SetTarget(Transform targ, bool fastCut = false, float? lerpOverride = null)
    {
        if (fastCut)
        {
            // Snaps to the target's raw position, without offsets. Setting prev as well makes the
            // next frame's blur speed and speed clamp start from here.
            m_positionPrev = m_position = targ.position;
        }

        m_target = targ;
        // Omitting lerpOverride reverts any earlier OverrideLerpFactor call to the default rate.
        m_lerpOverride = lerpOverride;
    }

    internal void Init()
    {
        // With no target, LateUpdate eases x back to 0 and leaves y where it is.
        this.m_target = null;

        this.ResetMinHeight();
    }

    public void ResetMinHeight()
    {
        m_minHeight = 0;
    }

    internal void ShiftPosition(float p)
    {
        this.m_position.y += p;
        // m_positionPrev is not shifted. The next LateUpdate copies m_position into it first, so
        // the jump escapes the speed clamp and the blur.
        m_transform.SetAbsolutePosY(this.m_position.y);
    }

    internal void SetupPassageOffset(OffsetType type, bool fastCut = false)
    {
        // When the challenge mode is not accessible or a frenzy is live, the framing is forced to
        // NORMAL.
        if (!Game.DailyChallengeManager.IsModeAccessible() || Game.LiveEvents.IsFrenzyActive())
        {
            type = OffsetType.NORMAL;
        }
        switch(type)
        {
            case OffsetType.NORMAL:
                // Offset and zoom change only on screens 0.6 or narrower in aspect. The offset
                // type and collision set change on every screen.
                if (m_aspectRatio <= 0.6f)
                {
                    m_targetOrthoSize = m_originalOrthoSize;

                    if (fastCut)
                    {
                        m_currentOrthoSize = m_targetOrthoSize;
                        // Removes the old offset from the base position so the snap lands exactly
                        // on the new framing instead of easing.
                        m_position -= m_offset;
                        m_offset = new Vector3(0.0f, 0.0f);
                    }
                    else
                    {
                        m_offset = new Vector3(0.0f, 0.0f);
                    }
                }
                m_currentOffsetType = OffsetType.NORMAL;
                SetCollisionGame();
                break;

            case OffsetType.LEFT:
                if (m_aspectRatio <= 0.6f)
                {
                    // Side framings widen the view by 0.7 units of ortho size and shift 0.4
                    // sideways and 0.5 up.
                    m_targetOrthoSize = m_originalOrthoSize + 0.7f;

                    if (fastCut)
                    {
                        m_currentOrthoSize = m_targetOrthoSize;
                        m_position -= m_offset;
                        m_offset = new Vector3(-0.4f, 0.5f);
                        m_position += m_offset;
                    }
                    else
                    {
                        m_offset = new Vector3(-0.4f, 0.5f);
                    }
                }
                
                m_currentOffsetType = OffsetType.LEFT;
                // LEFT pairs with the challenge-title collision and RIGHT with the main-title
                // collision.
                SetCollisionChallengeTitle();
                break;

            case OffsetType.RIGHT:
                if (m_aspectRatio <= 0.6f)
                {
                    m_targetOrthoSize = m_originalOrthoSize + 0.7f;

                    if (fastCut)
                    {
                        m_currentOrthoSize = m_targetOrthoSize;
                        m_position -= m_offset;
                        m_offset = new Vector3(0.4f, 0.5f);
                        m_position += m_offset;
                    }
                    else
                    {
                        m_offset = new Vector3(0.4f, 0.5f);
                    }
                }
                m_currentOffsetType = OffsetType.RIGHT;
                SetCollisionMainTitle();
                break;
        }
    }

    public void SetCollisionMainTitle()
    {
        // Each of the three setters activates exactly one collision object.
        m_collisionGame.SetActive(false);
        m_collisionMainTitle.SetActive(true);
        m_collisionChallengeTitle.SetActive(false);
    }

    public void SetCollisionChallengeTitle()
    {
        m_collisionGame.SetActive(false);
        m_collisionMainTitle.SetActive(false);
        m_collisionChallengeTitle.SetActive(true);
    }

    public void SetCollisionGame()
    {
        m_collisionGame.SetActive(true);
        m_collisionMainTitle.SetActive(false);
        m_collisionChallengeTitle.SetActive(false);
    }

    internal void SetMaxHeight(float height)
    {
        // Read only in daily challenge mode; the camera stays 1 unit below this height.
        m_challengeFinishHeight = height;
    }
}
