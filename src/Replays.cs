/*
 * Replay recording does nothing here: every recording, sharing and UI method has an empty body,
 * and both availability checks return false. Only the enabled flag does any work. It lives in a
 * static field and is written to the save store as 1 or 0.
 */
using UnityEngine;

#pragma warning disable 0612, 0618

public static class Replays {
    public const string SHARE_DEST_CAMERA_ROLL = "com.apple.UIKit.activity.SaveToCameraRoll";
    public const string SHARE_DEST_FACEBOOK = "com.apple.UIKit.activity.PostToFacebook";

    static bool initedReplay = false;

    static bool s_replayEnabled;

    public static void Init() { }

    public static void Destroy() { }

    public static void StartRecording() { }

    public static void StopRecording() { }
    
    public static bool HasRecordingToShare() {
        return false;
    }

    public static bool IsRecordingAvailable() {
        return false;
    }

    public static void ShowReplayUI() { }

    public static void DiscardRecording() { }

    internal static bool IsRecordingEnabled()
    {
        return s_replayEnabled;
    }

    internal static void SetReplaysEnabled(bool enabled)
    {
        // The flag is never read back from the save in this class, so IsRecordingEnabled reflects
        // only the last call made during this run.
        s_replayEnabled = enabled;
		Game.Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_REPLAYS,
							  enabled ? 1 : 0);

    }
}
