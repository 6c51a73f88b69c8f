/*
 * Credits screen that owns a spawned character render and shows version and user text, with
 * buttons that open social profiles or return to Options. Show instantiates the render from the
 * prefab and Hide releases it, destroys its object and clears the field.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI info screen.
/// </summary>
public class UICredits : UIScreen
{
	[SerializeField] CreditsRender m_characterRenderPrefab;

	[SerializeField] Text m_version;
	[SerializeField] Text m_id;

	CreditsRender m_characterRender;

	[SerializeField] string m_twitterDean = "exampleDevOne";
	[SerializeField] string m_twitterMatt = "exampleDevTwo";
	[SerializeField] string m_twitterZander = "exampleDevThree";
	[SerializeField] string m_twitterElle = "exampleDevFour";

	[SerializeField] string m_facebookUser = "examplestudio";
	[SerializeField] string m_instagramUser = "examplestudio";

	public override void Show()
	{
		base.Show();

		if(m_characterRenderPrefab.NotNull())
		{
			m_characterRender = GameObject.Instantiate(m_characterRenderPrefab);
		}

		if(m_version.NotNull())
		{
			// Line reads as the user id, then " v" and the application version, then a space and
			// the game's own version value.
			m_version.text = Game.Backend.UserId
				+ " v" + Application.version
				+ " " + Game.Instance.Version.ToString();
		}

		if(m_id.NotNull())
		{
			// The display name is appended only when logged in on Facebook; otherwise the line is
			// the user id followed by a trailing space.
			m_id.text = Game.Backend.UserId + " " + (Game.Backend.IsLoggedInAndOnFacebook()? Game.Backend.PlayerDisplayName : string.Empty);
		}
	}

	public override void Hide()
	{
		base.Hide();

		if(m_characterRender.NotNull())
		{
			// Release runs before the object is destroyed, and the field is nulled so a second
			// Hide does nothing.
			m_characterRender.Release();
			GameObject.Destroy(m_characterRender.gameObject);
			m_characterRender = null;
		}
	}

	void Start()
	{
	
	}

	public void FollowDean()
	{
		NativeUtils.FollowTwitter(m_twitterDean);
	}
	
	public void FollowMatt()
	{
		NativeUtils.FollowTwitter(m_twitterMatt);
	}
	public void FollowZander()
	{
		NativeUtils.FollowTwitter(m_twitterZander);
	}
	public void FollowElle()
	{
		NativeUtils.FollowTwitter(m_twitterElle);
	}

	public void FacebookPage()
	{
		NativeUtils.FollowFacebook(m_facebookUser);
	}

	public void InstagramPage()
	{
		NativeUtils.FollowInstagram(m_instagramUser);
	}

	public void OnClickedBack()
	{
		Game.UI.SwitchScreen(this, Game.UI.Options);
	}
}
