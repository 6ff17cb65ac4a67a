using UnityEngine;
using System.Collections;

/// <summary>
/// Shows one image (SpriteUV) of an atlas on a quad mesh, one pixel per world unit, centred on the
/// object. The borders crop the image from each side, as a fraction of its size. A null SpriteUV hides it.
/// Crossfades put the old image on a temporary child (the filter mesh) that fades out over the new one.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class Sprite : MonoBehaviour
{
	/// <summary>
	/// The image shown. Null means hidden.
	/// </summary>
	public SpriteUV m_spriteUV;
	
	/// <summary>
	/// How the image blends with what is behind it.
	/// </summary>
	public SpriteMaterial m_spriteMaterial = SpriteMaterial.Transparent;
	
	// Cropping, as a fraction of the image size, from the top, bottom and right.
	public float m_topBorder;
	public float m_bottomBorder;
	public float m_rightBorder;
	
	/// <summary>
	/// Outlines of the clickable parts of the image, in local space.
	/// </summary>
	public SpriteCollisionPolygon[] m_collisionPolygons;
	
	/// <summary>
	/// Where the template material for each blend mode is found in Resources.
	/// </summary>
	private const string MaterialFolder = "SpriteMaterials/";
	
	private Mesh m_mesh;
	private GameObject m_filterMesh;
	private bool m_fading;
	private Color m_fadeColor;
	
	public SpriteMaterial SpriteMaterial
	{
		get { return m_spriteMaterial; }
		set
		{
			m_spriteMaterial = value;
			EnsureMesh();
			ApplyMaterial();
			Apply();
		}
	}
	
	public SpriteUV GetSpriteUV()
	{
		return m_spriteUV;
	}
	
	/// <summary>
	/// Shows the given image at once (null hides the sprite), ending any crossfade.
	/// </summary>
	public void SetSpriteUV(SpriteUV uv)
	{
		StopFade();
		m_spriteUV = uv;
		Apply();
		// Apply turns the renderer off for null; this turns it back on for any image.
		renderer.enabled = (uv != null);
	}
	
	/// <summary>
	/// Crossfades from the current image to the given one (null fades out) over duration seconds.
	/// The new image is current at once; the returned coroutine ends when the fade does.
	/// </summary>
	public Coroutine FadeToSpriteUV(SpriteUV uv, float duration)
	{
		EnsureMesh();
		// already there, or on the way
		if (uv == m_spriteUV && (m_fading || renderer.enabled == (uv != null)))
		{
			return null;
		}
		// A coroutine can't run on an inactive object, so the image is set at once there.
		if (duration <= 0 || !gameObject.active)
		{
			SetSpriteUV(uv);
			return null;
		}
		
		StopFade();
		
		// the old image stays on a copy that fades out
		if (m_spriteUV != null && renderer.enabled)
		{
			MakeFilterMesh();
		}
		
		m_fading = true;
		// The alpha found now is the fade's target, also restored by StopFade. With alpha 0.8, the
		// new image fades 0→0.8.
		m_fadeColor = MaterialColor(renderer.material);
		m_spriteUV = uv;
		Apply();
		renderer.enabled = (uv != null);
		// The new image starts fully transparent.
		SetAlpha(renderer.material, 0);
		
		return StartCoroutine(Crossfade(duration));
	}
	
	/// <summary>
	/// Moves the sprite so its pixels fall on whole screen pixels.
	/// </summary>
	public void AlignToScreen()
	{
		Camera cam = Camera.main;
		if (cam == null)
		{
			return;
		}
		
		Vector3 position = transform.position;
		Vector3 screen = cam.WorldToScreenPoint(position);
		
		// an odd-sized image has its centre on half a pixel
		float halfX = 0;
		float halfY = 0;
		if (m_spriteUV != null)
		{
			// An image 51 wide gives 0.5, so its centre lands on a half pixel; one 50 wide gives
			// 0.
			halfX = (Mathf.RoundToInt(m_spriteUV.size.x) % 2) * 0.5f;
			halfY = (Mathf.RoundToInt(m_spriteUV.size.y) % 2) * 0.5f;
		}
		// For example, screen x 100.3 with halfX 0.5 gives round(99.8) + 0.5 = 100.5.
		screen.x = Mathf.RoundToInt(screen.x - halfX) + halfX;
		screen.y = Mathf.RoundToInt(screen.y - halfY) + halfY;
		
		Vector3 world = cam.ScreenToWorldPoint(screen);
		transform.position = new Vector3(world.x, world.y, position.z);
	}
	
	/// <summary>
	/// Re-applies the current image and borders, ending any crossfade.
	/// </summary>
	public void SyncWithAtlas()
	{
		StopFade();
		Apply();
	}
	
	/// <summary>
	/// Re-applies the current image and borders, leaving a crossfade running.
	/// </summary>
	public void SyncWithAtlasNoCleanup()
	{
		Apply();
	}
	
	/// <summary>
	/// Removes the fading copy of the old image, if there is one.
	/// </summary>
	public void DestroyFilterMesh()
	{
		if (m_filterMesh != null)
		{
			// the copied mesh and material are not destroyed with their object
			Destroy(m_filterMesh.GetComponent<MeshFilter>().mesh);
			Destroy(m_filterMesh.renderer.material);
			Destroy(m_filterMesh);
			m_filterMesh = null;
		}
	}
	
	protected void Awake()
	{
		EnsureMesh();
		Apply();
	}
	
	/// <summary>
	/// Leaves the new image fully shown, never part-faded.
	/// </summary>
	protected void OnDisable()
	{
		StopFade();
	}
	
	protected void OnDestroy()
	{
		DestroyFilterMesh();
	}
	
	private IEnumerator Crossfade(float duration)
	{
		// t steps by frame time and may stop short of 1, so the end sets the full colour.
		for (float t = 0; t < duration; t += Time.deltaTime)
		{
			float f = t / duration;
			SetAlpha(renderer.material, m_fadeColor.a * f);
			if (m_filterMesh != null)
			{
				SetAlpha(m_filterMesh.renderer.material, m_fadeColor.a * (1 - f));
			}
			yield return null;
		}
		
		m_fading = false;
		SetColor(renderer.material, m_fadeColor);
		DestroyFilterMesh();
	}
	
	/// <summary>
	/// Ends a running crossfade where the new image is fully shown.
	/// </summary>
	private void StopFade()
	{
		if (m_fading)
		{
			// This stops every coroutine on this component, not only the crossfade.
			StopAllCoroutines();
			m_fading = false;
			SetColor(renderer.material, m_fadeColor);
		}
		// Runs even when no fade is running.
		DestroyFilterMesh();
	}
	
	/// <summary>
	/// Makes a child showing a copy of the current image, for it to fade out.
	/// </summary>
	private void MakeFilterMesh()
	{
		m_filterMesh = new GameObject(name + " Filter Mesh");
		// Same layer as the sprite, so the copy is drawn and raycast like it.
		m_filterMesh.layer = gameObject.layer;
		m_filterMesh.transform.parent = transform;
		m_filterMesh.transform.localPosition = Vector3.zero;
		m_filterMesh.transform.localRotation = Quaternion.identity;
		m_filterMesh.transform.localScale = Vector3.one;
		
		Mesh mesh = new Mesh();
		mesh.vertices = m_mesh.vertices;
		mesh.uv = m_mesh.uv;
		mesh.triangles = m_mesh.triangles;
		m_filterMesh.AddComponent<MeshFilter>().mesh = mesh;
		
		MeshRenderer filterRenderer = m_filterMesh.AddComponent<MeshRenderer>();
		if (renderer.material != null)
		{
			// A separate material, so the copy's alpha fades apart from the new image.
			filterRenderer.material = new Material(renderer.material);
		}
	}
	
	/// <summary>
	/// Gives the object its quad mesh and renderer, if it lacks them.
	/// </summary>
	private void EnsureMesh()
	{
		if (m_mesh != null)
		{
			return;
		}
		
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null)
		{
			filter = gameObject.AddComponent<MeshFilter>();
		}
		if (GetComponent<MeshRenderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
		// An existing material is kept; a template is loaded only when there is none.
		if (renderer.material == null)
		{
			ApplyMaterial();
		}
		
		m_mesh = new Mesh();
		m_mesh.vertices = new Vector3[4];
		m_mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
		m_mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		filter.mesh = m_mesh;
	}
	
	/// <summary>
	/// Gives the renderer a material of the chosen blend mode, when one is set up.
	/// </summary>
	private void ApplyMaterial()
	{
		Material template = Resources.Load(MaterialFolder + m_spriteMaterial.ToString()) as Material;
		if (template != null)
		{
			renderer.material = new Material(template);
		}
	}
	
	/// <summary>
	/// Puts the current image, cropped by the borders, on the mesh and material.
	/// </summary>
	private void Apply()
	{
		EnsureMesh();
		if (m_spriteUV == null)
		{
			renderer.enabled = false;
			return;
		}
		
		// Borders above 1 add up to a zero-size quad, never a negative one. Top 0.3 with bottom
		// 0.8 gives height max(0, -0.1) = 0.
		float right = Mathf.Clamp01(m_rightBorder);
		float top = Mathf.Clamp01(m_topBorder);
		float bottom = Mathf.Clamp01(m_bottomBorder);
		float shownWidth = Mathf.Max(0, 1 - right);
		float shownHeight = Mathf.Max(0, 1 - top - bottom);
		
		// quad, centred on the object, one unit a pixel
		float w = m_spriteUV.size.x;
		float h = m_spriteUV.size.y;
		float x0 = -w / 2;
		// Cropping trims edges in place; the visible part does not re-centre. With w 100, h 60,
		// bottom 0.25 and right 0.2: x from -50 to 30, y from -15 to 30.
		float y0 = -h / 2 + h * bottom;
		float x1 = x0 + w * shownWidth;
		float y1 = y0 + h * shownHeight;
		m_mesh.vertices = new Vector3[] {
			new Vector3(x0, y0, 0),
			new Vector3(x0, y1, 0),
			new Vector3(x1, y1, 0),
			new Vector3(x1, y0, 0)
		};
		
		// the same part of the atlas region
		Material mat = renderer.material;
		if (mat != null)
		{
			Rect r = m_spriteUV.uv;
			mat.mainTexture = m_spriteUV.atlas;
			// The region crops by the same fractions. With r.y 0.5, r.height 0.25 and bottom 0.2,
			// the offset y is 0.55.
			mat.mainTextureOffset = new Vector2(r.x, r.y + r.height * bottom);
			mat.mainTextureScale = new Vector2(r.width * shownWidth, r.height * shownHeight);
		}
	}
	
	private static Color MaterialColor(Material mat)
	{
		// With no material, a fade targets white, and SetAlpha does nothing.
		return (mat != null) ? mat.color : Color.white;
	}
	
	private static void SetColor(Material mat, Color color)
	{
		if (mat != null)
		{
			mat.color = color;
		}
	}
	
	private static void SetAlpha(Material mat, float alpha)
	{
		if (mat != null)
		{
			Color c = mat.color;
			c.a = alpha;
			mat.color = c;
		}
	}
}
