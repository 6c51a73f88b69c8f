// Stand-in engine hook for the plug-in stand-ins (LeanTween, MasterAudio): StubEngine.Reset clears what they hold, for a new test.
using DarkTonic.MasterAudio;

namespace UnityEngine
{
	public static partial class StubEngine
	{
		static partial void PluginsReset()
		{
			LeanTween.StubReset();
			MasterAudio.StubReset();
		}
	}
}
