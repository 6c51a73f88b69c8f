// Stand-in for UnityEngine.Screen: a portrait phone screen.
namespace UnityEngine
{
	public static partial class Screen
	{
		public static int width { get; internal set; } = 1080;
		public static int height { get; internal set; } = 1920;
	}
}
