/*
 * Options screen with four notification sliders. All four are set together from the single saved
 * notification state, and only the lucky-sling slider's value is read back when any change
 * arrives. OnEnable writes the slider values under the m_enabling flag, so the change handler
 * ignores values set in code and reacts only to player input.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIReminders : UIScreen
{
    [SerializeField]
    Slider m_luckySling;

    [SerializeField]
    Slider m_newPrizes;

    [SerializeField]
    Slider m_dailyStar;

    [SerializeField]
    Slider m_events;

	bool m_enabling;

	void OnEnable()
	{
		m_enabling = true;

		// All four sliders show on only when the saved state is ACCEPTED. Every other state shows
		// them off.
		bool tickAll = Game.Save.GetNotificationState() == GameSave.NotificationState.ACCEPTED;
		m_luckySling.value = (tickAll ? 1 : 0);
		m_newPrizes.value = (tickAll ? 1 : 0);
		m_dailyStar.value = (tickAll ? 1 : 0);
		m_events.value = (tickAll ? 1 : 0);

		m_enabling = false;
	}

    public void OnChangeNotifications()
    {
		// Trapping an auto on that is done in code
		if (!m_enabling)
		{
			// The lucky-sling slider stands in for all four sliders.
			bool enableNotifications = m_luckySling.value > 0;

			GameSave.NotificationState state = Game.Save.GetNotificationState();

			// Turning on
			if (enableNotifications && state != GameSave.NotificationState.ACCEPTED)
			{
				// When permission is not yet granted, only a never-requested state triggers a
				// registration request. A previously declined state is just marked ACCEPTED. Any
				// other state saves nothing, though the sound below still plays.
				if (!Game.Offers.NotificationPermissionsGranted())
				{
					// First time requesting
					if (Game.Save.GetNotificationState() == GameSave.NotificationState.DECLINED_NEVER_REQUESTED)
					{
						Game.Offers.RegisterForNotifications();
						Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);
					}
					// Second time!
					else if (Game.Save.GetNotificationState() == GameSave.NotificationState.DECLINED_REQUESTED)
					{
						Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);
					}
				}
				else
				{
					Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);
				}
				Sound.Play("uiButtonDown");
			}
			// Turning off
			else if (!enableNotifications && state == GameSave.NotificationState.ACCEPTED)
			{
				// Turning off records DECLINED_REQUESTED. A later turn-on then skips registration
				// and goes straight to ACCEPTED.
				Game.Save.SetNotificationState(GameSave.NotificationState.DECLINED_REQUESTED);
				Sound.Play("uiButtonDown");
			}
		}
    }

    public void OnBack()
    {
        Game.UI.SwitchScreen(this, Game.UI.Options);
    }
}
