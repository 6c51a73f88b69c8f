// Stand-in for UnityEngine.Time: simulated time, advanced by the stand-in's frame loop.
namespace UnityEngine
{
	public static partial class Time
	{
		public static float deltaTime { get; internal set; } = 1f / 60f;
		public static float unscaledDeltaTime { get; internal set; } = 1f / 60f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}
}
