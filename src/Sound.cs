/*
 * Static helpers over MasterAudio. Both play methods skip null or empty sound names;
 * PlayAndRemember returns the PlaySoundResult, or null when skipped, while Play uses
 * PlaySoundAndForget. The SFX option is stored as 1 or 0 in the save and applied by muting or
 * unmuting all audio.
 */
using UnityEngine;

using DarkTonic.MasterAudio;

public static class Sound
{
    public static PlaySoundResult PlayAndRemember(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
    {
        if (sType.NotNullOrEmpty())
        {
            return MasterAudio.PlaySound(sType, volumePercentage, pitch, delaySoundTime, variationName, isChaining, isSingleSubscribedPlay);
        }

        return null;
    }

    public static void Play(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0, string variationName = null, bool isChaining = false,
    bool isSingleSubscribedPlay = false)
    {
        if (sType.NotNullOrEmpty())
        {
            MasterAudio.PlaySoundAndForget(sType, volumePercentage, pitch, delaySoundTime, variationName);
        }
    }

    internal static bool IsSFXEnabled()
    {
        // Any stored value above 0 counts as enabled.
        return Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_SFX) > 0;
    }

    internal static void SetSFXEnabled(bool enabled)
    {
        Game.Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_SFX, enabled ? 1 : 0);
        if(enabled)
        {
            MasterAudio.UnmuteEverything();
        }
        else
        {
            MasterAudio.MuteEverything();
        }
    }

    internal static void SetBusVolume(string busName, float volume)
    {
        MasterAudio.SetBusVolumeByName(busName, volume);
    }
}
