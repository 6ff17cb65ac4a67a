// Stand-in for the Unity 3.5 engine (UnityEngine.dll): the player loop.
// UnityHost is the host's handle (for the Player and the tests): it keeps the live objects, runs the
// lifecycle messages (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy,
// OnLevelWasLoaded) and coroutines in a fixed-step frame loop, loads scenes through builders the host
// registers, serves Resources.Load, takes scripted input and records what OnGUI drew.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	public static partial class UnityHost
	{
		// seconds of game time per frame
		public const float FrameTime = 1.0f / 60.0f;

		/// <summary>
		/// Each Step runs one fixed frame in a set order: the mouse-down ray cast, then Start,
		/// Update, coroutines, LateUpdate and OnGUI, then end-of-frame coroutines, due destroys and
		/// quit messages, and last any requested level load.
		/// </summary>
		static List<GameObject> s_objects = new List<GameObject>();
		static List<Coroutine> s_coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static List<string> s_sceneOrder = new List<string>();
		static Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
		static Dictionary<string, MethodInfo[]> s_methods = new Dictionary<string, MethodInfo[]>();
		static int s_buildDepth;
		static List<Component> s_built = new List<Component>();
		static string s_levelToLoad;
		static bool s_quitSent;

		internal static int s_frame;
		internal static float s_time;

		/// <summary>Every Debug message, in order ("Log: ...", "Warning: ...", "Error: ...").</summary>
		public static List<string> Log = new List<string>();
		/// <summary>Errors only: Debug.LogError and exceptions thrown by scripts.</summary>
		public static List<string> Errors = new List<string>();
		/// <summary>URLs passed to Application.OpenURL.</summary>
		public static List<string> OpenedUrls = new List<string>();
		/// <summary>Names of the audio clips played, in order.</summary>
		public static List<string> PlayedAudio = new List<string>();
		public static bool QuitRequested;
		/// <summary>Where the engine's own notes go (scene without content, URL opened, quit); null = nowhere.</summary>
		public static Action<string> Output;
		/// <summary>When set, Debug messages are written to standard error as well.</summary>
		public static bool EchoLog;

		/// <summary>Clears the world: no objects, scenes, resources, input or time. Sets the data and save folders.</summary>
		public static void Reset(string dataPath, string saveFolder)
		{
			foreach (GameObject go in s_objects.ToArray()) DestroyNow(go);
			s_objects.Clear();
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			s_scenes.Clear();
			s_sceneOrder.Clear();
			s_resources.Clear();
			s_built.Clear();
			s_buildDepth = 0;
			s_levelToLoad = null;
			s_frame = 0;
			s_time = 0;
			Log.Clear();
			Errors.Clear();
			OpenedUrls.Clear();
			PlayedAudio.Clear();
			PlayedAnimations.Clear();
			QuitRequested = false;
			s_quitSent = false;
			Application.s_dataPath = dataPath;
			Application.s_persistentDataPath = saveFolder;
			Application.s_loadedLevel = 0;
			Application.s_loadedLevelName = string.Empty;
			Screen.fullScreen = false;
			Input.Reset();
			GUI.Reset();
			// Seeds the random generator with 1 on every reset so that runs repeat; Unity does not
			// start from a fixed seed.
			Random.Seed(1);
		}

		public static int FrameCount { get { return s_frame; } }

		// Scenes and resources
		// --------------------

		/// <summary>Registers the builder of a scene; the order of registration gives the level index (the first is 0).</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!s_scenes.ContainsKey(name)) s_sceneOrder.Add(name);
			s_scenes[name] = build;
		}

		public static void RegisterResource(string path, Object asset) { s_resources[path] = asset; }

		internal static Object LoadResource(string path)
		{
			Object o;
			return s_resources.TryGetValue(path, out o) ? o : null;
		}

		internal static int SceneIndex(string name) { return s_sceneOrder.IndexOf(name); }

		/// <summary>Runs build with Awake and OnEnable held back until it ends, as in a scene load (fields set first).</summary>
		public static void Build(Action build)
		{
			s_buildDepth++;
			try
			{
				build();
			}
			finally
			{
				s_buildDepth--;
			}
			if (s_buildDepth == 0)
			{
				List<Component> built = new List<Component>(s_built);
				s_built.Clear();
				foreach (Component c in built) if (!c.m_destroyed) Awaken(c);
			}
		}

		/// <summary>Makes a hierarchy an asset (a prefab): it takes no part in the frame loop; Instantiate clones it live.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			MarkAsset(go);
			return go;
		}

		static void MarkAsset(GameObject go)
		{
			go.m_asset = true;
			s_objects.Remove(go);
			foreach (Transform child in go.transform.m_children) MarkAsset(child.gameObject);
		}

		public static TextAsset MakeTextAsset(string name, string text)
		{
			TextAsset t = new TextAsset();
			t.name = name;
			t.m_text = text;
			return t;
		}

		public static AudioClip MakeAudioClip(string name, float length)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.m_length = length;
			return c;
		}

		/// <summary>Loads a scene now, as Application.LoadLevel does at the end of a frame.</summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.transform.parent == null && !go.transform.root.gameObject.m_persistent) DestroyNow(go);
			}
			List<GameObject> kept = new List<GameObject>(s_objects);
			Application.s_loadedLevelName = name;
			// A name that was never registered still loads, as an empty scene reported as level 0;
			// Unity refuses to load a level that is not in the build settings and logs an error.
			Application.s_loadedLevel = Math.Max(0, SceneIndex(name));
			Action build;
			if (s_scenes.TryGetValue(name, out build))
			{
				Build(build);
			}
			else
			{
				Say("[scene] \"" + name + "\" has no content here: an empty scene is loaded.");
			}
			foreach (GameObject go in kept) if (!go.m_destroyed && go.m_active) Send(go, "OnLevelWasLoaded", Application.s_loadedLevel);
		}

		internal static void RequestLevel(string name) { s_levelToLoad = name; }

		internal static void Say(string text)
		{
			if (Output != null) Output(text);
		}

		// Objects and lifecycle
		// ---------------------

		internal static void Register(GameObject go) { s_objects.Add(go); }

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in s_objects.ToArray()) if (!go.m_destroyed) yield return go;
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.m_gameObject.m_asset) return;
			if (s_buildDepth > 0) s_built.Add(c);
			else Awaken(c);
		}

		static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.m_awoken || !mb.m_gameObject.m_active || mb.m_gameObject.m_asset) return;
			mb.m_awoken = true;
			Call(mb, "Awake", null, false);
			if (mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.m_active && !mb.m_onEnableSent)
			{
				mb.m_onEnableSent = true;
				Call(mb, "OnEnable", null, false);
			}
		}

		internal static void Activate(GameObject go)
		{
			if (go.m_asset || s_buildDepth > 0) return;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed || !go.m_active) continue;
				if (!mb.m_awoken) Awaken(mb);
				else if (mb.m_enabled && !mb.m_onEnableSent)
				{
					mb.m_onEnableSent = true;
					Call(mb, "OnEnable", null, false);
				}
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				StopCoroutines(mb);
				SendDisable(mb);
			}
		}

		static void SendDisable(MonoBehaviour mb)
		{
			if (!mb.m_onEnableSent) return;
			mb.m_onEnableSent = false;
			Call(mb, "OnDisable", null, false);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.m_awoken || !mb.m_gameObject.m_active) return;
			if (mb.m_enabled && !mb.m_onEnableSent)
			{
				mb.m_onEnableSent = true;
				Call(mb, "OnEnable", null, false);
			}
			else if (!mb.m_enabled) SendDisable(mb);
		}

		internal static void QueueDestroy(Object o, float delay)
		{
			if (o.m_destroyQueued && delay <= 0) return;
			o.m_destroyQueued = delay <= 0;
			s_destroyQueue.Add(new KeyValuePair<Object, float>(o, s_time + delay));
		}

		internal static void DestroyNow(Object o)
		{
			if (o.m_destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
				// as in Unity, every script of the object is disabled while its other components still exist
				foreach (Component c in go.m_components.ToArray()) if (c is MonoBehaviour) SendDisable((MonoBehaviour)c);
				foreach (Component c in go.m_components.ToArray()) DestroyComponent(c);
				if (go.transform.parent != null) go.transform.parent.m_children.Remove(go.transform);
				go.m_destroyed = true;
				s_objects.Remove(go);
			}
			else if (o is Component)
			{
				if (o is Transform) DestroyNow(((Component)o).gameObject);
				else DestroyComponent((Component)o);
			}
			else
			{
				o.m_destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(mb);
				SendDisable(mb);
				if (mb.m_awoken) Call(mb, "OnDestroy", null, false);
			}
			c.m_destroyed = true;
			if (!(c is Transform)) c.m_gameObject.m_components.Remove(c);
		}

		// Messages
		// --------

		internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
		{
			MethodInfo[] found = FindMethods(type, name);
			foreach (MethodInfo m in found) if (m.GetParameters().Length == (withArgument ? 1 : 0)) return m;
			foreach (MethodInfo m in found) if (m.GetParameters().Length <= 1) return m;
			return null;
		}

		static MethodInfo[] FindMethods(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo[] found;
			if (s_methods.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsAbstract && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
				}
			}
			found = list.ToArray();
			s_methods[key] = found;
			return found;
		}

		// Calls a method by name on one script; a method that returns IEnumerator is started as a coroutine.
		internal static bool Call(MonoBehaviour mb, string name, object arg, bool withArgument)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, withArgument);
			if (m == null) return false;
			object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : null;
			try
			{
				object result = m.Invoke(mb, args);
				if (result is IEnumerator && !mb.m_destroyed) StartCoroutine(mb, (IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				ReportException(e.InnerException, mb);
			}
			catch (ArgumentException e)
			{
				ReportException(e, mb);
			}
			return true;
		}

		internal static void ReportException(Exception e, Object context)
		{
			string text = e.GetType().Name + ": " + e.Message + " (" + context + ")\n" + e.StackTrace;
			Errors.Add(text);
			Log.Add("Error: " + text);
			if (EchoLog) Console.Error.WriteLine(text);
		}

		// SendMessage: every script of the object with a method of that name, if the object is active
		internal static bool Send(GameObject go, string name, object arg)
		{
			if (!go.m_active || go.m_destroyed) return false;
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_destroyed) received |= Call(mb, name, arg, arg != null);
			}
			return received;
		}

		// Coroutines
		// ----------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.m_owner = owner;
			c.m_routine = routine;
			s_coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_coroutines) if (c.m_owner == (object)owner) c.m_done = true;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try
			{
				more = c.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				ReportException(e, c.m_owner);
				more = false;
			}
			if (!more)
			{
				c.m_done = true;
				return;
			}
			object y = c.m_routine.Current;
			c.m_resumeFrame = s_frame + 1;
			c.m_resumeTime = 0;
			c.m_waitFor = null;
			c.m_endOfFrame = false;
			if (y is WaitForSeconds) c.m_resumeTime = s_time + ((WaitForSeconds)y).m_seconds;
			else if (y is Coroutine) c.m_waitFor = (Coroutine)y;
			else if (y is WaitForEndOfFrame) c.m_endOfFrame = true;
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.m_done) return false;
			if (c.m_owner.m_destroyed || !c.m_owner.m_gameObject.m_active)
			{
				c.m_done = true;
				return false;
			}
			if (c.m_endOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (c.m_waitFor != null) return c.m_waitFor.m_done;
			return s_frame >= c.m_resumeFrame && s_time >= c.m_resumeTime - 1e-4f;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray()) if (Ready(c, endOfFrame)) Advance(c);
			s_coroutines.RemoveAll(c => c.m_done);
		}

		// The frame loop
		// --------------

		public static void Step()
		{
			s_frame++;
			s_time += FrameTime;
			Input.BeginFrame();

			if (Input.GetMouseButtonDown(0)) SendMouseDown();

			List<MonoBehaviour> scripts = Scripts();
			foreach (MonoBehaviour mb in scripts)
			{
				if (!mb.m_started && Running(mb))
				{
					mb.m_started = true;
					Call(mb, "Start", null, false);
				}
			}
			foreach (MonoBehaviour mb in scripts) if (mb.m_started && Running(mb)) Call(mb, "Update", null, false);
			RunCoroutines(false);
			foreach (MonoBehaviour mb in Scripts()) if (mb.m_started && Running(mb)) Call(mb, "LateUpdate", null, false);

			GUI.BeginPass();
			foreach (MonoBehaviour mb in Scripts())
			{
				if (!mb.m_started || !Running(mb)) continue;
				GUI.BeginScript();
				// OnGUI is called once per frame here; Unity calls it several times a frame, once
				// for each GUI event such as layout and repaint.
				Call(mb, "OnGUI", null, false);
			}
			GUI.EndPass();

			RunCoroutines(true);

			foreach (KeyValuePair<Object, float> d in s_destroyQueue.ToArray())
			{
				if (d.Value <= s_time + 1e-4f)
				{
					s_destroyQueue.Remove(d);
					DestroyNow(d.Key);
				}
			}

			Input.EndFrame();

			// Application.Quit: the player quits at the end of the frame, after OnApplicationQuit
			if (QuitRequested && !s_quitSent)
			{
				s_quitSent = true;
				foreach (GameObject go in LiveObjects()) Send(go, "OnApplicationQuit", null);
			}

			if (s_levelToLoad != null)
			{
				string level = s_levelToLoad;
				s_levelToLoad = null;
				LoadScene(level);
			}
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		public static void StepSeconds(float seconds)
		{
			Step(Mathf.CeilToInt(seconds / FrameTime));
		}

		static bool Running(MonoBehaviour mb)
		{
			return !mb.m_destroyed && mb.m_enabled && mb.m_awoken && mb.m_gameObject.m_active;
		}

		static List<MonoBehaviour> Scripts()
		{
			List<MonoBehaviour> scripts = new List<MonoBehaviour>();
			foreach (GameObject go in s_objects.ToArray())
			{
				foreach (Component c in go.m_components) if (c is MonoBehaviour) scripts.Add((MonoBehaviour)c);
			}
			return scripts;
		}

		// OnMouseDown goes to the collider under the mouse, as Unity sends it
		static void SendMouseDown()
		{
			// Only OnMouseDown is sent; Unity also sends OnMouseUp, OnMouseDrag, OnMouseEnter,
			// OnMouseOver and OnMouseExit, none of which reach scripts here.
			Camera cam = Camera.main;
			if (cam == null) return;
			RaycastHit hit;
			if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, ~(1 << 2)))
			{
				Send(hit.collider.gameObject, "OnMouseDown", null);
			}
		}

		// Instantiate
		// -----------

		internal static Object Clone(Object original)
		{
			if (original is GameObject) return CloneHierarchy((GameObject)original);
			if (original is Component)
			{
				Component c = (Component)original;
				GameObject copy = CloneHierarchy(c.gameObject);
				int index = c.gameObject.m_components.IndexOf(c);
				return copy.m_components[index];
			}
			Object clone = (Object)CopyObject(original, new Dictionary<object, object>(), true);
			clone.m_destroyed = false;
			return clone;
		}

		static GameObject CloneHierarchy(GameObject original)
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			s_buildDepth++;
			GameObject root;
			try
			{
				root = CreateCopies(original, map, pairs);
				foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			}
			finally
			{
				s_buildDepth--;
			}
			root.name = original.name + "(Clone)";
			if (s_buildDepth == 0)
			{
				List<Component> built = new List<Component>(s_built);
				s_built.Clear();
				foreach (Component c in built) if (!c.m_destroyed) Awaken(c);
			}
			return root;
		}

		static GameObject CreateCopies(GameObject original, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(original.name);
			map[original] = go;
			go.layer = original.layer;
			go.tag = original.tag;
			go.m_active = original.m_active;
			go.transform.localPosition = original.transform.localPosition;
			go.transform.localRotation = original.transform.localRotation;
			go.transform.localScale = original.transform.localScale;
			map[original.transform] = go.transform;
			foreach (Component c in original.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = go;
				go.m_components.Add(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in original.transform.m_children)
			{
				GameObject childCopy = CreateCopies(child.gameObject, map, pairs);
				childCopy.transform.SetParentKeepLocal(go.transform);
			}
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				if (p.Value.m_gameObject == go)
				{
					if (p.Key is Behaviour) ((Behaviour)p.Value).m_enabled = ((Behaviour)p.Key).m_enabled;
					UnityHost.ComponentAdded(p.Value);
				}
			}
			return go;
		}

		// Copies what Unity serializes: public and [SerializeField] fields of scripts; every field of the engine's own parts.
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			bool engine = from.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!engine && !f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Object || v is string || v.GetType().IsValueType || v is Delegate) return v;
			if (v is Array)
			{
				Array a = (Array)v;
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) copy.Add(CopyValue(e, map));
				return copy;
			}
			if (v.GetType().IsSerializable) return CopyObject(v, map, false);
			// An object of a class not marked serializable is shared by reference with the clone;
			// Unity does not serialize such a field, so its clone keeps the field's initial value.
			return v;
		}

		static object CopyObject(object v, Dictionary<object, object> map, bool allFields)
		{
			object copy = RuntimeHelpers_GetUninitialized(v.GetType());
			map[v] = copy;
			for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					f.SetValue(copy, allFields ? f.GetValue(v) : CopyValue(f.GetValue(v), map));
				}
			}
			return copy;
		}

		static object RuntimeHelpers_GetUninitialized(Type t)
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal bool m_done;
		internal int m_resumeFrame;
		internal float m_resumeTime;
		internal Coroutine m_waitFor;
		internal bool m_endOfFrame;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Always done, since nothing here loads in the background; a Unity operation can still be
		/// running when it is returned.
		/// </summary>
		public bool isDone { get { return true; } }
	}
}
