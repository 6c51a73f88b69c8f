/*
 * Generates MT19937 random numbers from a 624-word state. The constructor seeds the state, and
 * NextUInt twists the whole table in one batch whenever the index reaches N. It then tempers one
 * word per call, and value scales that word by 2^-32.
 */
using System;

/// <summary>
/// Mersenne Twister (MT19937) random numbers, seeded from the clock unless a seed is given.
/// </summary>
public class MTRandom
{
	const int N = 624;
	const int M = 397;
	const uint MATRIX_A = 0x9908b0dfU;
	const uint UPPER_MASK = 0x80000000U;
	const uint LOWER_MASK = 0x7fffffffU;

	private uint[] m_state = new uint[N];
	private int m_index = N + 1;

	public MTRandom() : this((uint)DateTime.Now.Ticks)
	{
	}

	public MTRandom(uint seed)
	{
		m_state[0] = seed;
		// The loop ends with m_index at N, so the first NextUInt call twists the freshly seeded
		// table before reading from it.
		for (m_index = 1; m_index < N; m_index++)
		{
			m_state[m_index] = (uint)(1812433253U * (m_state[m_index - 1] ^ (m_state[m_index - 1] >> 30)) + m_index);
		}
	}

	/// <summary>
	/// A float in [0, 1).
	/// </summary>
	public float value()
	{
		return (float)(NextUInt() * (1.0 / 4294967296.0));
	}

	private uint NextUInt()
	{
		uint y;
		if (m_index >= N)
		{
			int k;
			// The twist is split in three so that k+M never passes the end. The first loop reads
			// ahead directly, the second wraps with k+(M-N), and the last word pairs with
			// m_state[0].
			for (k = 0; k < N - M; k++)
			{
				y = (m_state[k] & UPPER_MASK) | (m_state[k + 1] & LOWER_MASK);
				m_state[k] = m_state[k + M] ^ (y >> 1) ^ ((y & 1U) * MATRIX_A);
			}
			for (; k < N - 1; k++)
			{
				y = (m_state[k] & UPPER_MASK) | (m_state[k + 1] & LOWER_MASK);
				m_state[k] = m_state[k + (M - N)] ^ (y >> 1) ^ ((y & 1U) * MATRIX_A);
			}
			y = (m_state[N - 1] & UPPER_MASK) | (m_state[0] & LOWER_MASK);
			m_state[N - 1] = m_state[M - 1] ^ (y >> 1) ^ ((y & 1U) * MATRIX_A);
			m_index = 0;
		}

		// The shifts and masks temper the raw state word before it is returned.
		y = m_state[m_index++];
		y ^= y >> 11;
		y ^= (y << 7) & 0x9d2c5680U;
		y ^= (y << 15) & 0xefc60000U;
		y ^= y >> 18;
		return y;
	}
}
