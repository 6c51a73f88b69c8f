/*
 * Shows the time until the next live event, passing the remaining time to the inherited Set every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITimeTillNewEvent : UITimerText
{
	[SerializeField] private Text m_daysAmount;
	[SerializeField] private Text m_hoursAmount;
	[SerializeField] private Text m_minutesAmount;
	[SerializeField] private Text m_secondsAmount;


    void Update()
    {
        Set(Game.LiveEvents.GetTimeTillNextEvent());
    }
}
