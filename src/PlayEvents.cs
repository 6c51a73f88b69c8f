/*
 * Thin wrappers over Prime31's PlayGameServices that increment an event counter or open the quest
 * list, and do nothing when no player is signed in.
 */
using UnityEngine;
using Prime31;

public class PlayEvents
{
    public const string DISTANCE_CLIMBED = "YOUR_DISTANCE_CLIMBED_EVENT_ID";
    public const string PACHINKO_PLAYS = "YOUR_PACHINKO_PLAYS_EVENT_ID";
    public const string LUCKY_SLINGS = "YOUR_LUCKY_SLINGS_EVENT_ID";

    public static void SubmitEvent(string id, int count = 1)
    {
        if (PlayGameServices.isSignedIn())
        {
			PlayGameServices.incrementEvent(id, count);
        }
    }

    public static void ShowQuests()
    {
        if (PlayGameServices.isSignedIn())
        {
			PlayGameServices.showQuestList();
        }
    }
}
