/// <summary>
/// Saved under RATE_US_STATUS beside the rate dialog's answers (NO 0, RATED 1, DECLINED 2, REMIND 3).
/// NOT_YET shares REMIND's value, so the title offers the prompt for both.
/// </summary>
public enum RateUsStatus
{
	NOT_YET = 3
}
