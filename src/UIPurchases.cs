/*
 * Purchases screen. Show hides the passage and centres the camera. Hide restores an offset chosen
 * by game mode, also closes the redeem screen, and leaves menu state. Show subscribes
 * OnOfferComplete and Hide unsubscribes it, so the two calls must stay paired to avoid duplicate
 * handlers. Three secret presses open the redeem screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPurchases : UIScreen
{
    int m_secretCount;

	public override void Show()
	{
		base.Show();

		Game.Level.ShowPassage(false);
		Game.Camera.SetupPassageOffset(GameCamera.OffsetType.NORMAL);

        m_secretCount = 0;

		// A successful offer closes this screen instantly through Dismiss(true).
		Game.Offers.OnOfferCompleted += OnOfferComplete;
	}

	public override void Hide()
	{
		base.Hide();

		// Modes other than normal, prize wheel (only when ready) and daily challenge leave the
		// camera offset unchanged.
		if ((Game.State.NormalMode || Game.State.PrizeWheelMode) && Game.State.IsReady)
		{
			Game.Camera.SetupPassageOffset(GameCamera.OffsetType.RIGHT);
		}
		else if (Game.State.DailyChallengeMode)
		{
			Game.Camera.SetupPassageOffset(GameCamera.OffsetType.LEFT);
		}

		Game.Level.ShowPassage(true);
        Game.UI.RedeemScreen.Hide();

		Game.Offers.OnOfferCompleted -= OnOfferComplete;
		Game.UI.InMenus = false;
	}

    /// <summary>
    /// The counter resets only in Show, so the third press and every one after it open the redeem
    /// screen, and only in the listed modes while ready.
    /// </summary>
    public void DoSecretPress()
    {
        if ((Game.State.NormalMode || Game.State.PrizeWheelMode || Game.State.DailyChallengeMode) && Game.State.IsReady)
        {
            m_secretCount++;
            if (m_secretCount >= 3)
            {
                Game.UI.RedeemScreen.Show();
            }
        }
    }

	private void OnOfferComplete(bool success, OfferManager.OfferBase offer)
	{
		if (success)
		{
			// Hide this
			Dismiss(true);
		}
	}

	/// <summary>
	/// The non-instant path hands hiding to the screen switcher with no target screen. The instant
	/// path calls Hide directly.
	/// </summary>
	public void Dismiss(bool instantTransition = false)
	{
		if (!instantTransition)
		{
			Game.UI.SwitchScreen(this, null, null);
		}
		else
		{
			Hide();
		}
	}

	// Update is called once per frame
	void Update()
	{
	}
}
