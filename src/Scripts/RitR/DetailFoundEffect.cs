using UnityEngine;

/// <summary>
/// Destroys itself after a defined amount of time since its creation.
/// </summary>
public class DetailFoundEffect : MonoBehaviour
{
	/// <summary>
	/// The amount of time to have the emitter still spitting stuff out.
	/// </summary>
	public float m_emitTime;
	
	/// <summary>
	/// The life time of the gameobject. Used for destruction.
	/// </summary>
	public float m_lifeTime;
	
	/// <summary>
	/// Amount of time this effect has been alive.
	/// </summary>
	protected float m_timeAlive;
	
	/// <summary>
	/// Control member to turn the emitter off once each time it should.
	/// </summary>
	protected bool m_emitting = true;
	
	/// <summary>
	/// Logic for the effect and scheduling self-destruction.
	/// </summary>
	protected void Update()
	{
		m_timeAlive += Time.deltaTime;
		
		// The flag turns emission off only once. If m_lifeTime is below m_emitTime, the object is
		// destroyed while still emitting.
		if (m_timeAlive > m_emitTime && m_emitting)
		{
			m_emitting = false;
			GetComponent<ParticleEmitter>().emit = false;
		}

		if (m_timeAlive > m_lifeTime)
		{
			Destroy(gameObject);
		}
	}
}
