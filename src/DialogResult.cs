/// <summary>
/// Answer to the rate-us prompt, saved as RATE_US_STATUS; REMIND (3) asks again later.
/// </summary>
public enum DialogResult
{
	NO,
	RATED,
	DECLINED,
	REMIND
}
