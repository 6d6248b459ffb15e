// Stand-in for UnityEngine.Input: keys, mouse buttons, mouse position and touches held in memory. The
// start program and tests press and release through the stand-in calls (Press, Release, PressMouse,
// ReleaseMouse, SetMousePosition, SetTouches); Down and Up stay true until the end of the frame
// that follows, and at that end touches that began or moved become stationary and ended ones go.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly List<Touch> current = new List<Touch>();

		static Input()
		{
			EngineLoop.FrameEnded += Age;
			EngineLoop.Resetting += Clear;
		}

		public static Vector3 mousePosition { get; private set; }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static Touch[] touches { get { return current.ToArray(); } }
		public static int touchCount { get { return current.Count; } }
		public static Touch GetTouch(int index) { return current[index]; }

		/// <summary>Stand-in: holds a key down from now on.</summary>
		public static void Press(KeyCode key)
		{
			if (held.Add(key)) down.Add(key);
		}

		/// <summary>Stand-in: lets a held key go.</summary>
		public static void Release(KeyCode key)
		{
			if (held.Remove(key)) up.Add(key);
		}

		public static void PressMouse(int button) { Press(KeyCode.Mouse0 + button); }
		public static void ReleaseMouse(int button) { Release(KeyCode.Mouse0 + button); }
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }

		/// <summary>Stand-in: the touches on the screen from now on.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			current.Clear();
			current.AddRange(touches);
		}

		static void Age()
		{
			down.Clear();
			up.Clear();
			current.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < current.Count; i++)
			{
				Touch t = current[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				current[i] = t;
			}
		}

		static void Clear()
		{
			held.Clear();
			down.Clear();
			up.Clear();
			current.Clear();
			mousePosition = Vector3.zero;
		}
	}
}
