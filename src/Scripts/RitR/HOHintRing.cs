using UnityEngine;

/// <summary>
/// HOHintRing
/// A particle hint effect that radiates outwards and rotates
/// around the point where it's created
/// </summary>
public class HOHintRing : MonoBehaviour
{
	/// <summary>
	/// The rotational speed of the ring
	/// </summary>
	public float m_rotateSpeed;
	
	/// <summary>
	/// The amount of time this ring lasts
	/// </summary>
	public float m_lifeTime;
	
	/// <summary>
	/// The amount of time taken to fade this object in
	/// </summary>
	public float m_fadeInTime;
	
	/// <summary>
	/// The amount of time taken to fade this object out
	/// </summary>
	public float m_fadeOutTime;
	
	/// <summary>
	/// Time taken to zoom in
	/// </summary>
	public float m_zoomInTime;
	
	/// <summary>
	/// The max. scale the ring reaches while zooming in
	/// </summary>
	public float m_maxScale;
	
	/// <summary>
	/// The color of the emitting particles
	/// </summary>
	public Color m_color;
	
	// Variables
	
	/// <summary>
	/// The amount of time this object has been alive
	/// </summary>
	protected float m_timeAlive;
	
	/// <summary>
	/// Minimum emission rate
	/// </summary>
	protected float m_minEmission;
	
	/// <summary>
	/// Maximum emission rate
	/// </summary>
	protected float m_maxEmission;
	
	/// <summary>
	/// Minimum particle size
	/// </summary>
	protected float m_minSize;
	
	/// <summary>
	/// Maximum particle size
	/// </summary>
	protected float m_maxSize;
	
	/// <summary>
	/// Initialization
	/// </summary>
	protected void Start()
	{
		// Backup the original values
	  	m_minEmission = GetComponentInChildren<ParticleEmitter>().minEmission;
	  	// Originals are kept because Update overwrites these every frame; scaling the live values
	  	// would compound.
	  	m_maxEmission = GetComponentInChildren<ParticleEmitter>().maxEmission;
	  	m_minSize = GetComponentInChildren<ParticleEmitter>().minSize;
	  	m_maxSize = GetComponentInChildren<ParticleEmitter>().maxSize;
		
		// Destroy this object when the ring lifetime is reached (with some time buffer for the particles to fade off)
		Destroy( gameObject, m_lifeTime + 3.0f );
	}
	
	
	/// <summary>
	/// Updates this instance.
	/// </summary>
	protected void Update()
	{
		m_timeAlive += Time.deltaTime;
		
		/// Calculate a fade alpha (just for emitters, vertices are left alone)
	  	float alpha;
	  	if( m_timeAlive < m_fadeInTime )
	  	{
			// Linear fade-in from 0 to 1. A zero m_fadeInTime skips this branch.
			alpha = m_timeAlive / (m_fadeInTime);
	  	} 
	  	else if( m_timeAlive > m_lifeTime - m_fadeOutTime )
	  	{
			// Falls to 0 at m_lifeTime and is clamped there until the delayed Destroy.
			alpha = Mathf.Max( 0, ( m_lifeTime - m_timeAlive ) / m_fadeOutTime );
	  	}
	  	else
		{
			alpha = 1.0f;
		}
		
	  	/// Adjust zoom
	  	float scale = Mathf.SmoothStep( m_maxScale, 1.0f, m_timeAlive / m_zoomInTime );
	  	
	  	/// Transform
	  	transform.localScale = new Vector3( scale, scale, 1.0f );
	  	// Spins about z by m_rotateSpeed degrees per second.
	  	transform.rotation = Quaternion.Euler( transform.rotation.eulerAngles - Vector3.forward * Time.deltaTime * m_rotateSpeed );
	  	// Period 2 s: 1 at 0.5 s and -1 at 1.5 s, so the emitter velocity reverses every second.
	  	float emitterScale = Mathf.Sin( m_timeAlive * Mathf.PI );
	  
	  	/// Adjust particle emitters
	  	foreach( ParticleEmitter emit in GetComponentsInChildren<ParticleEmitter>() )
	  	{
			/// Fade
			emit.minEmission = m_minEmission * alpha;
			emit.maxEmission = m_maxEmission * alpha;
						
			/// Zoom
			emit.minSize = m_minSize * scale;
			emit.maxSize = m_maxSize * scale;
			
			/// Make the ring "bounce" on the axis
			emit.emitterVelocityScale = emitterScale;
	  	}
	}
}
