/*
 * Invite API where the completion callback defaults to a no-op so invoking it never hits null, the
 * invite count is fixed at 1, and sending only logs.
 */
using UnityEngine;


public class PlayInvites
{
    public static System.Action<bool> OnAppInviteComplete = IgnoreInviteComplete;

    private static void IgnoreInviteComplete(bool success)
    {
        
    }
    internal static int GetNumInvites()
    {
        return 1;
    }

	public static void SendInvitation(string title, string action, string message, string deepLink)
    {
		Debug.Log("PlayInvites:SendInvitation Not Supported on this platform");
    }
}
