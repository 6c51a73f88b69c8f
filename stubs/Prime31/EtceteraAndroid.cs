// Stand-in for Prime31's Etcetera Android plug-in (EtceteraAndroid, EtceteraAndroidManager, AndroidNotificationConfiguration):
// alerts, review pages and local notifications are recorded and logged; a test or the player answers an alert.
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
		public string tickerText;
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
			this.tickerText = tickerText;
		}
	}

	public static class EtceteraAndroidManager
	{
		public class PermissionsResult
		{
			public string[] permissions;
			public bool[] granted;
		}

		public static event Action<string> alertButtonClickedEvent;
		public static event Action<PermissionsResult> onRequestPermissionsResultEvent;

		internal static void AlertButtonClicked(string button) { if (alertButtonClickedEvent != null) alertButtonClickedEvent(button); }
		internal static void RequestPermissionsResult(PermissionsResult result) { if (onRequestPermissionsResultEvent != null) onRequestPermissionsResultEvent(result); }

		internal static void Reset()
		{
			alertButtonClickedEvent = null;
			onRequestPermissionsResultEvent = null;
		}
	}

	public static class EtceteraAndroid
	{
		/// An alert as shown: its texts and its buttons.
		public class StubAlert
		{
			public string Title;
			public string Message;
			public string[] Buttons;
		}

		/// Recorded for tests: alerts not yet answered, notifications scheduled and not cancelled, ids cancelled, review pages opened.
		public static readonly List<StubAlert> StubAlerts = new List<StubAlert>();
		public static readonly Dictionary<int, AndroidNotificationConfiguration> StubNotifications = new Dictionary<int, AndroidNotificationConfiguration>();
		public static readonly List<int> StubCancelledNotifications = new List<int>();
		public static int StubReviewPagesOpened;
		static readonly HashSet<string> s_granted = new HashSet<string>();

		/// Answers the oldest alert with one of its buttons, as the player pressing it.
		public static void StubAnswerAlert(string button)
		{
			StubAlerts.RemoveAt(0);
			EtceteraAndroidManager.AlertButtonClicked(button);
		}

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
			StubAlerts.Add(new StubAlert { Title = title, Message = message, Buttons = new[] { positiveButton } });
		}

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

		public static bool checkSelfPermission(string permission)
		{
			return s_granted.Contains(permission);
		}

		/// The player allows what is asked; the answer comes on a later frame.
		public static void requestPermissions(string[] permissions, int requestCode)
		{
			StubEngine.Post(() =>
			{
				var granted = new bool[permissions.Length];
				for (int i = 0; i < permissions.Length; i++)
				{
					s_granted.Add(permissions[i]);
					granted[i] = true;
				}
				EtceteraAndroidManager.RequestPermissionsResult(new EtceteraAndroidManager.PermissionsResult { permissions = permissions, granted = granted });
			});
		}
	}
}
