// Stand-in for the PlayFab SDK's JSON helpers (PlayFab.Json: JsonWrapper, JsonObject), handed on to Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PlayFab.Json
{
	public static class JsonWrapper
	{
		public static string SerializeObject(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		public static T DeserializeObject<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}

	/// A JSON object as cloud-script results carry it: names to values.
	public class JsonObject : Dictionary<string, object>
	{
		/// A value read as text: a string as it is, anything else as its JSON.
		public bool TryGetValue(string key, out string value)
		{
			object raw;
			if (!TryGetValue(key, out raw))
			{
				value = null;
				return false;
			}
			value = raw as string ?? (raw == null ? null : JsonConvert.SerializeObject(raw));
			return true;
		}
	}
}
