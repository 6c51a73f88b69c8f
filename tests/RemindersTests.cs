/*
 * Tests the reminders screen, reached from the options. Its four toggles change the notification
 * state, and leaving the app schedules or cancels local notifications through the EtceteraAndroid
 * stub. The first test checks that the scheduled notifications fall between 07:59:59 and 22:00 and
 * checks one notification's text. The second test checks that from UNREQUESTED the toggles ask
 * nothing, and that switching them off cancels notification ids 1 to 5 and schedules none.
 */
using System;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

public class RemindersTests : PlayerTest
{
	/// <summary>Sets the reminders' toggles, each calling the screen's handler.</summary>
	void Toggle(float value)
	{
		Run("call LuckySling set_value " + value, "call NewPrizes set_value " + value, "call DailyStar set_value " + value, "call Events set_value " + value);
	}

	void OpenReminders()
	{
		Run("wait 2", "call Title OnOptions", "wait 1", "call Options OnReminders", "wait 1");
		Assert.True(Game.UI.Reminders.IsShowing());
	}

	[Fact]
	public void RemindersOnLeavingTheAppSchedulesNotificationsInReasonableHours()
	{
		Start();
		Game.Save.SetNotificationState(GameSave.NotificationState.DECLINED_NEVER_REQUESTED);	// the game's request was declined once
		OpenReminders();
		Toggle(1f);
		Assert.Equal(GameSave.NotificationState.ACCEPTED, Game.Save.GetNotificationState());

		Run("focus off");
		// Only ids 1, 2 and 3 are scheduled when the app loses focus.
		Assert.Equal(new[] { 1, 2, 3 }, EtceteraAndroid.StubNotifications.Keys.OrderBy(k => k));
		foreach (AndroidNotificationConfiguration n in EtceteraAndroid.StubNotifications.Values)
		{
			// The delay is cut to whole seconds, so a notification due at 08:00:00 reads up to a second earlier.
			TimeSpan time = DateTime.Now.AddSeconds(n.secondsFromNow).TimeOfDay;
			Assert.True(n.secondsFromNow > 0);
			Assert.InRange(time, new TimeSpan(7, 59, 59), new TimeSpan(22, 0, 0));
		}
		Assert.Equal("New prizes", EtceteraAndroid.StubNotifications[2].title);
		Assert.Equal("Including Alex & Sam", EtceteraAndroid.StubNotifications[2].subtitle);
		Run("focus on", "wait 1");
		AssertNoExceptions();
	}

	[Fact]
	public void RemindersOffScheduleNothingAndUnrequestedStaysUnrequested()
	{
		Start();
		OpenReminders();
		Toggle(1f);
		// From UNREQUESTED the toggles do not grant permission themselves; the state is left
		// unchanged.
		Assert.Equal(GameSave.NotificationState.UNREQUESTED, Game.Save.GetNotificationState());

		Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);
		Toggle(0f);
		Assert.Equal(GameSave.NotificationState.DECLINED_REQUESTED, Game.Save.GetNotificationState());
		Run("focus off");
		Assert.Empty(EtceteraAndroid.StubNotifications);
		// Switching off cancels the full range of ids 1 to 5, not only those scheduled in the
		// first test.
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, EtceteraAndroid.StubCancelledNotifications);

		Toggle(1f);
		Assert.Equal(GameSave.NotificationState.ACCEPTED, Game.Save.GetNotificationState());
		AssertNoExceptions();
	}
}
