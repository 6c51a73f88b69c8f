// Stand-in for Prime31's Etcetera Android plug-in (EtceteraAndroid, EtceteraAndroidManager, AndroidNotificationConfiguration):
// alerts, review pages and local notifications are recorded and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string smallIcon;
		public string largeIcon;
		public int color;
		public bool sound;
		public string soundUri;
		public int requestCode;
		public int cancelsNotificationId;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
		}
	}

	public static class EtceteraAndroidManager
	{
		public class PermissionsResult
		{
		}

		/// <summary>
		/// No code in this stub raises alertButtonClickedEvent, whereas the plug-in raises it when
		/// the player taps an alert's button.
		/// </summary>
		public static event Action<string> alertButtonClickedEvent;
		public static event Action<PermissionsResult> onRequestPermissionsResultEvent;

		internal static void RequestPermissionsResult(PermissionsResult result) { if (onRequestPermissionsResultEvent != null) onRequestPermissionsResultEvent(result); }

		internal static void Reset()
		{
			alertButtonClickedEvent = null;
			onRequestPermissionsResultEvent = null;
		}
	}

	public static class EtceteraAndroid
	{
		/// An alert as shown: its texts.
		public class StubAlert
		{
			public string Title;
			public string Message;
		}

		/// Recorded for tests: alerts not yet answered, notifications scheduled and not cancelled, ids cancelled, review pages opened.
		public static readonly List<StubAlert> StubAlerts = new List<StubAlert>();
		public static readonly Dictionary<int, AndroidNotificationConfiguration> StubNotifications = new Dictionary<int, AndroidNotificationConfiguration>();
		public static readonly List<int> StubCancelledNotifications = new List<int>();
		public static int StubReviewPagesOpened;
		static readonly HashSet<string> s_granted = new HashSet<string>();

		public static void StubReset()
		{
			StubAlerts.Clear();
			StubNotifications.Clear();
			StubCancelledNotifications.Clear();
			StubReviewPagesOpened = 0;
			s_granted.Clear();
			EtceteraAndroidManager.Reset();
		}

		public static void showAlert(string title, string message, string positiveButton)
		{
			Debug.Log("EtceteraAndroid alert: " + title + ": " + message + " [" + positiveButton + "]");
			StubAlerts.Add(new StubAlert { Title = title, Message = message });
		}

		/// <summary>
		/// No store page opens in this stub. The call is only logged and counted.
		/// </summary>
		public static void openReviewPageInPlayStore(bool isAmazonStore)
		{
			Debug.Log("EtceteraAndroid: review page opened" + (isAmazonStore ? " (Amazon)" : ""));
			StubReviewPagesOpened++;
		}

		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			Debug.Log("EtceteraAndroid: notification " + config.requestCode + " in " + config.secondsFromNow + " s: " + config.title + " / " + config.subtitle);
			if (config.cancelsNotificationId != 0)
			{
				StubNotifications.Remove(config.cancelsNotificationId);
			}
			StubNotifications[config.requestCode] = config;
			return config.requestCode;
		}

		public static void cancelNotification(int notificationId)
		{
			Debug.Log("EtceteraAndroid: notification " + notificationId + " cancelled");
			StubNotifications.Remove(notificationId);
			StubCancelledNotifications.Add(notificationId);
		}

		public static void cancelAllNotifications()
		{
			Debug.Log("EtceteraAndroid: all notifications cancelled");
			StubNotifications.Clear();
		}

		/// <summary>
		/// Answers from the stub's own set, which only requestPermissions fills, rather than from
		/// the permissions the device has granted.
		/// </summary>
		public static bool checkSelfPermission(string permission)
		{
			return s_granted.Contains(permission);
		}

		/// The player allows what is asked; the answer comes on a later frame.
		public static void requestPermissions(string[] permissions, int requestCode)
		{
			StubEngine.Post(() =>
			{
				s_granted.UnionWith(permissions);
				EtceteraAndroidManager.RequestPermissionsResult(new EtceteraAndroidManager.PermissionsResult());
			});
		}
	}
}
