// Stand-in for the Unity 3.5 engine (UnityEngine.dll): application, screen, time, log, resources,
// input, cameras and ray casts. The camera is orthographic with one pixel per world unit and the
// screen's centre at the camera's position; a ray cast hits the nearest active collider on the layer
// mask whose box (BoxCollider size, or the object's scale) contains the point.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Gives scripts a fixed desktop player: a 1024 by 768 screen, one game clock behind every time
	/// value, mouse and key input queued by the host, and ray casts that move only along world z
	/// through axis-aligned boxes.
	/// </summary>
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public enum DeviceOrientation
	{
		Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown
	}

	public enum TouchPhase
	{
		Began, Moved, Stationary, Ended, Canceled
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, Mouse0 = 323, Mouse1, Mouse2
	}

	public class Application
	{
		internal static string s_dataPath = ".";
		internal static string s_persistentDataPath = ".";
		internal static int s_loadedLevel;
		internal static string s_loadedLevelName = string.Empty;

		public static string dataPath { get { return s_dataPath; } }
		public static string persistentDataPath { get { return s_persistentDataPath; } }
		public static bool isEditor { get { return false; } }
		public static int loadedLevel { get { return s_loadedLevel; } }
		public static string loadedLevelName { get { return s_loadedLevelName; } }
		/// <summary>
		/// Always English here, whatever the machine's language; Unity reports the operating
		/// system's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		// the level changes at the end of the frame
		public static void LoadLevel(string name) { UnityHost.RequestLevel(name); }

		public static void OpenURL(string url)
		{
			UnityHost.OpenedUrls.Add(url);
			UnityHost.Say("[OpenURL] " + url);
		}

		public static void Quit()
		{
			UnityHost.QuitRequested = true;
			UnityHost.Say("[Quit]");
		}
	}

	public class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static bool fullScreen;
		public static bool showCursor = true;

		// the desktop is larger than the game's screen
		public static Resolution currentResolution { get { return MakeResolution(1280, 1024); } }

		public static Resolution[] resolutions
		{
			get { return new Resolution[] { MakeResolution(800, 600), MakeResolution(1024, 768), MakeResolution(1280, 1024) }; }
		}

		/// <summary>
		/// Only the full-screen flag is kept; width and height are ignored, so Screen.width and
		/// Screen.height stay 1024 and 768, whereas Unity switches the resolution.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { fullScreen = fullscreen; }

		static Resolution MakeResolution(int w, int h)
		{
			Resolution r = new Resolution();
			r.width = w;
			r.height = h;
			r.refreshRate = 60;
			return r;
		}
	}

	public class Time
	{
		public static float time { get { return UnityHost.s_time; } }
		public static float deltaTime { get { return UnityHost.FrameTime; } }
		/// <summary>
		/// Gives game time, which moves by a fixed step per frame; in Unity this is real time since
		/// startup, which runs on between frames.
		/// </summary>
		public static float realtimeSinceStartup { get { return UnityHost.s_time; } }
		public static int frameCount { get { return UnityHost.s_frame; } }
	}

	public class Debug
	{
		public static void Log(object message) { Write("Log", message); }
		public static void Log(object message, Object context) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogWarning(object message, Object context) { Write("Warning", message); }

		public static void LogError(object message)
		{
			UnityHost.Errors.Add(message + string.Empty);
			Write("Error", message);
		}

		public static void LogError(object message, Object context) { LogError(message); }

		static void Write(string kind, object message)
		{
			string line = kind + ": " + message;
			UnityHost.Log.Add(line);
			if (UnityHost.EchoLog) Console.Error.WriteLine(line);
		}
	}

	public class Resources
	{
		public static Object Load(string path) { return UnityHost.LoadResource(path); }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public class Input
	{
		static Vector3 s_mousePosition;
		static bool s_held;
		static bool s_down;
		static bool s_up;
		static bool s_pendingDown;
		static bool s_pendingUp;
		static List<KeyCode> s_keys = new List<KeyCode>();
		static List<KeyCode> s_pendingKeys = new List<KeyCode>();
		internal static List<Touch> s_touches = new List<Touch>();

		internal static void Reset()
		{
			s_mousePosition = Vector3.zero;
			s_held = s_down = s_up = s_pendingDown = s_pendingUp = false;
			s_keys.Clear();
			s_pendingKeys.Clear();
			s_touches.Clear();
		}

		internal static void SetMouse(Vector2 position) { s_mousePosition = new Vector3(position.x, position.y, 0); }
		internal static void QueueDown() { s_pendingDown = true; }
		internal static void QueueUp() { s_pendingUp = true; }
		internal static void QueueKey(KeyCode key) { s_pendingKeys.Add(key); }
		internal static List<KeyCode> KeysThisFrame { get { return s_keys; } }

		internal static void BeginFrame()
		{
			s_down = s_pendingDown;
			s_up = s_pendingUp && !s_pendingDown;
			s_pendingDown = false;
			if (s_up) s_pendingUp = false;
			if (s_down) s_held = true;
			if (s_up) s_held = false;
			s_keys.AddRange(s_pendingKeys);
			s_pendingKeys.Clear();
		}

		internal static void EndFrame()
		{
			s_down = s_up = false;
			s_keys.Clear();
		}

		public static Vector3 mousePosition { get { return s_mousePosition; } }
		/// <summary>
		/// Only the left button (0) is tracked; buttons 1 and 2 always read false here, unlike
		/// Unity.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }
		public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key); }
		public static bool anyKeyDown { get { return s_keys.Count > 0 || s_down; } }
		public static int touchCount { get { return s_touches.Count; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }
	}

	public static partial class UnityHost
	{
		// Input from the host: it takes effect in the next frame.

		public static void SetMouse(float x, float y) { Input.SetMouse(new Vector2(x, y)); }

		public static void MouseDown(float x, float y)
		{
			Input.SetMouse(new Vector2(x, y));
			Input.QueueDown();
		}

		public static void MouseUp(float x, float y)
		{
			Input.SetMouse(new Vector2(x, y));
			Input.QueueUp();
		}

		/// <summary>Presses the mouse at a screen point for a frame and releases it the next frame.</summary>
		public static void Click(float x, float y)
		{
			MouseDown(x, y);
			Step();
			MouseUp(x, y);
			Step();
		}

		/// <summary>Clicks at the screen point where a world position shows through the main camera.</summary>
		public static void ClickWorld(Vector3 world)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			Click(p.x, p.y);
		}

		public static void PressKey(KeyCode key) { Input.QueueKey(key); }

		public static void SetTouches(params Touch[] touches)
		{
			Input.s_touches.Clear();
			Input.s_touches.AddRange(touches);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		// the box the ray casts test: centre and half size in world units
		internal virtual void GetBox(out Vector3 centre, out Vector3 half)
		{
			centre = transform.position;
			half = Abs(transform.lossyScale) * 0.5f;
		}

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center = Vector3.zero;

		internal override void GetBox(out Vector3 centre, out Vector3 half)
		{
			centre = transform.TransformPoint(center);
			half = Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		/// <summary>
		/// Uses the box around the mesh's vertices, not its triangles, so a point inside that box
		/// but off the surface still hits, unlike Unity.
		/// </summary>
		internal override void GetBox(out Vector3 centre, out Vector3 half)
		{
			if (sharedMesh == null || sharedMesh.vertices.Length == 0)
			{
				base.GetBox(out centre, out half);
				return;
			}
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 max = -min;
			foreach (Vector3 v in sharedMesh.vertices)
			{
				Vector3 w = transform.TransformPoint(v);
				min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
				max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
			}
			centre = (min + max) * 0.5f;
			half = (max - min) * 0.5f;
		}
	}

	public class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			foreach (GameObject go in UnityHost.LiveObjects())
			{
				if (!go.m_active || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.m_components)
				{
					Collider col = c as Collider;
					if (col == null || col.m_destroyed || !col.enabled) continue;
					Vector3 centre, half;
					col.GetBox(out centre, out half);
					// The ray's direction is never read: the test treats every ray as going along
					// +z from its origin, whereas Unity casts along ray.direction.
					if (Math.Abs(ray.origin.x - centre.x) > half.x || Math.Abs(ray.origin.y - centre.y) > half.y) continue;
					float d = (centre.z - half.z) - ray.origin.z;
					if (d < 0) d = 0;
					if (centre.z + half.z < ray.origin.z || d > distance || d >= best) continue;
					best = d;
					hitInfo.collider = col;
					hitInfo.distance = d;
					hitInfo.point = new Vector3(ray.origin.x, ray.origin.y, ray.origin.z + d);
				}
			}
			return hitInfo.collider != null;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, ~(1 << 2)); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }
	}

	public class Camera : Behaviour
	{
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		/// <summary>
		/// Orthographic by default here; a new Unity camera is perspective.
		/// </summary>
		public bool orthographic = true;
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0, 0, 1, 1);
		internal int m_renders;

		// the enabled camera of an active object; one tagged MainCamera first
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject go in UnityHost.LiveObjects())
				{
					Camera c = go.m_active ? go.GetComponent<Camera>() : null;
					if (c == null || !c.enabled) continue;
					if (go.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				// Falls back to the first enabled camera when none is tagged MainCamera; Unity's
				// Camera.main gives null then.
				return first;
			}
		}

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + p.x - Screen.width / 2f, c.y + p.y - Screen.height / 2f, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3(w.x - c.x + Screen.width / 2f, w.y - c.y + Screen.height / 2f, w.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), Vector3.forward);
		}

		public void Render() { m_renders++; }
	}
}
