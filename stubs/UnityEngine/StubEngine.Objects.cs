// Stand-in for Unity's serializer: serialization defaults, Instantiate's deep copy, and blank placeholders for missing assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // Type.IsSerializable and FieldInfo.IsNotSerialized read the [Serializable]/[NonSerialized] marks Unity's serializer honours

namespace UnityEngine
{
	public static partial class StubEngine
	{
		/// <summary>
		/// Nesting stops at seven levels in this stub; Unity's serializer allows ten.
		/// </summary>
		const int MAX_DEPTH = 7;
		static readonly Dictionary<Type, FieldInfo[]> s_serializedFields = new Dictionary<Type, FieldInfo[]>();

		// ---- what Unity serializes ----

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly && (t.Namespace ?? "").StartsWith("UnityEngine"); }

		static bool IsPlainClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && !IsList(t) && (t.IsSerializable || IsEngineType(t));
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool IsSerializableType(Type t, bool inCollection = false)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return !inCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), true);
			if (IsList(t)) return !inCollection && IsSerializableType(t.GetGenericArguments()[0], true);
			if (t.IsValueType) return !t.IsGenericType && (t.IsSerializable || IsEngineType(t));
			return IsPlainClass(t);
		}

		/// <summary>The fields Unity's serializer keeps: public or [SerializeField], not static, const, readonly or [NonSerialized], of a serializable type.</summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (s_serializedFields.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType))
						list.Add(f);
			return s_serializedFields[type] = list.ToArray();
		}

		// ---- serialization defaults ----

		/// <summary>As Unity's serializer leaves a new object: serialized plain-class fields hold an instance, arrays and lists an empty one, strings "".</summary>
		internal static void SetSerializedDefaults(object o) { if (o != null) SetSerializedDefaults(o, 0); }

		static void SetSerializedDefaults(object o, int depth)
		{
			foreach (FieldInfo f in SerializedFields(o.GetType()))
			{
				Type t = f.FieldType;
				object v = f.GetValue(o);
				if (v == null)
				{
					if (t == typeof(string)) v = "";
					else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (IsList(t)) v = Activator.CreateInstance(t);
					else if (IsPlainClass(t) && depth < MAX_DEPTH) v = NewPlain(t);
					if (v != null) f.SetValue(o, v);
				}
				if (v != null && IsPlainClass(t) && depth < MAX_DEPTH) SetSerializedDefaults(v, depth + 1);
				else if (v is IList list && depth < MAX_DEPTH)
					foreach (object e in list) if (e != null && IsPlainClass(e.GetType())) SetSerializedDefaults(e, depth + 1);
			}
		}

		static object NewPlain(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return null; }
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject src = original is Component oc ? oc.m_gameObject : original as GameObject;
			if (src == null)
			{
				Object copy = CreateAsset(original.GetType());
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject)
				{
					SendMessage(copy, "Awake");
					SendMessage(copy, "OnEnable");
				}
				return copy;
			}
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(src, map, pairs);
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			root.name = src.name + "(Clone)";
			Transform rt = root.m_transform, st = src.m_transform;
			rt.position = st.position;
			rt.rotation = st.rotation;
			if (root.activeInHierarchy) SetLive(root, true);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = src.m_transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			go.m_activeSelf = src.m_activeSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			for (int i = 0; i < src.m_components.Count; i++)
			{
				Component sc = src.m_components[i];
				Component dc = i == 0 ? go.m_transform : (Component)Activator.CreateInstance(sc.GetType(), true);
				if (i > 0)
				{
					dc.m_gameObject = go;
					go.m_components.Add(dc);
				}
				map[sc] = dc;
				pairs.Add(new KeyValuePair<Component, Component>(sc, dc));
			}
			foreach (Transform child in src.m_transform.m_children)
			{
				GameObject c = CloneTree(child.m_gameObject, map, pairs);
				c.m_transform.m_parent = go.m_transform;
				go.m_transform.m_children.Add(c.m_transform);
			}
			return go;
		}

		/// <summary>Copies a component's or asset's state: every field of engine types, the serialized fields of the game's; references into the cloned tree re-pointed.</summary>
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour)) continue;
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (t == typeof(Transform) && (f.Name == "m_parent" || f.Name == "m_children")) continue;
					if (engine ? f.IsInitOnly || f.IsNotSerialized : Array.IndexOf(SerializedFields(src.GetType()), f) < 0) continue;
					f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
				}
			}
		}

		static object CloneValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string || v is Delegate || depth >= MAX_DEPTH) return v;
			if (v is Array a)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (IsList(t))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(CloneValue(e, map, depth + 1));
				return nl;
			}
			if (!IsPlainClass(t)) return v;
			object copy = RuntimeHelpers.GetUninitializedObject(t);
			for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
			return copy;
		}

		// ---- blank placeholders ----

		/// <summary>Gives every serialized UnityEngine.Object reference still unset under root a blank placeholder.</summary>
		public static void FillPlaceholders(GameObject root) { FillTree(root, new List<Object>()); }

		static void FillTree(GameObject go, List<Object> chain)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.GetType().Assembly == typeof(StubEngine).Assembly) continue;	// engine and plug-in parts keep their own defaults
				chain.Add(c);
				FillFields(c, go, chain, 0);
				chain.RemoveAt(chain.Count - 1);
			}
			foreach (Transform child in go.m_transform.m_children.ToArray()) FillTree(child.m_gameObject, chain);
		}

		static void FillFields(object o, GameObject owner, List<Object> chain, int depth)
		{
			foreach (FieldInfo f in SerializedFields(o.GetType()))
			{
				Type t = f.FieldType;
				object v = f.GetValue(o);
				if (typeof(Object).IsAssignableFrom(t))
				{
					if (v == null)
					{
						Object p = MakePlaceholder(t, f.Name, owner, chain);
						if (!ReferenceEquals(p, null)) f.SetValue(o, p);
					}
				}
				else if (v != null && IsPlainClass(t) && depth < MAX_DEPTH) FillFields(v, owner, chain, depth + 1);
			}
		}

		static string CleanName(string field)
		{
			string n = field.StartsWith("m_") ? field.Substring(2) : field.TrimStart('_');
			return n.Length > 0 ? char.ToUpperInvariant(n[0]) + n.Substring(1) : field;
		}

		/// <summary>
		/// Unity leaves an unassigned object reference null; here it gets an enclosing object of
		/// that type from the chain, a new child object or prefab, a fresh ScriptableObject or a
		/// blank asset, and only abstract or interface types stay null.
		/// </summary>
		static Object MakePlaceholder(Type t, string field, GameObject owner, List<Object> chain)
		{
			if (t.IsAbstract || t.IsInterface) return null;
			Object reuse = chain.FindLast(x => t.IsInstanceOfType(x));
			if (!ReferenceEquals(reuse, null)) return reuse;
			string name = CleanName(field);
			bool prefab = ReferenceEquals(owner, null) || field.EndsWith("prefab", StringComparison.OrdinalIgnoreCase);
			bool rect = !ReferenceEquals(owner, null) && owner.m_transform is RectTransform || InUi(t);
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				GameObject go = prefab ? CreatePrefab(name, rect) : rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
				if (!prefab)
				{
					go.m_transform.m_parent = owner.m_transform;
					owner.m_transform.m_children.Add(go.m_transform);
				}
				Object result = t == typeof(GameObject) ? go : (Object)AddComponent(go, t, false);
				FillTree(go, chain);
				if (go.activeInHierarchy) SetLive(go, true);
				return result;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(t))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(t);
				so.name = name;
				chain.Add(so);
				FillFields(so, null, chain, 0);
				chain.RemoveAt(chain.Count - 1);
				return so;
			}
			Object asset = CreateAsset(t);
			asset.name = name;
			return asset;
		}

		// A placeholder sits in the UI (gets a RectTransform) when its component needs one or references UI elements.
		static bool InUi(Type t)
		{
			if (NeedsRect(t)) return true;
			foreach (FieldInfo f in SerializedFields(t))
			{
				Type ft = f.FieldType.IsArray ? f.FieldType.GetElementType() : IsList(f.FieldType) ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
				if (NeedsRect(ft)) return true;
			}
			return false;
		}

		static bool NeedsRect(Type t)
		{
			if (t == typeof(RectTransform)) return true;
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 == typeof(RectTransform)) return true;
			return false;
		}

		/// <summary>A blank placeholder of the asked type (Resources.Load).</summary>
		internal static Object CreatePlaceholder(Type t, string name)
		{
			// Unity gives null for an asset it cannot find; here a blank object of the asked type,
			// carrying the asked name, is made instead, and only a request for plain Object gives
			// null.
			if (t == typeof(Object)) return null;
			Object o = MakePlaceholder(t, name + "Prefab", null, new List<Object>());
			if (!ReferenceEquals(o, null)) o.name = name;
			return o;
		}

		static Object CreateAsset(Type t)
		{
			try { return (Object)Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return (Object)RuntimeHelpers.GetUninitializedObject(t); }
		}
	}
}
