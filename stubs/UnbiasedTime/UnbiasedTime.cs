// Stand-in for the UnbiasedTime plug-in (a clock the player cannot move by changing the device time): here it reads the machine's clock.
using System;

public class UnbiasedTime
{
	private static UnbiasedTime s_instance;

	public static UnbiasedTime Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new UnbiasedTime();
			}
			return s_instance;
		}
	}

	/// Local time, as DateTime.Now.
	public DateTime Now()
	{
		return DateTime.Now;
	}
}
