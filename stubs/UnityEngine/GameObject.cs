// Stand-in for UnityEngine.GameObject: a named node holding components, with its transform, active state, layer and tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_prefab;
		int m_layer;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
			m_transform = rect ? new RectTransform() : new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			StubEngine.s_gameObjects.Add(this);
			if (components != null)
				foreach (Type t in components)
					if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_transform; } }
		public int layer { get { return m_layer; } set { m_layer = value; } }
		/// <summary>
		/// This setter accepts any string, whereas Unity throws when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		public bool CompareTag(string tag) { return m_tag == tag; }

		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy { get { return !InPrefab && ActiveUp; } }
		internal bool ActiveUp { get { return m_activeSelf && (ReferenceEquals(m_transform.m_parent, null) || m_transform.m_parent.m_gameObject.ActiveUp); } }
		internal bool InPrefab { get { return m_transform.root.m_gameObject.m_prefab; } }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (was != activeInHierarchy) StubEngine.SetLive(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return StubEngine.AddComponent(this, componentType, true); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return GetComponentsList(typeof(T)).ConvertAll(c => (T)(object)c).ToArray(); }
		List<Component> GetComponentsList(Type type) { return m_components.FindAll(c => type.IsInstanceOfType(c)); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in m_transform.m_children)
			{
				c = child.m_gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list);
			return list.ConvertAll(c => (T)(object)c).ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponentsList(type));
			foreach (Transform child in m_transform.m_children) child.m_gameObject.CollectInChildren(type, includeInactive, list);
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		/// <summary>
		/// This lookup ignores whether each object is active, whereas Unity's overload without
		/// includeInactive returns only components on active objects.
		/// </summary>
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; !ReferenceEquals(t, null); t = t.m_parent)
			{
				Component c = t.m_gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
	}
}
