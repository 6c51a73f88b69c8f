/*
 * On each enable, LeanTween scales the target from m_fromScaleSize to m_toScaleSize over
 * m_moveTime, shaped by the curve, for m_LoopCounter loops. Disabling cancels the target's tweens.
 */
using UnityEngine;

public class AnimationPulse : MonoBehaviour
{
    public GameObject m_itemToAnimate;
    public Vector3 m_fromScaleSize;
    public Vector3 m_toScaleSize;
    public float m_moveTime;
    public int m_LoopCounter;
    public float m_delayBetweenRepeat;
    public AnimationCurve m_AnimationCurve;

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
            // An inactive target is skipped, and nothing retries until the next OnEnable.
            if (m_itemToAnimate.activeInHierarchy)
            {
                LeanTween.scale(m_itemToAnimate, m_toScaleSize, m_moveTime).setEase(m_AnimationCurve).setFrom(m_fromScaleSize).setLoopCount(m_LoopCounter).setLoopType(LeanTweenType.linear);
            }
        }
    }

    private void OnDisable()
    {
        LeanTween.cancel(m_itemToAnimate, false);
    }
}
