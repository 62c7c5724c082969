// Stand-in for Unity's Input: keys, buttons, axes, mouse, touches and tilt, all fed by the host.
// A pressed key is down for one frame; a held one stays down until the host releases it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode { None, Return, C, LeftShift }

	public enum DeviceOrientation { Unknown, LandscapeLeft, LandscapeRight }

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		static readonly HashSet<string> down = new HashSet<string>(), held = new HashSet<string>(), pressedOnly = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;
		public static Vector3 acceleration;
		public static DeviceOrientation deviceOrientation = DeviceOrientation.LandscapeLeft;
		public static Touch[] touches = new Touch[0];
		/// <summary>Text typed this frame, for the focused text field.</summary>
		internal static string typed = string.Empty;
		/// <summary>Where the host clicked this frame, in top-left screen pixels.</summary>
		internal static Vector2? click;

		static string Name(KeyCode key) { return key == KeyCode.LeftShift ? "left shift" : key.ToString().ToLowerInvariant(); }

		public static bool GetKeyDown(string name) { return down.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(Name(key)); }
		public static bool GetKey(KeyCode key) { return held.Contains(Name(key)); }
		public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
		public static bool GetMouseButtonDown(int button) { return down.Contains("mouse " + button); }
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }

		// ---- the host's side ----
		/// <summary>Presses a key or button (a Unity key name such as "r", "return", "left shift", "Fire2") for one frame.</summary>
		public static void Press(string name) { down.Add(name); held.Add(name); pressedOnly.Add(name); }
		public static void Hold(string name) { down.Add(name); held.Add(name); pressedOnly.Remove(name); }
		public static void Release(string name) { held.Remove(name); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void Type(string text) { typed += text; }
		public static void Click(float x, float y)
		{
			click = new Vector2(x, y);
			mousePosition = new Vector3(x, Screen.height - y, 0);
			Press("mouse 0");
		}
		/// <summary>Fingers on the screen at top-left pixel points; none lifts them all.</summary>
		public static void SetTouches(IEnumerable<Vector2> points)
		{
			touches = points.Select(p => new Touch { position = new Vector2(p.x, Screen.height - p.y) }).ToArray();
		}

		internal static void EndFrame()
		{
			down.Clear();
			foreach (var k in pressedOnly) held.Remove(k);
			pressedOnly.Clear();
			typed = string.Empty;
			click = null;
		}

		internal static void Clear()
		{
			EndFrame();
			held.Clear(); axes.Clear();
			touches = new Touch[0];
			acceleration = Vector3.zero;
			mousePosition = Vector3.zero;
		}
	}
}
