// Stand-in engine hook for the service stand-ins (PlayFab, Facebook, Prime31, MoPub, SPAndroidShare): StubEngine.Reset
// clears what they hold, for a new test; their servers' stores outlive the app in the server folder.
using System.IO;
using Facebook.Unity;
using Newtonsoft.Json;
using PlayFab;
using Prime31;

namespace UnityEngine
{
	public static partial class StubEngine
	{
		/// <summary>The server folder: where the servers' stores outlive the app, shared by the devices (data folders) of one world.</summary>
		public static string ServerPath = Path.Combine(Path.GetTempPath(), "stub-server");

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

		/// <summary>A server's store read from its file in the server folder, or a new one.</summary>
		public static T LoadStore<T>(string name) where T : new()
		{
			string path = Path.Combine(ServerPath, name + ".json");
			return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : new T();
		}

		/// <summary>Writes a server's store to its file in the server folder.</summary>
		public static void SaveStore(string name, object store)
		{
			Directory.CreateDirectory(ServerPath);
			File.WriteAllText(Path.Combine(ServerPath, name + ".json"), JsonConvert.SerializeObject(store));
		}
	}
}
