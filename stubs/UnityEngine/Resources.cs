// Stand-in for UnityEngine.Resources: assets registered with StubEngine.AddResource, else a blank placeholder of the asked type.
using System;

namespace UnityEngine
{
	public static partial class Resources
	{
		public static Object Load(string path)
		{
			return StubEngine.s_resources.TryGetValue(path, out Object o) ? o : null;
		}
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (StubEngine.s_resources.TryGetValue(path, out Object o) && systemTypeInstance.IsInstanceOfType(o)) return o;
			// Unlike Unity, which gives null for a missing asset, this stub stores the placeholder
			// under the path, so later loads of that type return it.
			o = StubEngine.CreatePlaceholder(systemTypeInstance, path.Substring(path.LastIndexOf('/') + 1));
			if (!ReferenceEquals(o, null)) StubEngine.s_resources[path] = o;
			return o;
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static void UnloadUnusedAssets() { }
	}
}
