/*
 * On each enable, LeanTween rotates the target from m_fromRotationDegrees to m_toRotationDegrees
 * over m_moveTime and back again in a ping-pong loop, with m_delayBetweenRepeat passed to
 * setDelay. A null target is skipped. OnDisable cancels every tween on the target, so re-enabling
 * starts a fresh sway from the from-rotation instead of adding a second one.
 */
using UnityEngine;

public class AnimationSway : MonoBehaviour
{
    public GameObject m_itemToAnimate;
    public Vector3 m_fromRotationDegrees;
    public Vector3 m_toRotationDegrees;
    public float m_moveTime;
    public float m_delayBetweenRepeat;
    public AnimationCurve m_animationCurve;
    public LeanTweenType m_leanTweenType;

    void Start()
    {

    }

    private void OnEnable()
    {
        AnimateObject();
    }

    private void AnimateObject()
    {
        if (m_itemToAnimate.NotNull())
        {
            // Without a curve or with one of no keys, the m_leanTweenType ease is used, and with
            // keys, the curve sets the easing.
            if (m_animationCurve.IsNull() || m_animationCurve.keys.Length == 0)
            {
                LeanTween.rotate(m_itemToAnimate, m_toRotationDegrees, m_moveTime).setEase(m_leanTweenType).setFrom(m_fromRotationDegrees).setDelay(m_delayBetweenRepeat).setLoopPingPong();
            }
            else
            {
                LeanTween.rotate(m_itemToAnimate, m_toRotationDegrees, m_moveTime).setEase(m_animationCurve).setFrom(m_fromRotationDegrees).setDelay(m_delayBetweenRepeat).setLoopPingPong();
            }
        }
    }

    private void OnDisable()
    {
        LeanTween.cancel(m_itemToAnimate, false);
    }
}
