/*
 * Lays out a single offer button for the current offer, showing one content group per offer kind
 * and hiding the rest. SetupButton first switches every optional group off. A live-event frenzy
 * then takes priority over any offer, followed by purchase offers, then offers matched by Id, with
 * the coin-reward layout as the fallback. ShowOfferButton swaps between the tappable button and a
 * plain text panel. The advert icon methods animate the video, loading and tick icons after setup,
 * and SetupButton restores their starting scales.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIOffer : MonoBehaviour
{
	[SerializeField] private GameObject m_buttonHolder;
	[SerializeField] private UIButton m_button;
	
	[SerializeField] private GameObject m_coinInfo;
	[SerializeField] private Text m_coinOfferText;
	[SerializeField] private GameObject m_multiplySign;
	[SerializeField] private GameObject m_plusSign;
	
	[SerializeField] private GameObject m_reviveInfo;
	[SerializeField] private Text m_reviveCost;
	
	[SerializeField] private GameObject m_challengeInfo;
	[SerializeField] private Text m_friendName;
	[SerializeField] private Text m_challengeCoinAmount;
	
	[SerializeField] private GameObject m_textOfferBacking;
	[SerializeField] private Text m_textOfferText;
	[SerializeField] private UITimerText m_timerText;
	[SerializeField] private GameObject m_frenzyTime;

	[SerializeField] private GameObject m_purchaseContainer;
	[SerializeField] private Text m_purchasePrice;
	[SerializeField] private Text m_purchaseCoins;
	[SerializeField] private Text m_purchaseCoinsOriginal;

	[SerializeField] private GameObject m_inviteInfo;
	[SerializeField] private Text m_inviteCoinAmount;

	[SerializeField] private GameObject m_advertLoadingIcon;
	[SerializeField] private GameObject m_advertTickIcon;
	[SerializeField] private GameObject m_advertVideoIcon;

	[SerializeField] private GameObject m_gameplayTipBacking;
	[SerializeField] private Text m_gameplayTipText;
	[SerializeField] private GameObject[] m_gameplayTipIcons;

	/// <summary>
	/// Sets the button to an offer, or non offer
	/// </summary>
	public void SetupButton(OfferManager.Offer currentOffer)
	{
		// The object is hidden for a null offer, yet the frenzy checks below still run and set up
		// its content.
		gameObject.SetActive(currentOffer.NotNull());

		//Turn off the custom button offer elements ready to turn on based on custom offers
		m_coinInfo.SetActive(false);
		m_challengeInfo.SetActive(false);
		m_reviveInfo.SetActive(false);
		m_inviteInfo.SetActive(false);
		m_purchaseContainer.SetActive(false);
		m_timerText.gameObject.SetActive(false);
		m_frenzyTime.SetActive(false);
		// Resets the scales that ShowAdvertCompleteIcon animates, so a reused button starts with
		// the loading icon at full size and the tick invisible.
		m_advertTickIcon.gameObject.transform.localScale = Vector3.zero;
		m_advertLoadingIcon.gameObject.transform.localScale = Vector3.one;
		m_gameplayTipBacking.SetActive(false);


		if (Game.LiveEvents.IsFrenzyActive())
		{
			m_frenzyTime.SetActive(true);
		}
		else if (Game.LiveEvents.IsFrenzyOver())
		{
			ShowFrenzyOver();
		}
		else if (currentOffer.NotNull())
		{
			// Cost is tested before Id, so any purchase offer uses this layout whatever its Id.
			if (currentOffer.Cost == OfferManager.OfferCostType.PURCHASE)
			{
				ShowOfferButton();
				m_purchaseContainer.SetActive(true);
				m_purchaseCoins.text = "" + currentOffer.RewardAmount;

				// For example, a 500-coin special whose ordinary equivalent is 200 shows 500 with
				// 200 as the original; a result of 0 or less leaves the original blank.
				int freeAmount = Game.Offers.GetNonSpecialEquivalent(currentOffer);

				if (freeAmount > 0)
				{
					m_purchaseCoinsOriginal.text = "" + freeAmount;
				}
				else
				{
					m_purchaseCoinsOriginal.text = string.Empty;
				}

				m_purchasePrice.text = currentOffer.DisplayedPurchaseCost;
				m_button.SetButtonType(ThemeTemplate.ButtonColorType.STRIKING);
			}

			//Setup the new Non-purchase offers
			else if (currentOffer.Id == "coinsForChallenge")
			{
				ShowOfferButton();
				m_challengeInfo.SetActive(true);

				//setup content
				m_friendName.text = Game.Scoreboard.TopFriendBeatenDisplay;
				m_challengeCoinAmount.text = "" + currentOffer.RewardAmount;
				m_button.SetButtonType(ThemeTemplate.ButtonColorType.NAVIGATION);
			}
			else if (currentOffer.Id == "reviveForCoins")
			{
				ShowOfferButton();
				m_reviveInfo.SetActive(true);

				//setup content
				m_reviveCost.text = "" + currentOffer.m_costAmount;
				m_button.SetButtonType(ThemeTemplate.ButtonColorType.NEGATIVE);
			}
			else if (currentOffer.Id == "luckySlingTime")
			{
				ShowOfferButton(false);
				m_textOfferText.SetLocalisionTerm(currentOffer.DisplayText);
				m_timerText.gameObject.SetActive(true);
			}
			else if (currentOffer.Id == "goOnline")
			{
				ShowOfferButton(false);
				m_textOfferText.SetLocalisionTerm(currentOffer.DisplayText);
			}
			else if (currentOffer.Id == "moreCoinsForAd")
			{
				SetupDefaultValues(currentOffer);
				m_button.SetButtonType(ThemeTemplate.ButtonColorType.NAVIGATION);
			}
			else if (currentOffer.Id == "googleAppInvite")
			{
				ShowOfferButton();
				m_inviteInfo.SetActive(true);
				m_inviteCoinAmount.text = "x" + currentOffer.RewardAmountPerInvite;
				m_button.SetButtonType(ThemeTemplate.ButtonColorType.NAVIGATION);
			}
			else if (currentOffer.Id == "gameplayTip")
			{
				m_gameplayTipBacking.SetActive(true);
				m_buttonHolder.SetActive(false);
				m_textOfferBacking.SetActive(false);

				List<int> availableTipIDs = new List<int>();

				for (int i = 0; i < m_gameplayTipIcons.Length; ++i)
				{
					m_gameplayTipIcons[i].SetActive(false);

					// Skips the tip shown last time so the same tip never appears twice in a row,
					// unless it is the only one.
					if (i != OfferManager.GetLastGameplayTipShown() || m_gameplayTipIcons.Length == 1)
					{
						availableTipIDs.Add(i);
					}
				}

				// With three icons and tip 1 shown last, the list holds 0 and 2, so the pick is
				// one of those. m_gameplayTipIcons needs at least one entry, because the pick
				// indexes the list directly.
				int id = availableTipIDs[Random.Range(0, availableTipIDs.Count)];

				OfferManager.SetLastGameplayTipShown(id);

				// The localisation key is the offer's display text with the tip index appended, so
				// each index needs its own term.
				string text = currentOffer.DisplayText + id;

				m_gameplayTipText.SetLocalisionTerm(text);

				// An icon is shown only when a non-null one exists for the picked index.
				if (id < m_gameplayTipIcons.Length && !m_gameplayTipIcons[id].IsNull())
				{
					m_gameplayTipIcons[id].SetActive(true);
				}
			}
			else
			{
				SetupDefaultValues(currentOffer);
				m_button.SetButtonType(ThemeTemplate.ButtonColorType.STRIKING);
			}
		}
	}

	public void ShowFrenzyOver()
	{
		if (Game.LiveEvents.IsCurrentEventCompleted())
		{
			ShowOfferButton(false);
			m_textOfferText.text = StringTable.Localise(TermDefines.EVENT_QUEST_COMPLETE);
		}
		else
		{
			ShowOfferButton(false);
			m_textOfferText.text = StringTable.Localise(TermDefines.EVENT_TIME_UP);
		}
	}
	
	private void SetupDefaultValues(OfferManager.Offer currentOffer)
	{
		ShowOfferButton();
		m_coinInfo.SetActive(true);
		m_coinOfferText.text = "" + currentOffer.RewardAmount;
		// Exactly one of the plus and multiply signs shows for these two reward types; for any
		// other type both stay hidden.
		m_plusSign.SetActive(currentOffer.Reward == OfferManager.OfferRewardType.GET_COINS);
		m_multiplySign.SetActive(currentOffer.Reward == OfferManager.OfferRewardType.MULTIPLY_COINS);

		// Only coin-reward offers get the video icon; other default offers keep the icons as
		// SetupButton left them.
		if (currentOffer.Reward == OfferManager.OfferRewardType.GET_COINS || currentOffer.Reward == OfferManager.OfferRewardType.MULTIPLY_COINS)
		{
			m_advertVideoIcon.SetActive(true);
			m_advertLoadingIcon.SetActive(false);
			m_advertTickIcon.SetActive(false);
		}
	}

	private void ShowOfferButton(bool isButton = true)
	{
		// The button and the text panel are never shown together.
		m_textOfferBacking.SetActive(!isButton);
		m_buttonHolder.SetActive(isButton);
	}

	public void EnableButton(bool enable = true)
	{
		m_button.ButtonEnabled = enable;
	}

	public void ShowAdvertLoadingIcon()
	{
		m_advertVideoIcon.SetActive(false);
		m_advertLoadingIcon.SetActive(true);
	}

	public void ShowAdvertCompleteIcon()
	{
		m_advertVideoIcon.SetActive(false);

		// The loading icon shrinks over 0.25 s and is deactivated when done, while the tick grows
		// from zero after a 0.2 s delay, so the two animations overlap for 0.05 s.
		LeanTween.scale(m_advertLoadingIcon, Vector3.zero, 0.25f).setFrom(Vector3.one).setOnComplete(HideLoadingIcon);

		m_advertTickIcon.SetActive(true);
		LeanTween.scale(m_advertTickIcon.gameObject, Vector3.one, 0.6f).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutElastic).setDelay(0.2f);

	}

	private void HideLoadingIcon()
	{
		m_advertLoadingIcon.SetActive(false);
	}
}
