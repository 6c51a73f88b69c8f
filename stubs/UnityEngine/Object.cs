// Stand-in for UnityEngine.Object: the base of every engine object (name, Instantiate, Destroy, "destroyed is null").
using System;

namespace UnityEngine
{
	public partial class Object
	{
		static int s_nextId;
		int m_id;
		string m_name = "";
		internal bool m_destroyed;

		public string name
		{
			get { return this is Component c && !ReferenceEquals(c.m_gameObject, null) ? c.m_gameObject.m_name : m_name ?? ""; }
			set { if (this is Component c && !ReferenceEquals(c.m_gameObject, null)) c.m_gameObject.m_name = value; else m_name = value ?? ""; }
		}

		public int GetInstanceID() { return m_id != 0 ? m_id : (m_id = ++s_nextId); }
		public override int GetHashCode() { return GetInstanceID(); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
		public override string ToString() { return Alive(this) ? name + " (" + GetType().FullName + ")" : "null"; }

		internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			if (!la || !lb) return la == lb;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		public static Object Instantiate(Object original) { return StubEngine.Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (Alive(obj)) StubEngine.MarkDestroy(obj, t); }
		/// <summary>
		/// Empty in this stub, unlike Unity, which keeps the target alive across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static Object FindObjectOfType(Type type) { return StubEngine.FindObjectOfType(type); }
		public static T FindObjectOfType<T>() where T : Object { return (T)StubEngine.FindObjectOfType(typeof(T)); }
	}
}
