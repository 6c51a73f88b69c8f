/// <summary>
/// The slow-motion moments the game plays through SlowMoControl.DoSloMo.
/// </summary>
public class SlowMoDefines
{
	public static readonly SlowMoDefines PRIZE = new SlowMoDefines(0.25f, 0.5f, 0.5f);
	public static readonly SlowMoDefines SEASONAL_TRANSFORM = new SlowMoDefines(0.2f, 0.6f, 0.4f);
	public static readonly SlowMoDefines GET_HAT = new SlowMoDefines(0.3f, 0.4f, 0.4f);

	/// <summary>
	/// The time scale held at the start.
	/// </summary>
	public readonly float m_timeScale;
	/// <summary>
	/// Real seconds the time scale is held.
	/// </summary>
	public readonly float m_holdTime;
	/// <summary>
	/// Real seconds to ease back to full speed afterwards.
	/// </summary>
	public readonly float m_recoverTime;

	private SlowMoDefines(float timeScale, float holdTime, float recoverTime)
	{
		m_timeScale = timeScale;
		m_holdTime = holdTime;
		m_recoverTime = recoverTime;
	}
}
