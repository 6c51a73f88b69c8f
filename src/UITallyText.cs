/*
 * Animates a counter label from a start value to a target over a duration chosen from how large
 * the change is. Progress is shaped by a square-root curve and text updates are throttled to about
 * 30 per second, each with a tick sound. SetTargetValue records the values and, when auto-tally is
 * on, either snaps straight to the target or calls StartTally. Update then moves through TALLYING
 * and END_DELAY before Complete fires the callback. A click after 0.1 seconds, or a call to
 * SkipToCompletion, ends the count early.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System;

public class UITallyText : MonoBehaviour
{
    public enum State
    {
        NONE,           // Doing nothing
        TALLYING,       // Currently tallying
        END_DELAY
    }

    [SerializeField] private Transform m_icon;
    [SerializeField] private Text m_text;

    [SerializeField] private bool m_autoTally;
    [SerializeField, HeavyDutyInspector.Comment("If the difference is less than this, dont do tally sound")]
    private int m_autoTallyMinimumForEffects;

    [SerializeField] private CoinTallyProps m_defaultProps;

    /// <summary>
    /// Starts at -1 so that Awake's first UpdateText always writes text: -1 is clamped to 0, which
    /// differs from -1.
    /// </summary>
    private int m_currentValue = -1;
    private int m_startValue;
    private int m_targetValue;
    private float m_tallyTimer = 1.0f;
    private float m_tallyPeriod = 1.0f;
    private Action OnComplete;
    
    private State m_state;
    private Vector3 m_iconScaleBase = Vector3.one;
    private Vector3 m_scaleBase = Vector3.one;

    private StringBuilder m_textbuilder = new StringBuilder(8);

    private const float m_powerCurve = 0.5f;

    private const float MIN_UPDATE_PERIOD = 1.0f/30.0f;
    private float m_updatePeriodTimer = 0.0f;
	
	private CoinTallyProps m_tallyProps;

    void Awake()
    {
        if (m_icon)
        {
            m_iconScaleBase = m_icon.transform.localScale;
        }

        // Clamped to 0 and written as the initial label.
        UpdateText(m_currentValue);
    }

    public bool NeedsToTally()
    {
        // Becomes false once FinalUpdate or SkipToCompletion sets the start value equal to the
        // target.
        return m_targetValue != m_startValue;
    }

    public void SetTargetValue(int targetValue, int? startValue = null)
    {
        if (targetValue != m_targetValue ||
            (startValue != null && (startValue != m_startValue || startValue == null)))   // If the target value or the start value has changed
        {
            // Force the target to be re-assigned
            m_state = State.NONE;
            
            if (startValue != null)
            {
                m_startValue = startValue.Value;
            }
            else
            {
                // Without an explicit start, counting continues from the value currently
                // displayed.
                m_startValue = m_currentValue;
            }
            
            m_targetValue = targetValue;

            // Update the text to reflect the start value
            UpdateText(m_startValue);
            
            // If an auto tally has been requested
            if (m_autoTally && NeedsToTally())
            {
                // Changes smaller than m_autoTallyMinimumForEffects jump straight to the target
                // with no sound. The default props still supply the ending delay.
                if (Mathf.Abs(m_targetValue - m_startValue) < m_autoTallyMinimumForEffects)
                {
                    m_tallyProps = m_defaultProps;
                    OnComplete = null;
                    FinalUpdate(false);
                }
                else
                {
                    StartTally(m_defaultProps, null);
                }
            }
        }
    }
    
    public void SkipToCompletion()
    {
        // Jumps to the target and fires Complete at once, with no completion sound, bounce or end
        // delay.
        if (m_tallyTimer < m_tallyPeriod)
        {
            UpdateText(m_targetValue);
            m_startValue = m_targetValue;
            Complete();
        }
    }
    
    void Complete()
    {
        if (OnComplete != null)
        {
            OnComplete();
        }

        m_state = State.NONE;
    }
    
    void FinalUpdate(bool withSound = true)
    {
        UpdateText(m_targetValue);

        if (withSound)
        {
			Sound.Play(m_tallyProps.m_soundComplete);
        }

        if (m_icon != null)
        {
            // Bounce the image + text to indicate that the update is complete
            m_icon.transform.localScale = m_iconScaleBase * 1.2f;
            LeanTween.scale(m_icon.gameObject, m_iconScaleBase, 0.2f);

            transform.localScale = m_scaleBase * 1.2f;
            LeanTween.scale(gameObject, m_scaleBase, 0.2f);
        }

        m_startValue = m_targetValue;
        m_tallyTimer = 0.0f;
        // Update counts m_tallyTimer up again in END_DELAY until m_endingDelay passes, and then
        // calls Complete.
        m_state = State.END_DELAY;
    }
    
    // Starts ticking up or down the text toward m_targetValue
    public void StartTally(CoinTallyProps props, Action onComplete = null)
    {
        m_tallyProps = props;

        // Set m_currentValue as our starting pos
        m_currentValue = m_startValue;

        m_tallyTimer = 0.0f;
        // The duration comes from m_coinTallyTiming evaluated at the absolute size of the change.
        m_tallyPeriod = props.m_coinTallyTiming.GetOutput(Math.Abs(m_targetValue - m_startValue));
        m_state = State.TALLYING;
        OnComplete = onComplete;
        m_updatePeriodTimer = 0.0f;
    }

    void Update()
    {
        if (m_state == State.TALLYING && m_tallyTimer < m_tallyPeriod)
        {
            m_tallyTimer += Time.deltaTime;
            m_updatePeriodTimer -= Time.deltaTime;

            // Allow tally to be skipped only after a short time has passed
            if (Input.GetMouseButtonDown(0) && m_tallyTimer > 0.1f)
            {
                // Forcing the timer to the period makes the check below fall through to
                // FinalUpdate in this same frame.
                m_tallyTimer = m_tallyPeriod;
            }

            if (m_tallyTimer < m_tallyPeriod) // If we aren't done
            {
                float p = m_tallyTimer / m_tallyPeriod;
                // Square-root easing front-loads the count. With start 0, target 100, a period of
                // 1 and a timer of 0.25, p becomes 0.5 and the label shows 50.
                p = Mathf.Pow(p, m_powerCurve);
				     
				int currentValue = (int)(m_startValue + (m_targetValue - m_startValue) * p);

                if (m_updatePeriodTimer <= 0.0f)
                {
                    // UpdateText will return false if our current value hasn't changed
                    if (UpdateText(currentValue))
                    {
                        // The throttle is advanced only when the text actually changed, so an
                        // unchanged value is retried on the next frame.
                        m_updatePeriodTimer += MIN_UPDATE_PERIOD;

                        // Ticking sound
						Sound.Play(m_tallyProps.m_soundTick);
                    }
                }
            }
            else
            {
                FinalUpdate();
            }
        }
        else if (m_state == State.END_DELAY)
        {
            m_tallyTimer += Time.deltaTime;
			
			if(m_tallyTimer >= m_tallyProps.m_endingDelay)
			{
	            Complete();
			}
        }
    }
    
    // Updates our text content
    bool UpdateText(int newValue)
    {
        // Negative values are shown as 0. Returns true only when the displayed value changed.
        if (newValue < 0)
        {
            newValue = 0;
        }

        if (m_currentValue != newValue)
        {
            m_textbuilder.Clear();
            m_textbuilder.AppendPositiveInt(newValue);
            m_text.text = m_textbuilder.ToString();
            m_currentValue = newValue;
            return true;
        }
        return false;
    }
}
