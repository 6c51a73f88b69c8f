// Stand-in for UnityEngine.SocialPlatforms (Unity's social API): the leaderboard scope enums the game passes around.
namespace UnityEngine.SocialPlatforms
{
	public enum UserScope
	{
		FriendsOnly = 1,
	}

	public enum TimeScope
	{
		Today = 0,
		Week = 1,
		AllTime = 2,
	}
}
