/*
 * Fills one leaderboard row from a game-services row and sends taps on it back to the owning
 * leaderboard screen. SetInfo must run before the press callbacks, because it stores both the row
 * and the parent that they read; SetParent can also supply the parent. The packed score is
 * unpacked to a time for display. The prize icon comes from game state and the parent screen, not
 * from the row.
 */
using UnityEngine;
using UnityEngine.UI;


public class UILeaderboardEntry : MonoBehaviour
{
	[SerializeField] private GameObject m_backing;
	/// <summary>
	/// Not serialized, so it stays null until SetParent or SetInfo runs.
	/// </summary>
	[System.NonSerialized] private UILeaderboard m_parent;
	[SerializeField] private RawImage m_profilePic = null;
	[SerializeField] private Image m_prizePic;
	[SerializeField] private Text m_playerName = null;
	[SerializeField] private Text m_score = null;

	private GameServices.LeaderboardBase.GameServicesLeaderboardRow m_currentEntry;

	private bool m_isPlayer = false;

	public void SetParent(UILeaderboard parent)
	{
		m_parent = parent;
	}

	#region public variables
	public GameObject Backing
	{
		get
		{
			return m_backing;
		}
	}

	public bool HasProfilePic
	{
		get
		{
			return m_profilePic.texture != null;
		}
	}

	public Image PrizePic
	{
		get
		{
			return m_prizePic;
		}
	}

	public Text PlayerName
	{
		get
		{
			return m_playerName;
		}
	}
	#endregion

	#region ui callbacks
	public void OnPressProfileInfo()
	{
		if (m_isPlayer)
		{
			m_parent.ToPlayerProfile();
		}
		else
		{
			// Only BEATEN, NONE and CHALLENGED_BY open a profile; any other challenge state leaves
			// the tap with no effect.
			switch (Game.Backend.FacebookChallenges.GetStateByFacebookId(m_currentEntry.PlayerId))
			{
			case BackendManager.FacebookChallengesNew.ChallengeState.BEATEN:
			case BackendManager.FacebookChallengesNew.ChallengeState.NONE:
				m_parent.ShowFriendProfile(m_currentEntry.PlayerId, (int)m_currentEntry.Score, UIFriendProfile.ModeType.NORMAL);
				break;
			case BackendManager.FacebookChallengesNew.ChallengeState.CHALLENGED_BY:
				m_parent.ShowFriendProfile(m_currentEntry.PlayerId, (int)m_currentEntry.Score, UIFriendProfile.ModeType.CHALLENGED);
				break;
			}
		}
	}

	public void OnPressWorldAverageInfo()
	{
		m_parent.ToWorldInfo();
	}
	#endregion

	internal void SetInfo(UILeaderboard uiLeaderboard, GameServices.LeaderboardBase.GameServicesLeaderboardRow row, bool isPlayer, bool isWorld = false)
	{
		m_currentEntry = row;
		m_parent = uiLeaderboard;
		PlayerName.text = row.PlayerName;

		// An empty name triggers a friend-list refresh, but the row keeps showing the empty name
		// until SetInfo is called again.
		if (row.PlayerName.IsNullOrEmpty())
		{
			Game.Backend.TriggerFriendListRefresh();
		}

		if (row.Score != GameServicesDefines.SCORE_UNSET)
		{
			int time;
			int characterIndex;
			HatDefines.HatId hat;

			// The stored score packs time, character and hat together; only the time is shown
			// here.
			CharacterDefines.DecodeScore(row.Score, out time, out characterIndex, out hat);

			m_score.text = UILeaderboard.FormatTime(time);
		}
		else
		{
			if (isWorld)
			{
				m_score.text = StringTable.Localise("GAME/CALCULATING");
			}
			else
			{
				m_score.text = StringTable.Localise("GAME/SCORE_UNSET");
			}
		}

		if (m_profilePic != null)
		{
			if (row.Avatar != null)
			{
				m_profilePic.texture = row.Avatar;
			}
			else
			{
				m_profilePic.texture = Game.UI.DefaultPlayerPic;
			}
		}

		// World rows that are not the player keep whatever colour the text already has.
		if (isPlayer)
		{
			PlayerName.color = Color.yellow;
		}
		else if (!isWorld)
		{
			PlayerName.color = Game.Level.ChallengeColors.GetLightTextColor();
		}

		m_isPlayer = isPlayer;

		// The first matching condition wins: world beaten, then random character, then missing
		// crown, then the current prize icon; if none match, the sprite stays as it was.
		if (m_prizePic != null)
		{
			if (Game.DailyChallengeManager.HasBeatenWorldScore)
			{
				m_prizePic.sprite = uiLeaderboard.WorldBeatenIcon;
			}
			else if (Game.Instance.HasRandomCharacterSelected() == true)
			{
				m_prizePic.sprite = Game.UI.ChallengeTitle.Leaderboard.UnknownIcon;
			}
			else if (!Game.Inventory.HasCurrentCharacterGotHat(HatDefines.HatId.CROWN))
			{
				m_prizePic.sprite = Game.UI.ChallengeTitle.Leaderboard.CrownIcon;
			}
			else if (Game.Offers.CurrentWorldAveragePrize != null)
			{
				m_prizePic.sprite = Game.Offers.CurrentWorldAveragePrize.m_icon;
			}
		}
	}

	internal void UpdateProfilePic(Texture2D pic)
	{
		m_profilePic.texture = pic;
	}

	public string PlayerId
	{
		get
		{
			return m_currentEntry.PlayerId;
		}
	}
}
