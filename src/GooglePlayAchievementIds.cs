/// <summary>
/// Lists ten achievement id strings, each equal to its constant name with ACHIEVEMENT_ID_ in front,
/// plus the counts 50 and 7, paired by name with QUITE_THE_COLLECTION and LIVE_DANGEROUSLY; nothing
/// here compares anything against those counts.
/// </summary>
public class GooglePlayAchievementIds
{
	public const string JACKPOT = "ACHIEVEMENT_ID_JACKPOT";
	public const string NO_PRIZE = "ACHIEVEMENT_ID_NO_PRIZE";
	public const string PASS_300 = "ACHIEVEMENT_ID_PASS_300";
	public const string TOTAL_DISTANCE_20K = "ACHIEVEMENT_ID_TOTAL_DISTANCE_20K";
	public const string COLLECT_COMPLETE_SET = "ACHIEVEMENT_ID_COLLECT_COMPLETE_SET";
	public const string RARE_COLLECTOR = "ACHIEVEMENT_ID_RARE_COLLECTOR";
	public const string HAT_COLLECTOR = "ACHIEVEMENT_ID_HAT_COLLECTOR";
	public const string QUITE_THE_COLLECTION = "ACHIEVEMENT_ID_QUITE_THE_COLLECTION";
	public const string LIVE_DANGEROUSLY = "ACHIEVEMENT_ID_LIVE_DANGEROUSLY";
	public const string MEGA_BOOST = "ACHIEVEMENT_ID_MEGA_BOOST";

	public const int QUITE_THE_COLLECTION_COUNT = 50;
	public const int LIVE_DANGEROUSLY_COUNT = 7;
}
