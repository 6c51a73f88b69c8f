using I2.Loc;
using Prime31;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class NativeUtils {
    public delegate void RateUsDismissedEvent(DialogResult result);

    public static string m_backupUrl;

    private const string AndroidPermissionPrefix = "android.permission.";

    private static LicenseState m_licenseState;


    public enum AndroidPermission {
        ACCESS_LOCATION_EXTRA_COMMANDS, // Allows to access extra location provider commands.	Dangerous
        ACCESS_NETWORK_STATE, // Allows applications to access information about networks.	Normal
        ACCESS_NOTIFICATION_POLICY, // Marker permission for applications that wish to access notification policy.	Normal
        ACCESS_WIFI_STATE, // Allows applications to access information about Wi-Fi networks.	Normal
        ACCESS_WIMAX_STATE, // Allows applications to access information about Wi-Fi networks.	Normal
        BLUETOOTH, // Allows applications to connect to paired bluetooth devices.	Normal
        BLUETOOTH_ADMIN, //Allows applications to discover and pair bluetooth devices.	Normal
        BROADCAST_STICKY, //	Allows an application to broadcast sticky intents.	Normal
        CHANGE_NETWORK_STATE, //	Allows applications to change network connectivity state.	Normal
        CHANGE_WIFI_MULTICAST_STATE, //	Allows applications to enter Wi-Fi Multicast mode.	Normal
        CHANGE_WIFI_STATE, //	Allows applications to change Wi-Fi connectivity state.	Normal
        CHANGE_WIMAX_STATE, //	Allows applications to change Wi-Fi connectivity state.	Normal
        DISABLE_KEYGUARD, //	Allows applications to disable the keyguard.	Normal
        EXPAND_STATUS_BAR, // Allows an application to expand or collapse the status bar.	Normal
        FLASHLIGHT, // Allows access to the flashlight.	Normal
        GET_PACKAGE_SIZE, // Allows an application to find out the space used by any package.	Normal
        INTERNET, // Allows applications to open network sockets.	Normal
        KILL_BACKGROUND_PROCESSES, // Allows an application to call killBackgroundProcesses(String).	Normal
        MODIFY_AUDIO_SETTINGS, //	Allows an application to modify global audio settings.	Normal
        NFC, //	Allows applications to perform I/O operations over NFC.	Normal
        READ_SYNC_SETTINGS, //  Allows applications to read the sync settings.	Normal
        READ_SYNC_STATS, //	Allows applications to read the sync stats.	Normal
        RECEIVE_BOOT_COMPLETED, //	Allows an application to receive the ACTION_BOOT_COMPLETED that is broadcast after the system finishes booting.	Normal
        REORDER_TASKS, //  Allows an application to change the Z-order of tasks.	Normal
        REQUEST_INSTALL_PACKAGES, // Allows an application to request installing packages.	Normal
        SET_TIME_ZONE, //	Allows applications to set the system time zone.	Normal
        SET_WALLPAPER, //	Allows applications to set the wallpaper.	Normal
        SET_WALLPAPER_HINTS, //	Allows applications to set the wallpaper hints.	Normal
        SUBSCRIBED_FEEDS_READ, // Allows an application to allow access the subscribed feeds ContentProvider.	Normal
        TRANSMIT_IR, // Allows using the device's IR transmitter, if available.	Normal
        USE_FINGERPRINT, // Allows an application to use fingerprint hardware.	Normal
        VIBRATE, // Allows access to the vibrator.	Normal
        WAKE_LOCK, // Allows using PowerManager WakeLocks to keep processor from sleeping or screen from dimming.	Normal
        WRITE_SYNC_SETTINGS, // Allows applications to write the sync settings.	Normal
        SET_ALARM, // Allows an application to broadcast an Intent to set an alarm for the user.	Normal
        INSTALL_SHORTCUT, // Allows an application to install a shortcut in Launcher.	Normal
        UNINSTALL_SHORTCUT, // Allows an application to install a shortcut in Launcher.	Normal
        READ_CALENDAR, // Allows an application to read the user's calendar data.	Dangerous
        WRITE_CALENDAR, // Allows an application to write the user's calendar data.	Dangerous
        CAMERA, // Required to be able to access the camera device.	Dangerous
        READ_CONTACTS, // Allows an application to read the user's contacts data.	Dangerous
        WRITE_CONTACTS, // Allows an application to write the user's contacts data.	Dangerous
        GET_ACCOUNTS, // Allows access to the list of accounts in the Accounts Service.	Dangerous
        ACCESS_FINE_LOCATION, // Allows an app to access precise location.	Dangerous
        ACCESS_COARSE_LOCATION, // Allows an app to access approximate location.	Dangerous
        RECORD_AUDIO, // Allows an application to record audio.	Dangerous
        READ_PHONE_STATE, // Allows read only access to phone state	Dangerous
        CALL_PHONE, // Allows an application to initiate a phone call without going through the Dialer user interface for the user to confirm the call.	Dangerous
        READ_CALL_LOG, // Allows an application to read the user's call log.	Dangerous
        WRITE_CALL_LOG, // Allows an application to write (but not read) the user's call log data.	Dangerous
        ADD_VOICEMAIL, // Allows an application to add voicemails into the system.	Dangerous
        USE_SIP, // Allows an application to use SIP service.	Dangerous
        PROCESS_OUTGOING_CALLS, // Allows an application to see the number being dialed during an outgoing call with the option to redirect the call to a different number or abort the call altogether.	Dangerous
        BODY_SENSORS, // Allows an application to access data from sensors that the user uses to measure what is happening inside their body	Dangerous
        SEND_SMS, // Allows an application to send SMS messages.	Dangerous
        READ_SMS, // Allows an application to read SMS messages.	Dangerous
        RECEIVE_SMS, // Allows an application to receive SMS messages.	Dangerous
        RECEIVE_WAP_PUSH, // Allows an application to receive WAP push messages.	Dangerous
        RECEIVE_MMS, // 	Allows an application to monitor incoming MMS messages.	Dangerous
        READ_EXTERNAL_STORAGE, // 	Allows an application to read from external storage.	Dangerous
        WRITE_EXTERNAL_STORAGE, //  Allows an application to write to external storage.

        UNDEFINED
    }

    public enum LicenseState {
        UNCHECKED,
        OK,
        INVALID
    }

    public static void Init() {
    }

    /// <summary>
    /// Moves a notification time to the 08:00 to 21:59 window.
    /// </summary>
    public static DateTime AdjustPushToReasonableTime(DateTime pCurrentPushTime) {
        DateTime adjustedDate = pCurrentPushTime;
        if ( pCurrentPushTime.Hour < NotificationDefines.MIN_PUSH_HOUR ) {
            // Before 08:00, adding the missing hours keeps the minutes; 05:30 becomes 08:30.
            adjustedDate = adjustedDate.AddHours( NotificationDefines.MIN_PUSH_HOUR - pCurrentPushTime.Hour );
        } else if ( pCurrentPushTime.Hour > NotificationDefines.MAX_PUSH_HOUR ) { // after 21:00, next day at 8am
            // From 22:00 onward it becomes 08:00 the next day, seconds dropped.
            adjustedDate = adjustedDate.AddDays(1);
            adjustedDate = new DateTime(adjustedDate.Year, adjustedDate.Month, adjustedDate.Day, NotificationDefines.MIN_PUSH_HOUR, 00, 00);
        }

        return adjustedDate;
    }

    public static void ShowMessage(string title, string message) {
        if ( Application.isEditor ) {
            Debug.Log("ShowMessage: " + title + " " + message);
        }

        EtceteraAndroid.showAlert(title, message, StringTable.Localise("GAME/OK"));
    }

    public static void SetRateUsReminder() {
        // The next prompt is due once sessions pass now plus the interval; with 12 sessions and 40
        // it is 52.
        Game.Save.SetIntValue(GameSave.KeyInt.NEXT_RATE_US_PROMPT, (int)Game.Stats.GetStatPersistent("sessions") + Game.Instance.RateUsStrings.requestInterval);
    }

    public static void OnRatePopUpClose(UIDialog.ButtonPressed button) {
        // Any button not matched below records NO.
        DialogResult result = DialogResult.NO;
        switch ( button ) {
            case UIDialog.ButtonPressed.BUTTON_0:
                result = DialogResult.RATED;
                Debug.Log("Sending to Rate Page");
                // Opens the Amazon store review page when the SKU is amazon.
                EtceteraAndroid.openReviewPageInPlayStore( Game.Instance.SKU == "amazon" );
                break;
            case UIDialog.ButtonPressed.BUTTON_1:
                result = DialogResult.DECLINED;
                break;
            case UIDialog.ButtonPressed.BUTTON_2:
                result = DialogResult.REMIND;
                SetRateUsReminder();
                break;
        }
        // The result is saved whatever button is pressed.
        Game.Save.SetIntValue(GameSave.KeyInt.RATE_US_STATUS, (int)result);
    }

    public static void ShowRateAppDialog(RateMeSettings strings) {
        // Button order here makes BUTTON_0 OK, BUTTON_1 Never and BUTTON_2 Not now, matching
        // OnRatePopUpClose.
        Game.UI.Dialog.ShowDialog(strings.title, strings.message, OnRatePopUpClose, strings.buttonOk, strings.buttonNo, strings.buttonLater, UIDialog.LocaliseFlags.ALL, false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyFriendly) );
    }

    /// <summary>
    /// Opens the second URL whenever it is given; the first is used only when the second is null or
    /// empty.
    /// </summary>
    public static void OpenUrl(string url, string urlIfNotRegistered = null) {
        NativeUtils.m_backupUrl = urlIfNotRegistered;
        if ( !String.IsNullOrEmpty(urlIfNotRegistered) ) {
            Application.OpenURL(urlIfNotRegistered);
        } else {
            Application.OpenURL(url);
        }
    }

    /// <summary>
    /// Copies into the texture, which must already be at least as large as the render texture.
    /// </summary>
    public static void RenderTexToTex(RenderTexture image, ref Texture2D tex) {
        if ( image.NotNull() ) {
            RenderTexture currTarget = RenderTexture.active;
            RenderTexture.active = image;
            tex.ReadPixels(new Rect(0, 0, image.width, image.height), 0, 0);
            // The previous active render texture is restored so other rendering is not affected.
            RenderTexture.active = currTarget;
        }
    }

    //Share image&text handling
    public static void ShareScreenie(string text, Texture2D tex) {
        var bytes = tex.EncodeToPNG();
        SPAndroidShare.ShareByteArray(bytes, text, text);
    }

    public static void FollowTwitter(string user) {
        OpenUrl(String.Format("twitter://user?screen_name={0}", user), String.Format("http://twitter.com/{0}", user));
    }

    public static void FollowFacebook(string user) {
        OpenUrl(String.Format("fb://profile/{0}", user), String.Format("http://facebook.com/{0}", user));
    }

    public static void FollowInstagram(string user) {
        OpenUrl(String.Format("instagram://user?username={0}", user), String.Format("http://instagram.com/{0}", user));
    }


    public static int OsMajorVersion {
        get {
            return 0;
        }
    }


    internal static bool IsTimeForRateUs() {
        // Needs both more sessions than the stored threshold and at least three contiguous
        // sessions.
        return (int)Game.Stats.GetStatPersistent("sessions") > Game.Save.GetIntValue(GameSave.KeyInt.NEXT_RATE_US_PROMPT) && Game.Stats.GetStatPersistent("sessionsContiguous") >= 3;
    }

    public static void NotificationClearPending() {
        // Cancels ids 1 to 5 only; notifications set with other ids stay pending.
        EtceteraAndroid.cancelNotification( NotificationDefines.NOTIFY_ID_LUCKY_SLING );
        EtceteraAndroid.cancelNotification( NotificationDefines.NOTIFY_ID_PRIZES );
        EtceteraAndroid.cancelNotification( NotificationDefines.NOTIFY_ID_LUCKY_SLING_WEEKLY );
        EtceteraAndroid.cancelNotification( NotificationDefines.NOTIFY_ID_DAILY_CHALLENGE_ROLLOVER );
        EtceteraAndroid.cancelNotification( NotificationDefines.NOTIFY_ID_LIVE_EVENTS );
    }

    public static void NotificationClearCurrent() {
        EtceteraAndroid.cancelAllNotifications();
    }

    public static void NotificationSet( int id, string bodyText, string actionText, string sound, string icon, int numBadges, DateTime fireDate, DateTime nowDate) {

        var timeTillFire = fireDate - nowDate;
        // The delay is cut to whole seconds; a fire date already past gives zero or a negative
        // delay.
        int delay = (int)timeTillFire.TotalSeconds;

        var config = new AndroidNotificationConfiguration( delay , actionText, bodyText, bodyText );
        config.smallIcon = icon;
        config.largeIcon = string.Empty;
        config.color = 0;
        config.sound = true;
        config.soundUri = sound;
        config.requestCode = id;
        // The request code equals the id, and the notification cancels any earlier one with the
        // same id.
        config.cancelsNotificationId = id;

        int notificationId = EtceteraAndroid.scheduleNotification( config );

    }

    public static void LinkToStore() {
        OpenUrl("http://onelink.to/slingkong","http://onelink.to/slingkong");
    }

    public static bool CheckAndroidPermission(AndroidPermission permission) {
        // The enum name is the Android suffix, so ACCESS_NETWORK_STATE becomes
        // android.permission.ACCESS_NETWORK_STATE.
        var fullPermission = AndroidPermissionPrefix + permission.ToString();
        var result = EtceteraAndroid.checkSelfPermission(fullPermission);
        Debug.Log("Checking Permission " + fullPermission + " " + result);
        return result;
    }

    public static void RequestAndroidPermissions( AndroidPermission[] permission, System.Action<EtceteraAndroidManager.PermissionsResult> resultCallback ) {
        Debug.Log("RequestAndroidPermissions");

        // The handler stays subscribed until ClearPermissionsRequestCallback is called with the
        // same delegate; every call here adds another.
        EtceteraAndroidManager.onRequestPermissionsResultEvent += resultCallback;

        var permissions = new string[permission.Length];
        for (var i = 0; i < permission.Length; i++) {
            permissions[i] = AndroidPermissionPrefix + permission[i].ToString();
        }

        EtceteraAndroid.requestPermissions(permissions, 575757);
    }

    public static void ClearPermissionsRequestCallback(System.Action<EtceteraAndroidManager.PermissionsResult> resultCallback) {
        EtceteraAndroidManager.onRequestPermissionsResultEvent -= resultCallback;
    }

    // Get the current SDK level for android
    public static int GetAndroidSDKLevel() {
        // Reads Build.VERSION.SDK_INT via JNI, so it only works on an Android device.
        var clazz = AndroidJNI.FindClass("android.os.Build$VERSION");
        var fieldID = AndroidJNI.GetStaticFieldID(clazz, "SDK_INT", "I");
        var sdkLevel = AndroidJNI.GetStaticIntField(clazz, fieldID);
        return sdkLevel;
    }

    public static LicenseState GetLicenseState() {
        return m_licenseState;
    }

    internal static void OpenSupportLink() {
        var url = "http://torlavangames.com/support";

        // Append some SKU, language and version so the customer service platform does not need to spam NO INFO to all emails
        var parameters =
            "?sku=" + Game.Instance.SKU +
            "&lang=" + LocalizationManager.CurrentLanguageCode +
            "&version=" + Game.Instance.Version +
            "&device=" + WWW.EscapeURL(SystemInfo.deviceModel) +
            "&os=" + WWW.EscapeURL(SystemInfo.operatingSystem);

        // The user id is added only when the backend has one.
        if ( Game.Backend.UserId.NotNullOrEmpty() ) {
            parameters = parameters + "&user=" + Game.Backend.UserId;
        }

        url += parameters;

        OpenUrl(url, url);
    }
   

}
