// Stand-in for the Unity player loop: the control surface (frames, posted actions, messages, lifecycle, reset) driven by the player and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace UnityEngine
{
	public static partial class StubEngine
	{
		internal static readonly List<GameObject> s_gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
		static readonly List<Action> s_posted = new List<Action>();
		static readonly List<KeyValuePair<Object, float>> s_toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		static float s_fixedAccumulator;

		/// <summary>Where Application.persistentDataPath points (PlayerPrefs and the game's files).</summary>
		public static string DataPath = Path.Combine(Path.GetTempPath(), "stub-player-data");
		/// <summary>Every URL given to Application.OpenURL, in order.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();
		/// <summary>Set by Application.Quit: the player ends.</summary>
		public static bool QuitRequested;
		/// <summary>Exceptions thrown by messages (logged and swallowed, as Unity does).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		static partial void PhysicsFixedStep();
		static partial void PointerStep();
		static partial void OnReset();
		static partial void PhysicsReset();
		static partial void UiReset();
		static partial void PluginsReset();

		public static void Post(Action action) { s_posted.Add(action); }

		/// <summary>Runs one frame of 1/60 s.</summary>
		public static void Step()
		{
			// Every frame lasts exactly 1/60 s, and realtimeSinceStartup advances by the same
			// step. In Unity, frame length and real time come from the wall clock.
			const float FRAME = 1f / 60f;
			Time.frameCount++;
			Time.unscaledDeltaTime = FRAME;
			Time.deltaTime = FRAME * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;
			Time.unscaledTime += FRAME;
			Time.realtimeSinceStartup += FRAME;
			Input.NextFrame();

			Action[] posted = s_posted.ToArray();
			s_posted.Clear();
			foreach (Action a in posted) Run(a);

			PointerStep();
			RunStarts();
			s_fixedAccumulator += Time.deltaTime;
			float dt = Time.deltaTime;
			while (s_fixedAccumulator >= Time.fixedDeltaTime)
			{
				s_fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast(true, "FixedUpdate");
				PhysicsFixedStep();
			}
			Time.deltaTime = dt;
			RunStarts();
			Broadcast(true, "Update");
			Broadcast(true, "LateUpdate");

			var due = s_toDestroy.FindAll(p => p.Value <= Time.time);
			s_toDestroy.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due) DestroyNow(p.Key);
			s_behaviours.RemoveAll(b => b.m_destroyed);
		}

		/// <summary>Clears the world, time, input, recorded calls and PlayerPrefs, for a new test.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_gameObjects)
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components) c.m_destroyed = true;
			}
			s_gameObjects.Clear();
			s_behaviours.Clear();
			s_resources.Clear();
			s_posted.Clear();
			s_toDestroy.Clear();
			s_fixedAccumulator = 0f;
			Time.frameCount = 0;
			Time.time = Time.unscaledTime = Time.realtimeSinceStartup = Time.timeSinceLevelLoad = 0f;
			Time.deltaTime = Time.unscaledDeltaTime = 1f / 60f;
			Time.timeScale = 1f;
			Input.s_held = Input.s_down = Input.s_pendingDown = false;
			Input.s_keysDown.Clear();
			Input.s_pendingKeys.Clear();
			Input.s_mousePosition = Vector3.zero;
			PlayerPrefs.Clear();
			Random.InitState(0);
			Application.version = "1.0";
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			OpenedUrls.Clear();
			Exceptions.Clear();
			QuitRequested = false;
			OnReset();
			PhysicsReset();
			UiReset();
			PluginsReset();
		}

		/// <summary>The pointer (mouse or first touch) at a screen position, pressed or not; a press shows as Down on the next frame.</summary>
		public static void SetPointer(Vector2 screenPosition, bool down)
		{
			Input.s_mousePosition = screenPosition;
			if (down && !Input.s_held) Input.s_pendingDown = true;
			Input.s_held = down;
		}

		/// <summary>A key (e.g. KeyCode.Escape, the Android back key) pressed: GetKeyDown answers true for the next frame.</summary>
		public static void PressKey(KeyCode key) { Input.s_pendingKeys.Add(key); }

		/// <summary>The app gains or loses focus; losing it writes PlayerPrefs, as Unity does when an Android app pauses.</summary>
		public static void SendApplicationFocus(bool focus)
		{
			Broadcast(false, "OnApplicationFocus", focus);
			if (!focus) PlayerPrefs.Save();
		}

		/// <summary>
		/// This only broadcasts OnApplicationQuit to enabled behaviours and saves nothing. Unity
		/// writes PlayerPrefs to disk on quit, but here only SendApplicationFocus(false) or
		/// PlayerPrefs.Save does.
		/// </summary>
		public static void SendApplicationQuit() { Broadcast(false, "OnApplicationQuit"); }

		/// <summary>A GameObject made as a prefab: never in the scene, no messages until instantiated.</summary>
		public static GameObject CreatePrefab(string name) { return CreatePrefab(name, false); }
		internal static GameObject CreatePrefab(string name, bool rect)
		{
			GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			go.m_prefab = true;
			return go;
		}

		/// <summary>An asset Resources.Load answers for this path.</summary>
		public static void AddResource(string path, Object asset) { s_resources[path] = asset; }

		// ---- messages ----

		static void Run(Action a)
		{
			try { a(); }
			catch (Exception e) { Exceptions.Add(e); Debug.LogException(e); }
		}

		/// <summary>
		/// Message methods are found by reflection on name and parameter count alone. The search
		/// covers the type and its bases but stops before MonoBehaviour or ScriptableObject. A miss
		/// is cached as null, so later sends of that name to that type return at once.
		/// </summary>
		static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + ":" + name;
			if (s_methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == argCount) { m = mi; break; }
			return s_methods[key] = m;
		}

		/// <summary>Calls the message method on the target if it has one (any access level); exceptions are logged.</summary>
		internal static void SendMessage(object target, string name, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), name, args.Length);
			if (m == null) return;
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { Exceptions.Add(e.InnerException); Debug.LogException(e.InnerException); }
		}

		static void Broadcast(bool started, string name, params object[] args)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_destroyed && (mb.m_started || !started) && mb.m_onEnabled) SendMessage(mb, name, args);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_destroyed && !mb.m_started && mb.m_onEnabled)
				{
					mb.m_started = true;
					SendMessage(mb, "Start");
				}
		}

		// ---- lifecycle ----

		internal static Component AddComponent(GameObject go, Type type, bool live)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (ReferenceEquals(go.GetComponent(rc.m_Type0), null)) AddComponent(go, rc.m_Type0, live);
			if (type == typeof(RectTransform)) return MakeRect(go);
			if (type == typeof(Transform)) return go.m_transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = go;
			go.m_components.Add(c);
			SetSerializedDefaults(c);
			if (live && c is MonoBehaviour mb && go.activeInHierarchy) Wake(mb);
			return c;
		}

		static RectTransform MakeRect(GameObject go)
		{
			if (go.m_transform is RectTransform r) return r;
			Transform old = go.m_transform;
			r = new RectTransform { m_gameObject = go, m_parent = old.m_parent, m_localPosition = old.m_localPosition, m_localRotation = old.m_localRotation, m_localScale = old.m_localScale };
			r.m_children.AddRange(old.m_children);
			foreach (Transform child in r.m_children) child.m_parent = r;
			if (!ReferenceEquals(r.m_parent, null)) r.m_parent.m_children[r.m_parent.m_children.IndexOf(old)] = r;
			go.m_components[0] = r;
			go.m_transform = r;
			old.m_destroyed = true;
			return r;
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				s_behaviours.Add(mb);
				SendMessage(mb, "Awake");
			}
			if (mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) Enable(mb);
		}

		internal static void Enable(MonoBehaviour mb)
		{
			if (mb.m_onEnabled) return;
			mb.m_onEnabled = true;
			SendMessage(mb, "OnEnable");
		}

		internal static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_onEnabled) return;
			mb.m_onEnabled = false;
			SendMessage(mb, "OnDisable");
		}

		/// <summary>The object (and its active children) became active or inactive in the hierarchy.</summary>
		internal static void SetLive(GameObject go, bool live)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_destroyed && go.activeInHierarchy == live)
				{
					if (live) Wake(mb); else Disable(mb);
				}
			foreach (Transform child in go.m_transform.m_children.ToArray())
				if (child.m_gameObject.m_activeSelf) SetLive(child.m_gameObject, live);
		}

		internal static void MarkDestroy(Object obj, float delay) { s_toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			if (obj is GameObject go)
			{
				var all = new List<GameObject>();
				Collect(go, all);
				foreach (GameObject g in all)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour mb) Disable(mb);
				foreach (GameObject g in all)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) SendMessage(mb, "OnDestroy");
				if (!ReferenceEquals(go.m_transform.m_parent, null)) go.m_transform.m_parent.m_children.Remove(go.m_transform);
				foreach (GameObject g in all)
				{
					s_gameObjects.Remove(g);
					g.m_destroyed = true;
					foreach (Component c in g.m_components) c.m_destroyed = true;
				}
			}
			else if (obj is Component c)
			{
				// Destroying a Transform is silently ignored here. Unity also refuses it, but it
				// logs an error.
				if (c is Transform) return;
				if (c is MonoBehaviour mb)
				{
					Disable(mb);
					if (mb.m_awoken) SendMessage(mb, "OnDestroy");
				}
				c.m_gameObject.m_components.Remove(c);
				c.m_destroyed = true;
			}
			else
			{
				if (obj is ScriptableObject) SendMessage(obj, "OnDestroy");
				obj.m_destroyed = true;
			}
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.m_transform.m_children) Collect(child.m_gameObject, all);
		}

		internal static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in s_gameObjects.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) return go;
				Component c = go.GetComponent(type);
				if (!ReferenceEquals(c, null)) return c;
			}
			return null;
		}

		// ---- Application.CaptureScreenshot: a blank PNG of the screen's size ----

		internal static void CaptureScreenshot(string filename)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// The file has the screen's size, but every row byte is zero, so the image is blank.
			// Unity saves what was rendered.
			int w = Screen.width, h = Screen.height;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				var row = new byte[1 + w * 3];
				for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new MemoryStream();
			WriteInt(ihdr, w); WriteInt(ihdr, h);
			ihdr.Write(new byte[] { 8, 2, 0, 0, 0 });
			WriteChunk(png, "IHDR", ihdr.ToArray());
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			File.WriteAllBytes(path, png.ToArray());
		}

		static void WriteInt(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }); }

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			WriteInt(s, data.Length);
			byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
			s.Write(head); s.Write(data);
			uint crc = 0xFFFFFFFF;
			foreach (byte[] part in new[] { head, data })
				foreach (byte b in part)
				{
					crc ^= b;
					for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			WriteInt(s, (int)~crc);
		}
	}
}
