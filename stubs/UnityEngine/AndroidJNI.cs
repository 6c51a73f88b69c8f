// Stand-in for UnityEngine.AndroidJNI (calls into the Android device's Java runtime): no device here, so it
// answers the static int fields of a plain Android 8 (API level 26) device and 0 for anything else.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class AndroidJNI
	{
		static readonly List<string> s_names = new List<string>();
		static readonly Dictionary<string, int> s_staticInts = new Dictionary<string, int> { { "android.os.Build$VERSION.SDK_INT", 26 } };

		static IntPtr Handle(string name)
		{
			if (!s_names.Contains(name)) s_names.Add(name);
			return new IntPtr(s_names.IndexOf(name) + 1);
		}

		public static IntPtr FindClass(string name) { return Handle(name); }
		public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return Handle(s_names[(int)clazz - 1] + "." + name); }
		public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID)
		{
			int value;
			return s_staticInts.TryGetValue(s_names[(int)fieldID - 1], out value) ? value : 0;
		}
	}
}
