// Stand-in for UnityEngine.Input: the pointer and keys the player feeds through StubEngine (SetPointer, PressKey).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27 }

	public static partial class Input
	{
		internal static Vector3 s_mousePosition;
		internal static bool s_held, s_down, s_pendingDown;
		internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>(), s_pendingKeys = new HashSet<KeyCode>();

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get { return s_mousePosition; } }
		public static int touchCount { get { return s_held ? 1 : 0; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }

		// Start of a frame: the presses fed since the last frame become this frame's "Down".
		internal static void NextFrame()
		{
			s_down = s_pendingDown;
			s_pendingDown = false;
			s_keysDown.Clear();
			s_keysDown.UnionWith(s_pendingKeys);
			s_pendingKeys.Clear();
		}
	}
}
