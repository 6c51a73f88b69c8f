// Stand-in engine hook for the service stand-ins (PlayFab, Facebook, Prime31, MoPub, SPAndroidShare): StubEngine.Reset
// clears what they hold, for a new test.
using Facebook.Unity;
using PlayFab;
using Prime31;

namespace UnityEngine
{
	public static partial class StubEngine
	{
		static partial void OnReset()
		{
			PlayFabStubServer.Reset();
			FB.StubReset();
			GoogleIAB.StubReset();
			EtceteraAndroid.StubReset();
			PlayGameServices.StubReset();
			MoPub.StubReset();
			SPAndroidShare.StubReset();
		}
	}
}
