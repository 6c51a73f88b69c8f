// Stand-in for the Unity player's scene loading: serialized data made as the serializer loads it, and the objects active in the open scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class StubEngine
	{
		/// <summary>A serializable plain object as the serializer makes it (plain-class fields set, lists and arrays empty, strings "").</summary>
		public static T NewSerialized<T>()
		{
			var o = (T)Activator.CreateInstance(typeof(T), true);
			SetSerializedDefaults(o);
			return o;
		}

		/// <summary>Every object active in the scene (not destroyed, not in a prefab), in creation order.</summary>
		public static List<GameObject> ActiveObjects() { return s_gameObjects.FindAll(g => !g.m_destroyed && g.activeInHierarchy); }
	}
}
