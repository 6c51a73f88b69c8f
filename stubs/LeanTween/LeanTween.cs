// Stand-in for LeanTween (the tweening plug-in): tweens and delayed calls run on the frame loop, from the Update of a hidden GameObject, and call their onComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class LeanTween
{
	private static readonly List<LTDescr> s_tweens = new List<LTDescr>();
	private static LeanTweenDriver s_driver;

	public static void init()
	{
		Driver();
	}

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		var tween = Add(null, null, delayTime);
		tween.m_onComplete = callback;
		return tween;
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform transform = gameObject.transform;
		return Add(gameObject, gameObject, time, () => Values(transform.position), (d, v) => transform.position = ToVector3(v), Values(to));
	}

	/// A RectTransform moves its anchored position.
	public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
	{
		// This stub tweens localPosition through moveLocal, unlike LeanTween, which tweens the
		// RectTransform's anchoredPosition3D.
		return moveLocal(rectTrans.gameObject, to, time);
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform transform = gameObject.transform;
		return Add(gameObject, gameObject, time, () => Values(transform.localPosition), (d, v) => transform.localPosition = ToVector3(v), Values(to));
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		Transform transform = gameObject.transform;
		return Add(gameObject, gameObject, time, () => Values(transform.localPosition.x),
			(d, v) => transform.localPosition = new Vector3(v[0], transform.localPosition.y, transform.localPosition.z), Values(to));
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		Transform transform = gameObject.transform;
		return Add(gameObject, gameObject, time, () => Values(transform.localPosition.y),
			(d, v) => transform.localPosition = new Vector3(transform.localPosition.x, v[0], transform.localPosition.z), Values(to));
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform transform = gameObject.transform;
		return Add(gameObject, gameObject, time, () => Values(transform.localScale), (d, v) => transform.localScale = ToVector3(v), Values(to));
	}

	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
	{
		return scale(rectTrans.gameObject, to, time);
	}

	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
	{
		Transform transform = gameObject.transform;
		return Add(gameObject, gameObject, time, () => Values(transform.eulerAngles), (d, v) => transform.eulerAngles = ToVector3(v), Values(to));
	}

	/// The alpha of the object's sprite, and of its children's when recursive.
	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		return Add(gameObject, gameObject, time,
			() =>
			{
				var sprite = gameObject.GetComponent<SpriteRenderer>();
				return Values(sprite != null ? sprite.color.a : 1f);
			},
			(d, v) =>
			{
				var sprites = d.m_recursive ? gameObject.GetComponentsInChildren<SpriteRenderer>() : gameObject.GetComponents<SpriteRenderer>();
				foreach (var sprite in sprites)
				{
					Color c = sprite.color;
					c.a = v[0];
					sprite.color = c;
				}
			},
			Values(to));
	}

	/// Cancels the tweens on the object, without calling their onComplete.
	public static void cancel(GameObject gameObject)
	{
		cancel(gameObject, false);
	}

	public static void cancel(GameObject gameObject, bool callOnComplete)
	{
		foreach (var tween in s_tweens.ToArray())
		{
			if (!ReferenceEquals(tween.m_gameObject, null) && tween.m_gameObject == gameObject)
			{
				Cancel(tween, callOnComplete);
			}
		}
	}

	/// Cancels every tween and delayed call.
	public static void cancelAll(bool callComplete)
	{
		foreach (var tween in s_tweens.ToArray())
		{
			Cancel(tween, callComplete);
		}
	}

	/// The eased fraction for t from 0 to 1.
	internal static float Ease(LeanTweenType ease, float t)
	{
		const float BACK = 1.70158f;
		switch (ease)
		{
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(2f - 2f * t, 3f) / 2f;
			case LeanTweenType.easeInQuart: return Mathf.Pow(t, 4f);
			case LeanTweenType.easeOutQuart: return 1f - Mathf.Pow(1f - t, 4f);
			case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8f * Mathf.Pow(t, 4f) : 1f - Mathf.Pow(2f - 2f * t, 4f) / 2f;
			case LeanTweenType.easeInQuint: return Mathf.Pow(t, 5f);
			case LeanTweenType.easeOutQuint: return 1f - Mathf.Pow(1f - t, 5f);
			case LeanTweenType.easeInOutQuint: return t < 0.5f ? 16f * Mathf.Pow(t, 5f) : 1f - Mathf.Pow(2f - 2f * t, 5f) / 2f;
			case LeanTweenType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
			case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case LeanTweenType.easeInOutSine: return (1f - Mathf.Cos(Mathf.PI * t)) / 2f;
			case LeanTweenType.easeInBack: return (BACK + 1f) * t * t * t - BACK * t * t;
			case LeanTweenType.easeOutElastic:
				if (t <= 0f || t >= 1f)
				{
					return t <= 0f ? 0f : 1f;
				}
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((10f * t - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
			case LeanTweenType.easeOutBounce:
				const float N = 7.5625f, D = 2.75f;
				if (t < 1f / D) return N * t * t;
				if (t < 2f / D) { t -= 1.5f / D; return N * t * t + 0.75f; }
				if (t < 2.5f / D) { t -= 2.25f / D; return N * t * t + 0.9375f; }
				t -= 2.625f / D;
				return N * t * t + 0.984375f;
			default: return t;
		}
	}

	/// One frame: every tween moves on by the frame's time; ended ones are dropped.
	internal static void Update()
	{
		float dt = Time.deltaTime;
		foreach (var tween in s_tweens.ToArray())
		{
			if (!tween.m_cancelled && tween.Advance(dt))
			{
				tween.m_cancelled = true;
				s_tweens.Remove(tween);
				if (tween.m_completed && tween.m_onComplete != null)
				{
					tween.m_onComplete();
				}
			}
		}
	}

	private static void Cancel(LTDescr tween, bool callOnComplete)
	{
		if (tween.m_cancelled)
		{
			return;
		}
		tween.m_cancelled = true;
		s_tweens.Remove(tween);
		if (callOnComplete && tween.m_onComplete != null)
		{
			tween.m_onComplete();
		}
	}

	internal static LTDescr Add(GameObject gameObject, UnityEngine.Object owner, float time, Func<float[]> get = null, Action<LTDescr, float[]> set = null, float[] to = null)
	{
		Driver();
		var tween = new LTDescr { m_gameObject = gameObject, m_owner = owner, m_time = time, m_get = get, m_set = set, m_to = to };
		s_tweens.Add(tween);
		return tween;
	}

	/// <summary>No tweens, for a new test (StubEngine.Reset clears the world, the hidden object with it).</summary>
	internal static void StubReset()
	{
		s_tweens.Clear();
		s_driver = null;
	}

	/// The hidden object whose Update runs the tweens; made again (and the old tweens dropped) when the world was cleared.
	private static void Driver()
	{
		if (s_driver == null)
		{
			s_tweens.Clear();
			var go = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(go);
			s_driver = go.AddComponent<LeanTweenDriver>();
		}
	}

	internal static float[] Values(float x)
	{
		return new float[] { x, 0f, 0f, 0f };
	}

	internal static float[] Values(Vector3 v)
	{
		return new float[] { v.x, v.y, v.z, 0f };
	}

	internal static float[] Values(Color c)
	{
		return new float[] { c.r, c.g, c.b, c.a };
	}

	private static Vector3 ToVector3(float[] v)
	{
		return new Vector3(v[0], v[1], v[2]);
	}
}

/// <summary>Runs LeanTween each frame from its hidden GameObject.</summary>
internal class LeanTweenDriver : MonoBehaviour
{
	private void Update()
	{
		LeanTween.Update();
	}
}
