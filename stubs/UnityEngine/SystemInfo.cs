// Stand-in for UnityEngine.SystemInfo: the device the player stands in for.
namespace UnityEngine
{
	public static partial class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Android Phone"; } }
		public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
	}
}
