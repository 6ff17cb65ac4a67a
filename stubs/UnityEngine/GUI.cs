// Stand-in for the Unity 3.5 engine (UnityEngine.dll): immediate-mode GUI, recorded as text.
// Every control drawn in an OnGUI pass is recorded (kind, text, style, value); the host reads the last
// pass through UnityHost.Gui. A Button returns true in the pass where the host clicked the control with
// that text; TextField, Toggle and HorizontalSlider return what the host typed or set. Layout calls only
// keep structure and draw nothing.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6,
		Repaint = 7, Layout = 8, Used = 12, Ignore = 11
	}

	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
	}

	public class Event
	{
		public EventType type = EventType.Repaint;
		public KeyCode keyCode;

		public static Event current;

		public void Use() { type = EventType.Used; }
	}

	/// <summary>One control drawn in an OnGUI pass.</summary>
	public class GuiControl
	{
		public string Kind;
		public string Text;
		public string Style;
		public float Value;
		public bool Enabled;

		public override string ToString()
		{
			string s = Kind + ": " + Text;
			if (Kind == "Slider" || Kind == "Toggle") s += " = " + Value;
			if (!string.IsNullOrEmpty(Style) && string.IsNullOrEmpty(Text)) s += "[" + Style + "]";
			return s;
		}
	}

	public class GUIContent
	{
		public string text;
		public Texture image;

		public GUIContent() { text = string.Empty; }
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyle
	{
		public string name = string.Empty;
		public TextAnchor alignment;
		public bool wordWrap;
		public int fontSize;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			fontSize = other.fontSize;
		}

		public static GUIStyle none { get { return new GUIStyle(); } }

		// a rough measure: 8 pixels a character, one line
		public Vector2 CalcSize(GUIContent content) { return new Vector2(8 * content.text.Length + 8, 20); }

		public static implicit operator GUIStyle(string name) { return GUI.skin.GetStyle(name); }
	}

	public class GUISkin : ScriptableObject
	{
		Dictionary<string, GUIStyle> m_styles = new Dictionary<string, GUIStyle>();

		public GUIStyle box { get { return GetStyle("box"); } }
		public GUIStyle button { get { return GetStyle("button"); } }
		public GUIStyle label { get { return GetStyle("label"); } }
		public GUIStyle textField { get { return GetStyle("textfield"); } }
		public GUIStyle toggle { get { return GetStyle("toggle"); } }

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s;
			if (!m_styles.TryGetValue(styleName, out s))
			{
				s = new GUIStyle();
				s.name = styleName;
				m_styles[styleName] = s;
			}
			return s;
		}
	}

	public sealed class GUILayoutOption
	{
		internal string m_kind;
		internal float m_value;

		internal GUILayoutOption(string kind, float value) { m_kind = kind; m_value = value; }
	}

	public class GUI
	{
		static GUISkin s_skin;
		static GUISkin s_defaultSkin = new GUISkin();
		static List<GuiControl> s_pass = new List<GuiControl>();
		internal static List<GuiControl> s_last = new List<GuiControl>();
		internal static string s_click;
		internal static bool s_clicked;
		internal static string s_typed;
		internal static Dictionary<int, float> s_sliders = new Dictionary<int, float>();
		internal static Dictionary<int, bool> s_toggles = new Dictionary<int, bool>();
		static int s_sliderIndex;
		static int s_toggleIndex;
		static bool s_inPass;
		// where the mouse last went down, in GUI space (y down from the top)
		static Vector2 s_mouseDownAt = new Vector2(-1, -1);
		static bool s_mouseTaken;

		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static bool enabled = true;
		public static int depth;
		public static bool changed;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static GUISkin skin
		{
			get { return s_skin != null ? s_skin : s_defaultSkin; }
			set { s_skin = value; }
		}

		internal static void Reset()
		{
			s_pass.Clear();
			s_last = new List<GuiControl>();
			s_click = null;
			s_clicked = false;
			s_typed = null;
			s_sliders.Clear();
			s_toggles.Clear();
			s_skin = null;
			enabled = true;
			color = Color.white;
			matrix = Matrix4x4.identity;
		}

		internal static void BeginPass()
		{
			s_pass = new List<GuiControl>();
			s_sliderIndex = s_toggleIndex = 0;
			s_inPass = true;
			s_mouseTaken = false;
			if (Input.GetMouseButtonDown(0)) s_mouseDownAt = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			Event.current = new Event();
			List<KeyCode> keys = Input.KeysThisFrame;
			if (keys.Count > 0)
			{
				Event.current.type = EventType.KeyDown;
				Event.current.keyCode = keys[0];
			}
		}

		// each script's OnGUI starts from the default skin, enabled, white and untransformed, as in Unity
		internal static void BeginScript()
		{
			s_skin = null;
			enabled = true;
			color = backgroundColor = contentColor = Color.white;
			matrix = Matrix4x4.identity;
		}

		internal static void EndPass()
		{
			s_inPass = false;
			s_last = s_pass;
			s_sliders.Clear();
			s_toggles.Clear();
		}

		internal static GuiControl Record(string kind, string text, GUIStyle style, float value)
		{
			GuiControl c = new GuiControl();
			c.Kind = kind;
			c.Text = text ?? string.Empty;
			c.Style = style != null ? style.name : string.Empty;
			c.Value = value;
			c.Enabled = enabled;
			if (s_inPass) s_pass.Add(c);
			return c;
		}

		internal static bool Clicked(string text, GUIStyle style)
		{
			GuiControl c = Record("Button", text, style, 0);
			if (s_click == null || !enabled) return false;
			bool hit = s_click == c.Text || (c.Text.Length == 0 && s_click == "[" + c.Style + "]");
			if (hit)
			{
				s_click = null;
				s_clicked = true;
				changed = true;
			}
			return hit;
		}

		internal static string Typed(string text)
		{
			Record("TextField", text, null, 0);
			if (s_typed == null || !enabled) return text;
			string typed = s_typed;
			s_typed = null;
			s_pass[s_pass.Count - 1].Text = typed;
			return typed;
		}

		internal static float Slid(float value)
		{
			int index = s_sliderIndex++;
			float v;
			if (enabled && s_sliders.TryGetValue(index, out v)) value = v;
			Record("Slider", string.Empty, null, value);
			return value;
		}

		internal static bool Toggled(bool value, string text)
		{
			int index = s_toggleIndex++;
			bool v;
			if (enabled && s_toggles.TryGetValue(index, out v)) value = v;
			Record("Toggle", text, null, value ? 1 : 0);
			return value;
		}

		static string Name(Texture t) { return t != null ? t.name : string.Empty; }

		public static void Label(Rect r, string text) { Record("Label", text, null, 0); }
		public static void Label(Rect r, string text, GUIStyle style) { Record("Label", text, style, 0); }
		public static void Label(Rect r, Texture image) { Record("Image", Name(image), null, 0); }
		public static void Box(Rect r, string text) { Record("Box", text, null, 0); }
		public static void Box(Rect r, string text, GUIStyle style) { Record("Box", text, style, 0); }
		public static bool Button(Rect r, string text) { return Clicked(text, skin.button) || ClickedAt(r); }
		public static bool Button(Rect r, string text, GUIStyle style) { return Clicked(text, style) || ClickedAt(r); }

		// as in Unity, a button drawn in a rect is also clicked by the mouse going down and up inside the rect;
		// the first button drawn under the press takes it (Unity's hot control)
		static bool ClickedAt(Rect r)
		{
			if (!enabled || s_mouseTaken || !Input.GetMouseButtonUp(0) || !r.Contains(s_mouseDownAt)) return false;
			s_mouseTaken = true;
			return r.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}

		public static void DrawTexture(Rect r, Texture image) { Record("Image", Name(image), null, 0); }
		public static void SetNextControlName(string name) { }
		public static void FocusControl(string name) { }
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float w) { return new GUILayoutOption("Width", w); }
		public static GUILayoutOption Height(float h) { return new GUILayoutOption("Height", h); }
		public static GUILayoutOption MinWidth(float w) { return new GUILayoutOption("MinWidth", w); }
		public static GUILayoutOption MaxWidth(float w) { return new GUILayoutOption("MaxWidth", w); }

		public static void BeginArea(Rect r) { }
		public static void BeginArea(Rect r, GUIStyle style) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scroll, params GUILayoutOption[] options) { return scroll; }
		public static void EndScrollView() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("Label", text, null, 0); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Label", text, style, 0); }
		public static void Label(Texture image, params GUILayoutOption[] options) { GUI.Record("Image", image != null ? image.name : string.Empty, null, 0); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.Record("Box", text, null, 0); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Box", text, style, 0); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text, GUI.skin.button); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked(text, style); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Typed(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Toggled(value, text); }
		public static float HorizontalSlider(float value, float left, float right, params GUILayoutOption[] options) { return GUI.Slid(value); }
	}

	public class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			GUI.matrix = Matrix4x4.TRS(GUI.matrix.m_translation, Quaternion.AngleAxis(angle, Vector3.forward) * GUI.matrix.m_rotation, GUI.matrix.m_scale);
		}
	}

	public static partial class UnityHost
	{
		/// <summary>What the last OnGUI pass drew.</summary>
		public static List<GuiControl> Gui { get { return GUI.s_last; } }

		/// <summary>The last pass as text, a control a line.</summary>
		public static string GuiText()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GuiControl c in GUI.s_last) sb.AppendLine(c.ToString());
			return sb.ToString();
		}

		/// <summary>True if the last pass drew an enabled button with this text.</summary>
		public static bool HasButton(string text)
		{
			foreach (GuiControl c in GUI.s_last) if (c.Kind == "Button" && c.Enabled && (c.Text == text || (c.Text.Length == 0 && text == "[" + c.Style + "]"))) return true;
			return false;
		}

		/// <summary>Clicks the GUI button with this text (or "[Style]" for a button without text) in a coming pass,
		/// stepping frames until it is enabled and clicked; false if no such button came within maxFrames.</summary>
		public static bool ClickButton(string text, int maxFrames)
		{
			GUI.s_click = text;
			GUI.s_clicked = false;
			for (int i = 0; i < maxFrames && !GUI.s_clicked && !QuitRequested; i++) Step();
			GUI.s_click = null;
			return GUI.s_clicked;
		}

		public static bool ClickButton(string text) { return ClickButton(text, 300); }

		/// <summary>The next TextField drawn returns this text.</summary>
		public static void TypeText(string text) { GUI.s_typed = text; }

		/// <summary>The index-th slider (0 = first) of the next pass returns this value.</summary>
		public static void SetSlider(int index, float value) { GUI.s_sliders[index] = value; }

		/// <summary>The index-th toggle (0 = first) of the next pass returns this value.</summary>
		public static void SetToggle(int index, bool value) { GUI.s_toggles[index] = value; }
	}
}
