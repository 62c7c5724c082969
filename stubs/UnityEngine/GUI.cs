// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, Event). Each frame's
// calls are recorded with their text or texture and their screen rectangle after GUI.matrix and
// the open groups and windows, so the host can print the screen. A click at a screen point makes
// the first button or toggle drawn over it return true; typed text goes to the focused text field.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GUIStyle
	{
		public string name = string.Empty;
		public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle label = "label", button = "button", box = "box", window = "window";
	}

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public enum EventType { MouseDown, KeyDown, Repaint }

	public class Event
	{
		public static Event current = new Event();
		public EventType type = EventType.Repaint;
		public char character;
		public KeyCode keyCode;
	}

	/// <summary>One recorded control: its kind, text or texture, colour and screen rectangle.</summary>
	public class DrawnControl
	{
		public string kind, text, texture;
		public Rect rect;
		public Color color;
		public override string ToString()
		{
			string what = texture != null || text == null ? "<" + (texture ?? "none") + ">" : "\"" + text + "\"";
			if (text != null && texture != null) what += " \"" + text + "\"";
			string tint = color.r == 1 && color.g == 1 && color.b == 1 && color.a == 1 ? "" : " " + color;
			return kind + " " + what + " @" + rect + tint;
		}
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		class Area { public Vector2 origin; public float width, layoutY; }

		static readonly Stack<Area> areas = new Stack<Area>();
		static List<DrawnControl> drawing = new List<DrawnControl>();
		static bool clickUsed;
		static string nextControlName, focusedControl;

		/// <summary>What the last frame drew, in drawing order.</summary>
		public static List<DrawnControl> LastFrame = new List<DrawnControl>();

		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin = new GUISkin();
		public static int depth;
		public static bool changed;
		public static Color contentColor = Color.white;

		internal static void Clear() { LastFrame = new List<DrawnControl>(); drawing = new List<DrawnControl>(); focusedControl = null; }

		internal static void BeginFrame()
		{
			drawing = new List<DrawnControl>();
			clickUsed = false;
			var e = new Event();
			if (Input.GetKeyDown("return")) { e.type = EventType.KeyDown; e.character = '\n'; e.keyCode = KeyCode.Return; }
			else if (Input.click.HasValue) e.type = EventType.MouseDown;
			Event.current = e;
		}

		internal static void BeforeBehaviour()
		{
			matrix = Matrix4x4.identity;
			skin = new GUISkin();
			changed = false;
			contentColor = Color.white;
			areas.Clear();
			areas.Push(new Area { width = Screen.width });
		}

		internal static void EndFrame() { LastFrame = drawing; }

		static Rect ToScreen(Rect r)
		{
			Vector2 o = areas.Peek().origin;
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(o.x + r.x, o.y + r.y, 0));
			Vector3 b = matrix.MultiplyPoint3x4(new Vector3(o.x + r.x + r.width, o.y + r.y + r.height, 0));
			return new Rect(a.x, a.y, b.x - a.x, b.y - a.y);
		}

		static DrawnControl Record(string kind, Rect position, string text, Texture image)
		{
			var d = new DrawnControl { kind = kind, text = text, texture = image == null ? null : image.name, rect = ToScreen(position), color = contentColor };
			drawing.Add(d);
			return d;
		}

		static bool Clicked(DrawnControl d)
		{
			if (clickUsed || !Input.click.HasValue || !d.rect.Contains(Input.click.Value)) return false;
			clickUsed = true;
			return true;
		}

		public static void Label(Rect position, string text) { Record("label", position, text, null); }
		/// <summary>
		/// The style is ignored by every overload here, so nothing records how a control would
		/// look; Unity lays out and draws the content with the given style.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { Record("label", position, text, null); }
		public static void Label(Rect position, Texture image, GUIStyle style) { Record("label", position, null, image); }
		public static void Box(Rect position, string text) { Record("box", position, text, null); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("box", position, text, null); }
		public static void DrawTexture(Rect position, Texture image) { Record("texture", position, null, image); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Record("texture", position, null, image); }

		public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(Record("button", position, text, null)); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Clicked(Record("button", position, null, image)); }

		public static bool Toggle(Rect position, bool value, string text)
		{
			var d = Record(value ? "toggle[x]" : "toggle[ ]", position, text, null);
			if (!Clicked(d)) return value;
			changed = true;
			return !value;
		}

		public static void BeginGroup(Rect position)
		{
			var r = new Vector2(areas.Peek().origin.x + position.x, areas.Peek().origin.y + position.y);
			areas.Push(new Area { origin = r, width = position.width });
		}
		public static void EndGroup() { if (areas.Count > 1) areas.Pop(); }

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
		{
			Record("window", clientRect, text, null);
			BeginGroup(clientRect);
			areas.Peek().layoutY = 20;
			bool outerChanged = changed;
			try { func(id); } finally { EndGroup(); changed |= outerChanged; }
			return clientRect;
		}

		public static void UnfocusWindow() { focusedControl = null; }
		public static void SetNextControlName(string name) { nextControlName = name; }
		public static void FocusControl(string name) { focusedControl = name; }

		// ---- layout, used by GUILayout: each element takes the next row of the current area ----
		internal static Rect NextRow(float height)
		{
			var a = areas.Peek();
			var r = new Rect(0, a.layoutY, a.width, height);
			a.layoutY += height;
			return r;
		}

		internal static string TextField(Rect position, string text)
		{
			string name = nextControlName;
			nextControlName = null;
			var d = Record("textfield", position, text, null);
			if (Clicked(d)) focusedControl = name ?? "";
			// Only a field named with SetNextControlName can take typed text here, since an
			// unnamed field's null name never matches the focus; in Unity a clicked text field
			// takes keyboard input without any name.
			if (name != null && name == focusedControl && Input.typed.Length > 0)
			{
				text += Input.typed;
				Input.typed = string.Empty;
				d.text = text;
				changed = true;
			}
			if (name != null && name == focusedControl) d.kind = "textfield*";
			return text;
		}
	}

	public static class GUILayout
	{
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void Space(float pixels) { GUI.NextRow(pixels); }
		/// <summary>
		/// The scroll view is a fixed 100-pixel row, and the position comes back unchanged, so it
		/// never scrolls; Unity returns a new position when the user drags or scrolls the view.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition)
		{
			GUI.BeginGroup(GUI.NextRow(100));
			return scrollPosition;
		}
		public static void EndScrollView() { GUI.EndGroup(); }
		public static string TextField(string text) { return GUI.TextField(GUI.NextRow(20), text); }
	}
}
