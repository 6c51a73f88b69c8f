/*
 * Keeps at most one current event, defined by JSON from the server and persisted in the save, and
 * moves it through announce, intro, live play, quest completion, prize and outro. LiveEventManager
 * is what the game calls, and it passes timing and progress to LiveEvent. LiveEvent pairs a
 * serialized EventDefinition, which is the server's description, with a serialized EventState,
 * which holds the player's progress flags. At startup Init loads the saved pair, then PostInit
 * finalizes a missed event and resumes a live one. ServerUpdate can replace the event at any time,
 * and dialog button callbacks set state flags and save them.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine.UI;

public class LiveEventManager
{
	/// <summary>
	/// The one current event, or null when nothing was loaded or received; the public queries below
	/// mostly check it with NotNull before use.
	/// </summary>
	private LiveEventManager.LiveEvent m_currentEvent;
	/// <summary>
	/// Time the update prompt was last shown in this session. It is not saved, so it starts at the
	/// default DateTime and the first one-hour check in each session passes.
	/// </summary>
	private DateTime m_lastUpdateReminder;

	/// <summary>
	/// Values of a collectible's distribution field, matched by EventDefinition.InitAssets:
	/// "normal" sends its spawner to the normal level spawner and "dailyStar" to the challenge
	/// spawner.
	/// </summary>
	private const string SPAWNER_DISTRIBUTION_NORMAL = "normal";
	private const string SPAWNER_DISTRIBUTION_DAILY_STAR = "dailyStar";

	/// <summary>
	/// Both callbacks start as empty lambdas so they can be invoked with no null check.
	/// OnNewLiveEvent fires only for a newly received event that is not already missed;
	/// OnLiveEventUpdated fires after going live or finalizing.
	/// </summary>
	public Action OnNewLiveEvent = () => { };
	public Action<bool> OnLiveEventUpdated = (bool onStartup) => { };

	public LiveEventManager()
	{
	}

	/// <summary>
	/// Assumes a current event exists; m_currentEvent is used without a check.
	/// </summary>
	internal bool EndsOnQuestComplete()
	{
		return this.m_currentEvent.EndsOnQuestComplete();
	}

	/// <summary>
	/// Must run before PostInit; leaves m_currentEvent null when the save holds no readable event
	/// definition.
	/// </summary>
	public void Init()
	{
		this.m_currentEvent = LiveEventManager.LiveEvent.LoadCurrentEvent();
	}

	/// <summary>
	/// Liveness comes from state, not the clock: the intro was accepted (hasSeenIntro) and isOver
	/// is not set. An event past its end time stays live until UpdateEvents ends it.
	/// </summary>
	public bool IsEventLive()
	{
		return this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>() && this.m_currentEvent.IsLive();
	}

	/// <summary>
	/// An event whose period ended while it never went live is finalized here, without an outro,
	/// before UpdateEvents(true) resumes a live one.
	/// </summary>
	public void PostInit()
	{
		if (this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>() && this.m_currentEvent.HasMissedEvent())
		{
			this.m_currentEvent.FinalizeEvent();
		}
		this.UpdateEvents(true);
	}

	/// <summary>
	/// Acts only on a live, not-over event. A negative time till end ends it; otherwise, on startup
	/// only, the event is set live again.
	/// </summary>
	public void UpdateEvents(bool onStartup)
	{
		if (this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>() && !this.m_currentEvent.IsOver() && this.IsEventLive())
		{
			// For example, an end at 18:00 checked at 18:05 gives minus five minutes, so the event
			// is ended.
			if (this.m_currentEvent.GetTimeTillEventEnds() < TimeSpan.Zero)
			{
				this.EndCurrentEvent();
			}
			else if (onStartup)
			{
				// Spawners, the quest collectible template and trial unlocks are held only in
				// memory, so a resumed event has to run SetLive and the unlocks again on each
				// launch.
				this.SetCurrentEventLive(onStartup);
			}
		}
	}

	/// <summary>
	/// Replaces the current event. Passing null removes both saved records as well.
	/// </summary>
	private void SetNewEvent(LiveEventManager.EventDefinition newEvent)
	{
		if (this.m_currentEvent != null)
		{
			this.m_currentEvent.Clear();
			this.m_currentEvent = null;
		}
		if (newEvent.NotNull<LiveEventManager.EventDefinition>())
		{
			// The new LiveEvent gets a fresh EventState, so replacing an event resets every
			// progress flag and the collectible count.
			this.m_currentEvent = new LiveEventManager.LiveEvent(newEvent);
			// An event whose period is already over when it arrives is finalized and saved right
			// away, with no new-event callback.
			if (this.m_currentEvent.HasMissedEvent())
			{
				this.m_currentEvent.FinalizeEvent();
			}
			else
			{
				// Fires only for an event that can still be played.
				this.OnNewLiveEvent();
			}
			this.m_currentEvent.Save();
		}
		else
		{
			// Both keys are overwritten, so the next LoadCurrentEvent finds no stored event.
			LiveEventManager.EventState.ClearSave();
			LiveEventManager.EventDefinition.ClearSave();
		}
	}

	/// <summary>
	/// Order matters: SetLive records the end time, sets hasSeenIntro and builds the spawners
	/// before the trial items are unlocked and listeners are told.
	/// </summary>
	public void SetCurrentEventLive(bool onStartup)
	{
		this.m_currentEvent.SetLive();
		// Does nothing when ShowIntroPrompt already unlocked the items in this session, because
		// LiveEvent keeps an in-memory flag.
		this.m_currentEvent.UnlockTrialItems(false);
		if (this.IsFrenzyEvent())
		{
			Game.UI.Title.DoFrenzyIntro();
		}
		this.OnLiveEventUpdated(onStartup);
	}

	/// <summary>
	/// Fixes a frenzy's end time into state from this moment; SetLive does not store it for frenzy
	/// events.
	/// </summary>
	public void SetFrenzyStart()
	{
		if (this.IsEventLive())
		{
			this.m_currentEvent.SetFrenzyStart();
		}
	}

	public bool NeedsToAwardQuestPrize()
	{
		return this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>() && this.m_currentEvent.NeedsToAwardQuestPrize();
	}

	/// <summary>
	/// LiveEvent.AwardQuestPrize sets hasGotPrize and saves, so NeedsToAwardQuestPrize is false
	/// afterwards and a repeated call awards nothing.
	/// </summary>
	public void AwardQuestPrize()
	{
		if (this.NeedsToAwardQuestPrize())
		{
			this.m_currentEvent.AwardQuestPrize();
			// An event that ends on completion, or any frenzy, is finalized here after the prize.
			// The Title screen is shown again if it is already showing.
			if (this.m_currentEvent.EndsOnQuestComplete() || this.m_currentEvent.IsFrenzy())
			{
				this.FinalizeEvent();
				if (Game.UI.Title.IsShowing())
				{
					Game.UI.Title.Show();
				}
			}
		}
	}

	public bool IsCurrentEventCompleted()
	{
		return this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>() && this.m_currentEvent.IsCompleted();
	}

	public bool NeedToShowAnnounce()
	{
		return this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>() && this.m_currentEvent.NeedsToShowAnnounce();
	}

	/// <summary>
	/// Unlike IsEventLive, this also checks the clock: a frenzy counts as active only while the
	/// current time is before its end.
	/// </summary>
	public bool IsFrenzyActive()
	{
		return this.IsEventLive() && this.m_currentEvent.IsFrenzy() && !this.m_currentEvent.IsAfterEnd();
	}

	public bool IsFrenzyEvent()
	{
		return this.m_currentEvent != null && this.m_currentEvent.IsFrenzy();
	}

	/// <summary>
	/// A payload that fails to parse is ignored through the empty catch, and the method returns
	/// true on every path.
	/// </summary>
	public bool ServerUpdate(string data)
	{
		LiveEventManager.EventDefinition newEvent = null;
		try
		{
			newEvent = global::UnityEngine.JsonUtility.FromJson<LiveEventManager.EventDefinition>(data);
		}
		catch
		{
		}
		if (newEvent.NotNull<LiveEventManager.EventDefinition>())
		{
			// The event is replaced when none exists, when the id differs, or when the server sets
			// overrideExisting. Receiving the same id again without the flag keeps the player's
			// progress.
			if (this.m_currentEvent.IsNull<LiveEventManager.LiveEvent>() || this.m_currentEvent.Id != newEvent.id || newEvent.overrideExisting)
			{
				this.SetNewEvent(newEvent);
			}
		}
		return true;
	}

	private void ClearEventPushNotifications()
	{
		NativeUtils.NotificationClearPending();
	}

	/// <summary>
	/// Saves only the progress state; the definition was saved when the event was set.
	/// </summary>
	public void OnLeavingApp()
	{
		if (this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>())
		{
			this.m_currentEvent.SaveState();
		}
	}

	public bool IsGameVersionValidForEvent()
	{
		// Compares Game.Instance.Version with the definition's minVersion; false when there is no
		// current event.
		return this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>() && Game.Instance.Version >= this.m_currentEvent.GetMinVersion();
	}

	/// <summary>
	/// True from the start time until the event is marked over, for as long as the intro has not
	/// been accepted.
	/// </summary>
	public bool NeedToShowIntro()
	{
		return this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>() && !this.m_currentEvent.HasSeenIntro() && this.m_currentEvent.IsAfterStart() && !this.m_currentEvent.IsOver();
	}

	/// <summary>
	/// Shows at most one dialog and returns true when it does. Priority is prize, then update
	/// request, then announce, intro and outro, then a generic message. allowReShowing lets dialogs
	/// already seen be shown again.
	/// </summary>
	public bool TriggerEventPrompts(bool allowReShowing)
	{
		// Needs a current event that is not finalized and a player with enough sessions; otherwise
		// only an explicit request shows the offline or generic message.
		if (this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>() && this.IsPlayerReadyForEvents() && !this.m_currentEvent.IsFinalised())
		{
			if (this.NeedsToAwardQuestPrize())
			{
				// A frenzy that does not end on completion gets no prize dialog here, and the
				// checks continue with the prompts below.
				if (!this.IsFrenzyEvent() || this.m_currentEvent.EndsOnQuestComplete())
				{
					this.ShowPrizePrompt();
					return true;
				}
			}
			// While the game version is too low, only the update prompt can appear, and only
			// before the event's end time.
			if (!this.IsGameVersionValidForEvent() && !this.m_currentEvent.IsAfterEnd())
			{
				// Shows again when it was never seen, when asked, or after more than an hour: last
				// shown at 14:00, it returns from 15:00 onward.
				if (!this.m_currentEvent.HasSeenUpdatePrompt() || allowReShowing || this.m_lastUpdateReminder.AddHours(1.0) < Game.Offers.GetNow())
				{
					this.ShowUpdatePrompt();
					return true;
				}
			}
			else
			{
				// The announcement is only re-shown on request here; its first showing is driven
				// through NeedToShowAnnounce.
				if (allowReShowing && this.m_currentEvent.IsBeforeStart() && this.m_currentEvent.IsAfterAnnounceTime())
				{
					this.ShowAnnouncePrompt();
					return true;
				}
				// Once the intro is accepted it returns only on request, between the start and the
				// event being marked over.
				if ((!this.m_currentEvent.HasSeenIntro() || allowReShowing) && this.m_currentEvent.IsAfterStart() && !this.m_currentEvent.IsOver())
				{
					if (this.m_currentEvent.GetTitle(false).NotNull<string>())
					{
						this.ShowIntroPrompt();
						return true;
					}
					// With no title there is no dialog; the event goes live as if the button were
					// pressed, and false is returned because nothing was shown.
					this.OnPressIntroPrompt(UIDialog.ButtonPressed.BUTTON_0);
					return false;
				}
				// An ended event whose outro is unseen shows the outro. Without outro text it is
				// finalized at once and the method falls through to return false.
				if (this.m_currentEvent.NeedsOutroPrompt())
				{
					if (this.m_currentEvent.GetOutroText().NotNull<string>())
					{
						this.ShowOutroPrompt();
						return true;
					}
					this.OnPressOutroPrompt(UIDialog.ButtonPressed.BUTTON_0);
				}
				else if (allowReShowing)
				{
					this.ShowGenericEventPrompt();
					return true;
				}
			}
		}
		else if (allowReShowing)
		{
			// Reached when there is no event or the player is not ready, and only on request.
			if (!Game.IsOnline())
			{
				LiveEventManager.ShowOfflinePrompt();
				return true;
			}
			this.ShowGenericEventPrompt();
			return true;
		}
		return false;
	}

	internal string GetTitle()
	{
		if (this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>())
		{
			return this.m_currentEvent.GetTitle(true);
		}
		return string.Empty;
	}

	private static void ShowOfflinePrompt()
	{
		Game.UI.Dialog.ShowDialogOk(TermDefines.EVENT_TITLE, TermDefines.EVENT_OFFLINE, null, UIDialog.LocaliseFlags.ALL, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyHurt), true, false);
	}

	private void ShowOutroPrompt()
	{
		Game.Camera.SetupPassageOffset(GameCamera.OffsetType.RIGHT, false);
		Game.UI.Dialog.ShowDialogOk(this.m_currentEvent.GetTitle(true), this.m_currentEvent.GetOutroText(), new Action<UIDialog.ButtonPressed>(this.OnPressOutroPrompt), UIDialog.LocaliseFlags.BUTTONS, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyProud), true, false);
	}

	/// <summary>
	/// Confetti, sounds and the first-time trial unlock happen only on the first viewing. A frenzy
	/// also stops the music here, and the event goes live when the button is pressed.
	/// </summary>
	private void ShowIntroPrompt()
	{
		if (!this.m_currentEvent.HasSeenIntro())
		{
			Game.Entities.SpawnParticle(ParticleDefines.NEW_EVENT_CONFETTI, new Vector3(0f, 8f, 0f), default(Quaternion?));
			Sound.Play(SoundDefines.BASIC_CONFETTI, 1f, default(float?), 0f, null, false, false);
			Sound.Play(SoundDefines.SEASONAL_FANFARE, 1f, default(float?), 0f, null, false, false);
			// firstTime is true only on this path; the later SetCurrentEventLive call then finds
			// the items already unlocked.
			this.m_currentEvent.UnlockTrialItems(true);
			if (this.m_currentEvent.IsFrenzy())
			{
				Game.MusicManager.StopMusic();
			}
		}
		StringBuilder introText = new StringBuilder(128);
		introText.Append(this.m_currentEvent.GetIntroText());
		this.AppendRewardsText(introText);
		Game.UI.Dialog.ShowDialogOk(this.m_currentEvent.GetTitle(true), introText.ToString(), new Action<UIDialog.ButtonPressed>(this.OnPressIntroPrompt), UIDialog.LocaliseFlags.BUTTONS, UIResourceTextures.GetKongSprite(this.m_currentEvent.GetSticker()), true, false);
	}

	/// <summary>
	/// An empty prize list adds nothing. With two prizes, the text gets a blank line, the localised
	/// reward heading, and then each prize name on a line of its own.
	/// </summary>
	private void AppendRewardsText(StringBuilder prizesText)
	{
		List<string> prizes = this.m_currentEvent.GetPrizes();
		if (prizes.Count > 0)
		{
			prizesText.Append(Environment.NewLine);
			prizesText.Append(Environment.NewLine);
			prizesText.Append(StringTable.Localise(TermDefines.EVENT_REWARD));
			for (int prizeIndex = 0; prizeIndex < prizes.Count; prizeIndex++)
			{
				prizesText.Append(Environment.NewLine);
				prizesText.Append(prizes[prizeIndex]);
			}
		}
	}

	private void ShowAnnouncePrompt()
	{
		Game.UI.Dialog.ShowDialogOk(this.m_currentEvent.GetTitle(true), StringTable.Localise(TermDefines.EVENT_ANNOUNCE), new Action<UIDialog.ButtonPressed>(this.DismissAnnouncement), UIDialog.LocaliseFlags.BUTTONS, UIResourceTextures.GetKongSprite(this.m_currentEvent.GetSticker()), true, true);
	}

	/// <summary>
	/// The reminder time is stamped before the dialog opens, and the seen flag is saved after, so
	/// the hourly repeat counts from this showing.
	/// </summary>
	private void ShowUpdatePrompt()
	{
		this.m_lastUpdateReminder = Game.Offers.GetNow();
		Game.UI.Dialog.ShowDialog(TermDefines.EVENT_TITLE, TermDefines.EVENT_UPDATE, new Action<UIDialog.ButtonPressed>(this.OnClickedUpdate), "GAME/UPDATE", "GAME/BACK", null, UIDialog.LocaliseFlags.ALL, false, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyFriendly), null, true, false);
		this.m_currentEvent.SetSeenUpdatePrompt();
	}

	/// <summary>
	/// The prize is awarded after the dialog is closed, not when it opens. Music stops, and
	/// confetti and the completion sound play while the dialog is up.
	/// </summary>
	private void ShowPrizePrompt()
	{
		StringBuilder prizeText = new StringBuilder(128);
		prizeText.Append(this.m_currentEvent.GetQuestWinText());
		this.AppendRewardsText(prizeText);
		Game.UI.Dialog.ShowDialogOk(this.m_currentEvent.GetTitle(true), prizeText.ToString(), (UIDialog.ButtonPressed button) =>
		{
			// The 0.4 second delay runs AwardQuestPrize, which checks the state again, so the
			// prize is given only once.
			LeanTween.delayedCall(0.4f, new Action(this.AwardQuestPrize));
		}, UIDialog.LocaliseFlags.BUTTONS, UIResourceTextures.GetKongSprite(this.m_currentEvent.GetSticker()), true, false);
		Game.MusicManager.StopMusic();
		Game.Entities.SpawnParticle(ParticleDefines.NEW_EVENT_CONFETTI, new Vector3(0f, 8f, 0f), default(Quaternion?));
		Sound.Play(SoundDefines.BASIC_CONFETTI, 1f, default(float?), 0f, null, false, false);
		Sound.Play(SoundDefines.EVENT_QUEST_COMPLETE, 1f, default(float?), 0f, null, false, false);
	}

	private void ShowGenericEventPrompt()
	{
		Game.UI.Dialog.ShowDialogOk(TermDefines.EVENT_TITLE, TermDefines.EVENT_NONE, null, UIDialog.LocaliseFlags.ALL, UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyCurious), true, false);
	}

	/// <summary>
	/// Only BUTTON_0 opens the store; any other button just closes the dialog.
	/// </summary>
	private void OnClickedUpdate(UIDialog.ButtonPressed button)
	{
		if (button == UIDialog.ButtonPressed.BUTTON_0)
		{
			NativeUtils.LinkToStore();
		}
	}

	private void OnClickedSetNotification(UIDialog.ButtonPressed button)
	{
		this.DismissAnnouncement(UIDialog.ButtonPressed.BUTTON_0);
	}

	/// <summary>
	/// Saves hasSeenAnnounce, so NeedsToShowAnnounce turns false, and then refreshes the title
	/// screen's event notification.
	/// </summary>
	private void DismissAnnouncement(UIDialog.ButtonPressed button)
	{
		this.m_currentEvent.SetSeenAnnounce();
		Game.UI.Title.UpdateEventNotification();
	}

	/// <summary>
	/// On first acceptance SetCurrentEventLive sets hasSeenIntro and builds the event assets. A
	/// re-shown intro of a live event changes nothing.
	/// </summary>
	private void OnPressIntroPrompt(UIDialog.ButtonPressed obj)
	{
		if (!this.m_currentEvent.IsLive())
		{
			this.SetCurrentEventLive(false);
		}
	}

	private void OnPressOutroPrompt(UIDialog.ButtonPressed obj)
	{
		this.FinalizeEvent();
	}

	/// <summary>
	/// Called by UpdateEvents when the time runs out, and by LiveEvent.CompleteQuest for a frenzy
	/// that ends on completion.
	/// </summary>
	private void EndCurrentEvent()
	{
		// EndEvent sets isOver only in memory; it is written by the next state save, such as
		// FinalizeEvent or OnLeavingApp.
		this.m_currentEvent.EndEvent();
		if (this.m_currentEvent.IsFrenzy())
		{
			Sound.Play("whistle", 1f, default(float?), 0f, null, false, false);
			Game.MusicManager.PlayMusic("songAmbient");
			// A frenzy plays a whistle, switches back to ambient music and kills the player after
			// 0.6 seconds.
			LeanTween.delayedCall(0.6f, new Action(this.KillPlayer));
		}
		// When the player is idle on the start node, the outro can appear at once, because
		// NeedsOutroPrompt is now true.
		if (!Game.State.IsPlaying && Game.Player != null && Game.Player.IsOnStartNode())
		{
			this.TriggerEventPrompts(false);
		}
		Game.UI.Title.ShowFrenzy(false);
		Game.Level.GetSpawnerNormal().ClearEventCollectibles();
		Game.Level.GetSpawnerChallenge().ClearEventCollectibles();
	}

	/// <summary>
	/// True from the frenzy being marked over until its outro is seen.
	/// </summary>
	public bool IsFrenzyOver()
	{
		return this.m_currentEvent != null && this.m_currentEvent.IsFrenzy() && this.m_currentEvent.NeedsOutroPrompt();
	}

	/// <summary>
	/// The finish-frenzy character effect plays only when ClearTemporaryCharacters reported that it
	/// cleared nothing, and only if a player exists.
	/// </summary>
	private void KillPlayer()
	{
		bool clearedCharacters = Game.Inventory.ClearTemporaryCharacters();
		if (Game.Player != null)
		{
			Game.Player.ForceKill(false);
			if (!clearedCharacters)
			{
				Game.Inventory.DoCharacterFinishFrenzyEffect();
			}
		}
	}

	/// <summary>
	/// Temporary items are cleared 0.5 seconds after the state is finalized, then listeners get
	/// OnLiveEventUpdated(false).
	/// </summary>
	private void FinalizeEvent()
	{
		Game.MusicManager.PlayMusic("songAmbient");
		this.m_currentEvent.FinalizeEvent();
		LeanTween.delayedCall(0.5f, new Action(Game.Inventory.ClearTemporaryItems));
		this.OnLiveEventUpdated(false);
	}

	public bool IsPlayerReadyForEvents()
	{
		// Events are held back until the persistent "sessions" stat reaches 3.
		return Game.Stats.GetStatPersistent("sessions") >= 3f;
	}

	internal bool ShouldShowCollectibleCount()
	{
		return this.IsEventLive() && this.m_currentEvent.ShouldShowCollectibleCount();
	}

	/// <summary>
	/// Returns the same answer as the overload below, without its parameter.
	/// </summary>
	internal bool IsModifierActive(LiveEventManager.EventDefinition.EventModifierType eventType)
	{
		if (this.IsEventLive())
		{
			float param = 0f;
			return this.m_currentEvent.IsModifierActive(eventType, out param);
		}
		return false;
	}

	internal bool IsModifierActive(LiveEventManager.EventDefinition.EventModifierType modType, out float param)
	{
		// param stays 1 when no event is live. When one is, LiveEvent sets it to the modifier's
		// value, or to 0 if the event has no such modifier.
		param = 1f;
		return this.IsEventLive() && this.m_currentEvent.IsModifierActive(modType, out param);
	}

	internal bool AllowNormalCollectibles()
	{
		// Normal collectibles are turned off only while a live event carries
		// DISABLE_NORMAL_COLLECTIBLES.
		float param;
		if (this.IsEventLive() && this.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.DISABLE_NORMAL_COLLECTIBLES, out param))
		{
			return false;
		}
		return true;
	}

	internal bool IsTrialItem(string id)
	{
		return this.IsEventLive() && this.m_currentEvent.IsTrialItem(id);
	}

	internal int GetTrialItemBonusCoins(string id)
	{
		if (this.IsEventLive())
		{
			return this.m_currentEvent.GetTrialItemBonusCoins(id);
		}
		return 0;
	}

	/// <summary>
	/// Returns 1 both when no event is live and when the live event lacks this modifier.
	/// </summary>
	internal float GetModifierParam(LiveEventManager.EventDefinition.EventModifierType eventType)
	{
		if (this.IsEventLive())
		{
			return this.m_currentEvent.GetModifierParam(eventType);
		}
		return 1f;
	}

	internal string GetCollectibleCounterText()
	{
		if (this.IsEventLive())
		{
			return this.m_currentEvent.GetCollectibleCounterText();
		}
		return null;
	}

	internal Sprite GetCollectibleLogo()
	{
		if (this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>())
		{
			return this.m_currentEvent.GetCollectibleLogo();
		}
		return null;
	}

	internal Sprite GetEventIcon()
	{
		if (this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>())
		{
			Sprite eventSprite = UIResourceTextures.GetEventSprite(this.m_currentEvent.GetIcon());
			if (eventSprite != null)
			{
				return eventSprite;
			}
		}
		return Game.UI.DefaultEventIcon;
	}

	internal Color GetEventColor()
	{
		if (this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>())
		{
			return ExtensionsColor.HexToColor(this.m_currentEvent.GetEventColour());
		}
		return Color.grey;
	}

	/// <summary>
	/// With no event, 99 days is returned in place of a time.
	/// </summary>
	public TimeSpan GetTimeTillNextEvent()
	{
		if (this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>())
		{
			return this.m_currentEvent.GetTimeTillStart();
		}
		return TimeSpan.FromDays(99.0);
	}

	internal void AddSeasonalCollectible(string collectibleTemplate, int amount)
	{
		if (this.IsEventLive())
		{
			this.m_currentEvent.AddCollectible(collectibleTemplate, amount);
		}
	}

	internal int GetNumCollectiblesGot()
	{
		if (this.IsEventLive())
		{
			return this.m_currentEvent.GetCollectiblesGot();
		}
		return 0;
	}

	internal void AddSeasonalCollectibleUnique(string id)
	{
	}

	public bool HasSeasonalCollectibleUnique(string id)
	{
		return false;
	}

	/// <summary>
	/// The check also requires the event to be live, so prize ids stop matching once the event is
	/// over.
	/// </summary>
	internal bool IsPrize(string itemId)
	{
		return this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>() && this.m_currentEvent.IsLive() && this.m_currentEvent.IsPrize(itemId);
	}

	internal TimeSpan GetTimeTillEventEnds()
	{
		if (this.IsEventLive())
		{
			return this.m_currentEvent.GetTimeTillEventEnds();
		}
		return TimeSpan.Zero;
	}

	internal void SetNotifications()
	{
		if (this.m_currentEvent.NotNull<LiveEventManager.LiveEvent>())
		{
			this.m_currentEvent.SetNotifications();
		}
	}

	/// <summary>
	/// Wraps one event definition and its progress state. The start and end times it works out are
	/// compared against AdjustedLocalTime to answer timing questions.
	/// </summary>
	public class LiveEvent
	{
		private LiveEventManager.EventDefinition m_definition;
		private LiveEventManager.EventState m_state;
		/// <summary>
		/// Held only in memory: false after each launch and after FinalizeEvent, so the trial items
		/// are unlocked again when the event goes live.
		/// </summary>
		private bool m_trialItemsUnlocked;
		private DateTime m_dateEnd = new DateTime();
		private DateTime m_dateStart = new DateTime();
		/// <summary>
		/// Set by SetLive through InitAssets. It stays null until then, and also when the quest
		/// collectible was not spawned.
		/// </summary>
		private CollectibleTemplate m_questCollectibleTemplate;
		/// <summary>
		/// Reused by GetCollectibleCounterText on each call.
		/// </summary>
		private StringBuilder m_counterText = new StringBuilder(8);

		public string Id
		{
			get
			{
				return this.m_definition.id;
			}
		}

		/// <summary>
		/// Both times are computed now. For a fixed-duration event with no saved end, this end is
		/// provisional and is worked out again in SetLive.
		/// </summary>
		public LiveEvent(LiveEventManager.EventDefinition def, LiveEventManager.EventState state)
		{
			this.m_definition = def;
			this.m_state = state;
			this.m_dateStart = Utils.GetDateTimeFromJSMillis(this.m_definition.dateStart);
			this.m_dateEnd = this.CalculateEndTime();
			return;
		}

		public LiveEvent(LiveEventManager.EventDefinition def)
			: this(def, new LiveEventManager.EventState())
		{
			return;
		}

		/// <summary>
		/// A definition that fails to parse is logged and no event is returned. A state that fails
		/// to parse is logged and replaced by a fresh one, keeping the definition with its progress
		/// reset.
		/// </summary>
		internal static LiveEventManager.LiveEvent LoadCurrentEvent()
		{
			LiveEventManager.EventDefinition definition = null;
			try
			{
				definition = global::UnityEngine.JsonUtility.FromJson<LiveEventManager.EventDefinition>(Game.Save.GetStringValue(GameSave.KeyString.EVENT_CURRENT));
			}
			catch
			{
				Debug.Log("Live Events - No Current Event Data found in save file");
			}
			if (definition.NotNull<LiveEventManager.EventDefinition>())
			{
				LiveEventManager.EventState event_State = null;
				try
				{
					event_State = global::UnityEngine.JsonUtility.FromJson<LiveEventManager.EventState>(Game.Save.GetStringValue(GameSave.KeyString.EVENT_STATE));
				}
				catch
				{
					Debug.Log("Live Events - No Event State Data found in save file");
				}
				if (event_State.NotNull<LiveEventManager.EventState>())
				{
					return new LiveEventManager.LiveEvent(definition, event_State);
				}
				else
				{
					return new LiveEventManager.LiveEvent(definition);
				}
			}
			else
			{
				return null;
			}
		}

		internal void SaveState()
		{
			this.m_state.Save();
			return;
		}

		/// <summary>
		/// Writes both parts under their own save keys.
		/// </summary>
		internal void Save()
		{
			this.m_definition.Save();
			this.m_state.Save();
			return;
		}

		internal bool IsLive()
		{
			return this.m_state.IsLive();
		}

		internal bool IsOver()
		{
			return this.m_state.isOver;
		}

		internal void Clear()
		{
			this.m_definition.ClearAssets();
			return;
		}

		/// <summary>
		/// periodSeconds is added to the start; for example, a start at noon with 7200 gives 14:00.
		/// HasMissedEvent and non-fixed end times use this value.
		/// </summary>
		private DateTime GetEventPeriodEnd()
		{
			return this.m_dateStart + TimeSpan.FromSeconds((double)this.m_definition.periodSeconds);
		}

		/// <summary>
		/// With a fixed duration, the end time is counted from the moment of this call until the
		/// state keeps an end (saved by SetLive, or by SetFrenzyStart for a frenzy), which holds
		/// across launches. For example, 600 seconds gives an end 10 minutes after SetLive or the
		/// frenzy's start. Without one, the end is dateStart plus periodSeconds; for example,
		/// 86400 gives one day after the start.
		/// </summary>
		private DateTime CalculateEndTime()
		{
			DateTime time_now = this.AdjustedLocalTime();
			DateTime periodEnd = this.GetEventPeriodEnd();
			if (this.m_definition.fixedDurationSeconds > 0f)
			{
				return this.m_state.dateEndTicks > 0L ? new DateTime(this.m_state.dateEndTicks) : time_now + TimeSpan.FromSeconds((double)this.m_definition.fixedDurationSeconds);
			}
			else
			{
				return periodEnd;
			}
		}

		/// <summary>
		/// hasSeenIntro is set here, which makes the event live. The state is saved before the
		/// assets are built.
		/// </summary>
		internal void SetLive()
		{
			this.m_dateEnd = this.CalculateEndTime();
			this.m_state.hasSeenIntro = true;
			// A frenzy's end is not stored here, so until SetFrenzyStart it is worked out again
			// from the current time on every SetLive.
			if (!this.IsFrenzy())
			{
				this.m_state.dateEndTicks = this.m_dateEnd.Ticks;
			}
			this.m_state.Save();
			// Also runs each modifier's Init; before this, modifier lookups match nothing.
			this.m_definition.InitAssets(this.m_state, out this.m_questCollectibleTemplate);
			return;
		}

		/// <summary>
		/// For a fixed-duration frenzy, the end stored here is read by later CalculateEndTime
		/// calls. It is only saved with the next state save.
		/// </summary>
		internal void SetFrenzyStart()
		{
			this.m_dateEnd = this.CalculateEndTime();
			this.m_state.dateEndTicks = this.m_dateEnd.Ticks;
			return;
		}

		/// <summary>
		/// Counting stops showing once the quest is completed or when the quest needs no
		/// collectibles.
		/// </summary>
		internal bool ShouldShowCollectibleCount()
		{
			return this.m_definition.GetTotalQuestCollectables() > 0 && !this.m_state.hasCompletedQuest;
		}

		internal Sprite GetCollectibleLogo()
		{
			if (this.m_questCollectibleTemplate.NotNull<CollectibleTemplate>())
			{
				return this.m_questCollectibleTemplate.m_uiSprite;
			}
			else
			{
				return null;
			}
		}

		internal void AddCollectible(string collectibleTemplate, int amount)
		{
			// Collection is counted only for the quest collectible template and only until the
			// prize is taken. m_questCollectibleTemplate is set by SetLive (none without a quest
			// collectible spawned), so this must run after it.
			if (!this.m_state.hasGotPrize && this.m_questCollectibleTemplate.NotNull<CollectibleTemplate>() && collectibleTemplate == this.m_questCollectibleTemplate.Id)
			{
				int currentCollected = this.m_state.collectiblesCollected;
				currentCollected += amount;
				int requiredCollected = this.m_definition.GetTotalQuestCollectables();
				// For example, 13 collected plus 3 with 15 required gives 16, which is clamped to
				// 15 and completes the quest. 13 plus 1 only saves 14.
				if (currentCollected >= requiredCollected)
				{
					currentCollected = requiredCollected;
					this.CompleteQuest();
				}
				Game.UI.InGame.UpdateCollectibleCount(currentCollected);
				this.m_state.collectiblesCollected = currentCollected;
				this.m_state.Save();
			}
			return;
		}

		/// <summary>
		/// Only the first call acts; hasCompletedQuest blocks repeats. A frenzy that ends on
		/// completion is ended before the flags are set.
		/// </summary>
		public void CompleteQuest()
		{
			if (this.m_state.NotNull<LiveEventManager.EventState>() && !this.m_state.hasCompletedQuest)
			{
				if (this.IsFrenzy() && this.EndsOnQuestComplete())
				{
					Game.UI.Title.ShowFrenzy(false);
					Game.LiveEvents.EndCurrentEvent();
				}
				this.m_state.hasCompletedQuest = true;
				// The prize is still owed from here, which NeedsToAwardQuestPrize reports.
				this.m_state.hasGotPrize = false;
				this.m_state.Save();
				Game.Level.GetSpawnerNormal().ClearEventCollectibles();
				Game.UI.InGame.HideCollectableCounter();
			}
			return;
		}

		internal bool NeedsToAwardQuestPrize()
		{
			return this.m_state.hasCompletedQuest && !this.m_state.hasGotPrize;
		}

		internal bool IsCompleted()
		{
			return this.m_state.hasCompletedQuest;
		}

		/// <summary>
		/// True from the announce time until the start, until the player dismisses the
		/// announcement.
		/// </summary>
		internal bool NeedsToShowAnnounce()
		{
			return !this.m_state.hasSeenAnnounce && this.IsAfterAnnounceTime() && !this.IsAfterStart();
		}

		internal bool IsFrenzy()
		{
			return this.m_definition.specialMode == LiveEventManager.EventDefinition.SPECIAL_MODE_FRENZY;
		}

		internal bool EndsOnQuestComplete()
		{
			return this.m_definition.EndsOnQuestComplete();
		}

		internal void SetSeenAnnounce()
		{
			this.m_state.hasSeenAnnounce = true;
			this.m_state.Save();
			return;
		}

		internal int GetMinVersion()
		{
			return this.m_definition.minVersion;
		}

		internal bool HasSeenUpdatePrompt()
		{
			return this.m_state.hasSeenUpdatePrompt;
		}

		/// <summary>
		/// Only the prize ids are compared, whatever the prize type; alternate prizes are not
		/// checked.
		/// </summary>
		internal bool IsPrize(string itemId)
		{
			if (this.m_definition.quest.NotNull<LiveEventManager.EventDefinition.Quest>() && this.m_definition.quest.prizes.NotNull<LiveEventManager.EventDefinition.Quest.Prize[]>() && this.m_definition.quest.prizes != null)
			{
				for (int prizeIndex = 0; prizeIndex < this.m_definition.quest.prizes.Length; prizeIndex++)
				{
					if (itemId == this.m_definition.quest.prizes[prizeIndex].id)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// An unavailable prize gives a null name. The alternate prize at the same index then takes
		/// its place; with no alternate there, the entry is dropped.
		/// </summary>
		public List<string> GetPrizes()
		{
			List<string> prizesList = new List<string>();
			LiveEventManager.EventDefinition.Quest quest = this.m_definition.quest;
			if (quest.NotNull<LiveEventManager.EventDefinition.Quest>() && quest.prizes.NotNull<LiveEventManager.EventDefinition.Quest.Prize[]>())
			{
				for (int prizeIndex = 0; prizeIndex < quest.prizes.Length; prizeIndex++)
				{
					string prizeName = this.GetPrizeName(quest.prizes[prizeIndex]);
					if (prizeName != null)
					{
						prizesList.Add(prizeName);
					}
					else
					{
						if (quest.alternatePrizes.NotNull<LiveEventManager.EventDefinition.Quest.Prize[]>() && prizeIndex < quest.alternatePrizes.Length)
						{
							prizeName = this.GetPrizeName(quest.alternatePrizes[prizeIndex]);
							prizesList.Add(prizeName);
						}
					}
				}
			}
			return prizesList;
		}

		/// <summary>
		/// A character or theme the player already owns returns null, as do an unknown currency id
		/// and an unknown or missing type. Only the last two log errors. Currency names the amount,
		/// for example 500 with "cn" gives 500 and the localised COINS term.
		/// </summary>
		public string GetPrizeName(LiveEventManager.EventDefinition.Quest.Prize prize)
		{
			string prizeType = prize.prizeType;
			if (prizeType != null)
			{
				if (!(prizeType == "kong"))
				{
					if (!(prizeType == "theme"))
					{
						if (prizeType == "currency")
						{
							string id = prize.id;
							if (id != null)
							{
								if (!(id == "bo"))
								{
									if (!(id == "rv"))
									{
										if (id == "cn")
										{
											return prize.amount + " " + StringTable.Localise(TermDefines.COINS);
										}
									}
									else
									{
										return prize.amount + " " + StringTable.Localise(TermDefines.REVIVE);
									}
								}
								else
								{
									return prize.amount + " " + StringTable.Localise(TermDefines.BOOSTS);
								}
							}
						}
						else
						{
							Debug.LogError("Unknown prize type " + prize.prizeType);
						}
					}
					else
					{
						if (!Game.Inventory.IsThemeUnlocked(prize.id, false))
						{
							return StringTable.Localise(TermDefines.EVENT_PRIZE_THEME) + " - " + StringTable.Localise(Game.Inventory.GetTheme(prize.id).DisplayName).ToTitleCase();
						}
					}
				}
				else
				{
					if (!Game.Inventory.IsCharacterUnlocked(prize.id, false))
					{
						return StringTable.Localise(Game.Inventory.GetCharacterTemplate(prize.id).DisplayName).ToTitleCase();
					}
				}
			}
			else
			{
				Debug.LogError("Unknown prize type " + prize.prizeType);
			}
			return null;
		}

		public bool IsAfterAnnounceTime()
		{
			// For example, a start at noon with announcePeriodSeconds of 86400 makes this true
			// from noon on the day before.
			return this.AdjustedLocalTime() > this.m_dateStart - TimeSpan.FromSeconds((double)this.m_definition.announcePeriodSeconds);
		}

		/// <summary>
		/// The current time in UTC plus the offset the state recorded when it was constructed. All
		/// start and end comparisons use this value.
		/// </summary>
		private DateTime AdjustedLocalTime()
		{
			return Game.Offers.GetNow().ToUniversalTime() + this.m_state.utcOffset;
		}

		internal string GetEventColour()
		{
			return this.m_definition.eventColor;
		}

		internal void EndEvent()
		{
			this.m_state.isOver = true;
			return;
		}

		internal string GetTitle(bool inUppercase)
		{
			if (inUppercase)
			{
				return BackendManager.LocaliseFromArray(this.m_definition.txtTitle).ToUpper();
			}
			else
			{
				return BackendManager.LocaliseFromArray(this.m_definition.txtTitle);
			}
		}

		internal bool HasSeenIntro()
		{
			return this.m_state.hasSeenIntro;
		}

		internal bool NeedsOutroPrompt()
		{
			return this.m_state.isOver && !this.m_state.hasSeenOutro;
		}

		/// <summary>
		/// Marks the event over with its outro seen and saves. This makes IsFinalised true, and
		/// TriggerEventPrompts then stops prompting for it.
		/// </summary>
		internal void FinalizeEvent()
		{
			this.m_state.hasSeenOutro = true;
			this.m_state.isOver = true;
			this.m_state.Save();
			this.m_definition.ClearAssets();
			this.m_trialItemsUnlocked = false;
			return;
		}

		internal bool IsFinalised()
		{
			return this.m_state.hasSeenOutro && this.m_state.isOver;
		}

		internal string GetIntroText()
		{
			return BackendManager.LocaliseFromArray(this.m_definition.txtIntro);
		}

		internal void SetSeenUpdatePrompt()
		{
			this.m_state.hasSeenUpdatePrompt = true;
			this.m_state.Save();
			return;
		}

		internal int GetCollectiblesGot()
		{
			return this.m_state.collectiblesCollected;
		}

		internal string GetSticker()
		{
			return this.m_definition.sticker;
		}

		internal string GetOutroText()
		{
			return BackendManager.LocaliseFromArray(this.m_definition.txtOutro);
		}

		internal string GetQuestWinText()
		{
			return BackendManager.LocaliseFromArray(this.m_definition.quest.txtWin);
		}

		/// <summary>
		/// A "kong" item unlocks a character and "set" a set; any other itemType is treated as a
		/// theme. setDefault and firstTime are passed through unchanged.
		/// </summary>
		public void UnlockTrialItems(bool firstTime)
		{
			if (!this.m_trialItemsUnlocked)
			{
				for (int charIndex = 0; charIndex < this.m_definition.trialItems.Length; charIndex++)
				{
					if (this.m_definition.trialItems[charIndex].itemType == "kong")
					{
						Game.Inventory.TemporarilyUnlockCharacter(this.m_definition.trialItems[charIndex].id, this.m_definition.trialItems[charIndex].setDefault, firstTime);
					}
					else if (this.m_definition.trialItems[charIndex].itemType == "set")
					{
						Game.Inventory.TemporarilyUnlockSet(this.m_definition.trialItems[charIndex].id, this.m_definition.trialItems[charIndex].setDefault, firstTime);
					}
					else
					{
						Game.Inventory.TemporarilyUnlockTheme(this.m_definition.trialItems[charIndex].id, this.m_definition.trialItems[charIndex].setDefault, firstTime);
					}
				}
				this.m_trialItemsUnlocked = true;
			}
			return;
		}

		/// <summary>
		/// Returns the bonus of the first trial item with this id, or 0 when there is none.
		/// </summary>
		internal int GetTrialItemBonusCoins(string id)
		{
			if (this.m_definition.trialItems.NotNull<LiveEventManager.EventDefinition.TrialItems[]>() && this.m_definition.trialItems != null)
			{
				foreach (LiveEventManager.EventDefinition.TrialItems trialItem in this.m_definition.trialItems)
				{
					if (id == trialItem.id)
					{
						return trialItem.bonusCoins;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// The first matching modifier wins. Modifiers whose type name failed to parse have a null
		/// enum and never match.
		/// </summary>
		internal bool IsModifierActive(LiveEventManager.EventDefinition.EventModifierType modType, out float param)
		{
			param = 0f;
			if (this.m_definition.modifiers.NotNull<LiveEventManager.EventDefinition.Modifier[]>() && this.m_definition.modifiers != null)
			{
				foreach (LiveEventManager.EventDefinition.Modifier modifier in this.m_definition.modifiers)
				{
					if (modifier.eventTypeEnum == modType)
					{
						param = modifier.param;
						return true;
					}
				}
			}
			return false;
		}

		internal bool IsTrialItem(string itemId)
		{
			if (this.m_definition.trialItems.NotNull<LiveEventManager.EventDefinition.TrialItems[]>() && this.m_definition.trialItems != null)
			{
				foreach (LiveEventManager.EventDefinition.TrialItems trialItem in this.m_definition.trialItems)
				{
					if (itemId == trialItem.id)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// For example, 7 collected of a quest amount of 15 gives "7 / 15". When the count is
		/// hidden, null is returned.
		/// </summary>
		internal string GetCollectibleCounterText()
		{
			if (this.ShouldShowCollectibleCount())
			{
				int collectedCount = this.GetCollectiblesGot();
				this.m_counterText.Clear();
				object[] args = new object[]
				{
					collectedCount,
					this.m_definition.quest.amount
				};
				this.m_counterText.AppendFormat("{0} / {1}", args);
				return this.m_counterText.ToString();
			}
			else
			{
				return null;
			}
		}

		internal string GetIcon()
		{
			return this.m_definition.icon;
		}

		/// <summary>
		/// Returns the first matching modifier's value, or 1 when there is none.
		/// </summary>
		internal float GetModifierParam(LiveEventManager.EventDefinition.EventModifierType eventType)
		{
			if (this.m_definition.modifiers.NotNull<LiveEventManager.EventDefinition.Modifier[]>() && this.m_definition.modifiers != null)
			{
				foreach (LiveEventManager.EventDefinition.Modifier modifier in this.m_definition.modifiers)
				{
					if (modifier.eventTypeEnum == eventType)
					{
						return modifier.param;
					}
				}
			}
			return 1f;
		}

		internal TimeSpan GetTimeTillStart()
		{
			return this.m_dateStart - this.AdjustedLocalTime();
		}

		public TimeSpan GetTimeTillEventEnds()
		{
			return this.m_dateEnd - this.AdjustedLocalTime();
		}

		public bool IsBeforeStart()
		{
			return this.GetTimeTillStart() > TimeSpan.Zero;
		}

		public bool IsAfterStart()
		{
			return !this.IsBeforeStart();
		}

		public bool IsBeforeEnd()
		{
			return this.GetTimeTillEventEnds() > TimeSpan.Zero;
		}

		public bool IsAfterEnd()
		{
			return !this.IsBeforeEnd();
		}

		public bool IsEventNow()
		{
			return this.IsAfterStart() && this.IsBeforeEnd();
		}

		/// <summary>
		/// Uses the period end, not m_dateEnd, and ignores an event that has gone live. A
		/// fixed-duration event never accepted before its period ends counts as missed.
		/// </summary>
		internal bool HasMissedEvent()
		{
			return !this.IsLive() && this.AdjustedLocalTime() > this.GetEventPeriodEnd();
		}

		/// <summary>
		/// Each main prize is tried first. Only when it cannot be given, such as an owned
		/// character, is the alternate at the same index given, and its result is ignored.
		/// </summary>
		internal void AwardQuestPrize()
		{
			LiveEventManager.EventDefinition.Quest quest = this.m_definition.quest;
			if (quest.NotNull<LiveEventManager.EventDefinition.Quest>() && quest.prizes.NotNull<LiveEventManager.EventDefinition.Quest.Prize[]>() && quest.prizes != null)
			{
				for (int prizeIndex = 0; prizeIndex < quest.prizes.Length; prizeIndex++)
				{
					if (!this.AwardLiveEventPrize(quest.prizes[prizeIndex]) && quest.alternatePrizes.NotNull<LiveEventManager.EventDefinition.Quest.Prize[]>() && prizeIndex < quest.alternatePrizes.Length)
					{
						this.AwardLiveEventPrize(quest.alternatePrizes[prizeIndex]);
					}
				}
			}
			// Set even when there is no prize list, so the prize is never owed twice.
			this.m_state.hasGotPrize = true;
			if (this.m_definition.EndsOnQuestComplete())
			{
				this.FinalizeEvent();
				if (Game.UI.Title.IsShowing())
				{
					Game.UI.Title.Show();
				}
			}
			this.m_state.Save();
		}

		/// <summary>
		/// Returns false when nothing was given: an owned character or theme, an unknown currency
		/// id or an unknown type. The caller uses false to try the alternate prize.
		/// </summary>
		internal bool AwardLiveEventPrize(LiveEventManager.EventDefinition.Quest.Prize prize)
		{
			string prizeType = prize.prizeType;
			if (prizeType == "kong")
			{
				if (!Game.Inventory.IsCharacterUnlocked(prize.id, false))
				{
					this.EventCharacterUnlock(prize.id);
					return true;
				}
				return false;
			}
			else if (prizeType == "theme")
			{
				if (!Game.Inventory.IsThemeUnlocked(prize.id, false))
				{
					this.EventThemeUnlock(prize.id);
					return true;
				}
				return false;
			}
			else if (prizeType == "currency")
			{
				string id = prize.id;
				if (id == "cn")
				{
					// The tally target is worked out before CoinsWon adds the amount, so the
					// display counts up to the new total.
					Game.UI.Title.TallyCoins(Game.Inventory.TotalCoins + prize.amount);
					Game.Inventory.CoinsWon(prize.amount);
					OfferManager.DoCoinPurchaseEffects("coinPurchase0");
					Sound.Play("luckySlingWin", 1f, default(float?), 0f, null, false, false);
					return true;
				}
				else if (id == "bo")
				{
					Game.Inventory.AwardNonCharacterPrize(NonCharacterPrizes.HEAD_START, prize.amount, null);
					return true;
				}
				else if (id == "rv")
				{
					Game.Inventory.AwardNonCharacterPrize(NonCharacterPrizes.AUTO_REVIVE, prize.amount, null);
					return true;
				}
				Debug.Log("LiveEvent AwardLiveEventPrize Unknown Currency " + prize.id);
				return false;
			}
			Debug.LogError("Unknown prize type " + prize.prizeType);
			return false;
		}

		/// <summary>
		/// With no player object the character is only selected; otherwise the player transforms
		/// into it at once.
		/// </summary>
		private void EventCharacterUnlock(string character)
		{
			if (character.NotNullOrEmpty())
			{
				Game.Inventory.UnlockCharacter(character, false, 1);
				Sound.Play("carnivalConfetti", 1f, default(float?), 0f, null, false, false);
				Sound.Play(SoundDefines.CHALLENGE_ROLLOVER, 1f, default(float?), 0f, null, false, false);
				if (Game.Player.NotNull<Character>())
				{
					Game.Player.SeasonalTransform(character);
				}
				else
				{
					Game.Instance.SetSelectedCharacter(character);
				}
				Game.UI.Title.UpdateCharacterName();
			}
		}

		private void EventThemeUnlock(string id)
		{
			Game.Inventory.UnlockTheme(id, false);
			Game.Inventory.SetTheme(id, null);
		}

		/// <summary>
		/// Before the start, one reminder is set for the start time. While a fixed-duration event
		/// is live, an ending reminder is set instead. Both use the same notification id.
		/// </summary>
		internal void SetNotifications()
		{
			string notification_string = null;
			DateTime? alarmTime = null;
			if (this.IsBeforeStart())
			{
				TimeSpan timeUntilStart = this.GetTimeTillStart();
				notification_string = TermDefines.EVENT_START_NOTIFICATION;
				alarmTime = new DateTime?(DateTime.Now + timeUntilStart);
				// AdjustPushToReasonableTime may move the alarm, and that moved time is the one
				// scheduled.
				alarmTime = new DateTime?(NativeUtils.AdjustPushToReasonableTime(alarmTime.Value));
				NativeUtils.NotificationSet(NotificationDefines.NOTIFY_ID_LIVE_EVENTS, this.GetTitle(false), StringTable.Localise(notification_string), "notify_sling", "notify_icon", 1, alarmTime.Value, DateTime.Now);
			}
			else
			{
				if (this.IsLive() && this.m_definition.fixedDurationSeconds != 0f)
				{
					TimeSpan durationRemaining = this.GetTimeTillEventEnds();
					// The reminder aims at six hours before the end; 10 hours left gives an alarm
					// in 4 hours. When less than six hours remain, it falls back to one hour from
					// now.
					TimeSpan alertNoticePeriod = durationRemaining - TimeSpan.FromHours(6.0);
					if (alertNoticePeriod.TotalSeconds < 0.0)
					{
						alertNoticePeriod = TimeSpan.FromHours(1.0);
					}
					alarmTime = new DateTime?(DateTime.Now + alertNoticePeriod);
					DateTime adjustedAlarmTime = NativeUtils.AdjustPushToReasonableTime(alarmTime.Value);
					TimeSpan? adjustedNoticePeriod;
					if (alarmTime.HasValue)
					{
						adjustedNoticePeriod = new TimeSpan?(adjustedAlarmTime - alarmTime.GetValueOrDefault());
					}
					else
					{
						adjustedNoticePeriod = null;
					}
					// The reminder is set only if the adjustment shift is smaller than the time
					// left minus two hours. With 90 minutes left that limit is minus 30 minutes,
					// so an unshifted alarm is skipped.
					if (adjustedNoticePeriod.HasValue && adjustedNoticePeriod.GetValueOrDefault() < durationRemaining - TimeSpan.FromHours(2.0))
					{
						notification_string = TermDefines.EVENT_ENDING_NOTIFICATION;
						alarmTime = new DateTime?(adjustedAlarmTime);
						NativeUtils.NotificationSet(NotificationDefines.NOTIFY_ID_LIVE_EVENTS, this.GetTitle(false), StringTable.Localise(notification_string), "notify_sling", "notify_icon", 1, alarmTime.Value, DateTime.Now);
					}
				}
			}
		}
	}

	/// <summary>
	/// Player progress for the current event, stored as JSON under EVENT_STATE. Every flag starts
	/// false, so a fresh state means nothing is seen, completed or over.
	/// </summary>
	[Serializable]
	public class EventState
	{
		public bool hasSeenAnnounce;
		public bool hasSeenIntro;
		public bool hasSeenOutro;
		public bool hasSeenUpdatePrompt;
		public bool hasCompletedQuest;
		public bool hasGotPrize;
		public bool isOver;
		/// <summary>
		/// Difference between local and UTC time when this state was constructed, added to UTC time
		/// by AdjustedLocalTime.
		/// </summary>
		public TimeSpan utcOffset;
		public int collectiblesCollected;
		/// <summary>
		/// Stored as ticks so the end time can be saved; 0 means no end has been saved yet, which
		/// CalculateEndTime tests.
		/// </summary>
		public long dateEndTicks;

		public EventState()
		{
			this.utcOffset = Game.Offers.GetNow() - Game.Offers.GetNow().ToUniversalTime();
			return;
		}

		public void Save()
		{
			Game.Save.SetStringValue(GameSave.KeyString.EVENT_STATE, JsonUtility.ToJson(this));
			return;
		}

		public static void ClearSave()
		{
			Game.Save.SetStringValue(GameSave.KeyString.EVENT_STATE, string.Empty);
			return;
		}

		/// <summary>
		/// The same rule as LiveEventManager.IsEventLive: the intro was accepted and the event is
		/// not over.
		/// </summary>
		internal bool IsLive()
		{
			return this.hasSeenIntro && !this.isOver;
		}

		internal bool IsOver()
		{
			return this.isOver;
		}
	}

	/// <summary>
	/// The server's description of an event, read with JsonUtility and saved under EVENT_CURRENT.
	/// Fields marked NonSerialized are rebuilt by Init.
	/// </summary>
	[Serializable]
	public class EventDefinition
	{
        [Serializable]
        public class Quest
        {
            [Serializable]
            public class Prize
            {
                public string prizeType;
                public string id;
                public int amount;
            }

            public LiveEventManager.EventDefinition.Quest.Prize[] prizes;
			/// <summary>
			/// Matched with prizes by index: alternatePrizes[i] stands in for prizes[i] when that
			/// prize cannot be named or given.
			/// </summary>
			public LiveEventManager.EventDefinition.Quest.Prize[] alternatePrizes;
            public string collectible;
			public string[] txtWin;
			/// <summary>
			/// Both the collectible target and the counter's denominator.
			/// </summary>
			public int amount = 15;
        }

        [Serializable]
        public class Collectibles
        {
            public string template;
            public string movement;
            public string distribution;
            public float flyingSpeed;
            public RegrowthSelectionParamsJSON chance;
        }

        [Serializable]
        public class TrialItems
        {
            /// <summary>
            /// Read by UnlockTrialItems: "kong" and "set" are checked and anything else unlocks a
            /// theme.
            /// </summary>
            public string itemType;
            public string id;
            public bool setDefault;
            public int bonusCoins;
        }

		public enum EventModifierType
		{
			MULTIPLY_GAME_COINS,
			INFINITE_BOOST,
			PRIZE_MACHINE_COST,
			BOOST_AFTER_DEATH,
			PRIZE_WHEEL_TIME,
			ADVERTS_COIN_REWARD,
			BOOST_DISTANCE,
			PRIZE_MACHINE_FREE_RESPIN,
			KONG_BONUS_COINS,
			DISABLE_NORMAL_COLLECTIBLES,
		}
		
        [Serializable]
        public class Modifier
        {
            public string modifierType;
            public float param;
            /// <summary>
            /// Not saved, so it is null after loading until Init parses modifierType.
            /// </summary>
            [NonSerialized]
            public EventModifierType? eventTypeEnum;

            public void Init()
            {
				// A name this version does not know (or none) leaves the modifier without a type, so it matches none.
				eventTypeEnum = Enum.TryParse(modifierType, out EventModifierType parsed) ? parsed : (EventModifierType?)null;
			}
        }

		public static string SPECIAL_MODE_NORMAL = "normal";
		public static string SPECIAL_MODE_FRENZY = "frenzy";

		public string id;
		/// <summary>
		/// Milliseconds read by Utils.GetDateTimeFromJSMillis.
		/// </summary>
		public long dateStart;
		public long announcePeriodSeconds;
		public long periodSeconds;
		public int minVersion;
		public string[] txtTitle;
		public string[] txtIntro;
		public string[] txtOutro;
        /// <summary>
        /// Above 0, the event lasts this many seconds from going live, not until dateStart plus
        /// periodSeconds.
        /// </summary>
        public float fixedDurationSeconds;
        public bool endOnComplete;
		public LiveEventManager.EventDefinition.Quest quest;
		public LiveEventManager.EventDefinition.TrialItems[] trialItems;
		public LiveEventManager.EventDefinition.Collectibles[] collectibles;
		public LiveEventManager.EventDefinition.Modifier[] modifiers;
		/// <summary>
		/// Makes ServerUpdate replace an event even when the id is the same, which resets progress.
		/// </summary>
		public bool overrideExisting;

		/// <summary>
		/// The collectibles entry whose template equals quest.collectible, found by Init.
		/// </summary>
		[NonSerialized]
		public LiveEventManager.EventDefinition.Collectibles m_questCollectible;

        public string sticker = "default";
        public string icon = "default";
        public string specialMode = SPECIAL_MODE_NORMAL;
		public bool showTimer = true;
        public string eventColor = "489049";

        public EventDefinition()
        {
            return;
        }

        private const string RESOURCE_PATH_COLLECTIBLE = "LiveEvents/Collectible/";
        private const string RESOURCE_PATH_SPAWNER_PREFAB = "LiveEvents/Collectible/defaultSpawner";
        private const string RESOURCE_PATH_COLLECTIBLE_MOVEMENT = RESOURCE_PATH_COLLECTIBLE +  "Movement/";

        public bool IsApplicable()
        {
			return true;
        }

        public void Save()
        {
            Game.Save.SetStringValue(GameSave.KeyString.EVENT_CURRENT, JsonUtility.ToJson(this)) ;
            return;
        }

        public static void ClearSave()
        {
            Game.Save.SetStringValue(GameSave.KeyString.EVENT_CURRENT, string.Empty);
            return;
        }

        internal bool EndsOnQuestComplete()
        {
            return this.endOnComplete;
        }

        internal int GetTotalQuestCollectables()
        {
            if (this.quest.NotNull<LiveEventManager.EventDefinition.Quest>())
            {
                return this.quest.amount;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Finds the quest collectible entry and parses every modifier's type. InitAssets runs it
        /// before it spawns anything.
        /// </summary>
        private void Init()
        {
            this.m_questCollectible = null;
            if (this.quest.NotNull<LiveEventManager.EventDefinition.Quest>() && this.quest.collectible.NotNullOrEmpty())
            {
                // The loop does not stop at a match, so when several entries share the template,
                // the last one is kept.
                for (int index = 0; index < this.collectibles.Length; index++)
                {
                    if (this.collectibles[index].template == this.quest.collectible)
                    {
                        this.m_questCollectible = this.collectibles[index];
                    }
                }
            }

            if (this.modifiers.NotNull<LiveEventManager.EventDefinition.Modifier[]>())
            {
                foreach (EventDefinition.Modifier modifier in this.modifiers)
                {
                    modifier.Init();
                }
            }
            return;
        }

        /// <summary>
        /// Clears the normal spawner's event collectibles and builds a spawner from a shared prefab
        /// for each collectible entry. The quest collectible template is returned through
        /// questCollectible, or null.
        /// </summary>
        internal void InitAssets(LiveEventManager.EventState eventState, out CollectibleTemplate questCollectible)
        {
            this.Init();
            Game.Level.GetSpawnerNormal().ClearEventCollectibles();
            questCollectible = null;
            if (this.collectibles.NotNull<LiveEventManager.EventDefinition.Collectibles[]>() && this.collectibles.Length > 0)
            {
                LevelPlaceholderCollectible spawnerPrefab = Resources.Load<LevelPlaceholderCollectible>(RESOURCE_PATH_SPAWNER_PREFAB);
                for (int collectibleIndex = 0; collectibleIndex < this.collectibles.Length; collectibleIndex++)
                {
                    LiveEventManager.EventDefinition.Collectibles collectibleData = this.collectibles[collectibleIndex];
                    if (this.m_questCollectible.NotNull<LiveEventManager.EventDefinition.Collectibles>() && this.m_questCollectible.template == collectibleData.template && eventState.hasCompletedQuest)
                    {
                        continue;
                    }

                    CollectibleTemplate collectibleTemplate = Game.Entities.LoadResourceTemplate<CollectibleTemplate>(RESOURCE_PATH_COLLECTIBLE + collectibleData.template);
                    if (collectibleTemplate.NotNull<CollectibleTemplate>())
                    {
                        LevelPlaceholderCollectible newSpawner = UnityEngine.Object.Instantiate<LevelPlaceholderCollectible>(spawnerPrefab);
                        if (newSpawner.NotNull<LevelPlaceholderCollectible>())
                        {
                            newSpawner.SetCollectible(collectibleTemplate);
                            PeriodicMovementDefinition periodicMovement;
                            if (collectibleData.movement.NotNullOrEmpty())
                            {
                                periodicMovement = Resources.Load<PeriodicMovementDefinition>(RESOURCE_PATH_COLLECTIBLE_MOVEMENT + collectibleData.movement);
                                if (periodicMovement.NotNull<PeriodicMovementDefinition>())
                                {
                                    newSpawner.SetMovement(periodicMovement);
                                }
                            }
                            // Chance settings are applied only when maxChance is above 0;
                            // otherwise the spawner keeps the prefab's settings.
                            if (collectibleData.chance.maxChance > 0f)
                            {
                                newSpawner.SetChanceParams(collectibleData.chance);
                            }
                            newSpawner.FlyingSpeed = collectibleData.flyingSpeed;
                            // An unknown distribution is logged, and that spawner is not added to
                            // either level spawner.
                            if (collectibleData.distribution != null && collectibleData.distribution == SPAWNER_DISTRIBUTION_NORMAL)
                            {
                                Game.Level.GetSpawnerNormal().AddEventCollectible(newSpawner);
                            }
                            else if (collectibleData.distribution != null && collectibleData.distribution == SPAWNER_DISTRIBUTION_DAILY_STAR)
                            {
                                Game.Level.GetSpawnerChallenge().AddEventCollectible(newSpawner);
                            }
                            else
                            {
                                Debug.LogError("LiveEvents Distribution for spawner " + newSpawner.name + " is unknown " + collectibleData.distribution);
                            }
                            // The entry is compared by reference with the one Init picked, so only
                            // that exact entry gives the quest template.
                            if (collectibleData == this.m_questCollectible)
                            {
                                questCollectible = collectibleTemplate;
                            }
                        }
                    }
                }
            }

            // Runs after every spawner is added; only the normal spawner is initialised here.
            Game.Level.GetSpawnerNormal().InitCollectibles();
            return;
        }

        internal void ClearAssets()
        {
            return;
        }
	}
}
