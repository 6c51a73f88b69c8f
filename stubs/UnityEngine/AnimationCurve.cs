// Stand-in for UnityEngine.AnimationCurve and Keyframe: a curve of keys, evaluated linearly between them; no keys evaluates to 0.
using System;

namespace UnityEngine
{
	[Serializable]
	public partial struct Keyframe
	{
		public float time;
		public float value;
	}

	[Serializable]
	public partial class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public float Evaluate(float time)
		{
			if (keys.Length == 0)
			{
				return 0f;
			}
			if (time <= keys[0].time)
			{
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1];
					Keyframe b = keys[i];
					return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
				}
			}
			return keys[keys.Length - 1].value;
		}
	}
}
