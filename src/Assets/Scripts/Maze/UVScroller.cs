using UnityEngine;

/// <summary>
/// Scrolls the texture UVs of the rendering material at the specified rates.
/// </summary>
public class UVScroller : MonoBehaviour 
{
	/// <summary>
	/// The (U, V) offset movement rate of the background.
	/// </summary>
	public Vector2 m_bgScrollRate = Vector2.zero;


	/// <summary>
	/// The (U, V) offset of the background.
	/// </summary>
	private Vector2 m_bgOffset = Vector2.zero;


	/// <summary>
	/// The material to be manipulated.
	/// </summary>
	private Material material = null;


	/// <summary>
	/// Gets or sets the m_bgOffset.  Simple accessor.
	/// </summary>
	/// <value>The texture's offset.</value>
	public Vector2 BgOffset
	{
		get { return m_bgOffset; }
		set
		{
			m_bgOffset = value;
			// The setter also wraps the offset into range.
			SetTextureOffset(m_bgOffset);
		}
	}

	
	
	/// <summary>
	/// Sets up what this Monobehaviour needs to do before starting up.
	/// </summary>
	void Start()
	{	
		// renderer.material gives this renderer its own material instance, so other objects using
		// the same material do not scroll.
		material = renderer.material;
		// Scrolling continues from the offset the material already has.
		m_bgOffset = material.GetTextureOffset("_MainTex");
	}
	
	
	
	
	
	/// <summary>
	/// Per-frame update loop.
	/// </summary>
	void Update()
	{		
		// Update offset info.
		m_bgOffset += (m_bgScrollRate * Time.deltaTime);
		SetTextureOffset(m_bgOffset);
	}
	
	
	
	
	
	/// <summary>
	/// Updates the material's texture offset.
	/// </summary>
	/// <param name='offset'>The texture (U, V) offset to set the material to.</param>
	private void SetTextureOffset(Vector2 offset)
	{
		// Just keep the UVs bounded between [0, 1].  We don't want these boundaries to ever be hit
		// because it creates a lingering pop of the good old inverted texture coordinate system.
		m_bgOffset.x = m_bgOffset.x % 1.0f;
		// SetTextureOffset wraps m_bgOffset, not its parameter. % keeps the sign: 1.25 becomes
		// 0.25 and -1.25 becomes -0.25.
		m_bgOffset.y = m_bgOffset.y % 1.0f;
		material.SetTextureOffset("_MainTex", m_bgOffset);
	}
}
