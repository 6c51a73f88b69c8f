// Stand-in for LTDescr (one LeanTween tween or delayed call): its settings, chained by the setters, and its progress, advanced each frame by LeanTween.
using System;
using UnityEngine;

public class LTDescr
{
	// What the tween belongs to (cancel by object) and what must still exist for it to run.
	internal GameObject m_gameObject;
	internal UnityEngine.Object m_owner;

	// Reads and writes the tweened value, up to four numbers (a position, a scale, an alpha, a colour).
	internal Func<float[]> m_get;
	internal Action<LTDescr, float[]> m_set;
	internal float[] m_from;
	internal float[] m_to;
	internal bool m_hasFrom;

	internal float m_time;
	internal float m_delay;
	internal float m_passed;
	internal bool m_started;
	internal bool m_cancelled;
	internal bool m_completed;

	internal LeanTweenType m_ease = LeanTweenType.linear;
	internal AnimationCurve m_curve;
	internal Action m_onComplete;
	internal bool m_recursive = true;

	// Loops: -1 forever, 0 or 1 once; each ping-pong leg (there, or back) counts one.
	internal int m_loopCount;
	internal bool m_pingPong;
	internal bool m_backwards;

	public LTDescr setEase(LeanTweenType ease)
	{
		m_ease = ease;
		m_curve = null;
		return this;
	}

	public LTDescr setEase(AnimationCurve curve)
	{
		m_curve = curve;
		return this;
	}

	public LTDescr setEaseInOutSine()
	{
		return setEase(LeanTweenType.easeInOutSine);
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		m_onComplete = onComplete;
		return this;
	}

	public LTDescr setFrom(float from)
	{
		m_from = new float[] { from, 0f, 0f, 0f };
		m_hasFrom = true;
		return this;
	}

	public LTDescr setFrom(Vector3 from)
	{
		m_from = new float[] { from.x, from.y, from.z, 0f };
		m_hasFrom = true;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		m_delay = delay;
		return this;
	}

	/// Back and forth: forever, unless a loop count is already set.
	public LTDescr setLoopPingPong()
	{
		m_pingPong = true;
		if (m_loopCount == 0)
		{
			m_loopCount = -1;
		}
		return this;
	}

	/// Back and forth the given number of times (there and back is one).
	public LTDescr setLoopPingPong(int loops)
	{
		m_pingPong = true;
		m_loopCount = loops < 0 ? -1 : loops * 2;
		return this;
	}

	public LTDescr setLoopCount(int loopCount)
	{
		m_loopCount = loopCount;
		return this;
	}

	/// A loop type that is not ping-pong restarts each loop from the start.
	public LTDescr setLoopType(LeanTweenType loopType)
	{
		m_pingPong = false;
		return this;
	}

	/// Whether an alpha or colour tween also changes the object's children (the default).
	public LTDescr setRecursive(bool recursive)
	{
		m_recursive = recursive;
		return this;
	}

	/// Advances the tween by dt; answers true when it has ended: completed (m_completed), or its object gone.
	internal bool Advance(float dt)
	{
		if (!ReferenceEquals(m_owner, null) && m_owner == null)
		{
			return true;
		}

		if (!m_started)
		{
			m_delay -= dt;
			if (m_delay > 0f)
			{
				return false;
			}
			// The time left over after the delay counts towards the tween.
			dt = -m_delay;
			m_started = true;
			if (m_set != null && !m_hasFrom)
			{
				m_from = m_get();
			}
		}

		m_passed += dt;
		bool legDone = m_passed >= m_time;
		float t = legDone ? 1f : m_passed / m_time;
		if (m_set != null)
		{
			Apply(m_backwards ? 1f - t : t);
		}
		if (!legDone)
		{
			return false;
		}

		if (m_loopCount < 0 || m_loopCount > 1)
		{
			if (m_loopCount > 1)
			{
				m_loopCount--;
			}
			m_passed = 0f;
			if (m_pingPong)
			{
				m_backwards = !m_backwards;
			}
			return false;
		}
		m_completed = true;
		return true;
	}

	private void Apply(float t)
	{
		float e = m_curve != null ? m_curve.Evaluate(t) : LeanTween.Ease(m_ease, t);
		var value = new float[4];
		for (int i = 0; i < 4; i++)
		{
			value[i] = m_from[i] + (m_to[i] - m_from[i]) * e;
		}
		m_set(this, value);
	}
}
