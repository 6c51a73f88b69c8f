/*
 * Shows the time until the offer prizes roll over, refreshed every frame.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITimeTillNewPrizes : UITimerText
{
    void Update()
    {
        Set(Game.Offers.GetTimeTillRolloverNewPrizes());
    }
}
