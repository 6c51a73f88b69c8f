/*
 * Shows the time remaining until the current live event ends, refreshed every frame.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITimeTillEventEnd : UITimerText
{
    void Update()
    {
        Set(Game.LiveEvents.GetTimeTillEventEnds());
    }
}
