// Stand-in for UnityEngine.ScriptableObject: a data asset; CreateInstance gives it its serialization defaults.
using System;

namespace UnityEngine
{
	public partial class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			StubEngine.SetSerializedDefaults(so);
			StubEngine.SendMessage(so, "Awake");
			StubEngine.SendMessage(so, "OnEnable");
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
