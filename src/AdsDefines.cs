/// <summary>
/// Reports that ads may show once the persistent lucky-sling count reaches 3.
/// </summary>
public class AdsDefines
{
	public static bool ReadyToShowAds()
	{
		return Game.Stats.GetStatPersistent(StatDefines.LUCKY_SLINGS_PLAYED) >= 3;
	} // func
} // class
