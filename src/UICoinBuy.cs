/*
 * Each time it is enabled, fills a coin-offer panel from the offer named by m_offerId: the coin
 * amount, a bonus-percentage line and the store's price. Buy hands the same id to the offer
 * manager. Child Text objects are found by name anywhere under this transform, and any lookup that
 * fails is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICoinBuy : MonoBehaviour
{
	const string COINS_TEXT = "coins";
	const string PRICE_TEXT 	= "price";
	const string EXTRA_TEXT 	= "extra";

	/// <summary>
	/// N0 adds group separators and drops decimals; for example 25000 shows as 25,000 in an English
	/// culture.
	/// </summary>
	const string THOUSANDS_FORMATTING = "N0";

	[SerializeField, HeavyDutyInspector.Comment("Should reference an coin screen offer in offermanager")]
	string m_offerId = string.Empty;

	public void OnEnable()
	{
		OfferManager.CoinScreenOffer coinOffer = Game.Offers.GetCoinScreenOffer(m_offerId);
		if(coinOffer.NotNull())
		{
			{
				Transform coinCount = transform.FindChildRecursive(COINS_TEXT);        
				if(coinCount.NotNull())
				{
					Text coinCountText = coinCount.GetComponent<Text>();
					if(coinCountText.NotNull())
					{
						coinCountText.text = coinOffer.RewardAmount.ToString(THOUSANDS_FORMATTING);
					}
				}

			}
			{
				Transform extra = transform.FindChildRecursive(EXTRA_TEXT);        
				if(extra.NotNull())
				{
					Text extraText = extra.GetComponent<Text>();
					// The extra line is emptied when the offer has no positive bonus percentage.
					// If the localised format string is empty, the text is left as it was.
					if(extraText.NotNull() && coinOffer.m_percentExtra > 0)
					{
						string percentExtraFormat = StringTable.Localise("GAME/PERCENT_EXTRA");
						if(percentExtraFormat.NotNullOrEmpty())
						{
							extraText.text = string.Format(percentExtraFormat, coinOffer.m_percentExtra);
						}
					}
					else
					{
						extraText.text = string.Empty;
					}
				}
			}

			Transform price = transform.FindChildRecursive(PRICE_TEXT);
			if(price.NotNull())
			{
				Text priceText = price.GetComponent<Text>();
				if(priceText.NotNull())
				{
					// The price string comes from the store by product id rather than from the
					// offer, so it reflects the store's own currency formatting.
					string realStorePrice = Game.StoreManager.GetProductPriceById(coinOffer.ProductId);
					if(realStorePrice.NotNullOrEmpty())
					{
						priceText.text = realStorePrice;
					}
					else
					{
						//no product found for id
						priceText.text = StringTable.GetString("GAME/STORE_NOT_CONNECTED");
					}
				}
			}
		}
	}

	public void Buy()
	{
		if(Game.Offers.CoinScreenOfferPurchase(m_offerId))
		{
		}
	}
}
