/*
 * Shows a countdown for the active timer type: prize-wheel rollover, or the end of a live event.
 * In events mode, once no event is live, the timer switches itself to the prize wheel.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITimeTillPrizeWheel : UITimerText
{
    void Update()
    {
        switch (m_currentTimerType)
        {
            case TIMER_TYPE.PRIZE_WHEEL:
                {
                    Set(Game.Offers.GetTimeTillRolloverPrizeWheel());
                }
                break;
            case TIMER_TYPE.EVENTS:
                {
                    if (Game.LiveEvents.IsEventLive())
                    {
                        Set(Game.LiveEvents.GetTimeTillEventEnds());
                    }
                    else
                    {
                        // Switches the timer to the prize wheel with SECONDS and HOURS components.
                        // Later frames then take the PRIZE_WHEEL branch.
                        SetCurrentTimerType(TIMER_TYPE.PRIZE_WHEEL, ExtensionsStringBuilder.TimerComponent.SECONDS, ExtensionsStringBuilder.TimerComponent.HOURS);
                    }
                }
                break;
            default:
                {
                    
                }
                break;
        }
    }
}
