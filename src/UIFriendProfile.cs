/*
 * Fills a friend's profile panel from a PlayFab id and a packed score, picking one of four layouts
 * by ModeType, and lets the player send that friend a challenge. Show has to run first: it stores
 * the id that OnChallengeFriend later sends to and initialises the three buttons. In every mode it
 * decodes a set score into a time, a character index and a hat for the shared friend character
 * render. OnChallengeFriend disables the send button while the backend request runs, and
 * OnChallengeFriendComplete then either marks the challenge as sent or re-enables the button.
 * OnDisable hands the shared render back.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIFriendProfile : MonoBehaviour
{
	/// <summary>
	/// NEW_CHALLENGE and CHALLENGED show the challenge info panel, while NEW_CHALLENGE_BEATEN and
	/// NORMAL show the today info panel. Each mode also chooses its own set of visible buttons in
	/// Show.
	/// </summary>
	public enum ModeType
	{
		NORMAL,
		NEW_CHALLENGE,
		CHALLENGED,
		NEW_CHALLENGE_BEATEN
	}

	[SerializeField]
	private GameObject m_todayInfo;

	[SerializeField]
	private GameObject m_challengeInfo;

	[SerializeField]
	private Text m_profileName;

	[SerializeField]
	private Text m_profileScore;

	[SerializeField]
	private Text m_profileScoreChallenge;

	[SerializeField]
	private Text m_profileStatusChallenge;

	[SerializeField]
	private Text m_profileTotalStars;

	[SerializeField]
	private Text m_profileStatus;

	[SerializeField]
	private RawImage m_profilePic;

	[SerializeField]
	private UIButton m_sendChallengeButton;

	[SerializeField]
	private Text m_sendChallengeButtonText;

	[SerializeField]
	private UIButton m_continueButton;

	[SerializeField]
	private UIButton m_backButton;

	/// <summary>
	/// Written by Show and read by OnChallengeFriend as the request target, so the send button only
	/// works after Show has run.
	/// </summary>
	private string m_playerId;

	private long m_rawScore;

	/// <summary>
	/// Localisation terms for the send button label. DEFAULT is restored whenever the button
	/// becomes pressable again, and SENT is used while a challenge to this friend is pending.
	/// </summary>
	private const string CHALLENGE_STRING_DEFAULT = "GAME/SEND_CHALLENGE";

	private const string CHALLENGE_STRING_SENT = "GAME/CHALLENGE_SENT";

	private ModeType m_currentMode;

	internal void Show(string playfabId, long rawScore, ModeType mode)
	{
		// The buttons are initialised before any EnableButton or DisableButton call further down
		// in this method.
		m_backButton.Init();
		m_sendChallengeButton.Init();
		m_continueButton.Init();
		m_currentMode = mode;
		base.gameObject.SetActive(true);
		m_rawScore = rawScore;
		m_playerId = playfabId;
		string playerNameByPlayFabId = Game.Backend.GetPlayerNameByPlayFabId(playfabId);
		m_profileName.text = playerNameByPlayFabId;
		m_profilePic.texture = Game.Backend.GetFriendPic(playfabId);
		if (mode == ModeType.NEW_CHALLENGE || mode == ModeType.CHALLENGED)
		{
			m_todayInfo.SetActive(false);
			m_challengeInfo.SetActive(true);
			// A rawScore equal to SCORE_UNSET is never decoded; a localised placeholder is shown
			// in place of a time. DecodeScore splits the packed value into a time, a character
			// index and a hat, and these drive the friend's character render.
			if (rawScore != GameServicesDefines.SCORE_UNSET)
			{
				int kong;
				HatDefines.HatId hat;
				int score;
				CharacterDefines.DecodeScore(rawScore, out score, out kong, out hat);
				m_profileScoreChallenge.text = UILeaderboard.FormatTime(score);
				Game.Level.FriendKongRender.Show(Game.Inventory.GetCharacterByIndex(kong), hat);
				// Only a fresh challenge makes the rendered character cheer.
				if (mode == ModeType.NEW_CHALLENGE)
				{
					Game.Level.FriendKongRender.CheerKong();
				}
			}
			else
			{
				m_profileScoreChallenge.text = StringTable.Localise("GAME/SCORE_UNSET");
			}
			string text = StringTable.Localise(TermDefines.CHALLENGE_RECEIVED);
			// If the localised term is null or empty, the previous status text is left in place.
			// Otherwise the friend's name fills the {0} placeholder.
			if (text.NotNullOrEmpty())
			{
				m_profileStatusChallenge.text = string.Format(text, playerNameByPlayFabId);
			}
			// A fresh challenge offers only Continue. An already-challenged friend gets Back plus
			// a Send button that is shown but disabled.
			if (mode == ModeType.NEW_CHALLENGE)
			{
				m_backButton.transform.parent.gameObject.SetActive(false);
				m_sendChallengeButton.transform.parent.gameObject.SetActive(false);
				m_continueButton.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				m_backButton.transform.parent.gameObject.SetActive(true);
				m_sendChallengeButton.transform.parent.gameObject.SetActive(true);
				m_sendChallengeButton.DisableButton();
				m_continueButton.transform.parent.gameObject.SetActive(false);
			}
		}
		else if (mode == ModeType.NEW_CHALLENGE_BEATEN)
		{
			m_todayInfo.SetActive(true);
			m_challengeInfo.SetActive(false);
			// When the player has beaten a challenge, the friend's time is shown along with a
			// sting sound and the explode animation. Back is hidden, so the player leaves through
			// Continue or sends a new challenge.
			if (rawScore != GameServicesDefines.SCORE_UNSET)
			{
				int kong;
				HatDefines.HatId hat;
				int score;
				CharacterDefines.DecodeScore(rawScore, out score, out kong, out hat);
				m_profileScore.text = UILeaderboard.FormatTime(score);
				Game.Level.FriendKongRender.Show(Game.Inventory.GetCharacterByIndex(kong), hat);
				Sound.Play(SoundDefines.DAILY_STAR_STING_0);
				Game.Level.FriendKongRender.ExplodeKong();
			}
			else
			{
				m_profileScore.text = StringTable.Localise("GAME/SCORE_UNSET");
			}
			m_profileStatus.text = string.Format(StringTable.Localise(TermDefines.DAILY_FB_CHALLENGE_BEATEN_MSG), playerNameByPlayFabId);
			m_backButton.transform.parent.gameObject.SetActive(false);
			m_sendChallengeButton.transform.parent.gameObject.SetActive(true);
			m_continueButton.transform.parent.gameObject.SetActive(true);
			m_sendChallengeButton.EnableButton();
			m_sendChallengeButtonText.SetLocalisionTerm(CHALLENGE_STRING_DEFAULT);
		}
		else
		{
			m_todayInfo.SetActive(true);
			m_challengeInfo.SetActive(false);
			m_backButton.transform.parent.gameObject.SetActive(true);
			m_sendChallengeButton.transform.parent.gameObject.SetActive(true);
			m_continueButton.transform.parent.gameObject.SetActive(false);
			int friendStars = Game.DailyChallengeManager.GetFriendStars(playfabId);
			// A negative star count from GetFriendStars is shown as "???".
			if (friendStars >= 0)
			{
				m_profileTotalStars.text = friendStars.ToString();
			}
			else
			{
				m_profileTotalStars.text = "???";
			}
			if (rawScore != GameServicesDefines.SCORE_UNSET)
			{
				int kong;
				HatDefines.HatId hat;
				int score;
				CharacterDefines.DecodeScore(rawScore, out score, out kong, out hat);
				m_profileScore.text = UILeaderboard.FormatTime(score);
				Game.Level.FriendKongRender.Show(Game.Inventory.GetCharacterByIndex(kong), hat);
			}
			else
			{
				m_profileScore.text = StringTable.Localise("GAME/SCORE_UNSET");
			}
			// True when the friend has no score, or when the player's best is below the friend's
			// raw value. Both sides are compared in their packed form, not as decoded times.
			bool isPlayerAhead = rawScore == GameServicesDefines.SCORE_UNSET || Game.DailyChallengeManager.GetBestScore() < rawScore;
			// Send is enabled only when today's challenge is completed, the player is ahead, and
			// the backend does not already list this friend as CHALLENGING. Every other case shows
			// the default label on a disabled button.
			if (Game.DailyChallengeManager.IsCompleted() && isPlayerAhead)
			{
				string text = StringTable.Localise("GAME/CHALLENGE_WINNING");
				if (text.NotNullOrEmpty())
				{
					m_profileStatus.text = string.Format(text, playerNameByPlayFabId);
				}
				global::UnityEngine.Debug.Log("Challenge State " + Game.Backend.FacebookChallenges.GetStateByPlayfabId(playfabId));
				if (Game.Backend.FacebookChallenges.GetStateByPlayfabId(playfabId) == BackendManager.FacebookChallengesNew.ChallengeState.CHALLENGING)
				{
					m_sendChallengeButtonText.SetLocalisionTerm(CHALLENGE_STRING_SENT);
					m_sendChallengeButton.DisableButton();
				}
				else
				{
					m_sendChallengeButton.EnableButton();
					m_sendChallengeButtonText.SetLocalisionTerm(CHALLENGE_STRING_DEFAULT);
				}
			}
			else
			{
				string text = StringTable.Localise("GAME/TRY_BEAT_FRIEND");
				if (text.NotNullOrEmpty())
				{
					m_profileStatus.text = string.Format(text, playerNameByPlayFabId);
				}
				m_sendChallengeButtonText.SetLocalisionTerm(CHALLENGE_STRING_DEFAULT);
				m_sendChallengeButton.DisableButton();
			}
		}
	}

	public void OnChallengeFriend()
	{
		BackendManager.FacebookChallengeData challengeData = new BackendManager.FacebookChallengeData();
		// The payload holds the player's best score as GetBestScore returns it, the current
		// challenge seed, and the send time as a UTC DateTime converted with the current culture's
		// default ToString format.
		challengeData.score = Game.DailyChallengeManager.GetBestScore();
		challengeData.challengeSeed = Game.DailyChallengeManager.CurrentChallengeSeed;
		challengeData.sendTime = DateTime.Now.ToUniversalTime().ToString();
		// The current challenge name fills the placeholder of the localised message.
		string challengeMessage = String.Format(StringTable.Localise(TermDefines.DAILY_FB_CHALLENGE_MSG), Game.DailyChallengeManager.CurrentChallengeName);
		global::UnityEngine.Debug.Log("Sending Challenge to " + m_playerId);
		Game.Backend.FacebookSendRequest(m_playerId, challengeMessage, challengeData, OnChallengeFriendComplete);
		// The button is disabled at once so it cannot be pressed again before the callback
		// arrives; the callback sets its final state.
		m_sendChallengeButton.DisableButton();
	}

	/// <summary>
	/// On success the label switches to SENT, the button stays disabled and an analytics event is
	/// reported. On failure the button is re-enabled with the default label so the player can
	/// retry.
	/// </summary>
	private void OnChallengeFriendComplete(bool result)
	{
		global::UnityEngine.Debug.Log("OnChallengeFriendComplete \n" + result);
		if (result)
		{
			m_sendChallengeButtonText.SetLocalisionTerm(CHALLENGE_STRING_SENT);
			m_sendChallengeButton.DisableButton();
			AnalyticsEvents.ReportDailyChallengeFriendChallengeSent();
		}
		else
		{
			m_sendChallengeButton.EnableButton();
			m_sendChallengeButtonText.SetLocalisionTerm(CHALLENGE_STRING_DEFAULT);
		}
	}

	public void OnDisable()
	{
		// Deactivating the panel releases the shared friend render held by Game.Level. This
		// release is skipped while the game is quitting.
		if (!Game.Instance.IsQuitting)
		{
			Game.Level.FriendKongRender.Release();
		}
	}
}
