/*
 * Runs the game's offer and prize economy: it picks one offer at the end of each session, starts
 * and finishes its cost flow (store purchase, rewarded video, coins, app invite, replay share),
 * rolls the prize-machine prize set on a timer, and tracks the prize wheel timer, the multi-day
 * and world-average prizes and local notifications. Init must run first: it subscribes to the ad,
 * invite and store events, loads saved refresh times, prize sets and deferred purchases, and
 * builds the weighted selectors. UpdateOffers is then polled to roll new prizes when due and to
 * show queued purchase dialogs one at a time. The chosen offer sits in m_currentOffer with
 * m_currentOfferCompleted, and the manager's ApplyReward grants a reward only while that flag is
 * false. All timing goes through GetNow, which is unbiased device time shifted by a saved network
 * offset.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using HeavyDutyInspector;
using DarkTonic.MasterAudio;

/// <summary>
/// One component owns every offer list, the current offer state and the daily prize state; other
/// systems reach it through Game.Offers, and its nested OfferBase subclasses read global game state
/// when they check validity or grant rewards.
/// </summary>
public class OfferManager : MonoBehaviour
{
	/// <summary>
	/// What the player pays for an offer; AcceptCurrentOffer switches on it to start the matching
	/// flow, and each Complete* callback rewards the current offer only when its Cost equals the
	/// flow that finished.
	/// </summary>
	public enum OfferCostType
	{
		NONE,
		PURCHASE,
		WATCH_AD,
		COINS,
		CHALLENGE,
		SHARE_REPLAY,
		GOOGLE_APP_INVITE,
	}

	/// <summary>
	/// Of these values, the base ApplyRewardType changes the inventory only for MULTIPLY_COINS and
	/// GET_COINS; NONE and SECOND_CHANCE do nothing there, and the others reach its default log
	/// unless a subclass overrides ApplyReward.
	/// </summary>
	public enum OfferRewardType
	{
		NONE,
		MULTIPLY_COINS,
		SECOND_CHANCE,
		GET_COINS,
		THEME_UNLOCK,
		BUNDLE,
	}

	/// <summary>
	/// Each OfferCondition tests one of these against its own integer m_value; an Offer counts as
	/// invalid as soon as any condition's IsFalse returns true.
	/// </summary>
	public enum OfferConditionType
	{
		COINS_MIN,
		COINS_MAX,
		SCORE_MIN,
		BEAT_FRIEND,
		NEAR_NEW_BEST,
		NOT_REVIVED,
		MIN_SECONDS_SINCE_LAST_AD,
		MIN_GAMES_SINCE_LAST_PURCHASE_SPECIAL,
		LESS_THAN_X_PRIZES_AVAILABLE,
		DEPRECATED_AD_READY_TO_SHOW,
		HIGHEST_PURCHASE_TIER,
		DOESNT_NEED_SESSION_COINS_TO_AFFORD,
		MIN_TOTAL_GAME_SESSIONS,
		OFFLINE,
		HAS_RECORDED_REPLAY,
	}

	/// <summary>
	/// Compared with the stored highestPurchasedTier stat: once that stat truncates to 4, every
	/// HIGHEST_PURCHASE_TIER condition reports false and hides its offer.
	/// </summary>
	private const int				HIGHEST_PURCHASE_TIER		= 4;
	private const int				BASE_COIN_PURCHASE_COIN_AMOUNT = 500;
	/// <summary>
	/// The same coin amount is added to session coins by both OnBeatFriend and OnPassedDistance.
	/// </summary>
	[SerializeField] private int				m_coinsPerFriendPassed 		= 10;
	/// <summary>
	/// Base prize-machine cost; PachinkoCost replaces it while the PRIZE_MACHINE_COST live event
	/// modifier is active.
	/// </summary>
	[SerializeField] private int				m_pachinkoCost 				= 30;
	[SerializeField] private int				m_pachinkoHurryCost 		= 500;

	/// <summary>
	/// One last-refresh time per IntervalType, indexed by the enum's int value, so TOTAL sizes it
	/// at two entries; a rollover is due at this time plus the interval's days.
	/// </summary>
	[NonSerialized] private DateTime[]				m_lastRefreshTimes 			= new DateTime [(int)IntervalType.TOTAL];
	/// <summary>
	/// Save keys parallel to m_lastRefreshTimes: entry 0 belongs to NEW_PRIZES and entry 1 to
	/// PRIZE_WHEEL, and Init and UpdateNetworkTimeOffset index both arrays with the same i, so this
	/// order must follow IntervalType.
	/// </summary>
	[NonSerialized] private GameSave.KeyString[]		m_lastRefreshTimeKeys		= new GameSave.KeyString[]
															  	{
							 										GameSave.KeyString.LAST_PRIZE_UPDATE_TIME,
							 										GameSave.KeyString.LAST_WHEEL_UPDATE_TIME,
						 										};
	[SerializeField] private int 				m_changeOfRareNumDays 		= 30;
	[SerializeField] private int 				m_changeOfThemeNumDays 		= 30;
	/// <summary>
	/// Candidates for the end-of-session offer; Init adds them to m_offerSelector in list order, so
	/// selector index i is list index i, which SelectOfferEndSession relies on when it masks by
	/// index.
	/// </summary>
	[SerializeField] [ReorderableList(false)] private List<Offer>						m_endSessionOffers;
	/// <summary>
	/// Coin-screen store offers; InitialiseCoinValues reads element 0 as the base product, so the
	/// list needs at least one entry by the time the store loads.
	/// </summary>
	[SerializeField] private List<CoinScreenOffer>				m_purchaseScreenOffers;
	[SerializeField] [ReorderableList(false)] private List<ThemeOffer>					m_themeOffers;
	/// <summary>
	/// Fixed prize order for a player's first refreshes; SelectPrizes takes five consecutive
	/// entries per refresh count while the list still reaches that far.
	/// </summary>
	[SerializeField] private List<string>						m_characterInitialPachinkoOrder;
	[SerializeField] private List<int>							m_themePrizeAppearanceIntervals;
	/// <summary>
	/// Candidates for the multi-day prize; InitMultiDayReward falls back to element 0 when no
	/// candidate's star range fits, so the list must not be empty.
	/// </summary>
	[SerializeField] private List<MultiDayPrize>				m_multiDayPrizes;
	/// <summary>
	/// Restored by id from the save or newly chosen by InitMultiDayReward; null until that runs.
	/// </summary>
	[NonSerialized]  private MultiDayPrize						m_currentMultidayPrize			= null;
	[NonSerialized]  private WorldAveragePrize					m_currentWorldAveragePrize		= null;
				     
	public MultiDayPrize CurrentMultidayPrize
	{
		get { return m_currentMultidayPrize; }
	}
	
	public WorldAveragePrize CurrentWorldAveragePrize
	{
		get { return m_currentWorldAveragePrize; }
	}
	
	/// <summary>
	/// Reads the day count that InitMultiDayReward draws at random and saves under
	/// DAILY_PRIZE_DAYS.
	/// </summary>
	public int StarsRequiredForDailyPrize
	{
		get { return Game.Save.GetIntValue( GameSave.KeyInt.DAILY_PRIZE_DAYS ); }
	}
	
	public int PachinkoHurryCost
	{
		get { return m_pachinkoHurryCost; }
	}
	
	/// <summary>
	/// Returns false whatever m_hasFreePachinko holds; that field only reaches callers through
	/// OnPachinkoStart and LastPachinkoSpend.
	/// </summary>
	public bool HasFreePachinko
	{
		get { return false; }
	}
	
	public int PachinkoCost
	{
		get
		{
			float costOverride;
			// A live event override is truncated toward zero by the int cast, so a modifier of
			// 24.9 gives a cost of 24.
			if (Game.LiveEvents.IsModifierActive (LiveEventManager.EventDefinition.EventModifierType.PRIZE_MACHINE_COST, out costOverride))
				return (int)costOverride;
			
			return m_pachinkoCost;
		}
	}
	
	public bool IsCurrentOfferCompleted
	{
		get { return m_currentOfferCompleted; }
	}
	
	public string RecentPrizeUnlock
	{
		get { return m_recentPrizeUnlock; }
	}
	
	public bool RecentPrizeIsCharacter
	{
		get { return m_recentPrizeIsCharacter; }
	}
	
	[SerializeField] private List<WorldAveragePrize>			m_worldAveragePrizes;
				     
	/// <summary>
	/// Inspector records for non-character prizes; Init adds them to m_nonCharacterPrizeSelector in
	/// array order, so selector index j and array index j name the same record.
	/// </summary>
	[SerializeField] private	NonCharacterPrizeRecord[]		m_nonCharacterPrizes;
				     private	RegrowthSelector<NonCharacterPrizeRecord> m_nonCharacterPrizeSelector;
	[SerializeField] private AnimationCurve	m_chanceOfRareCurve;
	[SerializeField] private AnimationCurve	m_chanceOfThemeCurve;
	/// <summary>
	/// Sampled in SelectPrizes at the ratio of still-locked playable characters to all non-rare
	/// characters; the result is the chance of adding one more character slot.
	/// </summary>
	[SerializeField] private RandomRange		m_chanceOfNonRare;
	private const float				NUM_DAYS_BETWEEN_THEMES		= 10.0f;	// how many days between themes if we tale a while to see a new character.
											
	/// <summary>
	/// Default interval in days per IntervalType: new prizes every day and the prize wheel every
	/// quarter day (six hours); GetRolloverTime swaps in shorter values early in play.
	/// </summary>
	[NonSerialized]	private float[]	m_intervalsDays				= new float[] { 1, 1.0f / 4 };
	/// <summary>
	/// Used for the new-prizes interval while prizeRefreshCount is at most 1, so the second prize
	/// set is due six hours after the first.
	/// </summary>
	[NonSerialized]	private const float	m_firstNewPrizesInterval	= 0.25f;
	/// <summary>
	/// Prize wheel interval ramp, indexed by luckySessions minus one: 0.5/144 of a day is 5
	/// minutes, 1.5/144 is 15 minutes and 6/144 is 60 minutes; from the fourth lucky session on,
	/// the default quarter day applies.
	/// </summary>
	[NonSerialized]	private float[]	m_intervalRampLuckySlingDays	= new float[] { 0.5f / 144.0f, 1.5f / 144.0f, 6f / 144.0f };
					
	/// <summary>
	/// Added last to m_allOffers; BuyRandomBundle makes it the current offer before starting the
	/// store purchase.
	/// </summary>
	[SerializeField] private OfferBundle						m_bundleRandom				= null;

	[DarkTonic.MasterAudio.SoundGroup] [SerializeField] private string m_soundPrize					= "uiPachinkoPrize";
					  /// <summary>
					  /// After a special prize is won, a value drawn from this range is added to
					  /// the current refresh count to set the refresh at which the next special
					  /// prize appears.
					  /// </summary>
					  [SerializeField] private RandomRange 		m_specialPachinkoInterval;
					  /// <summary>
					  /// Stands in for REFRESHES_NEXT_SPECIAL_PACHINKO while that saved value is 0,
					  /// so on a new save the first special prize is set up once the refresh count
					  /// reaches 3.
					  /// </summary>
					  [SerializeField] private int				m_specialPachinkoInitialInterval = 3;
					  		
	
	[NonSerialized]	private bool						m_hasFreePachinko		= true;
	
	/// <summary>
	/// Weighted picker over m_endSessionOffers, filled once in Init with each offer's Chance
	/// params.
	/// </summary>
	[NonSerialized]	private RegrowthSelector<Offer>		m_offerSelector			= new RegrowthSelector<Offer>();
	/// <summary>
	/// prizeRefreshCount as of the last NotifyPrizesUpdated; starting at -1 means any count of 0 or
	/// more counts as a new set, so WinPrize keeps won prizes in their slots until
	/// NotifyPrizesUpdated has been called.
	/// </summary>
	[NonSerialized]	private int							m_numSelectionsAtLastPrizeUpdate = -1;

	/// <summary>
	/// Every offer from the three inspector lists plus the random bundle; FindOfferByProductId
	/// searches it and InitialiseCoinValues reprices it.
	/// </summary>
	[NonSerialized]	private	List<OfferBase>				m_allOffers				= new List<OfferBase>();
					/// <summary>
					/// Product ids still waiting for their reward dialog; persisted as a JSON array
					/// under DEFERRED_PURCHASES, and only the head entry is handled at a time.
					/// </summary>
					private List<string>				m_deferredPurchaseQueue			= new List<string>();
					
	/// <summary>
	/// Taken once in SelectOfferEndSession, so every validity check and condition during that
	/// selection sees the same online state.
	/// </summary>
	private bool						m_cachedIsOnline		= true;
	/// <summary>
	/// Shared by GetNotificationTextPrizes, which clears it at the start of each call.
	/// </summary>
	private StringBuilder				m_notificationTextBuilder = new StringBuilder (128);
		
		
	/// <summary>
	/// Raised by ApplyReward with true and the rewarded offer after the completed flag is set.
	/// </summary>
	public Action<	bool, OfferBase> OnOfferCompleted;
	/// <summary>
	/// Raised by UpdateOffers after a prize roll; Game.State.OnNewPrizes is only called when this
	/// has a subscriber.
	/// </summary>
	public Action 						OnNewPrizes;

	// these prizes won't change for the day - it's a picker
	[NonSerialized]	private string[] 	m_dailyWinnableCharacters;
	/// <summary>
	/// The prize set for the next roll, chosen ahead of time by UpdateNotifications for the
	/// notification text and promoted by SelectDailyWinnables; null means none is chosen yet or it
	/// was invalidated.
	/// </summary>
	[NonSerialized]	private string[]	m_dailyWinnableCharactersNext;
	/// <summary>
	/// Seconds added to unbiased device time in GetNow; the value saved under NETWORK_TIME_OFFSET,
	/// reloaded by UpdateNetworkTimeOffset.
	/// </summary>
	[NonSerialized]	    private int 	m_networkTimeOffset;

					private string 		m_recentPrizeUnlock 			= null;
					private bool 		m_recentPrizeIsCharacter		= false;

	[NonSerialized]	private OfferBase 	m_currentOffer;
	/// <summary>
	/// Holds the previous current offer while CoinScreenOfferPurchase swaps in a coin-screen offer;
	/// CompletePurchase puts it back after the purchase rewards.
	/// </summary>
	[NonSerialized]	private OfferBase	m_priorOffer					= null;
	/// <summary>
	/// Set by ApplyReward and checked there, so one offer cannot reward twice; paths that grant
	/// outside the offer flow set it back to false first.
	/// </summary>
	[NonSerialized]	private bool		m_currentOfferCompleted			= false;
					private bool		m_ShowRestoredPurchasesPrompt 	= false;
					/// <summary>
					/// Set by the debug hurry, the hurry purchase and OnVersionUpdate; UpdateOffers
					/// rolls prizes on its next call and clears it.
					/// </summary>
					private bool		m_forceNewPrizes 				= false;
					
					
					

	/// <summary>
	/// Upper bound of the extra-character loop in SelectPrizes; with five slots the random path
	/// plans at most four character prizes, so at least one slot is filled from the non-character
	/// pool.
	/// </summary>
	private const float MAX_CHARACTER_PRIZES				= 4;

	/// <summary>
	/// Captured by OnPachinkoStart so LastPachinkoSpend can report 0 for a play made with the free
	/// turn.
	/// </summary>
	private bool		m_lastPachinkoWasFree				= false;

	private DateTime 	m_lastReplayShareTime				= DateTime.MinValue;

	/// <summary>
	/// Prefixes read by RedeemCodeOfferComplete: "character." is followed by one id or one of the
	/// keywords below, and the two list prefixes are followed by dot-separated character ids.
	/// </summary>
	private const string REDEEM_CHAR_PREFIX					= "character.";
	private const string REDEEM_CHAR_LIST_PREFIX			= "characterList.";
	private const string REDEEM_CHAR_EXCEPT_LIST_PREFIX		= "characterExceptList.";
	private const string REDEEM_ALL_REGULAR_CHARACTERS		= "allregular";
	private const string REDEEM_ALL_CHARACTERS				= "wholekaboodle";
	private const string REDEEM_ALL_HATS					= "allHats";

	/// <summary>
	/// ShouldShowFreeThemePrompt reports true while this is non-null; AcknowledgeFreeTheme clears
	/// it.
	/// </summary>
	[NonSerialized] private ThemeOffer m_currentFreeTheme	= null;

	/// <summary>
	/// Replaces both events with empty delegates, which drops every subscriber while leaving the
	/// events non-null for later invocations.
	/// </summary>
	public void Destroy()
	{
		OnOfferCompleted = delegate {};
		OnNewPrizes = delegate {};
	}
	
	/// <summary>
	/// Must run before the manager is used: it wires callbacks, builds both selectors, restores
	/// saved timers and prize sets, and rolls a new set when one is due or the saved next set is
	/// missing.
	/// </summary>
	public void Init()
	{
		m_currentOffer = null;

		Game.AdManager.OnRewardedVideoComplete += OnAdComplete;
		PlayInvites.OnAppInviteComplete += OnAppInviteComplete;
		Game.StoreManager.OnReconcileStoreItem += OnReconcileStoreItem;
		Game.StoreManager.OnProductPurchased += OnProductPurchased;
		Game.StoreManager.OnProductRestored += OnProductRestored;
		Game.StoreManager.OnStoreLoaded += OnStoreLoaded;

		// Weights come from each record's m_chance, in array order.
		m_nonCharacterPrizeSelector = new RegrowthSelector<NonCharacterPrizeRecord> (m_nonCharacterPrizes.Length);
		
		for (int i = 0; i < m_nonCharacterPrizes.Length; ++i)
			m_nonCharacterPrizeSelector.AddSelection (m_nonCharacterPrizes [i], m_nonCharacterPrizes [i].m_chance);
		
		// Missing or unparsable times stay at DateTime.MinValue, which puts the rollover in the
		// far past and makes that interval due at once.
		for (int i = 0; i < m_lastRefreshTimes.Length; ++i)
		{
			String str = Game.Save.GetStringValue (m_lastRefreshTimeKeys [i]);
			if (str.NotNullOrEmpty())
				DateTime.TryParse (str, out m_lastRefreshTimes [i]);
		}
		
		// Runs after the saved times load, so any time later than the offset-adjusted now is
		// clamped to now and saved.
		UpdateNetworkTimeOffset();
		
		
		for (int i = 0; i < m_endSessionOffers.Count; i++)
			m_offerSelector.AddSelection (m_endSessionOffers[i], m_endSessionOffers[i].Chance );

		bool regenPrizes = false;
		// A missing or unparsable next set forces a fresh roll below instead of restoring the
		// saved current set.
		if (Game.Save.HasKey (GameSave.KeyString.DAILY_WINNABLE_NEXT) && LoadWinnables (GameSave.KeyString.DAILY_WINNABLE_NEXT, out m_dailyWinnableCharactersNext))
		{	
		}
		else
			regenPrizes = true;
		
		// Fills m_allOffers before any product lookup or store callback can need it.
		InitOffers();

		if (IsNewPrizesTime () || regenPrizes)
		{
			SelectDailyWinnables ();
		}
		else
		{
			// Without a roll, the free-turn flag and current set come back from the save; a roll
			// instead grants a new free turn.
			m_hasFreePachinko = Game.Save.GetIntValue (GameSave.KeyInt.HAS_FREE_PACHINKO) > 0;
			LoadWinnables (GameSave.KeyString.DAILY_WINNABLE, out m_dailyWinnableCharacters);
		}

		m_deferredPurchaseQueue.Clear();
		string deferredPurchasesJSON = Game.Save.GetStringValue(GameSave.KeyString.DEFERRED_PURCHASES);
		if(deferredPurchasesJSON.NotNullOrEmpty())
		{
			// Each array element's str value is one queued product id, in saved order.
			JSONObject jsonObject = JSONObject.Create(deferredPurchasesJSON);
			if(ExtensionsObject.NotNull(jsonObject) && ExtensionsObject.NotNull(jsonObject.list))
			{
				for(int purchaseIndex = 0; purchaseIndex < jsonObject.list.Count; ++purchaseIndex)
				{
					m_deferredPurchaseQueue.Add(jsonObject.list[purchaseIndex].str);
				}
			}
		}

		// Cancel notifications
		NativeUtils.NotificationClearCurrent();
		
		// Both restore the saved prize by id and only choose a new one when none matches.
		InitMultiDayReward (false);
		InitWorldAvgReward (false);
	}
	
	/// <summary>
	/// Visits theme offers in random order and returns the prize character id of the first non-free
	/// offer whose theme is still locked and has a prize character; null when none qualifies.
	/// </summary>
	public string GetNextLockedThemePrize()
	{
		int[] themeOfferIndices = new int[m_themeOffers.Count];
		Utils.RandomIndices (ref themeOfferIndices);
		
		for (int i = 0; i < themeOfferIndices.Length; ++i)
		{
			ThemeOffer offer		 		 = m_themeOffers[themeOfferIndices[i]];
			if (ExtensionsObject.NotNull (offer) && !offer.m_isFreePurchase)
			{
				ThemeTemplate theme = offer.m_theme;
				
				if (ExtensionsObject.NotNull (theme) && !Game.Inventory.IsThemeUnlocked (theme, false))
				{
					CharacterTemplate prizeChar = theme.GetPrizeCharacter();
					if (ExtensionsObject.NotNull (prizeChar))
						return prizeChar.Id;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Order matters: FindOfferByProductId returns the first match, so a product id used by several
	/// offers resolves to end-session offers first, then coin-screen offers, then theme offers,
	/// then the bundle.
	/// </summary>
	private void InitOffers()
	{
		m_allOffers.Clear();
		
		for (int i = 0; i < m_endSessionOffers.Count; i++)
			m_allOffers.Add ( m_endSessionOffers[i] );
		
		
		for (int i = 0; i < m_purchaseScreenOffers.Count; i++)
			m_allOffers.Add( m_purchaseScreenOffers[i]);
		

		for (int i = 0; i < m_themeOffers.Count; i++)
			m_allOffers.Add( m_themeOffers[i]);
		
		m_allOffers.Add (m_bundleRandom);
		
		
	}
	
	/// <summary>
	/// A reconciled store item takes the same path as a successful purchase.
	/// </summary>
	private void OnReconcileStoreItem( string productId)
	{
		Debug.Log("OnReconcileStoreItem, product ID : " + productId);
		OnProductPurchased(true, productId);	
	}
	
	/// <summary>
	/// A restore grants with ApplyReward(false): ThemeOffer then skips its coin reward, OfferBundle
	/// skips its extras and the base class grants nothing. It sets the prompt flag that
	/// UpdateOffers shows, and reports the tier with fromCloud true, so nothing is sent to the
	/// backend.
	/// </summary>
	private void OnProductRestored(string productId)
	{
		
		Debug.Log("OnProductRestored - productId : " + productId);
		OfferBase offerBase = FindOfferByProductId(productId);
		if(ExtensionsObject.NotNull(offerBase) && offerBase.CanRewardBeApplied())
		{			
			offerBase.ApplyReward(false);
			m_ShowRestoredPurchasesPrompt = true;
		}

		if (ExtensionsObject.NotNull(offerBase))
		{
			UpdatePurchaseTier(offerBase.m_purchasePriceTier, true);
		}

		Game.Instance.SaveData();

	
	}
	
	private void OnProductPurchased(bool result, string productId)
	{
		if(result)
		{
			Debug.Log("OnProductPurchased - Result: "+ result + " productId : " + productId);
			// Rewards straight away only when the purchase is for the current PURCHASE offer;
			// CompletePurchase re-checks the product id and applies the reward.
			if(	ExtensionsObject.NotNull(m_currentOffer)
				&& m_currentOffer.Cost == OfferCostType.PURCHASE
				&& m_currentOffer.ProductId == productId)
			{
				Debug.Log("OnProductPurchased - current offer valid for - " + productId);
				if (m_currentOffer.CanRewardBeApplied() )
				{
					UpdatePurchaseTier (m_currentOffer.m_purchasePriceTier, false);
					Game.Stats.AdjustStat (productId, 1, true);

					CompletePurchase (productId);
				}
				
			}
			else
			{
				// Any other product is looked up by id and rewarded through the manager's
				// ApplyReward, which does nothing while the current offer is already marked
				// completed.
				Debug.Log("OnProductPurchased Missing current offer - Must be a defered or restored item : " + productId);
				OfferBase offerBase = FindOfferByProductId(productId);
				if(ExtensionsObject.NotNull(offerBase) && offerBase.CanRewardBeApplied())
				{
					UpdatePurchaseTier (offerBase.m_purchasePriceTier, true);
					ApplyReward (offerBase);
					Debug.Log("Applying Item Straight Away");
				}
			}
			
	
			Game.Instance.SaveData();

		}
	}


	/// <summary>
	/// Keeps the highest tier ever bought: with a stored 2, tier 1 leaves the stat at 2 and reports
	/// 2, while tier 3 stores and reports 3; cloud restores skip the backend report.
	/// </summary>
	internal void UpdatePurchaseTier(int tier, bool fromCloud)	
	{
		int priorSpecial = (int)Game.Stats.GetStatPersistent("highestPurchasedTier");
		Debug.Log("Current Highest Purchase Stat is : " + priorSpecial.ToString());
		if(tier > priorSpecial)
		{
			Game.Stats.SetStat("highestPurchasedTier", tier, true);
			Debug.Log("Setting highest purchase stat to be : " + tier);
		}

		if(!fromCloud)
		{
			// report the current purchase tier to the backend.
			Game.Backend.ReportPurchaseTier(tier <= priorSpecial ? priorSpecial : tier);
		}
	}
	
	public bool ShouldShowFreeThemePrompt()
	{
		return GetCurrentFreeTheme() != null;
	}
	
	public ThemeOffer GetCurrentFreeTheme()
	{
		return m_currentFreeTheme;
	}
	
	internal void AcknowledgeFreeTheme()
	{
		m_currentFreeTheme = null;
	}
		
		
	/// <summary>
	/// With IsFinalPrizes returning false, new prizes are due exactly when the rollover time has
	/// passed.
	/// </summary>
	private bool IsNewPrizesTime()
	{
		// once we are past the final prizes state there will be no new ones
		// until after the next inventory update from the server
		if( IsFinalPrizes() )
		{
			return false;
		}
		
		if( GetTimeTillRolloverNewPrizes().TotalSeconds < 0 )
		{
			return true;
		}
		
		return false;
	}
	
	public bool IsPrizeWheelTime()
	{
		// Needs the first prize wheel to be registered; unlike new prizes, a rollover time exactly
		// equal to now already counts as due.
		if(Game.Save.FirstTimeEvents.IsTutorialEventRegistered("firstPrizeWheel") && GetTimeTillRolloverPrizeWheel().TotalSeconds <= 0 )
		{
			return true;
		}
		
		return false;
	}
	
	public DateTime GetNow()
	{
		// Every timer in this class uses this clock, so a network offset of 3600 moves all
		// rollovers an hour earlier in local terms.
		return UnbiasedTime.Instance.Now().AddSeconds(m_networkTimeOffset);
	}
	
	public TimeSpan GetTimeTillRolloverNewPrizes()
	{
		return GetRolloverTime (IntervalType.NEW_PRIZES) - GetNow ();
	}
	
	public TimeSpan GetTimeTillRolloverPrizeWheel()
	{
		return GetRolloverTime (IntervalType.PRIZE_WHEEL) - GetNow ();
	}
	
	/// <summary>
	/// Returns the last refresh time plus the interval's days; an IntervalType outside
	/// m_intervalsDays logs and returns DateTime's default value, which lies in the past.
	/// </summary>
	private DateTime GetRolloverTime (IntervalType interval)
	{
		if ((int)interval < m_intervalsDays.Length)
		{
			float days = m_intervalsDays[(int)interval];
			
			if (interval == IntervalType.PRIZE_WHEEL)
			{
				// luckySessions of 0 or 1 both map to ramp index 0 after the clamp; from 4 on the
				// index passes the ramp and the default quarter day stays.
				int num = (int)Game.Stats.GetStatPersistent("luckySessions");
				
				num = (num - 1).ClampToFloor(0);
				
				if (num < m_intervalRampLuckySlingDays.Length)
				{
					days = m_intervalRampLuckySlingDays[num];
				}
				
				float interval_mult;
				
				// The live event modifier scales whichever interval was chosen, e.g. a 15 minute
				// ramp step with a multiplier of 2 becomes 30 minutes.
				if(Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.PRIZE_WHEEL_TIME, out interval_mult))
				{
					days = days * interval_mult;
				}
			}
			else if (interval == IntervalType.NEW_PRIZES)
			{
				// The first roll happens at count 0 and raises the count to 1, so the next set
				// uses the six hour interval; later sets use the full day.
				float refreshCount = (int)Game.Stats.GetStatPersistent("prizeRefreshCount");
				if (refreshCount <= 1)
					days = m_firstNewPrizesInterval;
			}
			return m_lastRefreshTimes [(int)interval].AddDays (days);
		}
		
		Debug.Log ("GetRolloverTime request " + interval + "not supported");
		return new DateTime ();
	}
	
	/// <summary>
	/// Polled by the game; handles at most one deferred purchase or the restore prompt per call,
	/// and only while no dialog is open.
	/// </summary>
	public void UpdateOffers()
	{
		if (IsNewPrizesTime() || m_forceNewPrizes)
		{
			SelectDailyWinnables ();
			if (OnNewPrizes != null)
			{
				OnNewPrizes();
				Game.State.OnNewPrizes();
			}
			m_forceNewPrizes = false;
		}
		
		if(m_deferredPurchaseQueue.Count > 0 && Game.State.CanReceiveDeferredPurchase() && !Game.UI.Dialog.IsShowingDialog())
		{
			PopDeferredPurchase();
		}
		else if(m_ShowRestoredPurchasesPrompt && !Game.UI.Dialog.IsShowingDialog())
		{
			Game.UI.Dialog.ShowDialogOk	("GAME/RESTORE_OK_TITLE", "GAME/RESTORE_OK_MSG",
											null, 
											UIDialog.LocaliseFlags.ALL, 
											UIResourceTextures.GetKongSprite (UIResourceTextures.KongSprites.stickerMonkeyExcited), 
											false, false);
			m_ShowRestoredPurchasesPrompt = false;
		}
	}
	
	/// <summary>
	/// Shows the dialog for the head of the queue without removing it; OnClickDeferredPurchaseOK
	/// removes it. An entry whose store title is missing is dropped without a reward.
	/// </summary>
	private void PopDeferredPurchase()
	{
		if(m_deferredPurchaseQueue.Count > 0)
		{
			string productId = m_deferredPurchaseQueue[0];
			Debug.Log( "PopDeferredPurchase: " + productId );

			string titleString = Game.StoreManager.GetProductTitleById(productId);
			if(titleString.NotNullOrEmpty())
			{
				string dialogMessage = StringTable.Localise("GAME/DEFERRED_COMPLETE_MSG");
				StringBuilder localBuilderText = new StringBuilder(128);
				// The localised message is a format string whose {0} takes the product title.
				localBuilderText.AppendFormat (dialogMessage, titleString);
				
				// Clears the completed flag left by any earlier offer, so the reward given from
				// the OK button is not blocked.
				ClearCurrentOffer();

				Game.UI.Dialog.ShowDialogOk("GAME/DEFERRED_COMPLETE_TITLE", localBuilderText.ToString(),
				                            OnClickDeferredPurchaseOK, UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS, UIResourceTextures.GetKongSprite (UIResourceTextures.KongSprites.stickerPolarBearCool), false, false);
			}
			else
			{
				Debug.Log("PopDeferredPurchase product title not found " + productId);
				m_deferredPurchaseQueue.RemoveAt(0);
			}
		}
		
		
	}
	
	/// <summary>
	/// Removes the head before rewarding and then saves the queue; if no offer matches the id, the
	/// entry stays and is shown again on a later UpdateOffers call.
	/// </summary>
	private void OnClickDeferredPurchaseOK(UIDialog.ButtonPressed button)
	{
		if(m_deferredPurchaseQueue.Count > 0)
		{
			Debug.Log("OnClickOK - Deferred Purchase productID is : " + m_deferredPurchaseQueue[0]);
			OfferBase offerBase = FindOfferByProductId(m_deferredPurchaseQueue[0]);
			
			if(ExtensionsObject.NotNull(offerBase))
			{
				Debug.Log("Deferred purchase queue BEFORE is : " + m_deferredPurchaseQueue.Count);
				foreach(string deferedProductId in m_deferredPurchaseQueue)
				{
					Debug.Log("Items in Q are : " + deferedProductId);
				}
				m_deferredPurchaseQueue.RemoveAt(0);
				ApplyReward(offerBase);
				SaveDeferredPurchases();
				Game.Instance.SaveData();
				Debug.Log("Deferred purchase queue AFTER is : " + m_deferredPurchaseQueue.Count);
				
			}
			else
			{
				Debug.Log("OnClickDeferredPurchaseOK Couldnt find offer for purchase " + m_deferredPurchaseQueue[0]);
			}
		}
		//we show next deffered purchase if there is one every time is comes into the game prompt check
	}
		
	/// <summary>
	/// Linear search over m_allOffers in InitOffers order; returns the first offer with that
	/// product id, or null.
	/// </summary>
	public OfferBase FindOfferByProductId(string product)
	{
		for(int i = 0; i < m_allOffers.Count; ++i)
		{
			if(m_allOffers[i].ProductId == product)
			{
				return m_allOffers[i];
			}
		}
		return null;
	}
	
	internal void BuyPachinko()
	{
		Game.Inventory.SpendCoins (PachinkoCost);
	}

	public void DebugHurryPrizes()
	{
		m_forceNewPrizes = true;
	}

	public void DebugHurryPrizeWheel()
	{
		// Backdates the wheel by the default quarter day, so it is due whenever the effective
		// interval is no longer than that.
		m_lastRefreshTimes[(int) IntervalType.PRIZE_WHEEL] = GetNow ().AddDays (-m_intervalsDays[(int) IntervalType.PRIZE_WHEEL]);
	}
	
	/// <summary>
	/// Spends the hurry cost and forces a roll on the next UpdateOffers.
	/// </summary>
	internal void BuyHurryNewPrizes()
	{
		m_forceNewPrizes = true;
		
		Game.Inventory.SpendCoins (PachinkoHurryCost);
	}
	
	
	
	internal bool CanAffordPachinko()
	{
		return Game.Inventory.CanAfford ("cn", PachinkoCost);
	}
	
	internal bool CanAffordPachinkoHurry()
	{
		return Game.Inventory.CanAfford ("cn", PachinkoHurryCost);
	}
	
	public string GetPrize (int slot)
	{
		// The slot is clamped into the array, so with five prizes a slot of 7 reads index 4.
		return m_dailyWinnableCharacters[m_dailyWinnableCharacters.ClampRange (slot)];
	}
	
	public void InvalidateNextDailyWinnables()
	{
		m_dailyWinnableCharactersNext = null;
	}

	
	/// <summary>
	/// Uses the current refresh count, which is the count SelectDailyWinnables will see on the next
	/// roll, and saves the set under DAILY_WINNABLE_NEXT.
	/// </summary>
	private void SelectNextDailyWinnables()
	{
		m_dailyWinnableCharactersNext = new string[5];
		int refreshCount	= Game.Stats.GetStatPersistent("prizeRefreshCount").RoundToClosestInt();
		
		SelectPrizes (out m_dailyWinnableCharactersNext, refreshCount);
		Game.Save.SetStringArray(GameSave.KeyString.DAILY_WINNABLE_NEXT, m_dailyWinnableCharactersNext);
	}

	/// <summary>
	/// Rolls the prize set: updates the refresh timestamp, promotes or generates the set, grants a
	/// free turn, bumps the refresh stats and may schedule a special prize.
	/// </summary>
	private void SelectDailyWinnables ()
	{
		int cyclesCount = Game.Stats.GetStatPersistent("prizeRefreshCount").RoundToClosestInt();
		
		// At count 1 the recorded time is left alone, so the third set falls due one day after the
		// first set's time.
		if (cyclesCount == 1)
		{
		}
		else
		{
			bool updatePrizeRecordTime = false;
			// The first roll and forced rolls stamp the current time; a normal roll snaps to the
			// old rollover plus whole elapsed days, so a rollover at 08:00 reached 2 days 3 hours
			// late records 08:00 two days on, and the next set comes 21 hours later.
			if (cyclesCount == 0 || m_forceNewPrizes)
				updatePrizeRecordTime = true;

			if (IsFinalPrizes ())
			{
				return;
			}
			DateTime		recordTo = GetNow();
			if (!updatePrizeRecordTime)
			{
				DateTime oldRollOverTime = GetRolloverTime(IntervalType.NEW_PRIZES);
				recordTo 				 = oldRollOverTime.AddDays ((GetNow () - oldRollOverTime).Days);
			}
			Game.Save.SetStringValue(GameSave.KeyString.LAST_PRIZE_UPDATE_TIME, recordTo.ToString());
			m_lastRefreshTimes[(int)IntervalType.NEW_PRIZES] = recordTo;
		}
		
		// A set chosen earlier for the notification is promoted, so the player gets the prizes the
		// notification named.
		if(m_dailyWinnableCharactersNext != null)
		{
			m_dailyWinnableCharacters = m_dailyWinnableCharactersNext;			
			m_dailyWinnableCharactersNext = null;
		}
		else // Game created and there was no next prizes created
		{	
			SelectPrizes (out m_dailyWinnableCharacters, cyclesCount);
		}
		
		SaveDailyWinnables ();
		Game.Save.SetIntValue(GameSave.KeyInt.HAS_FREE_PACHINKO, 1);
		
		m_hasFreePachinko = true;
		
		// The count goes up after the set is chosen, so the fixed-order lookup and any later
		// SelectNextDailyWinnables see the new value.
		Game.Stats.AdjustStat("prizeRefreshCount", 1, true);
		
		if (Game.Inventory.HasLockedRares ())
		{
			Game.Stats.AdjustStat ("prizeRefreshRare", 1, true);
		}
		
		Game.Stats.AdjustStat ("prizeRefreshTheme", 1, true);
		
		Game.Stats.AdjustStat ("prizeRefreshInvite", 1, true);
		Game.Stats.SetStat ("inviteOffersSincePrizeRefresh", 0, true);
		
		if (Game.Inventory.GetPachinkoSpecialPrize() == null)
		{
			// cyclesCount + 1 is the refresh count just stored.
			if (IsTimeForPachinkoSpecial (cyclesCount + 1))
				Game.Inventory.SetUpNewPachinkoSpecialPrize();
		}
		
		Game.Instance.SaveData();
	}
	
	/// <summary>
	/// Due once the refresh count reaches the saved target, or the initial interval when none is
	/// saved.
	/// </summary>
	private bool IsTimeForPachinkoSpecial (int prizeRefreshes)
	{
		int prizeRefreshInterval = Game.Save.GetIntValue(GameSave.KeyInt.REFRESHES_NEXT_SPECIAL_PACHINKO);
		
		if (prizeRefreshInterval == 0)
			prizeRefreshInterval = m_specialPachinkoInitialInterval;
		
		if (prizeRefreshes >= prizeRefreshInterval)
			return true;
		
		return false;
	}	
	
	/// <summary>
	/// Matches only when the next roll hits the target exactly; the notification text uses this.
	/// </summary>
	private bool IsPachinkoSpecialInNextPrizes()
	{
		int cyclesCount 			= Game.Stats.GetStatPersistent("prizeRefreshCount").RoundToClosestInt();
		int prizeRefreshInterval 	= Game.Save.GetIntValue(GameSave.KeyInt.REFRESHES_NEXT_SPECIAL_PACHINKO);
		
		if (prizeRefreshInterval == 0)
			prizeRefreshInterval = m_specialPachinkoInitialInterval;
		
		if(cyclesCount + 1 == prizeRefreshInterval)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Slot -1 leaves the daily set untouched; the next target is the current count plus a random
	/// interval, e.g. count 5 plus 4.6 stores 9 after truncation.
	/// </summary>
	internal void WinSpecialPachinkoPrize()
	{
		WinPrize (Game.Inventory.GetPachinkoSpecialPrize().Id, -1);
		Game.Inventory.ClearPachinkoSpecialPrize();
		
		Game.Save.SetIntValue(GameSave.KeyInt.REFRESHES_NEXT_SPECIAL_PACHINKO, 
			(int)(Game.Stats.GetStatPersistent("prizeRefreshCount") + m_specialPachinkoInterval.GetValue()));
	}
	
	
	
	/// <summary>
	/// Fills five prize ids, using the fixed early order or a random mix of locked characters and
	/// weighted non-character prizes, then shuffles them; returns the planned character count,
	/// which is 0 on the fixed path.
	/// </summary>
	private int SelectPrizes (out string[] prizes, int prizeRefreshCount)
	{
		prizes = new string[5];
		
		int			numCharPrizes 			= 0;
		int			prizeIndex				= 0;
		
		for (int i = 0; i < prizes.Length; i++)
			prizes[i] = null;
		
		// With 12 ordered entries, refresh 0 takes entries 0–4, refresh 1 takes 5–9, refresh 2
		// takes 10 and 11 and leaves three slots null, and refresh 3 uses the random path.
		bool		useFixedInitialOrder	= prizeRefreshCount * prizes.Length < m_characterInitialPachinkoOrder.Count;
		
		// At refresh 1, a player who already has more than five characters unlocked leaves the
		// fixed order.
		if (prizeRefreshCount == 1 && Game.Inventory.UnlockedCharacters.Count > prizes.Length)
			useFixedInitialOrder = false;
		
		if (useFixedInitialOrder)
		{
			int startIndex = prizeRefreshCount * prizes.Length;
			for (int i = startIndex; i < startIndex + prizes.Length; i++)
			{
				if (i < m_characterInitialPachinkoOrder.Count)
					prizes[i - startIndex] = m_characterInitialPachinkoOrder[i];
			}
		}
		else	
		{
			int num_prizes_nor_prize			= 0;
			
			int lockedRareCharacters;
			int lockedNonRareCharacters;
			int lockedPlayableCharacters;
			
			Game.Inventory.CountLockedCharacters (out lockedPlayableCharacters, out lockedRareCharacters, out lockedNonRareCharacters);
			
			// Any locked playable character guarantees one character slot.
			if ((lockedPlayableCharacters > 0) && (num_prizes_nor_prize == 0))
				numCharPrizes = 1;
			
			float expectedRatio;
			for (int i = numCharPrizes; i < MAX_CHARACTER_PRIZES; i++)
			{
				// Example: 10 locked playable, one slot already planned and 30 non-rare characters
				// give 9/30 = 0.3 as the curve input; each added slot lowers the ratio for the
				// next try.
				expectedRatio = (float)(lockedPlayableCharacters  - numCharPrizes)/(float)(Game.Inventory.TotalCharactersNonRare);
				if (expectedRatio > 0 && UnityEngine.Random.Range (0f, 1f) < m_chanceOfNonRare.GetValue (expectedRatio))
					numCharPrizes++;
			}
				
			List<CharacterTemplate> shuffledLocked = new List<CharacterTemplate>(50);
			List<CharacterTemplate> allLocked = Game.Inventory.LockedCharacters;
			
			// Prefers locked characters from open normal sets when at least six exist; otherwise
			// every locked character marked IsNormal is a candidate.
			if (Game.Inventory.GetLockedCharsInOpenNormalSets (shuffledLocked) >= 6)
			{
				// already selected
			}
			else
			{
				shuffledLocked.Clear();
				for (int i = 0; i < allLocked.Count; i++)
				{
					if (allLocked[i].IsNormal)
						shuffledLocked.Add (allLocked[i]);
				}
			}
			
			Utils.ShuffleList (ref shuffledLocked);
			
			// Stops at the planned count, the slot count or the end of the candidate list,
			// whichever comes first; unused slots go to non-character prizes.
			for (int i = 0; i < numCharPrizes && prizeIndex < prizes.Length && i < shuffledLocked.Count; i++, prizeIndex++)
				prizes[prizeIndex] = shuffledLocked [i].Id;
			
			// fill with non characters
			int requiredNumNonCharPrizes = prizes.Length - prizeIndex;
			
			if (requiredNumNonCharPrizes > 0)
			{
				// Masks are cleared once before the fill loop and the selector is updated before
				// each pick, so masking from SelectObjectAndMask carries over between picks within
				// this set.
				m_nonCharacterPrizeSelector.ClearMasks();
				
				for (; prizeIndex < prizes.Length; prizeIndex++)
				{
					m_nonCharacterPrizeSelector.Update();
					NonCharacterPrizeRecord selectedPrize = m_nonCharacterPrizeSelector.SelectObjectAndMask ();
					
					prizes[prizeIndex] = selectedPrize.m_prizeId;
				}
			}
		}
		
		// Shuffled so character prizes do not always sit in the first slots.
		Utils.ShuffleArray<string> (ref prizes);
		return numCharPrizes;
	}

	private void SaveDailyWinnables()
	{
		Game.Save.SetStringArray(GameSave.KeyString.DAILY_WINNABLE, m_dailyWinnableCharacters);
	}
	
	/// <summary>
	/// Called with no time, it stamps now; it also registers firstPrizeWheel, which
	/// IsPrizeWheelTime and the end-session offer selection both require.
	/// </summary>
	public void RegisterPrizeWheelPlayed(DateTime? timePlayed = null)
	{
		if(timePlayed == null)
			timePlayed = GetNow();
		
		m_lastRefreshTimes[(int)IntervalType.PRIZE_WHEEL] = timePlayed.Value;
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("firstPrizeWheel");
		
		Game.Save.SetStringValue(GameSave.KeyString.LAST_WHEEL_UPDATE_TIME, m_lastRefreshTimes[(int)IntervalType.PRIZE_WHEEL].ToString());
	}
		
	internal void UpdateLuckySlingTimePostRestore(DateTime lastLogin)
	{
		// After a restore, the wheel timer counts from the last login instead of from now.
		RegisterPrizeWheelPlayed(lastLogin);
	}

	/// <summary>
	/// Loads up to five saved ids; any id the inventory reports as unlocked becomes null so won
	/// prizes stay empty. Returns true whenever the saved JSON holds a list, even a short one.
	/// </summary>
	private bool LoadWinnables (GameSave.KeyString key, out string [] outArray)
	{
		outArray = new string[5];
		string charList = Game.Save.GetStringValue (key);
		
		JSONObject jsonObj;
		if (charList.NotNullOrEmpty() && (jsonObj = JSONObject.Create (charList)).list != null)
		{
			Inventory inventory = Game.Inventory;
			for (int i = 0; i < jsonObj.list.Count && i < outArray.Length; i++)
			{
				outArray [i] = null;
				
				if (i < jsonObj.list.Count && !inventory.IsCharacterUnlocked (jsonObj.list[i].str))
					outArray[i] = jsonObj.list[i].str;
			}
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Counts non-empty slots; WinPrize and LoadWinnables null out prizes that are gone.
	/// </summary>
	public int NumPrizesAvailable
	{
		get
		{
			int numAvailable = 0;
			for (int i = 0; i < m_dailyWinnableCharacters.Length; i++)
			{
				if (m_dailyWinnableCharacters[i].NotNullOrEmpty())
					numAvailable++;
			}
			
			return numAvailable;
		}
	}
	
	public bool IsPrizesAvailable
	{
		get
		{
			return NumPrizesAvailable > 0;
		}
	}

	public void ClearRecentPrize ()
	{
		m_recentPrizeUnlock = null;
		m_recentPrizeIsCharacter = false;
	}

	public int LastPachinkoSpend
	{
		get
		{
			return m_lastPachinkoWasFree ? 0 : PachinkoCost;
		}
	}

	/// <summary>
	/// Must run before LastPachinkoSpend is read for this play; it uses up the free turn and saves
	/// that.
	/// </summary>
	public void OnPachinkoStart()
	{
		m_lastPachinkoWasFree = m_hasFreePachinko;
		m_hasFreePachinko = false;
		Game.Save.SetIntValue (GameSave.KeyInt.HAS_FREE_PACHINKO, 0);
	}
	
	/// <summary>
	/// Grants a prize by id and clears its slot when it came from the current set; returns false
	/// only for a null or empty id.
	/// </summary>
	public bool WinPrize(string prize, int slot)
	{
		if(prize.NotNullOrEmpty())
		{
			// An id without a character template skips the grant but still clears the slot, plays
			// the sound and saves.
			CharacterTemplate chTemplate = Game.Entities.GetTemplate<CharacterTemplate>("character", prize);
			
			if (ExtensionsObject.NotNull (chTemplate))
			{
				m_recentPrizeUnlock = prize;
				m_recentPrizeIsCharacter = chTemplate.IsPlayable;
				
				if (m_recentPrizeIsCharacter)
				{
					Game.Inventory.UnlockCharacter(prize);
					
					CharacterSet charSet 	= Game.Inventory.GetCharacterSet (chTemplate.m_characterSet);
					// The achievement is reported once every character of the set is unlocked and
					// the set has more than one member.
					if (charSet.NotNull() && charSet.NumUnlockedCharacters() >= charSet.GetNumCharacters() && charSet.GetNumCharacters() > 1)
					{
						GameServices.ReportAchievementCombined ("ACHIEVEMENT_ID_PLACEHOLDER");
					}
					
					if (chTemplate.IsRare)
					{
						Game.Stats.SetStat ("prizeRefreshRare", 0, true);
					}
					// The prepared next set may hold the character just unlocked, so it is dropped
					// and chosen again later.
					InvalidateNextDailyWinnables();
				}
				else
				{
					// Coin bonus prizes are not granted here; other bonuses go to
					// AwardNonCharacterPrize, and theme bonuses also reset prizeRefreshTheme.
					if (chTemplate.m_prizeBonus != NonCharacterPrizes.COINS)
					{
						if (chTemplate.m_prizeBonus == NonCharacterPrizes.THEME)
						{
							Game.Stats.SetStat("prizeRefreshTheme", 0, true);
						}
						
						Game.Inventory.AwardNonCharacterPrize(chTemplate.m_prizeBonus, chTemplate.m_prizeBonusCount, chTemplate.m_prizeBonusId);
					}
				}
			}
			
			bool refreshedAsNewSet	= Game.Stats.GetStatPersistent ("prizeRefreshCount") > m_numSelectionsAtLastPrizeUpdate;

			// The slot is only cleared when it still holds this prize and no newer set has been
			// rolled since NotifyPrizesUpdated.
			if (slot >= 0 && slot < m_dailyWinnableCharacters.Length && m_dailyWinnableCharacters[slot] == prize && !refreshedAsNewSet)
				m_dailyWinnableCharacters[slot] = null;
			
			Game.UI.Pachinko.StopDrumroll();
			Sound.Play (m_soundPrize);
			SaveDailyWinnables ();
			
			Game.Instance.SaveData();
			return true;
		}
		return false;
	}
	
	// ----------- Offers
	
	public void ClearCurrentOffer()
	{
		// Also forgets the prior offer, so a coin-screen purchase made after this has nothing to
		// return to.
		m_priorOffer 				= null;
		m_currentOffer 				= null;
		m_currentOfferCompleted 	= false;
	}
	
	public bool IsOnlineCached
	{
		get
		{
			return m_cachedIsOnline;
		}
	}
	
	/// <summary>
	/// Picks the offer shown after a session: none on the first session, the lucky-sling offer on
	/// the first lucky session, a weighted valid offer on runs longer than 40, and the gameplay tip
	/// on shorter runs.
	/// </summary>
	public void SelectOfferEndSession()
	{
		
		ClearCurrentOffer();
		
		// Cached here so the validity checks below, and the conditions they run, agree on the
		// online state.
		m_cachedIsOnline = (Application.internetReachability != NetworkReachability.NotReachable);
		
		int luckyNum = (int)Game.Stats.GetStatPersistent("luckySessions" );
		int sessionNum = (int)Game.Stats.GetStatPersistent("sessions");
		
		if(sessionNum == 1)
		{
		
			m_currentOffer = null;
		}
		else if(luckyNum == 1)
		{
			for(int i = 0; i < m_endSessionOffers.Count; ++i)
			{
				// If several offers share this id, the last one in the list wins.
				if(m_endSessionOffers[i].Id == "luckySlingTime")
				{
					m_currentOffer = m_endSessionOffers[i];
				}
			}
		}
		else if (m_currentOffer == null && Game.State.Score.Distance > 40) // too short a distance = sample bias!
		{
			// Weighted offers only appear after the first prize wheel has been played.
			if(Game.Save.FirstTimeEvents.IsTutorialEventRegistered("firstPrizeWheel") && m_endSessionOffers.Count > 0)
			{
				// Invalid offers are masked by index, which matches list order from Init.
				for (int i = 0; i < m_endSessionOffers.Count; i++)
					m_offerSelector.SetMaskedByIndex( i, !m_endSessionOffers[i].IsCurrentlyValid() );
				
				m_offerSelector.Update();
			
				if( m_offerSelector.GetNumValidSelections() > 0)
					m_currentOffer = m_offerSelector.SelectObject();
				
				// IsCurrentlyValid rejects the invite offer once this reaches 1;
				// SelectDailyWinnables resets it to 0.
				if (m_currentOffer != null && m_currentOffer.Id == "googleAppInvite")
					Game.Stats.AdjustStat ("inviteOffersSincePrizeRefresh", 1, true);
			}
			
			// Read back by the MIN_GAMES_SINCE_LAST_PURCHASE_SPECIAL condition.
			if (m_currentOffer.NotNull() && m_currentOffer.Cost == OfferCostType.PURCHASE)
			{
				Game.Stats.SetStat ("sessionsSincePurchaseOffer", 0, true);
			}
			
		}
		else if (m_currentOffer == null && Game.State.Score.Distance < 40)
		{
			// A distance of exactly 40 matches neither branch and leaves no offer.
			for(int i = 0; i < m_endSessionOffers.Count; ++i)
			{
				if(m_endSessionOffers[i].Id == "gameplayTip")
				{
					m_currentOffer = m_endSessionOffers[i];
				}
			}
		}
	}
	
	public OfferBase GetCurrentOffer()
	{
		return m_currentOffer;
	}
	
	public bool GetIsCurrentOfferVideoAdvertOffer()
	{
		if(!ExtensionsObject.IsNull(m_currentOffer))
		{
			if ( m_currentOffer.Id == "coinsForAd"
				|| m_currentOffer.Id == "moreCoinsForAd"
				|| m_currentOffer.Id == "coinDoubleForAd"
				|| m_currentOffer.Id == "coinTripleForAd")
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the current offer only after its reward was applied, otherwise null.
	/// </summary>
	public OfferBase GetCurrentOfferAccepted()
	{
		if(m_currentOfferCompleted)
			return m_currentOffer;
		
		return null;
	}
	
	/// <summary>
	/// Only reports a decline to analytics; the offer stays current.
	/// </summary>
	internal void DeclineCurrentOffer()
	{
		if ( !m_currentOfferCompleted && m_currentOffer != null )
		{
			AnalyticsEvents.OfferResult ( m_currentOffer.Id, false);
		}
	}
	
	public bool HasCurrentOffer()
	{
		return (m_currentOffer != null );
	}
		
	/// <summary>
	/// Starts the cost flow for the current offer; rewards arrive later through the store, coin, ad
	/// and invite callbacks, each of which checks the offer's Cost.
	/// </summary>
	internal void AcceptCurrentOffer()
	{
		if(ExtensionsObject.NotNull(m_currentOffer))
		{
			if(m_currentOfferCompleted )
			{
				Debug.LogError("AcceptCurrentOffer: Offer " + GetCurrentOffer().DisplayText + " Already Completed.");
				return;
			}
			
			switch(m_currentOffer.Cost)
			{
				case OfferCostType.NONE:
				{	
				}	break;
				case OfferCostType.PURCHASE:	
				{	
					// Free purchases skip the store and run the purchase-success path directly.
					if(m_currentOffer.m_isFreePurchase)
					{
						OnProductPurchased(true, m_currentOffer.ProductId);
					}
					else
					{
						Game.StoreManager.BuyItem(m_currentOffer.ProductId);
					}
				}	break;
				case OfferCostType.COINS:
				{	
					OfferManager.Offer offer = m_currentOffer as OfferManager.Offer;
					if(ExtensionsObject.NotNull(offer))
					{
						if ( Game.Inventory.CanAfford ("cn", offer.m_costAmount) )
						{	
							// CompleteCoinSpend runs once the spend finishes and rewards only on
							// success.
							Game.Inventory.SpendCoins (offer.m_costAmount, CompleteCoinSpend);
						}
						else
						{
							// When the player can't afford it, the coin purchase screen opens
							// instead.
							Game.UI.ShowPurchases();
							Sound.Play("uiGank");
						}
					}
				}	break;
				case OfferCostType.WATCH_AD:
				{
					// If a video is already playing or none is ready, nothing happens and no
					// reward follows.
					if ( !Game.AdManager.IsShowingRewardedVideo() && Game.AdManager.IsReadyToShowRewardedVideo() )
					{
						Game.AdManager.ShowRewardedVideo();
					}
					
				}	break;
				case OfferCostType.CHALLENGE:
				{
				}	break;
				case OfferCostType.SHARE_REPLAY:
				{
					Replays.ShowReplayUI();
					
				}	break;
				case OfferCostType.GOOGLE_APP_INVITE:
				{
					PlayInvites.SendInvitation( StringTable.Localise( "GAME/SLING_KONG" ), StringTable.Localise( "GAME/APP_INVITE_ACTION" ), StringTable.Localise( "GAME/APP_INVITE_MESSAGE" ), "http://" );
					
				}	break;
				
			}
		}
		else
		{
			Debug.LogError("AcceptCurrentOffer: No Current Offer");
		}
	}
	
	/// <summary>
	/// Rewards only when the spend succeeded and the current offer still costs coins.
	/// </summary>
	internal void CompleteCoinSpend(bool success)
	{
		OfferBase	offerBase = GetCurrentOffer();
		
		if (success)
		{
			if(ExtensionsObject.NotNull(offerBase) && offerBase.Cost == OfferCostType.COINS)
			{
				ApplyReward (offerBase);
			}
		}
	}
	
	internal void CompleteChallenge(bool success)
	{
		OfferBase	offerBase = GetCurrentOffer();
		
		if (success)
		{
			if(ExtensionsObject.NotNull(offerBase) && offerBase.Cost == OfferCostType.CHALLENGE)
			{
				ApplyReward (offerBase);
			}
		}
	}
	
	internal void CompleteAdWatched(bool success)
	{
		OfferBase	offerBase = GetCurrentOffer();
		
		if (success)
		{
			if(ExtensionsObject.NotNull(offerBase) && offerBase.Cost == OfferCostType.WATCH_AD)
			{
				ApplyReward (offerBase);
			}
		}
			
	}
	
	private void CompleteAppInvite(bool success)
	{
		OfferBase	offerBase = GetCurrentOffer();
		
		if (success)
		{
			if(ExtensionsObject.NotNull(offerBase) && offerBase.Cost == OfferCostType.GOOGLE_APP_INVITE)
			{
				// Resets the refresh count that gates the next invite offer for players who have
				// sent invites before.
				Game.Stats.SetStat ("prizeRefreshInvite", 0, true);
				ApplyReward (offerBase);
			}
		}
	}
	
	/// <summary>
	/// After the reward, an offer stashed by CoinScreenOfferPurchase becomes current again with its
	/// completed flag cleared, so it can still be accepted.
	/// </summary>
	internal void CompletePurchase(string purchaseId)
	{
		OfferBase	offerBase = GetCurrentOffer();
		if(ExtensionsObject.NotNull(offerBase) && offerBase.Cost == OfferCostType.PURCHASE && offerBase.ProductId == purchaseId)
		{
			ApplyReward(offerBase);
			
			if (m_priorOffer != null)
			{
				m_currentOffer = m_priorOffer;
				m_currentOfferCompleted = false;
				m_priorOffer = null;
			}
			else
			{
				m_currentOffer = null;
			}
			
		}
	}
	
	/// <summary>
	/// Grants once per current offer: calls the offer's own ApplyReward, logs analytics, marks
	/// completion, raises OnOfferCompleted and, unless silent, plays the particle and sound.
	/// </summary>
	private void ApplyReward (OfferBase offer, bool doSilentAward = false)
	{
		if (!m_currentOfferCompleted)
		{
			int coinsAwarded = 0;
			
			offer.ApplyReward();
			if(offer.Reward == OfferRewardType.GET_COINS)
			{
				coinsAwarded = offer.RewardAmount;
			}
			
			AnalyticsEvents.OfferResult (offer.Id, true);
			AnalyticsEvents.AcceptedOffer (offer.Id, coinsAwarded);
			
			// Set before the event fires, so handlers already see the offer as completed.
			m_currentOfferCompleted = true;
			if (OnOfferCompleted != null)
				OnOfferCompleted ( true, offer );
			
			if (!doSilentAward)
			{
				DoCoinPurchaseEffects ( offer.m_particleAwarded );
				Sound.Play (offer.m_soundAwarded);
			}
			
			SortOutAnalytics(offer);
		}
	}

	/// <summary>
	/// For WATCH_AD offers a coin figure is derived: double and triple offers multiply session
	/// coins (150 gives 300 or 450), other ad offers use RewardAmount; PURCHASE offers are left to
	/// other analytics.
	/// </summary>
	public void SortOutAnalytics(OfferBase offer)
	{
		switch(offer.Cost)
		{
			// IAP's should be analysed GA side
			case OfferCostType.PURCHASE:
			{
			}	break;
			case OfferCostType.WATCH_AD:
			{
				int coinAmount = 0;
				if(offer.Id == "coinDoubleForAd")
				{
					coinAmount = Game.Inventory.SessionCoins * 2;
				}
				else if(offer.Id == "coinTripleForAd")
				{
					coinAmount = Game.Inventory.SessionCoins * 3;
				}
				else
				{	
					coinAmount = offer.RewardAmount;
				}

			}	break;
		}
	}
	
	/// <summary>
	/// Static, so the last tip index is shared by all instances and outlives this component.
	/// </summary>
	[NonSerialized] private static int m_LastShownGameplayTip = 0;
	public static int GetLastGameplayTipShown()
	{
		return m_LastShownGameplayTip;
	}

	public static void SetLastGameplayTipShown(int Value)
	{
		m_LastShownGameplayTip = Value;
	}
	
	/// <summary>
	/// Spawns the named particle at x 0, one unit above the camera's north bound, and parents it to
	/// the camera so it moves with the view; an empty name does nothing.
	/// </summary>
	public static void DoCoinPurchaseEffects( string particleName )
	{
		if ( particleName.NotNullOrEmpty() )
		{
			EntityParticle		particle =  Game.Entities.SpawnParticle (particleName, new Vector3 (0, Game.Camera.BoundNorth + 1, 0));
			
			if (ExtensionsObject.NotNull (particle))
			{
				particle.transform.parent = Game.Camera.Camera.transform;
			}
		}
	}
	
	
	// Advert On Complete
	private void OnAdComplete (bool success)
	{
		CompleteAdWatched (success);
	}
	
	private void OnAppInviteComplete (bool success)
	{
		CompleteAppInvite (success);
	}
	
	/// <summary>
	/// Clears shown and pending notifications, prepares the next prize set if none exists yet, and
	/// schedules new ones only while the player has accepted notifications.
	/// </summary>
	public void UpdateNotifications()
	{
		NativeUtils.NotificationClearCurrent();	
		
		NativeUtils.NotificationClearPending(); //make sure not to fire off old notifications.

		
		if(m_dailyWinnableCharactersNext == null)
		{
			SelectNextDailyWinnables();	
			// don't want to save new prizes to the ui prematurely
		}

		if(Game.Save.GetNotificationState() == GameSave.NotificationState.ACCEPTED)
			SetNotifications();
		else
			Debug.Log("Notification : Tried to schedule a notification but NotificationState isn't Accepted.  It is - " + Game.Save.GetNotificationState().ToString());
	}
		
	/// <summary>
	/// Counts entries in the next set whose template is a playable character; 0 when no next set
	/// exists.
	/// </summary>
	private int GetNumCharactersInNextPrizeSet()
	{
		int count = 0;
		if(m_dailyWinnableCharactersNext != null)
		{
			for(int i = 0; i < m_dailyWinnableCharactersNext.Length; ++i)
			{
				if(m_dailyWinnableCharactersNext[i].NotNullOrEmpty())
				{
					CharacterTemplate character = Game.Entities.GetTemplate<CharacterTemplate>("character", m_dailyWinnableCharactersNext[i]);
					if(character && character.IsPlayable)
					{
						count++;
					}
				}
			}
			
		}
		
		return count;
	}
	
	/// <summary>
	/// Returns the first next-set entry whose prize bonus is THEME; that template is passed out
	/// through rareChar.
	/// </summary>
	private bool IsThemeInNextPrizeSet (out CharacterTemplate rareChar)
	{
		rareChar = null;
		if(m_dailyWinnableCharactersNext != null)
		{
			for(int i = 0; i < m_dailyWinnableCharactersNext.Length; ++i)
			{
				if(m_dailyWinnableCharactersNext[i].NotNullOrEmpty())
				{
					CharacterTemplate character = Game.Entities.GetTemplate<CharacterTemplate>("character", m_dailyWinnableCharactersNext[i]);
					
					if(character && character.m_prizeBonus == NonCharacterPrizes.THEME)
					{
						rareChar = character;
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Builds the new-prizes message: the special-prize text first, else the theme text, else a
	/// list of character names; returns an empty string when the next set has no playable
	/// character.
	/// </summary>
	private string GetNotificationTextPrizes()
	{	
		m_notificationTextBuilder.Clear();
	
		int numChars = GetNumCharactersInNextPrizeSet();
		if (numChars > 0)
		{
			int newCharCount = numChars;
			// check or special
			if(IsPachinkoSpecialInNextPrizes())
			{
				m_notificationTextBuilder.Append(StringTable.Localise("GAME/NOTE_MYSTERY_RARE"));
			}
			else
			{
				CharacterTemplate rareChar;
				if (IsThemeInNextPrizeSet (out rareChar))
				{
					m_notificationTextBuilder.Append (string.Format (StringTable.Localise("GAME/NOTE_PRIZES_MSG_THEME"), 
						StringTable.Localise(rareChar.DisplayName).ToTitleCase()));
						
				}
				else
				{
					m_notificationTextBuilder.Append(StringTable.Localise("GAME/NOTE_PRIZES_MSG_INCLUDING"));
					m_notificationTextBuilder.Append(' ');
					
					bool firstInList = true;
					for(int i = 0; i < m_dailyWinnableCharactersNext.Length; i++)
					{
						if(m_dailyWinnableCharactersNext[i].NotNullOrEmpty())
						{
							CharacterTemplate character = Game.Entities.GetTemplate<CharacterTemplate>("character", m_dailyWinnableCharactersNext[i]);
							if(ExtensionsObject.NotNull(character) && character.IsPlayable)
							{
								
								
								// The countdown lets the last name get an ampersand: with A, B and
								// C the text reads "A, B & C".
								newCharCount--;
								if(!firstInList)
								{
									if(newCharCount == 0)
									{
										m_notificationTextBuilder.Append(" & ");
									}
									else
									{
										m_notificationTextBuilder.Append(", ");
									}
								}
								
								String charTitleString = StringTable.Localise(character.DisplayName);
								m_notificationTextBuilder.Append(charTitleString.ToTitleCase());
								firstInList = false;
							}
						}
					}
				}
			}
		}
		return m_notificationTextBuilder.ToString();
	}
	
	/// <summary>
	/// Schedules the daily challenge, live event, prize wheel and new-prizes notifications.
	/// </summary>
	private void SetNotifications()
	{
		Game.DailyChallengeManager.SetNotificationChallengeRollover();
		Game.LiveEvents.SetNotifications();
		
		DateTime luckySlingEvent = GetRolloverTime(IntervalType.PRIZE_WHEEL);
		// A wheel that is already due gets a notification 15 minutes from now.
		if(luckySlingEvent <= GetNow())
		{
			luckySlingEvent = GetNow()+ new System.TimeSpan(0,15,0);
		}
		// Turns the network-adjusted time into device local time by adding its distance from
		// GetNow to DateTime.Now.
		luckySlingEvent = DateTime.Now + (luckySlingEvent - GetNow());
		
		luckySlingEvent = NativeUtils.AdjustPushToReasonableTime(luckySlingEvent);
		
		NativeUtils.NotificationSet(NotificationDefines.NOTIFY_ID_LUCKY_SLING, StringTable.Localise("GAME/NOTE_LUCKY_SLING_MSG"), 
			StringTable.Localise("GAME/NOTE_LUCKY_SLING_TITLE"), "notify_sling",	
		    "notify_icon", 1, luckySlingEvent, System.DateTime.Now);
		
		//give it another go in a week.
		NativeUtils.NotificationSet(NotificationDefines.NOTIFY_ID_LUCKY_SLING_WEEKLY, StringTable.Localise("GAME/NOTE_LUCKY_SLING_MSG"), 
			StringTable.Localise("GAME/NOTE_LUCKY_SLING_TITLE"), "notify_sling",	
		    "notify_icon", 1, luckySlingEvent.AddDays(7), System.DateTime.Now);


		// With IsFinalPrizes returning false, the prizes notification is always scheduled.
		if (!IsFinalPrizes ())
		{
			DateTime newPrizes = GetRolloverTime(IntervalType.NEW_PRIZES);
			
			
			newPrizes = DateTime.Now + (newPrizes - GetNow());
			
			newPrizes = NativeUtils.AdjustPushToReasonableTime(newPrizes);
			
			String notificationPrizeMessage = (GetNotificationTextPrizes());
				
			NativeUtils.NotificationSet(NotificationDefines.NOTIFY_ID_PRIZES, notificationPrizeMessage, 
			StringTable.Localise("GAME/NOTE_PRIZES_TITLE"), "notify_prizes",	
		    "notify_icon", 1, newPrizes,	System.DateTime.Now);
		}
	}
	
	internal void RegisterForNotifications()
	{
		Debug.Log("RegisterForNotifications");
	}
	public bool SupportsNotifications()
	{
		return true;
	}
	public bool NotificationPermissionsGranted()
	{
		return false;
	}
	
	internal void OnBeatFriend()
	{
		// Both handlers add the same per-friend coin amount; OnPassedDistance ignores its
		// argument.
		Game.Inventory.AddSessionCoins(m_coinsPerFriendPassed);
	}
	
	internal void OnPassedDistance(float p)
	{
		Game.Inventory.AddSessionCoins(m_coinsPerFriendPassed);	
	}
	
	internal bool IsFinalPrizes()
	{
		return false;
	}
	
	
	public bool HasPriorOffer()
	{
		return m_priorOffer != null;
	}
	
	public CoinScreenOffer GetCoinScreenOffer( string offerId)
	{
		for (int i = 0; i < m_purchaseScreenOffers.Count; i++)
		{
			if(m_purchaseScreenOffers[i].Id == offerId)
			{
				return m_purchaseScreenOffers[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Stashes the current offer as prior, makes the coin-screen offer with this id current (the
	/// last match wins) and starts its purchase; returns false when no offer has that id.
	/// </summary>
	internal bool CoinScreenOfferPurchase(string offerId)
	{
		if(m_currentOffer.NotNull())
			m_priorOffer = m_currentOffer;
		
		CoinScreenOffer found = null;
		
		for (int i = 0; i < m_purchaseScreenOffers.Count; i++)
		{
			if(m_purchaseScreenOffers[i].Id == offerId)
			{
				found = m_purchaseScreenOffers[i];
			}
		}
		
		if(found.NotNull())
		{
			m_currentOffer = found;
			m_currentOfferCompleted = false;
			AcceptCurrentOffer();
			 
			return true;
		}
		
		return false;
	}
	
	
	// function to try and fix coin offer spam
	internal int GetNonSpecialEquivalent(Offer currentOffer)
	{
		// Returns the reward amount of the first coin-screen offer with the same price tier, or 0
		// when none matches.
		for(int i = 0; i < m_purchaseScreenOffers.Count; ++i)
		{
			if(m_purchaseScreenOffers[i].m_purchasePriceTier == currentOffer.m_purchasePriceTier)
			{
				return m_purchaseScreenOffers[i].RewardAmount;
			}
		}
		return 0;
	}
	
	public void OnLeavingApp()
	{
		// Chooses the next prize set and schedules notifications before the queue is saved.
		UpdateNotifications();
		SaveDeferredPurchases();
	}
	
	/// <summary>
	/// An empty queue is saved as an empty string, which Init skips without parsing.
	/// </summary>
	private void SaveDeferredPurchases()
	{
		if(m_deferredPurchaseQueue.Count > 0)
		{
			JSONObject purchasesJSON = JSONObject.Create();
			for(int purchaseIndex = 0; purchaseIndex < m_deferredPurchaseQueue.Count; ++purchaseIndex)
			{
				purchasesJSON.Add(m_deferredPurchaseQueue[purchaseIndex]);
			}
			
			Game.Save.SetStringValue(GameSave.KeyString.DEFERRED_PURCHASES, purchasesJSON.ToString());
		}
		else
		{
			Game.Save.SetStringValue(GameSave.KeyString.DEFERRED_PURCHASES, string.Empty);
		}
	}
	
	internal void NotifyPrizesUpdated()
	{
		// Later WinPrize calls compare the refresh count against this to decide whether the won
		// slot belongs to the shown set.
		m_numSelectionsAtLastPrizeUpdate = (int)Game.Stats.GetStatPersistent("prizeRefreshCount");
	}
	
	/// <summary>
	/// Handles a redeem code: character unlock prefixes first, otherwise a product id for an offer
	/// reward; returns a status text, or null when nothing was granted.
	/// </summary>
	internal string RedeemCodeOfferComplete (string item)
	{
		if (item.NotNullOrEmpty() && item.StartsWith (REDEEM_CHAR_PREFIX, StringComparison.Ordinal))
		{
			string characterId = item.Substring (REDEEM_CHAR_PREFIX.Length);
			
			if (characterId == REDEEM_ALL_REGULAR_CHARACTERS)
			{
				Game.Inventory.UnlockAllCharacters(false);
				Game.Instance.SaveData();
				return "UNLOCKED ALL";
			}
			else if (characterId == REDEEM_ALL_CHARACTERS)
			{
				Game.Inventory.UnlockAllCharacters(true);
				Game.Instance.SaveData();
				return "UNLOCKED ALL";
			}
			else if (characterId == REDEEM_ALL_HATS)
			{
				Game.Inventory.UnlockAllHats(true);
				Game.Instance.SaveData();
				return "UNLOCKED HATS";
			}
			else
			{
				// A single id counts as unlocked only when UnlockCharacter returns more than 0;
				// otherwise the method returns null.
				if (Game.Inventory.UnlockCharacter (characterId) > 0)
				{
					Game.Instance.SaveData();
					return "UNLOCKED";
				}
			}
		}
		
		else if (item.NotNullOrEmpty() && item.StartsWith (REDEEM_CHAR_LIST_PREFIX, StringComparison.Ordinal))
		{
			string characterListJSON = item.Substring (REDEEM_CHAR_LIST_PREFIX.Length);
			
			// Ids are split on dots, so "characterList.a.b" unlocks a and b; an id can't contain a
			// dot here.
			string[] characters = characterListJSON.Split('.');
			foreach( string character in characters)
			{
				Game.Inventory.UnlockCharacter (character);
			}
			
			Game.Instance.SaveData();
			return "UNLOCKED";
		}
		
		else if (item.NotNullOrEmpty() && item.StartsWith (REDEEM_CHAR_EXCEPT_LIST_PREFIX, StringComparison.Ordinal))
		{
			// Unlocks every currently locked character whose id is not in the dot-separated
			// exception list.
			string exceptionListJSON = item.Substring (REDEEM_CHAR_EXCEPT_LIST_PREFIX.Length);
			
			string[] exceptions = exceptionListJSON.Split('.');
			
			List<string>		refinedUnlockList = new List<string>(50);
			List<CharacterTemplate> lockedCharacters = Game.Inventory.LockedCharacters;
			
			foreach (CharacterTemplate locked in lockedCharacters)
			{
				bool found = false;
				
				foreach(string exception in exceptions)
				{
					if (exception == locked.Id)
					{
						found = true;
						break;
					}
				}
				
				if (!found)
				{
					refinedUnlockList.Add (locked.Id);
				}
			}
			
			foreach(string newUnlock in refinedUnlockList)
			{
				Game.Inventory.UnlockCharacter (newUnlock);
			}
			
			Game.Instance.SaveData();
			return "UNLOCKED";
		}
		
		else
		{
			// Any other code is treated as a product id; the completed flag is cleared so the
			// reward applies even if the current offer was already completed.
			OfferBase offerBase = FindOfferByProductId(item);
			if(ExtensionsObject.NotNull(offerBase))
			{
				m_currentOfferCompleted = false;
				ApplyReward(offerBase);
				return offerBase.RewardAmount + " COINS";
			}
		}
		
		
		return null;
	}
	
	/// <summary>
	/// Drops the prepared next set, then forces a roll only when every current entry is empty or a
	/// known non-character prize id, or when no set exists; one unknown id keeps the current set.
	/// </summary>
	internal void OnVersionUpdate()
	{
		InvalidateNextDailyWinnables();
		
		bool invalidPrizeFound = false;
		if (m_dailyWinnableCharacters != null)
		{
			for (int i = 0; i < m_dailyWinnableCharacters.Length; i++)
			{
				bool validPrize = false;
				if (m_dailyWinnableCharacters[i].NotNullOrEmpty())
				{
					for (int j = 0; j < m_nonCharacterPrizes.Length; j++)
					{
						if (m_nonCharacterPrizes[j].m_prizeId == m_dailyWinnableCharacters[i])
						{
							validPrize = true;
							break;
						}
					}
					
					if (!validPrize)
					{
						invalidPrizeFound = true;
						break;
					}
				}
			}
		}
		
		if (!invalidPrizeFound)
			m_forceNewPrizes = true;
	}
	
	/// <summary>
	/// Skips AcceptCurrentOffer: the bundle becomes current and the store purchase starts, so the
	/// success callback matches it by product id.
	/// </summary>
	public void BuyRandomBundle()
	{
		m_currentOffer = m_bundleRandom;
		m_currentOfferCompleted = false;
		
		Game.StoreManager.BuyItem(m_currentOffer.ProductId);
	}
	
	private ThemeOffer GetOfferForTheme (ThemeTemplate theme)
	{
		for (int i = 0; i < m_themeOffers.Count; i++)
		{
			if(m_themeOffers[i].m_theme == theme)
			{
				return m_themeOffers[i];
			}
		}
		
		return null;
	}
	
	internal OfferBundle GetRandomBundle()
	{
		return m_bundleRandom;
	}
	
	private void OnStoreLoaded(bool success)
	{
		if(success)
		{	
			// Get Coin Cost
			InitialiseCoinValues();
		}
	}

	/// <summary>
	/// Uses the first coin-screen product's store value as the base for every offer; a value of 0
	/// or less only logs an error.
	/// </summary>
	private void InitialiseCoinValues()
	{
		OfferBase firstOffer = m_purchaseScreenOffers[0];
		
		float basePurchaseValue = Game.StoreManager.GetProductValueById(firstOffer.ProductId);
		if(basePurchaseValue > 0)
		{
			for(int i = 0; i < m_allOffers.Count; ++i)
			{
				m_allOffers[i].CalcAdjustedCoinAmount(basePurchaseValue);
			}
		}
		else
		{
			Debug.LogError("Error Getting Base Coin Value");
		}
	}

	internal void SyncNetworkTime(long networkEpoch)
	{
		// The offset is server epoch seconds minus local epoch seconds, e.g. a server 1000 seconds
		// ahead stores 1000; it is saved as an int.
		DateTime now = UnbiasedTime.Instance.Now().ToUniversalTime();
		TimeSpan ts = now - new DateTime(1970, 1, 1);
		long epochNow = (long)ts.TotalSeconds;
		long diff = networkEpoch - epochNow;
		
		Game.Save.SetIntValue(GameSave.KeyInt.NETWORK_TIME_OFFSET, (int)diff);
		
		UpdateNetworkTimeOffset();
	}
	
	public void DebugSetNetworkOffset(int offset)
	{
		Game.Save.SetIntValue(GameSave.KeyInt.NETWORK_TIME_OFFSET, offset);
		UpdateNetworkTimeOffset();
	}
	
	/// <summary>
	/// Reloads the offset and clamps any refresh time later than the new now back to now, saving
	/// it, so a reduced offset cannot leave a timer starting in the future.
	/// </summary>
	private void UpdateNetworkTimeOffset()
	{
		m_networkTimeOffset = Game.Save.GetIntValue(GameSave.KeyInt.NETWORK_TIME_OFFSET);
		DateTime now = GetNow();
		for (int i = 0; i < m_lastRefreshTimes.Length; i++)
		{
			if (m_lastRefreshTimes[i] > now)
			{
				m_lastRefreshTimes[i] = now;
				Debug.Log ("Corrected " + ((IntervalType)i).ToString () + " timer to now");
				Game.Save.SetStringValue (m_lastRefreshTimeKeys[i], m_lastRefreshTimes[i].ToString ());
			}
		}
	}

	internal void ResetNetworkTimeOffset()
	{
		Game.Save.SetIntValue(GameSave.KeyInt.NETWORK_TIME_OFFSET, 0);
		UpdateNetworkTimeOffset();
	}

	/// <summary>
	/// Returns the store price string, the localised free text for free themes, or an empty string
	/// when the theme has no offer.
	/// </summary>
	internal string GetPriceForTheme(ThemeTemplate theme)
	{
		ThemeOffer offer = GetOfferForTheme (theme);
		if(ExtensionsObject.NotNull(offer))
		{
			if(!offer.m_isFreePurchase)
			{
				return Game.StoreManager.GetProductPriceById(offer.ProductId);
			}
			else
			{
				return StringTable.Localise("GAME/FREE");
			}
		}
		return string.Empty;
	}


	/// <summary>
	/// Swaps each prize that is now an unlocked character for a weighted non-character prize,
	/// masking records that may not replace characters; a slot keeps its id if the selector returns
	/// nothing.
	/// </summary>
	internal void ValidatePrizes()
	{
		for (int i = 0; i < m_dailyWinnableCharacters.Length; i++)
		{
			if (ExtensionsObject.NotNull (m_dailyWinnableCharacters[i])
				&& Game.Inventory.IsCharacterUnlocked(m_dailyWinnableCharacters[i]))
			{
				m_nonCharacterPrizeSelector.ClearMasks();
				for (int j = 0; j < m_nonCharacterPrizeSelector.GetNumSelections(); j++)
				{
					NonCharacterPrizeRecord record = m_nonCharacterPrizeSelector.GetObject (j);
					if(ExtensionsObject.NotNull(record))
					{
						if (!record.m_canReplaceUnlockedCharacter)
							m_nonCharacterPrizeSelector.SetMaskedByIndex(j, true);
					}
				}
				
				m_nonCharacterPrizeSelector.Update();
				NonCharacterPrizeRecord selectedPrize = m_nonCharacterPrizeSelector.SelectObject();
				if(ExtensionsObject.NotNull(selectedPrize))	
					m_dailyWinnableCharacters[i] = selectedPrize.m_prizeId;
			}
		}
	}

	/// <summary>
	/// Finds the index of the current offer, or of the current theme when no offer is current (0 if
	/// neither matches), steps by direction and wraps within the list, then selects and returns
	/// that offer.
	/// </summary>
	public ThemeOffer SelectNextThemeOffer(int direction)
	{
		int index = 0;
		for (int i = 0; i < m_themeOffers.Count; i++)
		{
			if (m_themeOffers[i] == m_currentOffer
				|| (m_currentOffer == null && m_themeOffers[i].m_theme == Game.Inventory.CurrentTheme))
			{
				index = i;
				break;
			}
		}
		
		// An invalid result retries from the same start with a step one larger, e.g. from index 3
		// going forward, an invalid 4 leads to 5.
		index = (index + direction).Wrap (0, m_themeOffers.Count);
		
		ThemeOffer offer = m_themeOffers[index];
		
		// Skip Themes
		if (!offer.IsOfferValid())
			return SelectNextThemeOffer (direction + direction.Sign());
		
		SelectThemeOffer (offer);
		
		return offer;
	}
	
	/// <summary>
	/// Makes the offer current and previews its theme; bundles have no m_theme, so the current
	/// theme stays.
	/// </summary>
	private void SelectThemeOffer(ThemeOffer offer)
	{
		ThemeTemplate theme = offer.m_theme;
		
		ClearCurrentOffer();
		m_currentOffer = offer;
		
		if (theme != null && theme != Game.Inventory.CurrentTheme)
		{
			Game.Inventory.SetTheme (theme, null);
		}
	}
	
	public ThemeOffer SelectThemeBundleOffer()
	{
		ThemeOffer bundle = GetThemeBundle();
		SelectThemeOffer (bundle);
		return bundle;
	}
	
	/// <summary>
	/// True when any theme offer hasn't been viewed; invalid offers and the default theme count as
	/// viewed.
	/// </summary>
	public bool HasUnviewedThemes()
	{
		for (int i = 0; i < m_themeOffers.Count; i++)
		{
			if (!m_themeOffers[i].HasBeenViewed())
				return true;
		}
		
		return false;
	}
	
	internal ThemeOffer GetThemeBundle ()
	{
		for (int i = 0; i < m_themeOffers.Count; i++)
		{
			if(m_themeOffers[i].IsThemeBundle())
			{
				return m_themeOffers[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Restores the saved world-average prize by id, or picks a random one when forced, missing or
	/// unmatched, and saves the chosen id.
	/// </summary>
	public void InitWorldAvgReward(bool forceNew = false)
	{
		string savedPrizeId = Game.Save.GetStringValue (GameSave.KeyString.DAILY_WORLD_AVG_PRIZE);
		if (forceNew)
		{
			m_currentWorldAveragePrize = null;
			savedPrizeId = null;
		}
		
		if (savedPrizeId.NotNullOrEmpty())
		{
			for (int i = 0; i < m_worldAveragePrizes.Count; i++)
			{
				if (ExtensionsObject.NotNull (m_worldAveragePrizes[i]) && m_worldAveragePrizes[i].Id == savedPrizeId)
				{
					m_currentWorldAveragePrize = m_worldAveragePrizes[i];
					break;
				}
			}
		}
		
		if (m_currentWorldAveragePrize == null)
		{
			m_currentWorldAveragePrize = m_worldAveragePrizes.PickRandom();
		}
		
		if (m_currentWorldAveragePrize != null)
		{
			Game.Save.SetStringValue (GameSave.KeyString.DAILY_WORLD_AVG_PRIZE, m_currentWorldAveragePrize.Id);
		}
	}
	
	internal void RewardWorldAveragePrize()
	{
		// Cleared so the reward isn't blocked by an offer completed earlier this session.
		m_currentOfferCompleted = false;
		ApplyReward (m_currentWorldAveragePrize);
	}
	
	/// <summary>
	/// Restores or chooses the multi-day prize and makes sure a day count is saved; a new choice
	/// always draws a new day count.
	/// </summary>
	public void InitMultiDayReward(bool forceNew = false)
	{
		string savedPrizeId = Game.Save.GetStringValue (GameSave.KeyString.DAILY_MULTIDAY_PRIZE);
		if (forceNew)
		{
			m_currentMultidayPrize = null;
			savedPrizeId = null;
		}
		
		int prizeDays = 0;
		if (savedPrizeId.NotNullOrEmpty())
		{
			for (int i = 0; i < m_multiDayPrizes.Count; i++)
			{
				if (ExtensionsObject.NotNull (m_multiDayPrizes[i]) && m_multiDayPrizes[i].Id == savedPrizeId)
				{
					m_currentMultidayPrize = m_multiDayPrizes[i];
					break;
				}
			}
		}
		
		if (m_currentMultidayPrize == null)
		{
			int totalStars = Game.Save.GetIntValue (GameSave.KeyInt.DAILY_TOTAL_STARS);
			RegrowthSelector<MultiDayPrize> prizeSelector = new RegrowthSelector<MultiDayPrize>();
			// Every candidate gets equal weight; those whose star range excludes the player's
			// total stars are masked out.
			RegrowthSelectionParams equalChance = new RegrowthSelectionParams (1f, 1f, 0);
			
			for (int i = 0; i < m_multiDayPrizes.Count; i++)
			{
				prizeSelector.AddSelection (m_multiDayPrizes[i], equalChance);
				prizeSelector.SetMaskedByIndex (i, !totalStars.IsInsideRange (m_multiDayPrizes[i].m_totalStarsMinimum, m_multiDayPrizes[i].m_totalStarsMaximum));
			}
			
			prizeSelector.Update();
			m_currentMultidayPrize = prizeSelector.SelectObject();
			
			if (m_currentMultidayPrize == null)
			{
				Debug.Log ("ChooseMultidayOffer: Couldn't find a valid selection");
				m_currentMultidayPrize = m_multiDayPrizes[0];
			}
			
			Game.Save.SetStringValue (GameSave.KeyString.DAILY_MULTIDAY_PRIZE, m_currentMultidayPrize.Id);
		}
		else
		{
			// A restored prize keeps its saved day count; if that count is 0 a new one is drawn
			// below.
			prizeDays = Game.Save.GetIntValue (GameSave.KeyInt.DAILY_PRIZE_DAYS);
		}
		
		if (prizeDays == 0)
		{
			// Unity's int Random.Range excludes its maximum, so 3 to 5 gives 3 or 4, and equal
			// bounds such as 3 and 3 give 3.
			prizeDays = UnityEngine.Random.Range (m_currentMultidayPrize.m_daysMin, m_currentMultidayPrize.m_daysMax);
			Game.Save.SetIntValue (GameSave.KeyInt.DAILY_PRIZE_DAYS, prizeDays);
		}
	}
	
	/// <summary>
	/// Grants the current multi-day prize, then forces a new prize and day count.
	/// </summary>
	internal void RewardMultidayOffer()
	{
		m_currentOfferCompleted = false;
		ApplyReward (m_currentMultidayPrize);
		InitMultiDayReward (true);
	}
	
	
	/// <summary>
	/// Shared data and reward logic for every offer kind; subclasses fix or expose Cost and Reward,
	/// and some override CanRewardBeApplied and ApplyReward.
	/// </summary>
	public abstract class OfferBase
	{
		[SerializeField] 					private string 		m_id 				= "uniqueid";
						 	 	 
		public abstract OfferRewardType Reward 				{get;}
		public abstract OfferCostType 	Cost 				{get;}
		
		public string 						m_particleAwarded 		= null;
		public string 						m_soundAwarded 			= "luckySlingWin";
		
		[SerializeField]					private string 		m_displayText 			= "Offer Text";
		[SerializeField]					public  string 		m_costProductId 		= String.Empty;
		[SerializeField]					private int    		m_rewardAmount 			= 1;
											
		public int m_purchasePriceTier = 0;
		public bool m_isFreePurchase = false;
		
		[NonSerialized] private int m_adjustedCoinRewardAmount = 0;
		
		public bool m_affectedByCoinSale = false;
		
		public string Id {get{return m_id;}}
		
		public string DisplayedPurchaseCost
		{
			get
			{
				return Game.StoreManager.GetProductPriceById(m_costProductId);
			}
		}
					
		public string DisplayText
		{
			get 
			{	
				return m_displayText;
			}
		}
		
		[SerializeField]
		public 	int 				m_percentExtra = 0;
		
		public string ProductId
		{
			get
			{
				return m_costProductId;
			}
		}
		
		/// <summary>
		/// Non-zero only for invite offers, where it is the per-invite amount.
		/// </summary>
		public int RewardAmountPerInvite
		{
			get
			{
				if (Cost == OfferCostType.GOOGLE_APP_INVITE)
					return m_rewardAmount;
				
				return 0;
			}
		}
		
		/// <summary>
		/// Invite offers scale by invites sent, e.g. 50 per invite times 3 invites gives 150;
		/// during the ADVERTS_COIN_REWARD modifier, ad offers scale too, truncated, so 100 at 1.5
		/// gives 150.
		/// </summary>
		public int RewardAmount
		{
			get
			{
				int rewardAmount = 0;
				
				if (Cost == OfferCostType.PURCHASE && Reward == OfferRewardType.GET_COINS)
				{
					rewardAmount = m_rewardAmount;
				}
				else if (Cost == OfferCostType.GOOGLE_APP_INVITE)
				{
					rewardAmount = m_rewardAmount * PlayInvites.GetNumInvites ();
				}
				else
				{
					rewardAmount = m_rewardAmount;
				}
				
				float award_mult;
				
				if(Game.LiveEvents.IsModifierActive (LiveEventManager.EventDefinition.EventModifierType.ADVERTS_COIN_REWARD, out award_mult)
					&& Cost == OfferCostType.WATCH_AD)
				{
					rewardAmount = (int)(rewardAmount * award_mult);
				}
				
				return rewardAmount;
			}
		}
		
		/// <summary>
		/// Purchase callbacks reward only when this is true; the base allows every purchase.
		/// </summary>
		public virtual bool CanRewardBeApplied()
		{
			return true;
		}
		
		/// <summary>
		/// Passing false grants nothing here; restores use that.
		/// </summary>
		public virtual void ApplyReward(bool AwardCoins = true)
		{
			if (AwardCoins)
				ApplyRewardType(Reward, RewardAmount);
		}
		
		internal void ApplyRewardType(OfferRewardType reward, int amount)
		{
			Debug.Log("ApplyRewardType : " + reward);
			// The switch reads the Reward property, so the reward argument only appears in the log
			// lines.
			switch(Reward)
			{
				case OfferRewardType.NONE:
				{
				} 	break;
				
				case OfferRewardType.MULTIPLY_COINS:
				{
					Game.Inventory.RewardMultiplySessionCoins(amount);
				} 	break;
				
				case OfferRewardType.SECOND_CHANCE:
				{
				} 	break;
				
				case OfferRewardType.GET_COINS:
				{
					// Non-purchase coins go to RewardCoins; purchased coins are doubled during an
					// active coin sale when the offer opts in, so 1000 becomes 2000, and go to
					// CoinsPurchased.
					if (Cost != OfferCostType.PURCHASE)
					{
						Game.Inventory.RewardCoins ( amount );
					}
					else
					{
						if (m_affectedByCoinSale && Game.LiveOps.IsCoinSaleActive())
						{
							amount *= 2;
						}
						Game.Inventory.CoinsPurchased ( amount );
					}
				} break;
				
				default:
				{
					Debug.Log("Unknown Reward " + reward);
				} break;
			}
		}
		
		/// <summary>
		/// Copies m_rewardAmount; the base purchase value passed in is not read.
		/// </summary>
		public void CalcAdjustedCoinAmount(float basePurchaseValue)
		{
			m_adjustedCoinRewardAmount = m_rewardAmount;
		}
	}
	
	/// <summary>
	/// A configurable offer with its own cost, reward, selection weight and list of conditions,
	/// used for end-of-session offers.
	/// </summary>
	[Serializable]
	public class Offer : OfferBase
	{
		[SerializeField] private OfferCostType		m_cost;
		[SerializeField] private OfferRewardType	m_reward;
		/// <summary>
		/// m_costAmount only shows in the inspector when the cost is COINS.
		/// </summary>
		[HideConditional("m_cost", new int[]{(int)OfferCostType.COINS})]
		[SerializeField] public  int				m_costAmount = 1;
		[SerializeField] private RegrowthSelectionParams m_chance;
		
		[ReorderableList(true)][SerializeField]
		private List<OfferCondition>				m_conditions;
		
		public override OfferRewardType Reward
		{
			get { return m_reward;}
		}
		
		public override OfferCostType Cost
		{
			get { return m_cost;}
		}

		public RegrowthSelectionParams Chance
		{
			get { return m_chance; }
		}
		
		public bool IsEmptyOffer
		{
			get { return m_reward == OfferRewardType.NONE; }
		}
		
		/// <summary>
		/// Runs each check in turn and returns false at the first one that fails: challenges
		/// outside the editor, any failed condition, no ready video or offline for ads, no revive
		/// for second chances, store not ready for purchases, and the invite gates.
		/// </summary>
		internal bool IsCurrentlyValid()
		{
			
			// Challenges are only allowed in the editor
			if(!Application.isEditor && m_cost == OfferCostType.CHALLENGE)
			{
				return false;
			}
			
			// conditions
			
			for ( int i = 0; i < m_conditions.Count; i++ )
			{
				if ( m_conditions[i].IsFalse (this) )
					return false;
			}
	
			if ( Cost == OfferCostType.WATCH_AD )
			{
				// no ads or offline means no video advert to watch
				if ( !Game.AdManager.IsReadyToShowRewardedVideo() || !Game.Offers.IsOnlineCached)
				{
					return false;
				}
			}
		
			// A second chance needs a revive node and no revive used this run.
			if ( Reward == OfferRewardType.SECOND_CHANCE)
			{
				if (!Game.State.HasReviveNode() || Game.State.HasRevived)
				{
					return false;
				}
			}

			if ( Cost == OfferCostType.PURCHASE)
			{
				// Storekit not loaded
				// No Prices
				if (!Game.StoreManager.IsReady() || Game.StoreManager.GetProductPriceById(ProductId).IsNullOrEmpty() || !Game.Offers.IsOnlineCached)
				{
					return false;
				}
			}
			
			// The invite offer needs 20 sessions, 3 contiguous sessions, no invite offer since the
			// last prize refresh, five refreshes since the last invite reward if one was ever
			// sent, and a signed-in games service.
			if (Id == "googleAppInvite")
			{
				if (Game.Stats.GetStatPersistent ("sessions") < 20)
					return false;
				
				if (Game.Stats.GetStatPersistent("sessionsContiguous") < 3 )
					return false;
				
				if (Game.Stats.GetStatPersistent ("inviteOffersSincePrizeRefresh") >= 1)
					return false;
				
				bool sentOnce = Game.Stats.GetStatPersistent("appInvites") > 0;
				if (sentOnce && Game.Stats.GetStatPersistent ("prizeRefreshInvite") < 5)
					return false;
				
				if (!Game.GameServices.IsLoggedIn ())
					return false;
			}
			
			return true;
		}
	}
	
	/// <summary>
	/// Coin-screen offers always cost a store purchase and reward coins.
	/// </summary>
	[Serializable]
	public class CoinScreenOffer : OfferBase
	{
		public override OfferCostType Cost
		{
			get { return OfferCostType.PURCHASE;}
		}
		
		public override OfferRewardType Reward
		{
			get { return OfferRewardType.GET_COINS;}
		}
	}
	
	/// <summary>
	/// Costs nothing and is granted directly through RewardWorldAveragePrize.
	/// </summary>
	[Serializable]
	public class WorldAveragePrize : OfferBase
	{
		public Sprite m_icon	= null;
		
		public OfferRewardType m_rewardType	= OfferRewardType.GET_COINS;
		
		public override OfferCostType Cost
		{
			get { return OfferCostType.NONE; }
		}
		
		public override OfferRewardType Reward
		{
			get { return m_rewardType; }
		}
	}
	
	[Serializable]
	public class MultiDayPrize : OfferBase
	{
		/// <summary>
		/// Bounds for the random day count; the maximum is excluded by Random.Range unless both are
		/// equal.
		/// </summary>
		public int m_daysMin = 3;
		public int m_daysMax = 3;
		
		/// <summary>
		/// The player's total stars must fall inside this range for the prize to be picked.
		/// </summary>
		public int m_totalStarsMinimum = 0;
		public int m_totalStarsMaximum = 0;
	
		public Sprite m_icon	= null;
		
		public OfferRewardType m_rewardType	= OfferRewardType.GET_COINS;
		
		public override OfferCostType Cost
		{
			get { return OfferCostType.NONE; }
		}
		
		public override OfferRewardType Reward
		{
			get { return m_rewardType; }
		}
	}
			
	
	/// <summary>
	/// A store purchase that unlocks one theme, or when m_theme is null, a bundle of themes, with
	/// optional purchased coins.
	/// </summary>
	[Serializable]
	public class ThemeOffer : OfferBase
	{
		[SerializeField] 		public int			m_coinReward 				= 0;
		
		[SerializeField] 		public ThemeTemplate m_theme;
		
		[SerializeField]		public ThemeTemplate[] m_bundledThemes;
		
		public override OfferCostType Cost
		{
			get { return OfferCostType.PURCHASE; }
		}
		
		public override OfferRewardType Reward
		{
			get { return OfferRewardType.THEME_UNLOCK; }
		}
		
		/// <summary>
		/// True while the main theme or any bundled theme is still locked; once every theme is
		/// owned, purchase callbacks give no reward. m_bundledThemes is iterated, so it must not be
		/// null.
		/// </summary>
		public override bool CanRewardBeApplied()
		{
			bool	notForSale	= false;
			
			if (m_theme != null && !Game.Inventory.IsThemeUnlocked (m_theme))
			{
				notForSale = true;
			}
			
			for (int i = 0; i < m_bundledThemes.Length; i++)
			{
				if (!Game.Inventory.IsThemeUnlocked (m_bundledThemes[i]))
				{
					notForSale = true;
				}
			}
			
			return notForSale;
		}
		
		/// <summary>
		/// Unlocks the single theme, or each bundled theme and then switches to the first of them;
		/// trial bonus coins follow the theme current before that switch, and AwardCoins false
		/// skips only m_coinReward.
		/// </summary>
		public override void ApplyReward(bool AwardCoins = true)
		{
			ThemeTemplate setWhenDone = null;
			if (m_theme != null)
				Game.Inventory.UnlockTheme (m_theme.Id);
			else if (m_bundledThemes != null)
			{
				for (int i = 0; i < m_bundledThemes.Length; i++)
				{
					if (m_bundledThemes[i] != null && m_bundledThemes[i].NotNull())
					{
						Game.Inventory.UnlockTheme (m_bundledThemes[i].Id);
						if (setWhenDone.IsNull())
							setWhenDone = m_bundledThemes[i];
					}
				}
			}
			
			if (Game.LiveEvents.IsTrialItem (Game.Inventory.CurrentTheme.Id) && Game.LiveEvents.GetTrialItemBonusCoins (Game.Inventory.CurrentTheme.Id) > 0)
			{
				Game.Inventory.CoinsPurchased (Game.LiveEvents.GetTrialItemBonusCoins (Game.Inventory.CurrentTheme.Id));
				Game.UI.Title.OnPurchasedBundle (); //one Coin bundle
				OfferManager.DoCoinPurchaseEffects ("coinPurchase0");
			}
			
			
			if (m_coinReward > 0)
			{
				if (AwardCoins)
				{
					Game.Inventory.CoinsPurchased (m_coinReward);
					Game.UI.Title.OnPurchasedBundle (); //one Coin bundle
					OfferManager.DoCoinPurchaseEffects ("coinPurchase0");
				}
			}
			
			if (setWhenDone.NotNull())
				Game.Inventory.SetTheme (setWhenDone);
			
			Game.UI.CharacterSelect.OnThemeUnlocked();
			
		}
		
		internal void SetViewed()
		{
			Game.Save.FirstTimeEvents.RegisterTutorialEvent (Id);
		}
		
		/// <summary>
		/// Viewed state is the tutorial event registered under the offer id by SetViewed.
		/// </summary>
		internal bool HasBeenViewed()
		{
			if (!IsOfferValid() || m_theme == Game.Inventory.GetCurrentThemeDefault())
				return true;
			
			return Game.Save.FirstTimeEvents.IsTutorialEventRegistered (Id);
		}
		
		/// <summary>
		/// A bundle becomes invalid once any of its themes is owned; single-theme offers are always
		/// valid.
		/// </summary>
		public bool IsOfferValid()
		{
			if (IsThemeBundle())
			{
				for (int i = 0; i < m_bundledThemes.Length; i++)
				{
					if (Game.Inventory.IsThemeUnlocked (m_bundledThemes[i]))
					{
						return false;
					}
				}
			}
			
			return true;
		}
		
		public bool IsThemeBundle()
		{
			return m_theme == null;
		}
	}
	
	/// <summary>
	/// A store purchase that unlocks a character and grants coins, revives and head starts.
	/// </summary>
	[Serializable]
	public class OfferBundle : OfferBase
	{
		[SerializeField] public string	m_character	;
		[SerializeField] public int		m_coins;
		[SerializeField] public int		m_revives;
		[SerializeField] public int		m_headStarts;
	
		public override OfferCostType Cost
		{
			get { return OfferCostType.PURCHASE; }
		}
		
		public override OfferRewardType Reward
		{
			get { return OfferRewardType.GET_COINS; }
		}
		
		/// <summary>
		/// Purchase callbacks reward only while the bundle character is still locked, so a second
		/// purchase grants nothing.
		/// </summary>
		public override bool CanRewardBeApplied()
		{
			return Game.Inventory.IsCharacterUnlocked (m_character) == false;
		}
		
		/// <summary>
		/// The character is always unlocked; the extras come only when the flag is true, which
		/// restores pass as false.
		/// </summary>
		public override void ApplyReward(bool AwardExtras = true)
		{
			Game.Inventory.UnlockCharacter (m_character);
			if (AwardExtras)
			{
				Game.Inventory.CoinsPurchased (m_coins);
				Game.Inventory.AwardNonCharacterPrize (NonCharacterPrizes.AUTO_REVIVE, m_revives);
				Game.Inventory.AwardNonCharacterPrize (NonCharacterPrizes.HEAD_START, m_headStarts);
			}
			
			Game.UI.CharacterSelect.OnPurchasedRandom();
		}
	}
	
	/// <summary>
	/// Indexes m_lastRefreshTimes, m_lastRefreshTimeKeys and m_intervalsDays; TOTAL is the count,
	/// not an interval.
	/// </summary>
	public enum IntervalType
	{
		NEW_PRIZES,
		PRIZE_WHEEL,
		TOTAL,
	}

	
	/// <summary>
	/// One test on an Offer; IsFalse returning true means the condition fails and the offer is
	/// excluded.
	/// </summary>
	[Serializable]
	public class OfferCondition
	{
		[SerializeField] private OfferConditionType m_type;
		[SerializeField] private int m_value;
		
		public bool IsFalse(Offer offer)
		{
			switch(m_type)
			{
				case OfferConditionType.COINS_MIN:
					// Fails while session coins are below m_value; COINS_MAX below fails at or
					// above it.
					return Game.Inventory.SessionCoins <	m_value;
					
				case OfferConditionType.COINS_MAX:
					return Game.Inventory.SessionCoins >=	m_value;
					
				case OfferConditionType.SCORE_MIN:
					return Game.State.Score.Distance <		m_value;
					
				case OfferConditionType.BEAT_FRIEND:
					return Game.Scoreboard.TopFriendBeatenId == null;
					
				case OfferConditionType.NEAR_NEW_BEST:
					float best = Game.Scoreboard.GetMyBest();
					// The run must pass the lower of 40% of the best and the best minus 200: best
					// 1000 gives 400, best 250 gives 50.
					bool nearHighscore = Game.State.Score.Distance > Mathf.Min(best * 0.4f, best - 200);
					
					return !nearHighscore;
					 
				case OfferConditionType.NOT_REVIVED:
					return Game.State.HasRevived;
					
				case OfferConditionType.MIN_SECONDS_SINCE_LAST_AD:
					// Never fails.
					return false;
					
				case OfferConditionType.MIN_GAMES_SINCE_LAST_PURCHASE_SPECIAL:
					return Game.Stats.GetStatPersistent ("sessionsSincePurchaseOffer") < m_value;
				
				case OfferConditionType.LESS_THAN_X_PRIZES_AVAILABLE:
					// Fails while the player has m_value or more prizes waiting.
					return Game.Offers.NumPrizesAvailable >= m_value;
				
				case OfferConditionType.DEPRECATED_AD_READY_TO_SHOW:
					return !Game.AdManager.IsReadyToShowRewardedVideo();
				
				case OfferConditionType.HIGHEST_PURCHASE_TIER:
					
					float priorSpecial = Game.Stats.GetStatPersistent("highestPurchasedTier");
					
					// Fails at the top tier; below it the offer passes only when the stored tier
					// equals m_value exactly, e.g. 0 before any purchase.
					if(ExtensionsFloat.ToIntIgnoreError(priorSpecial) == OfferManager.HIGHEST_PURCHASE_TIER)	// failed to parse or max tier
					{
						return true;
					}
					
					return	!(m_value == priorSpecial);
					
				case OfferConditionType.DOESNT_NEED_SESSION_COINS_TO_AFFORD:

					if(offer.Cost == OfferCostType.COINS)
					{
						// Fails when banked coins alone fall short but banked plus session coins
						// cover the cost: cost 300, bank 200, session 150 fails; non-coin offers
						// pass.
						if(offer.m_costAmount > Game.Inventory.TotalCoins && offer.m_costAmount <= Game.Inventory.TotalCoins + Game.Inventory.SessionCoins)
						{
							return true;
						}
					}
				break;
				
				case OfferConditionType.MIN_TOTAL_GAME_SESSIONS:
					// Fails until the total session count reaches m_value.
					if(Game.Stats.GetStatPersistent("sessions") < m_value)
					{
						return true;
					}
				break;
				
				case OfferConditionType.OFFLINE:
					// Fails while the cached state is online, so the offer only shows offline.
					if(Game.Offers.IsOnlineCached)
						return true;
				break;
				default:
					// Unknown types log an error and count as passed.
					Debug.LogError("Unknown OfferConditionType " + m_type);
				break;
			}
			
			return false;
		}
	}
	
	#region RATIOS
	/// <summary>
	/// One weighted non-character prize for the prize machine's filler slots.
	/// </summary>
	[Serializable]
	public class NonCharacterPrizeRecord
	{
		[SerializeField] public string m_prizeId;
		[SerializeField] public RegrowthSelectionParams m_chance;
		/// <summary>
		/// When false, ValidatePrizes masks this record out when it replaces an unlocked character
		/// in the current set.
		/// </summary>
		[SerializeField] public bool m_canReplaceUnlockedCharacter = true;
	}
	#endregion
}
