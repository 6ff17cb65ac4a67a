// Stand-in for the Unity 3.5 engine (UnityEngine.dll): assets and the parts that render, sound or animate.
// State only: what was played and for how long, which colour, offset or positions were set. Nothing is
// drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal string m_text = string.Empty;

		public string text { get { return m_text; } }
		/// <summary>
		/// Re-encodes the text as UTF-8, so binary content does not survive the round trip, while
		/// Unity's TextAsset.bytes gives the file's raw bytes.
		/// </summary>
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(m_text); } }
		public override string ToString() { return m_text; }
	}

	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
		}

		// a loaded image keeps only its size (read from a PNG header)
		public bool LoadImage(byte[] data)
		{
			// Only a PNG signature is accepted, and the size is read from the IHDR width and
			// height. Unity also decodes JPG data and the pixels; here JPG data returns false and
			// leaves the size unchanged.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			m_width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			m_height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		bool m_created;

		public RenderTexture(int width, int height, int depth)
		{
			m_width = width;
			m_height = height;
		}

		public new int width
		{
			get { return m_width; }
			set { m_width = value; }
		}

		public new int height
		{
			get { return m_height; }
			set { m_height = value; }
		}

		public bool isPowerOfTwo { get; set; }
		public bool Create() { m_created = true; return true; }
		public bool IsCreated() { return m_created; }
	}

	// Loads a file:// URL from disk at once; a coroutine that yields it goes on the next frame.
	public class WWW : IDisposable
	{
		byte[] m_bytes;
		string m_error;

		public WWW(string url)
		{
			try
			{
				m_bytes = System.IO.File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
			}
			catch (Exception e)
			{
				m_error = e.Message;
				m_bytes = new byte[0];
			}
		}

		public bool isDone { get { return true; } }
		public string error { get { return m_error; } }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes); } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(m_bytes);
				return t;
			}
		}

		public void Dispose() { }
	}

	public class Material : Object
	{
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
			m_scales = new Dictionary<string, Vector2>(source.m_scales);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			return m_colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetColor(string propertyName, Color c) { m_colors[propertyName] = c; }

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTexture(string propertyName, Texture t) { m_textures[propertyName] = t; }

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return m_offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return m_scales.TryGetValue(propertyName, out v) ? v : new Vector2(1, 1);
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { m_scales[propertyName] = scale; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];

		public int vertexCount { get { return vertices.Length; } }

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
			colors = new Color[0];
		}

		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		MeshFilter m_meshOwner;

		// each filter gets its own copy of the shared mesh when it first asks for .mesh, as in Unity
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null || m_meshOwner != this)
				{
					Mesh m = new Mesh();
					if (sharedMesh != null)
					{
						m.name = sharedMesh.name;
						m.vertices = (Vector3[])sharedMesh.vertices.Clone();
						m.uv = (Vector2[])sharedMesh.uv.Clone();
						m.triangles = (int[])sharedMesh.triangles.Clone();
						m.colors = (Color[])sharedMesh.colors.Clone();
					}
					sharedMesh = m;
					m_meshOwner = this;
				}
				return sharedMesh;
			}
			set
			{
				sharedMesh = value;
				m_meshOwner = this;
			}
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		Renderer m_materialOwner;

		// each renderer gets its own copy of the shared material when it first asks for .material, as in Unity
		public Material material
		{
			get
			{
				if (sharedMaterial == null || m_materialOwner != this)
				{
					sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					m_materialOwner = this;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				m_materialOwner = this;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] m_positions = new Vector3[0];
		public Color m_startColor = Color.white;
		public Color m_endColor = Color.white;

		public void SetVertexCount(int count)
		{
			Vector3[] positions = new Vector3[count];
			Array.Copy(m_positions, positions, Math.Min(count, m_positions.Length));
			m_positions = positions;
		}

		public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }

		public void SetColors(Color start, Color end)
		{
			m_startColor = start;
			m_endColor = end;
		}
	}

	public struct Particle
	{
		public Vector3 position;
		public Vector3 velocity;
		public float size;
		public Color color;
		public float energy;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;
		public float minSize = 0.1f;
		public float maxSize = 0.1f;
		public float minEmission = 50;
		public float maxEmission = 50;
		public float emitterVelocityScale = 0.05f;
		List<Particle> m_particles = new List<Particle>();

		public Particle[] particles
		{
			get { return m_particles.ToArray(); }
			set { m_particles = new List<Particle>(value); }
		}

		public int particleCount { get { return m_particles.Count; } }

		public void Emit() { Emit(Mathf.RoundToInt(Random.Range(minEmission, maxEmission))); }

		/// <summary>
		/// Particles start at the emitter with zero velocity and energy 1, and nothing in this
		/// class ages them. Unity's legacy emitter takes energy from a min and max and lets
		/// particles expire.
		/// </summary>
		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Particle p = new Particle();
				p.position = transform.position;
				p.size = Random.Range(minSize, maxSize);
				p.color = Color.white;
				p.energy = 1;
				m_particles.Add(p);
			}
		}

		public void ClearParticles() { m_particles.Clear(); }
	}

	public class ParticleAnimator : Component
	{
		public Color[] colorAnimation = new Color[5];
	}

	public class ParticleRenderer : Renderer
	{
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class GUIElement : Behaviour
	{
	}

	public class GUIText : GUIElement
	{
		public string text = string.Empty;
	}

	public class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
		public Rect pixelInset;
	}

	public class AudioClip : Object
	{
		internal float m_length;

		public float length { get { return m_length; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public bool playOnAwake;
		float m_startTime = -1;

		// playing from Play() until the clip's length has passed, or until Stop() when looping
		public bool isPlaying
		{
			// Pitch is ignored, so a clip counts as playing for its full length at any pitch,
			// while in Unity a higher pitch ends it sooner.
			get { return m_startTime >= 0 && clip != null && (loop || Time.time < m_startTime + clip.length); }
		}

		public void Play()
		{
			if (clip == null) return;
			m_startTime = Time.time;
			UnityHost.PlayedAudio.Add(clip.name);
		}

		public void Stop() { m_startTime = -1; }

		public void PlayOneShot(AudioClip c)
		{
			if (c != null) UnityHost.PlayedAudio.Add(c.name);
		}

		public static void PlayClipAtPoint(AudioClip c, Vector3 position)
		{
			if (c != null) UnityHost.PlayedAudio.Add(c.name);
		}
	}

	public class AnimationClip : Object
	{
		public float length = 1;
		public bool wrapLoop;
	}

	public class AnimationState : TrackedReference
	{
		internal Animation m_animation;
		internal float m_startTime = -1;
		internal float m_setTime;
		public AnimationClip clip;
		public string name;
		public float speed = 1;
		public bool enabled;

		public float length { get { return clip != null ? clip.length : 0; } }

		// time runs from Play(); setting normalizedTime moves it
		public float time
		{
			get { return m_startTime < 0 ? m_setTime : m_setTime + (Time.time - m_startTime) * speed; }
			set
			{
				m_setTime = value;
				if (m_startTime >= 0) m_startTime = Time.time;
			}
		}

		public float normalizedTime
		{
			get { return length > 0 ? time / length : 0; }
			set { time = value * length; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		List<AnimationState> m_states = new List<AnimationState>();

		public void AddClip(AnimationClip c, string newName)
		{
			AnimationState s = this[newName];
			if (s == null)
			{
				s = new AnimationState();
				s.m_animation = this;
				s.name = newName;
				m_states.Add(s);
			}
			s.clip = c;
			if (clip == null) clip = c;
		}

		public int GetClipCount() { return m_states.Count; }

		public AnimationState this[string stateName]
		{
			get
			{
				foreach (AnimationState s in m_states) if (s.name == stateName) return s;
				return null;
			}
		}

		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }

		public bool isPlaying
		{
			get
			{
				// wrapLoop is never read, so a looping clip stops counting as playing after one
				// length, while a looping state keeps playing in Unity.
				foreach (AnimationState s in m_states) if (s.enabled && s.time < s.length) return true;
				return false;
			}
		}

		public bool IsPlaying(string stateName)
		{
			AnimationState s = this[stateName];
			return s != null && s.enabled && s.time < s.length;
		}

		public bool Play()
		{
			if (clip == null) return false;
			AnimationState s = null;
			foreach (AnimationState st in m_states) if (st.clip == clip) s = st;
			if (s == null)
			{
				AddClip(clip, clip.name);
				s = this[clip.name];
			}
			return Play(s.name);
		}

		public bool Play(string stateName)
		{
			AnimationState s = this[stateName];
			if (s == null) return false;
			foreach (AnimationState other in m_states) other.enabled = false;
			s.enabled = true;
			s.m_setTime = 0;
			s.m_startTime = Time.time;
			UnityHost.PlayedAnimations.Add(gameObject.name + ":" + stateName);
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_states)
			{
				s.m_setTime = s.time;
				s.m_startTime = -1;
				s.enabled = false;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_states) s.time = 0;
		}

		/// <summary>
		/// Empty, so no pose is applied, while Unity applies the current animation state to the
		/// object at once.
		/// </summary>
		public void Sample() { }
	}

	public static partial class UnityHost
	{
		/// <summary>"object:state" of each animation played, in order.</summary>
		public static List<string> PlayedAnimations = new List<string>();
	}
}
