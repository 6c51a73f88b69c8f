/// <summary>
/// Which way a leaderboard score is better.
/// </summary>
public enum ComparisonType
{
	GREATER,
	LESS
}
