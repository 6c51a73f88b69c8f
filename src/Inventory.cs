/*
 * Tracks the player's characters, themes, hats, coins and game bonuses, and keeps in-memory lists
 * in step with Game.Save and the backend. Init must run first. It builds the locked and unlocked
 * character lists from saved unlock bits, loads three server currencies keyed "cn", "bo" and "rv",
 * and folds leftover session coins into "cn". It then restores the selected theme, equipped hats
 * and bonus records. Coin changes go through ChangeCoins, which sets a flag that UpdateInventory
 * later turns into a backend transaction sync. Temporary characters and themes sit in separate
 * lists, so they can be dropped without touching saved unlocks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab;
using PlayFab.Json;
using DarkTonic.MasterAudio;
using Facebook.Unity;
using HeavyDutyInspector;


public class Inventory : MonoBehaviour {

	[SerializeField,ReorderableList(false)]
	private List<CharacterSet> m_characterSets;
	public List<CharacterSet> CharacterSets { get { return m_characterSets; } }

	/// <summary>
	/// Keyed by currency code; Init fills "cn", "bo" and "rv", and TotalCoins, InitGameBonuses and
	/// ChangeCoins index these keys directly, so they throw if Init has not run.
	/// </summary>
	private Dictionary<string, ServerCurrency> m_currencies = new Dictionary<string, ServerCurrency>();

	[System.NonSerialized]
	private bool m_needsCurrencySync = false;

	[NonSerialized]
	private Dictionary<String, HatDefines.HatId> m_characterHats = new Dictionary<string, HatDefines.HatId>();
	[SerializeField]
	private HatDefines.HatId[] m_naturallyOccurringHats;

	private CharacterTemplate m_lastUsedCharacter;
	public CharacterTemplate LastUsedCharacter { get{return m_lastUsedCharacter;} }
	
	[SerializeField, ReorderableList(false)]
	private List<ThemeTemplate> m_themes;
	public List<ThemeTemplate> Themes { get { return m_themes; } }

	[System.NonSerialized]
	private ThemeTemplate m_currentTheme;

	[System.NonSerialized]
	private ThemeTemplate m_themeDefault = null;

	[NonSerialized]
	private CharacterTemplate m_lastSelectedRandomCharacter;
	public CharacterTemplate LastSelectedRandomCharacter { get { return m_lastSelectedRandomCharacter; } }

	[NonSerialized]
	private bool m_forceLegacyCloudSync = false;

	public System.Action<ThemeTemplate> OnThemeChangedAction = (a) => { };

	/// <summary>
	/// Index 0 wraps the "rv" currency and index 1 wraps "bo" (see InitGameBonuses); enum values
	/// are clamped or range-checked into these two slots.
	/// </summary>
	private Inventory.GameBonusRecord[] m_gameBonus = new GameBonusRecord[2];

	public ThemeTemplate CurrentTheme { get{return m_currentTheme;} }

	/// <summary>
	/// Coins earned during the current run, held apart from the "cn" balance until
	/// ApplySessionCoins and mirrored to the save so Init can recover them.
	/// </summary>
	private int m_sessionCoins;

	/// <summary>
	/// Balance of "cn" just before the last ChangeCoins call or at Init, letting UI compare old and
	/// new totals.
	/// </summary>
	private int m_totalCoinsPrev;
	
	private JSONObject m_seasonalCollectibles;

	private JSONObject m_pachinkoCollectibles;
	
	private CharacterTemplate m_pachinkoSpecialPrize;
	
	const string CLOUD_KEY_DONE_LEGACY_SYNC = "doneLegacySync";
	
	public void Destroy() {
		OnThemeChangedAction = null;
	}

	/// <summary>
	/// Unknown ids fall back to the current default theme rather than null, so callers that need an
	/// exact match must compare the returned Id.
	/// </summary>
	public ThemeTemplate GetTheme(string themeId) {
		for(int i=0; i<m_themes.Count; i++) {
			if(m_themes[i].Id == themeId)
				return m_themes[i];
		}
		return GetCurrentThemeDefault();
	}

	public ThemeTemplate GetNextTheme(ThemeTemplate current) {
		return current;
	}

	public int TotalCoinsPrev { get { return m_totalCoinsPrev; } }

	#region Coins
	/// <summary>
	/// Persisting the running session total lets Init credit it to the balance on the next launch
	/// if ApplySessionCoins never ran.
	/// </summary>
	public void SaveSessionCoins() {
		Game.Save.SetIntValue(GameSave.KeyInt.SESSION_COINS, m_sessionCoins); 
	}

	public int SessionCoins {get { return m_sessionCoins; } }

	public int TotalCoins {get { return m_currencies["cn"].GetBalance(); } }
	public List<ThemeTemplate> UnlockedThemes { get { return m_unlockedThemes; } }

	[System.NonSerialized]
	private List<CharacterTemplate> m_unlockedCharacters = new List<CharacterTemplate>();

	public System.Action OnCurrenciesUpdated = () => { };

	public int TotalCharactersNonRare { get { return m_totalCharactersNonRare; } }

	[System.NonSerialized]
	private List<CharacterTemplate> m_lockedCharacters = new List<CharacterTemplate>();

	[System.NonSerialized]
	private List<CharacterTemplate> m_temporaryCharacters = new List<CharacterTemplate>();

	[System.NonSerialized]
	private List<ThemeTemplate> m_unlockedThemes = new List<ThemeTemplate>();

	[System.NonSerialized]
	private List<ThemeTemplate> m_temporaryThemes = new List<ThemeTemplate>();

	private int m_totalCharactersNonRare = 0;

	/// <summary>
	/// Seasonal characters, or any occurrence other than the three listed, are counted in none of
	/// the outputs.
	/// </summary>
	public void CountLockedCharacters(out int normal, out int rare, out int premium) {
		normal = 0;
		rare = 0;
		premium = 0;
		for(int i=0;i<m_lockedCharacters.Count; i++) {
			switch(m_lockedCharacters[i].Occurence) {
				case CharacterTemplate.OccurenceType.NORMAL:
					normal++;
					break;
				case CharacterTemplate.OccurenceType.RARE:
					rare++;
					break;
				case CharacterTemplate.OccurenceType.PREMIUM:
					premium++;
					break;
			}
		}
	}

	private List<CharacterTemplate> m_pickList = new List<CharacterTemplate>();
	/// <summary>
	/// Candidates are locked rares that are not current live-event prizes; returns null when there
	/// are none and skips the random draw when there is only one.
	/// </summary>
	public CharacterTemplate PickRandomLockedRare() {
		m_pickList.Clear();
		for(int i=0;i<m_lockedCharacters.Count; i++) {
			if(m_lockedCharacters[i].IsRare && !Game.LiveEvents.IsPrize(m_lockedCharacters[i].Id)) {
				m_pickList.Add(m_lockedCharacters[i]);
			}
		}
		if(m_pickList.Count > 1) {
			var idx = UnityEngine.Random.Range(0, m_pickList.Count);
			return m_pickList[idx];
		}	
		if(m_pickList.Count == 1) {
			return m_pickList[0];
		}
		return null;
	}

	public int GetNumCharacterSets() {
		return m_characterSets.Count;
	}

	public CharacterSet GetCharacterSet(int i) {
		if(m_characterSets.InRange(i)) {
			return m_characterSets[i];
		}
		return null;
	}

	public bool HasLockedRares() {
		for (int i = 0; i < m_lockedCharacters.Count; i++) {
			if (m_lockedCharacters[i].IsRare) {
				return true;
			}
		}
		return false;
	}

	[SerializeField, SoundGroup]
	private String	m_soundSpend = "uiCoinSpend";

	#endregion
	#region Game Bonuses
	public bool IsHeadStartEnabled() {
		return (Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_HEAD_START) > 0);
	}

	public void SetHeadStartEnabled(bool enabled) {
		Game.Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_HEAD_START, (enabled == false) ? 0 : 1);
	}

	public bool IsBonusActive(GameBonus bonus) {
		// Clamps to the two slots, so any value above 1 reads index 1 and any negative reads index
		// 0.
		var idx = Mathf.Clamp((int)bonus, 0, m_gameBonus.Length-1);
		// Head start also needs normal mode, the player option on and no frenzy event; the record
		// itself only checks count and per-session use.
		if(bonus == GameBonus.HEAD_START) {
			if(Game.State.NormalMode == false || IsHeadStartEnabled() == false || Game.LiveEvents.IsFrenzyActive()) return false;
		}
		return m_gameBonus[idx].IsActive();
	}
	public int GetBonusCount(GameBonus bonus) {
		var idx = Mathf.Clamp((int)bonus, 0, m_gameBonus.Length - 1);
		return m_gameBonus[idx].GetCount();
	}
	
	/// <summary>
	/// When eventActiveDontConsume is true, the bonus is marked used for this session without
	/// deducting from its currency.
	/// </summary>
	public void ConsumeBonus(GameBonus bonus, bool eventActiveDontConsume) {
		var idx = Mathf.Clamp((int)bonus, 0, m_gameBonus.Length - 1);
		if(eventActiveDontConsume) {
			m_gameBonus[idx].ConsumeUnlimited();
		}else {
			m_gameBonus[idx].Consume();
		}
	}
	#endregion
	#region Character Sets
	public CharacterSet GetCharacterSet(string id) {
		for (int i = 0; i < m_characterSets.Count; i++) {
			if(m_characterSets[i].Id == id) {
				return m_characterSets[i];
			}
		}
		return null;
	}

	public List<CharacterTemplate> UnlockedCharacters { get { return m_unlockedCharacters; } }
	public List<CharacterTemplate> LockedCharacters { get { return m_lockedCharacters; } }

	public bool IsCharacterInLockedList(string charId) {
		for(int i =0 ; i< m_lockedCharacters.Count; i++) {
			if(m_lockedCharacters[i].Id == charId) {
				return true;
			}
		}
		return false;
	}
	#endregion

	public bool AllCharactersWon() {
		return LockedCharacters.Count == 0;
	}

	/// <summary>
	/// Resets session coins in memory only and re-arms every bonus record for a new run; the saved
	/// SESSION_COINS value is not touched here.
	/// </summary>
	internal void InitSession() {
		m_sessionCoins = 0;
		for(int i=0; i<m_gameBonus.Length; i++) {
			m_gameBonus[i].InitSession();
		}
	}

	public void DebugInitCharacterLists() {
		InitCharacterLists();
	}

	public void DebugInitThemeLists() {
		UpdateUnlockedThemes();
	}

	/// <summary>
	/// Rebuilds both character lists and all set memberships from scratch using saved unlock bits,
	/// so it can be rerun after unlocks are cleared. Non-playable templates are skipped entirely.
	/// </summary>
	private void InitCharacterLists() {
		m_totalCharactersNonRare = 0;
		m_lockedCharacters.Clear();
		m_unlockedCharacters.Clear();
		for (int i = 0; i < m_characterSets.Count; i++) {
			m_characterSets[i].ClearCharacters();
		}

		var characterList = Game.Entities.GetTemplateList("character");
		foreach(var entry in characterList) {
			var tpl = entry as CharacterTemplate;
			if(!tpl.IsPlayable) continue;
			var unlocks = Game.Save.GetIntValue(entry.Id);
			// OR-ing bit 1 into monkey's saved bits means it is treated as owned even with no
			// save; ClearTemporaryCharacters relies on monkey as the fallback character.
			if(entry.Id == "monkey") {
				unlocks |= 1;
			}
			tpl.SetUnlockBits(unlocks);
			if(tpl.IsUnlocked()) {
				m_unlockedCharacters.Add(tpl);
			}else {
				m_lockedCharacters.Add(tpl);
			}
			AddToSet(tpl);
			// The non-rare total excludes seasonal characters as well as rares.
			if(tpl.IsRare == false && tpl.Occurence != CharacterTemplate.OccurenceType.SEASONAL) m_totalCharactersNonRare++;				
		}
	}

	public void Init() {
		InitCharacterLists();

		// Coins start from 150 and the two bonus currencies from 0 when nothing is stored; the
		// defaults are passed to ServerCurrency.Load.
		m_currencies["cn"] = ServerCurrency.Load("cn", 150);
		m_currencies["bo"] = ServerCurrency.Load("bo", 0);
		m_currencies["rv"] = ServerCurrency.Load("rv", 0);

		m_seasonalCollectibles = JSONObject.Create(Game.Save.GetStringValue(GameSave.KeyString.SEASONAL_COLLECTIBLES_IDS));
		m_pachinkoCollectibles = JSONObject.Create(Game.Save.GetStringValue(GameSave.KeyString.PACHINKO_COLLECTIBLES));
		
		m_sessionCoins = Game.Save.GetIntValue(GameSave.KeyInt.SESSION_COINS);
		// Coins left over from a run that ended without ApplySessionCoins are credited here;
		// zeroing and saving them right after keeps them from being credited twice.
		if(m_sessionCoins > 0) {
			m_currencies["cn"].ModifyBalance(m_sessionCoins, "session");
			m_currencies["cn"].Save();
		}
		m_totalCoinsPrev = m_currencies["cn"].GetBalance();
		m_sessionCoins = 0;
		SaveSessionCoins();
		// Unlocked themes must be rebuilt before SetThemeToSelected, because choosing the saved
		// theme checks the unlocked list; clearing m_currentTheme forces SetTheme to load assets.
		UpdateUnlockedThemes();
		m_currentTheme = null;
		SetThemeToSelected();
		LoadHatEquips();
		// Bonus records wrap currency objects, so this must follow the currency loads above.
		InitGameBonuses();
		m_pachinkoSpecialPrize = null;
		var tmpPachinkoSpecialPrize = Game.Save.GetStringValue(GameSave.KeyString.PACHINKO_SPECIAL_PRIZE);
		if(tmpPachinkoSpecialPrize.NotNullOrEmpty()) {
			// A saved special prize is kept only while that character is still locked; otherwise
			// the saved value and collected uniques are cleared.
			for(int i=0; i<m_lockedCharacters.Count;i++) {
				if(m_lockedCharacters[i].Id == tmpPachinkoSpecialPrize) {
					m_pachinkoSpecialPrize = m_lockedCharacters[i];
				}
			}
			if(m_pachinkoSpecialPrize == null) ClearPachinkoSpecialPrize();
		}

		m_pendingCloudGift = null;
		var tmp = Game.Save.GetStringValue(GameSave.KeyString.PENDING_GIFT);
		if(tmp.NotNullOrEmpty()) {
			// A pending gift that fails to deserialize is dropped silently, leaving
			// m_pendingCloudGift null.
			try {
				m_pendingCloudGift = JsonWrapper.DeserializeObject<BackendManager.CloudGiftInfo>(tmp);
			}catch(Exception){}
		}
	}

	internal void UpdateInventory() {
		if(m_needsCurrencySync) {
			SyncTransactions();
		}
	}

	/// <summary>
	/// Picks a new locked rare; when one exists it is saved, collected uniques are reset and the
	/// "pachinkoSpecial" tutorial event is unregistered so NeedsPachinkoSpecialPrompt becomes true
	/// again.
	/// </summary>
	public void SetUpNewPachinkoSpecialPrize() {
		m_pachinkoSpecialPrize = PickRandomLockedRare();
		if(m_pachinkoSpecialPrize.NotNull()) {
			Game.Save.SetStringValue(GameSave.KeyString.PACHINKO_SPECIAL_PRIZE, m_pachinkoSpecialPrize.Id);
			ClearSpecialPachinkoUniques();
			Game.Save.FirstTimeEvents.UnregisterTutorialEvent("pachinkoSpecial");
		}
		
	}

	public void ClearPachinkoSpecialPrize() {
		ClearSpecialPachinkoUniques();
		m_pachinkoSpecialPrize = null;
		Game.Save.SetStringValue(GameSave.KeyString.PACHINKO_SPECIAL_PRIZE, string.Empty);
	}

	public void OnVersionUpdatePreInit() {
		// If the older "pachinkoDragon" event was seen and dragon is still unowned, dragon becomes
		// the saved special prize and the new prompt is marked as seen.
		if(Game.Save.FirstTimeEvents.IsTutorialEventRegistered("pachinkoDragon") 
				&& Game.Save.GetIntValue("dragon") == 0) {
			Game.Save.SetStringValue(GameSave.KeyString.PACHINKO_SPECIAL_PRIZE, "dragon");
			Game.Save.FirstTimeEvents.RegisterTutorialEvent("pachinkoSpecial");
		}
	}

	internal void OnVersionUpdatePostInit() {
		// Moves old plain save counters into the server currencies and zeroes them, so running
		// this again adds nothing; a full save follows so the zeroing persists.
		var coinCount = Game.Save.GetIntValue(GameSave.KeyInt.COINS);
		if(coinCount > 0) {
			m_currencies["cn"].ModifyBalance(coinCount, "migrated");
			Game.Save.SetIntValue(GameSave.KeyInt.COINS, 0);
		}
		var headStart = Game.Save.GetIntValue("HEAD_START");
		if(headStart > 0) {
			m_currencies["bo"].ModifyBalance(headStart, "migrated");
			Game.Save.SetIntValue("HEAD_START", 0);
		}
		var autoRevive = Game.Save.GetIntValue("AUTO_REVIVE");
		if(autoRevive > 0) {
			m_currencies["rv"].ModifyBalance(autoRevive, "migrated");
			Game.Save.SetIntValue("AUTO_REVIVE", 0);
		}
		OnCurrenciesUpdated();
		Game.Instance.SaveData(true);
	}

	private ThemeTemplate GetSelectedTheme() {
		var savedTheme = Game.Save.GetStringValue(GameSave.KeyString.SELECTED_THEME);
		ThemeTemplate theme = null;
		// "themeChallenge" is never restored as the selected theme; it and any theme no longer
		// unlocked fall back to the current default.
		if(savedTheme.NotNullOrEmpty() && IsThemeUnlocked(savedTheme, true) && savedTheme != "themeChallenge") {
			theme = GetTheme(savedTheme);
		}else {
			theme = GetCurrentThemeDefault();
		}
		return theme;
	}

	public ThemeTemplate GetCurrentThemeDefault() {
		if(m_themeDefault != null) {
			return m_themeDefault;
		}
			return GetNormalDefaultTheme();
	}

	public ThemeTemplate GetNormalDefaultTheme() {
		// Index 0 of m_themes is the permanent default; UpdateUnlockedThemes always includes it.
		return m_themes[0];
	}

	private void InitGameBonuses() {
		m_gameBonus[0] = new GameBonusRecord(m_currencies["rv"]);
		m_gameBonus[1] = new GameBonusRecord(m_currencies["bo"]);
	}

	/// <summary>
	/// By default only permanent unlocks count; pass true to include characters granted by
	/// TemporarilyUnlockCharacter.
	/// </summary>
	public bool IsCharacterUnlocked(string name, bool includeTrialCharacters = false) {
		for(int i=0; i<m_unlockedCharacters.Count;i++) {
			if(m_unlockedCharacters[i].Id == name) {
				return true;
			}
		}
		if(includeTrialCharacters) {
			for (int i = 0; i < m_temporaryCharacters.Count; i++) {
				if (m_temporaryCharacters[i].Id == name) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Grants every hat bit a character supports to each unlocked character and saves the new bits;
	/// the parameter is not read.
	/// </summary>
	internal void UnlockAllHats(bool p) {
		for(int i=0;i<m_unlockedCharacters.Count; i++) {
			var cha = m_unlockedCharacters[i];
			if(cha.NotNull()) {
				cha.AddUnlockBits(cha.GetSupportedUnlockBits());
				Game.Save.SetIntValue(cha.Id, cha.GetUnlockBits());
			}
		}
	}

	public void UnlockAllCharacters(bool includeRare) {
		int i = 0;
		// The index only advances when nothing is removed, because RemoveAt shifts the next
		// character into slot i. Premium characters are always skipped; rare and seasonal ones
		// only when includeRare is true.
		while(i < m_lockedCharacters.Count) {
			var cha = m_lockedCharacters[i];
			if(cha.NotNull() && (includeRare || (cha.IsRare || cha.Occurence == CharacterTemplate.OccurenceType.SEASONAL) == false)
				&& cha.Occurence != CharacterTemplate.OccurenceType.PREMIUM) {
				Game.Save.SetIntValue(cha.Id , 1);
				m_unlockedCharacters.Add(cha);
				m_lockedCharacters.RemoveAt(i);
				continue;
			}
			i++;
		}
		GameServices.SubmitScoreCombined(GetNumUnlockedNonPremium(), GameServicesDefines.Leaderboards.TOTAL_CHARACTERS);
	}

	public int GetNumUnlockedNonPremium() {
		var num = 0;
		for(int i=0; i<m_unlockedCharacters.Count; i++) {
			if(m_unlockedCharacters[i].Occurence != CharacterTemplate.OccurenceType.PREMIUM) {
				++num;
			}
		}
		return num;
	}

	/// <summary>
	/// Returns the number of newly added bits, or 0 when nothing changed or cha is null. fromCloud
	/// suppresses the leaderboard submit and the backend WinItem call, so cloud syncs do not echo
	/// items back to the server.
	/// </summary>
	public int UnlockCharacter(CharacterTemplate cha, bool fromCloud = false, int unlockBits = 1) {
		if(cha.NotNull()) {
			var oldBits = cha.GetUnlockBits();
			cha.AddUnlockBits(unlockBits);
			// Only the transition from no bits to some bits moves the character between lists;
			// adding hat bits to an owned character leaves the lists alone.
			if(oldBits == 0 && cha.GetUnlockBits() > 0) {
				m_lockedCharacters.Remove(cha);
				m_unlockedCharacters.Add(cha);
				if (fromCloud == false) {
					GameServices.SubmitScoreCombined(GetNumUnlockedNonPremium(), GameServicesDefines.Leaderboards.TOTAL_CHARACTERS);
				}
			}
			// Save, backend and achievement work happens only when unlockBits actually added
			// something, e.g. old bits 1 and unlockBits 1 add nothing and return 0.
			var addedBits = HatDefines.CalcAddedBits(oldBits, unlockBits);
			if(addedBits > 0) {
				Game.Save.SetIntValue(cha.Id , cha.GetUnlockBits());
				if(fromCloud == false) {
					Game.Backend.WinItem(cha.Id, HatDefines.GetCustomDataFromBits(unlockBits));
				}
				if(m_unlockedCharacters.Count >= 50) {
					GameServices.ReportAchievementCombined("YOUR_ACHIEVEMENT_ID_COLLECT_50");
				}
				if(cha.IsRare ) {
					GameServices.ReportAchievementCombined("YOUR_ACHIEVEMENT_ID_COLLECT_RARE");
				}
				return addedBits;
			}
		}
		return 0;
	}

	public int UnlockCharacter(String charId, bool fromCloud = false, int unlockBits = 1) {
		var cha = GetCharacterById(charId);
		return UnlockCharacter(cha, fromCloud, unlockBits);
	}

	private CharacterTemplate GetCharacterById(string charId) {
		return Game.Entities.GetTemplate<CharacterTemplate>("character", charId);
	}

	/// <summary>
	/// The template is added to the temporary list every time; only a first-time default grant
	/// swaps the live player and stores the selection.
	/// </summary>
	public void TemporarilyUnlockCharacter(string charId, bool setAsDefault, bool firstTime) {
		m_temporaryCharacters.Add(GetCharacterById(charId));
		if(setAsDefault) {
			if(firstTime) {
				if(Game.Player != null) {
					Game.Player.SwitchCharacter(GetCharacterById(charId));
					DoCharacterDisappearEffect();
				}
				Game.Instance.SetSelectedCharacter(charId);
				Game.UI.Title.SetCharacterName();
			}
		}
	}

	public void DoCharacterDisappearEffect() {
		Game.Entities.SpawnParticle("revive", Game.Player.transform.position);
		Sound.Play(SoundDefines.THEME_TRANSFORM);
	}

	public void DoCharacterFinishFrenzyEffect() {
		Game.Entities.SpawnParticle(ParticleDefines.NEW_EVENT_CONFETTI, Game.Player.transform.position);
		Sound.Play(SoundDefines.BASIC_CONFETTI);
	}

	/// <summary>
	/// Only the set's first character receives setAsDefault, so a set grant switches the player at
	/// most once.
	/// </summary>
	public void TemporarilyUnlockSet(string setId, bool setAsDefault, bool firstTime ) {
		var set = GetCharacterSet(setId);
		for(int i=0;i<set.GetNumCharacters(); i++) {
			TemporarilyUnlockCharacter(set.GetCharacter(i), setAsDefault && i == 0, firstTime);
		}
	}

	/// <summary>
	/// A first-time default grant makes this theme the current default, applies and saves it and
	/// plays the effect; later calls just reapply the saved selection.
	/// </summary>
	public void TemporarilyUnlockTheme(string themeId, bool setAsDefault, bool firstTime) {
		for(int i=0; i<m_themes.Count; i++) {
			if(themeId == m_themes[i].Id) {
				m_temporaryThemes.Add(m_themes[i]);

				if(setAsDefault) {
					if(firstTime) {
						m_themeDefault = m_themes[i];
						SetTheme(m_themes[i]);
						SetCurrentThemeAsSelected();
						DoThemeChangeEffect();
					}else {
						SetThemeToSelected();
					}
				}
			}
		}
	}

	private static void DoThemeChangeEffect() {
		Game.Entities.SpawnParticle(ParticleDefines.ROLLOVER_FLASH, new Vector3(Game.Camera.Position.x, Game.Camera.Position.y,1));
		Sound.Play(SoundDefines.THEME_TRANSFORM);
	}

	/// <summary>
	/// After dropping temporary items the default returns to themes[0], and the player is moved off
	/// the current theme only if it is not permanently unlocked.
	/// </summary>
	public void ClearTemporaryItems() {
		ClearTemporaryCharacters();
		m_temporaryThemes.Clear();
		m_themeDefault = GetNormalDefaultTheme();
		if(IsThemeUnlocked(CurrentTheme) == false) {
			SetTheme(GetNormalDefaultTheme());
			SetCurrentThemeAsSelected();
			DoThemeChangeEffect();
		}
	}

	/// <summary>
	/// Returns True if the player was switched back to the default character
	/// </summary>
	/// <returns></returns>
	public bool ClearTemporaryCharacters() {
		// The player falls back to monkey only if their current template is not permanently
		// unlocked.
		m_temporaryCharacters.Clear();
		if(Game.Player != null && Game.Player.Template.IsUnlocked() == false) {
			DoCharacterDisappearEffect();
			Game.Player.SwitchCharacter(GetCharacterTemplate("monkey"));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sets hold at most five characters; extra or orphaned characters are logged and left out of
	/// any set but stay in the locked or unlocked lists.
	/// </summary>
	private void AddToSet(CharacterTemplate tpl) {
		var set = GetCharacterSet(tpl.m_characterSet);
		if(set.NotNull() && set.GetNumCharacters() < 5) {
			set.AddCharacter(tpl);
		}else if(set.NotNull()) {
			Debug.Log("Cant add " + tpl.Id + " Set " + set.Id + " is full! ");
		}
		else {
			Debug.Log("Cant add " + tpl.Id + " Set " + tpl.m_characterSet + " nonexistent! ");
		}
	}

	public void AddSessionCoins(int toAdd) {
		m_sessionCoins += toAdd;
	}

	/// <summary>
	/// Moves the run's coins into the "cn" balance, clears the saved session total and forces a
	/// full save.
	/// </summary>
	public void ApplySessionCoins() {
		var apply = ChangeCoins(m_sessionCoins);
		m_sessionCoins = 0;		
		SaveSessionCoins();
		Game.Instance.SaveData(true);
	}

	/// <summary>
	/// The callback runs only on success; when the balance is short, it only logs an error and
	/// never calls back, so callers should check CanAfford first.
	/// </summary>
	public void SpendCoins(int coins, Action<bool> completeCallback = null) {
			if(m_currencies["cn"].GetBalance() >= coins) {
				ChangeCoins(-coins);
				if(completeCallback != null) {
					completeCallback(true);
				}
				Sound.Play(m_soundSpend);
			}else {
				Debug.LogError("Inventory SpendCoins. Cant Afford " + coins + " Check CanAfford First");
			}
	}

	public void DebugStealCoins() {
		ChangeCoins(-m_currencies["cn"].GetBalance());
	}

	/// <summary>
	/// Records the pre-change balance in m_totalCoinsPrev, applies the change tagged "session", and
	/// returns the new balance after flagging a sync if anything is unsynced.
	/// </summary>
	private int ChangeCoins(int coinDiff) {
		var currency = m_currencies["cn"];
		m_totalCoinsPrev = currency.GetBalance();
		currency.ModifyBalance(coinDiff, "session");
		TriggerSyncTransactions();
		return currency.GetBalance();
	}

	/// <summary>
	/// Unknown currency codes read as a balance of 0, so they only pass when cost is 0 or below.
	/// </summary>
	internal bool CanAfford(string currency, int cost) {
		int balance = GetCurrency(currency);
		return balance >= cost;
	}

	internal int GetCurrency(string currencyCode) {
		ServerCurrency cur = null;
		if(m_currencies.TryGetValue(currencyCode, out cur)) {
			return cur.GetBalance();
		}
		Debug.LogError("Unknown currency " + currencyCode);
		return 0;
	}

	/// <summary>
	/// Adds enough to make the session total multBy times its value, e.g. 40 coins with multBy 3
	/// adds 80 for a total of 120; returns only the added part.
	/// </summary>
	internal int RewardMultiplySessionCoins(int multBy) {
		var diff = m_sessionCoins * (multBy - 1);
		AddSessionCoins(diff);
		return diff;
	}

	internal void RewardCoins(int coins) {
		AddSessionCoins(coins);
	}

	internal void CoinsPurchased(int amount) {
		ChangeCoins(amount);
	}

	internal void CoinsWon(int amount) {
		ChangeCoins(amount);
	}

	/// <summary>
	/// Themes are unlocked and applied at once; other non-coin prizes become game bonus currency
	/// tagged "pachinko".
	/// </summary>
	internal void AwardNonCharacterPrize(NonCharacterPrizes bonusType, int num, string id = null) {
		if(bonusType == NonCharacterPrizes.COINS) {
		}
		else if (bonusType == NonCharacterPrizes.THEME) {
			UnlockTheme(id, false);
			SetTheme(id);
		}
		else {
			var bType = PrizeToGameBonus(bonusType);
			AwardGameBonus(bType, num, "pachinko");
		}
	}

	/// <summary>
	/// Only enum values that index m_gameBonus are awarded; others are ignored instead of clamped
	/// as in IsBonusActive.
	/// </summary>
	private void AwardGameBonus(GameBonus gameBonus, int num, string source) {
		if(m_gameBonus.InRange((int)gameBonus)) {
			var newValue = m_gameBonus[(int)gameBonus].Award(num, source);
			TriggerSyncTransactions();
		}
	}
	#region Themes
	/// <summary>
	/// Returns true only when the theme's save value was 0 before, so repeat unlocks report false.
	/// The Id comparison is needed because GetTheme returns the default for unknown ids.
	/// </summary>
	public bool UnlockTheme(string themeId, bool fromCloud = false) {
		if(themeId == "themeChallenge") {
			return false;			
		}
		var wonNewTheme = false;
		var newTheme = GetTheme(themeId);
		if(newTheme.NotNull() && newTheme.Id == themeId) {

			if(Game.Save.GetIntValue(themeId) == 0) {
				wonNewTheme = true;
				if(fromCloud == false) {
					Game.Backend.WinItem(themeId, null);
				}
			}
			Game.Save.SetIntValue(themeId, 1);
		}else {
			Debug.LogError("UnlockTheme: unknown theme " + themeId);
		}
		UpdateUnlockedThemes();
		return wonNewTheme;
	}

	private void UpdateUnlockedThemes() {
		m_unlockedThemes.Clear();
		for(int i=0; i<m_themes.Count; i++) {
			if (m_themes[i] == null) {
				Debug.LogError("UpdateUnlockedThemes Missing Theme!!!");
			}
			// Index 0 counts as unlocked whatever the save holds; other themes need a positive
			// save value keyed by their Id.
			if (i == 0 || Game.Save.GetIntValue(m_themes[i].Id) > 0) {
				m_unlockedThemes.Add(m_themes[i]);
			}
		}
	}

	/// <summary>
	/// Prizes without a bonus mapping return GameBonus.TOTAL.
	/// </summary>
	public static GameBonus PrizeToGameBonus(NonCharacterPrizes bonusType) {
		switch(bonusType) {
			case NonCharacterPrizes.AUTO_REVIVE:
				return GameBonus.AUTO_REVIVE;
			case NonCharacterPrizes.HEAD_START:
				return GameBonus.HEAD_START;
		}
		return GameBonus.TOTAL;
	}

	#endregion
	#region Debug
	internal void DebugUnlockAll() {
		var characterList = Game.Entities.GetTemplateList("character");
		foreach(var entry in characterList) {
			var tpl = entry as CharacterTemplate;
			if(tpl.IsPlayable) {
				UnlockCharacter(tpl.Id, false);
			}
		}
	}
	#endregion
	/// <summary>
	/// Draws from the unlocked list and redraws whenever the pick is "magicOrb", so that character
	/// is never returned; the result is also kept as LastSelectedRandomCharacter.
	/// </summary>
	internal CharacterTemplate GetRandomUnlocked() {
		CharacterTemplate kong = null;
		do {
			kong = m_unlockedCharacters[UnityEngine.Random.Range(0, m_unlockedCharacters.Count)];
		} while (kong.Id == "magicOrb");
		m_lastSelectedRandomCharacter = kong;
		return kong;
	}

	internal CharacterTemplate GetCharacterTemplate(string id) {
		return Game.Entities.GetTemplate<CharacterTemplate>("character", id);
	}

	public void SetThemeToSelected() {

		// SetTheme already ignores an unchanged theme; this comparison also avoids firing the
		// change callback in that case.
		if(m_currentTheme != GetSelectedTheme()) {
			SetTheme(GetSelectedTheme());
		}
	}

	/// <summary>
	/// Applies every theme whose Id matches; unknown ids do nothing.
	/// </summary>
	public void SetTheme(string themeId, string forceMusicVariant = null) {
		for(int i=0; i<m_themes.Count; i++) {
			if(m_themes[i].Id == themeId) {
				SetTheme(m_themes[i], forceMusicVariant);
			}
		}
	}

	/// <summary>
	/// The new theme's assets load before the old ones unload. Passing the current theme only
	/// re-fires OnThemeChangedAction. The selection is saved and live characters notified only for
	/// unlocked or temporary themes.
	/// </summary>
	public void SetTheme(ThemeTemplate theme, string forceMusicVariant = null) {
		var old = m_currentTheme;
		if(theme != old) {
			m_currentTheme = theme;
			m_currentTheme.LoadAssets();
			if(old.NotNull()) {
				old.UnloadAssets();
			}
			OnThemeChangedAction(m_currentTheme);
			if(IsThemeUnlocked(theme, true)) {
				SetCurrentThemeAsSelected();

				List<EntityBase>.Enumerator entities;
				if(Game.Entities.GetActiveEntities("character", out entities)) {
					while(entities.MoveNext()) {
						var cha = entities.Current as Character;
						cha.OnThemeChanged(theme);
					}
				}
			}

			if (Game.MusicManager.NotNull()) {
				if (forceMusicVariant.IsNullOrEmpty()) {
					// Unlocked themes and the one named "themeChallenge" get "songAmbient"; other
					// themes get "songMain" unless a variant is forced.
					if (IsThemeUnlocked(theme, true) || theme.name == "themeChallenge") {
						Game.MusicManager.PlayMusic("songAmbient");
					}
					else {
						Game.MusicManager.PlayMusic("songMain");
					}
				}
				else {
					Game.MusicManager.PlayMusic(forceMusicVariant);
				}
			}
		}else {
			OnThemeChangedAction(theme);
		}
	}

	/// <summary>
	/// Temporary themes that are also permanently unlocked are subtracted once, e.g. 3 unlocked
	/// plus 2 temporary with one overlap gives 4.
	/// </summary>
	public int GetNumUnlockedThemes(bool includeTemporaryThemes = false) {
		var sum = m_unlockedThemes.Count;
		if(includeTemporaryThemes) {
			sum += m_temporaryThemes.Count;
			for(int i=0; i<m_temporaryThemes.Count; i++) {
				for(int j=0; j<m_unlockedThemes.Count; j++) {
					if(m_temporaryThemes[i] == m_unlockedThemes[j]) { // counted twice
						sum--;
					}
				}
			}
		}
		return sum;
	}

	/// <summary>
	/// Compares template references; the string overload below compares Ids instead.
	/// </summary>
	public bool IsThemeUnlocked(ThemeTemplate theme, bool includeTemporaryThemes = false) {
		for(int i=0; i<m_unlockedThemes.Count; i++) {
			if(theme == m_unlockedThemes[i]) {
				return true;				
			}
		}
		if(includeTemporaryThemes) {
			for (int i = 0; i < m_temporaryThemes.Count; i++) {
				if (theme == m_temporaryThemes[i]) {
					return true;
				}
			}
		}
		return false;
	}

	public bool IsThemeUnlocked(string themeId, bool includeTemporaryThemes = false) {
		for (int i = 0; i < m_unlockedThemes.Count; i++) {
			if (themeId == m_unlockedThemes[i].Id) {
				return true;
			}
		}
		if (includeTemporaryThemes) {
			for (int i = 0; i < m_temporaryThemes.Count; i++) {
				if (themeId== m_temporaryThemes[i].Id) {
					return true;
				}
			}
		}
		return false;
	}

	public bool IsDefaultTheme(ThemeTemplate theme) {
		return theme == GetCurrentThemeDefault();
	}

	internal void SetCurrentThemeAsSelected() {
		Game.Save.SetStringValue(GameSave.KeyString.SELECTED_THEME, m_currentTheme.Id);
	}

	/// <summary>
	/// True while a special prize is still locked and its intro event has not been registered.
	/// </summary>
	public bool NeedsPachinkoSpecialPrompt() {
		return GetPachinkoSpecialPrize().NotNull() && Game.Save.FirstTimeEvents.IsTutorialEventRegistered("pachinkoSpecial") == false;
	}

	/// <summary>
	/// Once the prize character is unlocked, this returns null and the special prize counts as
	/// finished.
	/// </summary>
	public CharacterTemplate GetPachinkoSpecialPrize() {
		if(m_pachinkoSpecialPrize.NotNull() && Game.Inventory.IsCharacterUnlocked(m_pachinkoSpecialPrize.Id) == false) {
			return m_pachinkoSpecialPrize;
		}
		return null;
	}

	/// <summary>
	/// With no active special prize every id reads as already collected, so
	/// AddPachinkoCollectibleUnique stores nothing.
	/// </summary>
	public bool HasPachinkoCollectibleUnique(string id) {
		return GetPachinkoSpecialPrize().IsNull() || m_pachinkoCollectibles.HasField(id);
	}

	internal void AddPachinkoCollectibleUnique(string id) {
		if(HasPachinkoCollectibleUnique(id) == false) {
			m_pachinkoCollectibles.AddField(id , 1);
			Game.Save.SetStringValue(GameSave.KeyString.PACHINKO_COLLECTIBLES, m_pachinkoCollectibles.ToString());
		}
	}

	internal void ClearSpecialPachinkoUniques() {
		m_pachinkoCollectibles.Clear();
		Game.Save.SetStringValue(GameSave.KeyString.PACHINKO_COLLECTIBLES, string.Empty);
	}

	internal int GetNumPachinkoCollectibleUnique() {
		if(m_pachinkoCollectibles.NotNull() && m_pachinkoCollectibles.list.NotNull()) {
			return m_pachinkoCollectibles.list.Count;
		}
		return 0;
	}

	private void DelayedMusicOn() {
		if(Game.State.IsPlaying) {
			Game.MusicManager.PlayMusic(Game.Inventory.CurrentTheme.GetMusicMain());
		}
	}

	#region Hats

	/// <summary>
	/// Expects a JSON object mapping character Id to hat name; keys and values are read in parallel
	/// by index and converted with HatDefines.ToHatId.
	/// </summary>
	private void LoadHatEquips() {
		var json = Game.Save.GetStringValue(GameSave.KeyString.EQUIPPED_HATS);
		if(json.NotNullOrEmpty()) {
			var jsonObj = JSONObject.Create(json);
			if(jsonObj.NotNull() && jsonObj.list.NotNull()) {
				for(int i=0; i<jsonObj.list.Count; i++) {
					m_characterHats.Add(jsonObj.keys[i], HatDefines.ToHatId(jsonObj.list[i].str));
				}
			}
		}
	}

	/// <summary>
	/// Writes each currency, then rebuilds the equipped-hat JSON from m_characterHats, leaving out
	/// characters set to NONE.
	/// </summary>
	public void Save() {
		// currencies
		{
			foreach (var item in m_currencies.Values) {
				item.Save();
			}
		}
		// hats
		{
			var jsonObj = JSONObject.Create();
			foreach (var entry in m_characterHats) {
				if (entry.Value != HatDefines.HatId.NONE) {
					jsonObj.SetField(entry.Key, HatDefines.ToString(entry.Value));
				}
			}
			Game.Save.SetStringValue(GameSave.KeyString.EQUIPPED_HATS, jsonObj.ToString());
		}
	}

	/// <summary>
	/// An equipped entry for a hat the character does not own reads as NONE.
	/// </summary>
	internal HatDefines.HatId GetHatEquipped(CharacterTemplate template) {
		HatDefines.HatId hatId;
		if(m_characterHats.TryGetValue(template.Id, out hatId) && HasCharacterGotHat(template, hatId)) {
			return hatId;
		}
		return HatDefines.HatId.NONE;
	}

	internal void SetHatEquipped(CharacterTemplate Template, HatDefines.HatId hat) {
		m_characterHats[Template.Id] = hat;
	}

	/// <summary>
	/// Tries up to seven successive hat indices after the equipped one, each passed through Wrap
	/// with bounds 0 and TOTAL, and equips the first one the character owns and supports.
	/// </summary>
	internal bool SetEquippedHatNext(CharacterTemplate template) {
		var hatIdx = (int)GetHatEquipped(template);
		var maxTries = 7;
		do {
			maxTries--;
			hatIdx++;
			hatIdx = hatIdx.Wrap(0,(int)HatDefines.HatId.TOTAL);
			var newHat = (HatDefines.HatId)hatIdx;
			if(HasCharacterGotHat(template, newHat) && template.HasHatSupport(newHat)) {
				break;
			}
		}while(maxTries > 0);
		if (maxTries > 0) {
			SetHatEquipped(template, (HatDefines.HatId)hatIdx);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs the same search as SetEquippedHatNext but only reports whether a hat was found, without
	/// equipping it.
	/// </summary>
	internal bool HasOtherHats(CharacterTemplate template) {
		var hatIdx = (int)GetHatEquipped(template);
		var maxTries = 7;
		do {
			maxTries--;
			hatIdx++;
			hatIdx = hatIdx.Wrap(0,(int)HatDefines.HatId.TOTAL);
			var newHat = (HatDefines.HatId)hatIdx;
			if (HasCharacterGotHat(template, newHat) && template.HasHatSupport(newHat)) {
				break;
			}
		}while(maxTries > 0);
		if (maxTries > 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Uses the live player when present; otherwise it uses the selected character, unless the
	/// random choice is selected, in which case it logs and returns false.
	/// </summary>
	public bool HasCurrentCharacterGotHat(HatDefines.HatId hat) {
		var cCharacter = Game.Player;
		if(cCharacter.NotNullOrDespawned()) {
			return HasCharacterGotHat(cCharacter.Template, hat);
		}
		if(Game.Instance.HasRandomCharacterSelected() == false) {
			var selectedCharId = Game.Instance.GetSelectedCharacter();
			var template = Game.Entities.GetTemplate<CharacterTemplate>("character", selectedCharId);
			if(template.NotNull()) {
				return HasCharacterGotHat(template, hat);
			}
		}
		Debug.LogError("HasCurrentCharacterGotHat No Current Character! " + (Game.Instance.HasRandomCharacterSelected() ? "Orb Selected" : string.Empty));
		return false;
	}

	public bool HasLastUsedCharacterGotHat(HatDefines.HatId hat) {
		var cCharacter = m_lastUsedCharacter;
		if(cCharacter.NotNull()) {
			return HasCharacterGotHat(cCharacter, hat);
		}
		Debug.LogError("HasLastUsedCharacterGotHat No Current Character!");
		return false;
	}

	private bool HasCharacterGotHat(CharacterTemplate template, HatDefines.HatId hat) {
		return template.NotNull() && template.HasGotHat(hat);
	}
	
	/// <summary>
	/// Returns true when there is no live player. Only supported, naturally occurring hats are
	/// checked.
	/// </summary>
	internal bool HasCurrentCharacterGotAllNaturalHats() {
		var cCharacter = Game.Player;
		if(cCharacter.NotNullOrDespawned()) {
			for(int i=(int)HatDefines.HatId.FIRST_NON_NULL;i<(int)HatDefines.HatId.TOTAL;i++) {
				if(IsNaturallyOccuring((HatDefines.HatId)i) && cCharacter.Template.HasHatSupport((HatDefines.HatId)i) && cCharacter.Template.HasGotHat((HatDefines.HatId)i) == false) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Starts at FIRST_NON_NULL so NONE is never offered; returns NONE when every eligible hat is
	/// owned.
	/// </summary>
	internal HatDefines.HatId GetRandomLockedHat(CharacterTemplate template) {
		var lockedList = new List<HatDefines.HatId>();
		for (int i = (int)HatDefines.HatId.FIRST_NON_NULL; i < (int)HatDefines.HatId.TOTAL; i++) {
			if (template.HasHatSupport((HatDefines.HatId)i) && !HasCharacterGotHat(template, (HatDefines.HatId)i) && IsNaturallyOccuring((HatDefines.HatId)i)) {
				lockedList.Add((HatDefines.HatId)i);
			}
		}
		if (lockedList.Count > 0) {
			return lockedList[UnityEngine.Random.Range(0, lockedList.Count)];
		}
		return HatDefines.HatId.NONE;
	}

	private bool IsNaturallyOccuring(HatDefines.HatId hatId) {
		for(int i=0;i<m_naturallyOccurringHats.Length; i++) {
			if(hatId == m_naturallyOccurringHats[i]) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Starts at index 0, so NONE can be picked whenever the character supports and has it.
	/// </summary>
	internal HatDefines.HatId GetRandomUnlockedHatIncludingNoHat(CharacterTemplate template) {
		var unlockedList = new List<HatDefines.HatId>();
		for(int i=0;i<(int)HatDefines.HatId.TOTAL;i++) {
			if(template.HasHatSupport((HatDefines.HatId)i) && HasCharacterGotHat(template, (HatDefines.HatId)i)) {
				unlockedList.Add((HatDefines.HatId)i);				
			}
		}
		if(unlockedList.Count > 0) {
			return unlockedList[UnityEngine.Random.Range(0, unlockedList.Count)];
		}
		return HatDefines.HatId.NONE;
	}

	/// <summary>
	/// Builds a mask holding just this hat's bit; it is applied only if the character is already
	/// unlocked, so a hat never unlocks a locked character. Active collectibles are refreshed
	/// either way.
	/// </summary>
	internal void UnlockHat(CharacterTemplate template, HatDefines.HatId unlockBit) {
		if(template.NotNull()) {
			var serverData = 0;
			HatDefines.AddHatBit(ref serverData, unlockBit);
			if(IsCharacterUnlocked(template.Id)) {
				UnlockCharacter(template, false, serverData);
			}
			Game.Level.CurrentSpawner.RefreshActiveCollectibles();
		}
	}
	#endregion
	#region cloud sync 

	/// <summary>
	/// Applies characters and themes from an old save only when that save is not marked as synced,
	/// with fromCloud true so nothing is sent back; returns true if either map had entries.
	/// </summary>
	internal bool LegacyCloudSyncGoogle(GoogleSaveManager.GoogleSaveDataJSON saveJSON) {
		{ // Legacy saves with characters and themes
			if (saveJSON.doneLegacySync == false) {
				bool dirty = false;

				if (saveJSON.characters != null) {
					if (saveJSON.characters.Count > 0) {
						foreach (var kv in saveJSON.characters) {
							UnlockCharacter(kv.Key, true, kv.Value);
						}
						dirty = true;
					}
				}

				if (saveJSON.themes != null) {
					if (saveJSON.themes.Count > 0) {
						foreach (var kv in saveJSON.themes) {
							UnlockTheme(kv.Key, true);
						}
						dirty = true;
					}
				}

				return dirty;
			}
		}
		return false;
	}

	/// <summary>
	/// Appends locked characters from normal sets that already have an owned member to the caller's
	/// list and returns how many such sets added at least one.
	/// </summary>
	internal int GetLockedCharsInOpenNormalSets(List<CharacterTemplate> lockedCharactersInOpenSets) {
		int openSets = 0;
		for (int i = 0; i < m_characterSets.Count; i++) {
			if (m_characterSets[i].IsNormal && m_characterSets[i].HasACharacterUnlocked()) {
				var numAdded = m_characterSets[i].GetLockedCharactersInSet(lockedCharactersInOpenSets);
				if (numAdded > 0) {
					openSets++;
				}
			}
		}
		return openSets;
	}

	/// <summary>
	/// Position in the entity template list, or -1 when no template has that Id;
	/// GetCharacterByIndex reverses it and returns null out of range.
	/// </summary>
	internal int GetCharacterIndex(string p) {
		var list = Game.Entities.GetTemplateList("character");
		for (int i = 0; i < list.Count; i++) {
			if (list[i].Id == p) {
				return i;
			}
		}
		return -1;
	}
	internal string GetCharacterByIndex(int i) {
		var list = Game.Entities.GetTemplateList("character");
		if(i < list.Count && i >= 0) {
			return list[i].Id;
		}
		return null;
	}

	/// <summary>
	/// Snapshots the local unlocked characters and themes, applies each server item with fromCloud
	/// true, and strikes matches from the snapshot. What remains is only owned locally and is added
	/// to inventorySync.newItems for upload. Returns null when items is null, after any clearing
	/// has already happened.
	/// </summary>
	public BackendManager.InventorySync SyncInventoryFromCloud(List<ItemInstance> items, BackendManager.InventorySync inventorySync, bool clearExisting) {
		if(clearExisting) {
			ClearSavedItems();
		}
		if(items.NotNull()) {
			var unlockedCharactersBeforeSync = new List<CharacterTemplate>(UnlockedCharacters.Count);
			for(int i=0; i<UnlockedCharacters.Count;i++) {
				unlockedCharactersBeforeSync.Add(UnlockedCharacters[i]);
			}
			var unlockedThemesBeforeSync = new List<ThemeTemplate>(UnlockedThemes.Count);
			for (int i = 0; i < UnlockedThemes.Count; i++) {
				unlockedThemesBeforeSync.Add(UnlockedThemes[i]);
			}
			for(int i=0; i<items.Count; i++) {
				var inst = items[i];
				if(inst.ItemClass == "theme") {
					var theme = GetTheme(inst.ItemId);
					if(theme.NotNull()) {
						if (Game.Inventory.UnlockTheme(theme.Id, true)) {
							Debug.Log("CloudSyncGoogle Local Unlocked Theme" + theme.Id);
						}
						// remove from local out of sync list
						for (int j = 0; j < unlockedThemesBeforeSync.Count; j++) {
							var unlocksTheme = unlockedThemesBeforeSync[j];
							if (unlocksTheme.Id == theme.Id) {
								unlockedThemesBeforeSync.RemoveAt(j);
								break;
							}
						}
					}
				}else if(inst.ItemClass.ComparePrefix("kong")) {
					var hat = HatDefines.HatId.NONE;
					var unlockBits = 1;
					if(items[i].CustomData.NotNull()) {
						// Server items always grant bit 1, plus any hat bits decoded from
						// CustomData.
						unlockBits |= HatDefines.GetBitsItemCustomData(items[i].CustomData, ref hat);
					}
					var chaTpl = GetCharacterById(inst.ItemId );
					// remove from local out of sync list
					for(int j=0; j<unlockedCharactersBeforeSync.Count; j++) {
						var unlocksCar = unlockedCharactersBeforeSync[j];
						if(unlocksCar.Id == inst.ItemId) {
							// Because unlockBits is at least 1, any matching local entry is
							// removed from the snapshot.
							if (unlocksCar.GetUnlockBits() == 0 || unlockBits > 0) { // if unlocked or granted
								unlockedCharactersBeforeSync.RemoveAt(j);
								break;
							}
						}
					}
					var awardedBits = Game.Inventory.UnlockCharacter(inst.ItemId, true, unlockBits);
				}
			}
			Game.Offers.ValidatePrizes();
			for (int i = 0; i < unlockedCharactersBeforeSync.Count; i++) {
				var newItem = new BackendManager.InventorySync.Item();
				newItem.id = unlockedCharactersBeforeSync[i].Id;
				newItem.customData = HatDefines.GetCustomDataFromBits(unlockedCharactersBeforeSync[i].GetUnlockBits());
				inventorySync.newItems.Add(newItem);
			}
			for (int i = 0; i < unlockedThemesBeforeSync.Count; i++) {
				// The normal default theme is always unlocked locally, so it is never reported as
				// a new item.
				if (unlockedThemesBeforeSync[i] != Game.Inventory.GetNormalDefaultTheme()) { // its default
					var newItem = new BackendManager.InventorySync.Item();
					newItem.id = unlockedThemesBeforeSync[i].Id;
					newItem.customData = HatDefines.GetCustomDataFromBits(1);
					inventorySync.newItems.Add(newItem);
				}
			}
			return inventorySync;
		}
		return null;
	}

	/// <summary>
	/// Clears and saves every owned character's bits before rebuilding the lists, then zeroes saved
	/// theme values; themes[0] stays unlocked after the rebuild.
	/// </summary>
	private void ClearSavedItems() {
		for (int i = 0; i < m_unlockedCharacters.Count; i++) {
			var cha = m_unlockedCharacters[i];
			cha.ClearUnlocks();
			Game.Save.SetIntValue(cha.Id, cha.GetUnlockBits());
		}
		InitCharacterLists();
		for (int i = 0; i < m_unlockedThemes.Count; i++) {
			var theme = m_unlockedThemes[i];
			Game.Save.SetIntValue(theme.Id, 0);
		}
		UpdateUnlockedThemes();
	}

	internal int NumUnlockedCharacters() {
		return m_unlockedCharacters.Count;
	}

	internal void SetLastUsedCharacter(CharacterTemplate kong) {
		m_lastUsedCharacter = kong;
	}

	internal void AwardCrownOnLastUsed() {
		AwardCrownOnCharacter(m_lastUsedCharacter);
	}

	/// <summary>
	/// Grants the crown hat (only applied if the character is unlocked) and equips it even when the
	/// grant did nothing.
	/// </summary>
	internal void AwardCrownOnCharacter(CharacterTemplate character) {
		if (character.NotNull()) {
			UnlockHat(character, HatDefines.HatId.CROWN);
			SetHatEquipped(character, HatDefines.HatId.CROWN);
		}
	}
	#endregion
	#region Get Code
	BackendManager.CloudGiftInfo m_pendingCloudGift = null;
	internal void SetCloudGift(BackendManager.CloudGiftInfo giftInfo, string json) {
		m_pendingCloudGift = giftInfo;
		Game.Save.SetStringValue(GameSave.KeyString.PENDING_GIFT, json);
	}

	internal BackendManager.CloudGiftInfo GetPendingGift() {
		return m_pendingCloudGift;
	}

	/// <summary>
	/// Clears both the in-memory gift and its saved JSON.
	/// </summary>
	internal void ApplyCloudGift() {
		SetCloudGift(null, string.Empty);
	}
	#endregion


	/// <summary>
	/// Only currencies present in both maps are updated; codes the server sends that are not held
	/// locally are ignored.
	/// </summary>
	internal void UpdateCurrenciesFromServer(Dictionary<string, int> dictionary, bool clearUnsynced) {
		foreach(var kv in m_currencies) {
			if (dictionary.ContainsKey(kv.Key)) {
				kv.Value.OnInitialSync(dictionary[kv.Key], clearUnsynced);
			}
		}
		OnCurrenciesUpdated();
	}

	internal void TriggerSyncTransactions() {
		foreach(var item in m_currencies.Values) {
			if(item.HasUnsynced()) {
				m_needsCurrencySync = true;
				break;
			}
		}
	}

	private void SyncTransactions() {
		// The flag is cleared before the request, so changes made while it is in flight flag a new
		// sync. Results update only currencies held locally, and listeners hear about it only when
		// the result has transactions.
		m_needsCurrencySync = false;
		Game.Backend.SyncTransactions(m_currencies, (result) => {
			if(result.NotNull() && result.transactions.NotNull()) {
				for (int i = 0; i < result.transactions.Length; i++) {
					var res = result.transactions[i];
					if(m_currencies.ContainsKey(res.VirtualCurrency)) {
						m_currencies[res.VirtualCurrency].OnBalanceSync(res);
					}
				}
				OnCurrenciesUpdated();
			}
		});
	}

	/// <summary>
	/// Per-session view of one bonus currency: the balance is the count, and each record can be
	/// used at most once per session until InitSession.
	/// </summary>
	public class GameBonusRecord {
		private bool m_usedThisSession = false;
		public bool UsedThisSession { get { return m_usedThisSession; } }

		private ServerCurrency m_currency;
		public GameBonusRecord(ServerCurrency currency) {
			m_currency = currency;
		}

		public int Consume() {
			m_usedThisSession = true;
			m_currency.ModifyBalance(-1, "session");
			return m_currency.GetBalance();
		}

		public bool IsActive() {
			return GetCount() > 0 && m_usedThisSession == false;
		}

		public int GetCount() {
			return m_currency.GetBalance();
		}

		public void InitSession() {
			m_usedThisSession = false;
		}

		internal int Award(int num, string source) {
			m_currency.ModifyBalance(num, source);
			return GetCount();
		}

		/// <summary>
		/// Marks the bonus used for the session without spending currency.
		/// </summary>
		internal void ConsumeUnlimited() {
			m_usedThisSession = true;
		}
	}
}
