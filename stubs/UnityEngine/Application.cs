// Stand-in for UnityEngine.Application: the running player's facts (Android), OpenURL and Quit recorded in StubEngine.

namespace UnityEngine
{
	public enum RuntimePlatform { Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static partial class Application
	{
		public static string version { get; set; } = "1.0";
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		public static string persistentDataPath { get { return StubEngine.DataPath; } }

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
			StubEngine.OpenedUrls.Add(url);
		}

		/// <summary>
		/// Unity closes the player here, but this stub only logs and sets StubEngine.QuitRequested,
		/// so the calling code keeps running.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			StubEngine.QuitRequested = true;
		}

		public static void CaptureScreenshot(string filename) { StubEngine.CaptureScreenshot(filename); }
	}
}
