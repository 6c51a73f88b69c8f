/*
 * Both buttons record the incentive hint event, then either start the leaderboard's login or
 * rebuild the leaderboard screen with false.
 */
using UnityEngine;
using UnityEngine.UI;


public class UILoginIncentive : MonoBehaviour
{
	public void OnLogin()
	{
		Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.FACEBOOK_INCENTIVE);
		Game.UI.ChallengeTitle.Leaderboard.OnPressFacebookConnect();
	}

	public void OnBack()
	{
		Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.FACEBOOK_INCENTIVE);
		Game.UI.ChallengeTitle.Leaderboard.SetUpScreen(false);
	}

	void Start()
	{

	}

	void Update()
	{

	}
}
