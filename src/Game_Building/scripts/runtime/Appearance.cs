using UnityEngine;

/// <summary>
/// Appearance Behavior:
/// These components act in the "look when you happen to glance that way" way.
/// 
/// Sprites have idle animations; particle effects always spin.
/// 
/// If a state cannot be determined, i.e visible on foreach m_states with ID as a key is null AND 
/// the number of states on the gameobject != the number of states on the ms component,
/// then the MetaState on the gameobject has probably not been synced.
/// </summary>
[AddComponentMenu("Game Building/Appearance")]
[RequireComponent(typeof(MetaState))]
public class Appearance :
	MonoBehaviour,
	ILockoutWatcher
{	
	/// <summary>
	/// Captured in Awake. States with no replacement sprite fade back to this.
	/// </summary>
	protected SpriteUV m_defaultSpriteUV;
	
	/// <summary>
	/// Used in lockout handling.  
	/// </summary>
	protected CustomMeshParticleEmitter[] m_customEmitters;
	/// <summary>
	/// Plain emitters, excluding any that also carry CustomMeshParticleEmitter, so each emitter is
	/// toggled by one path only.
	/// </summary>
	protected ParticleEmitter[] m_emitters;
	
	/// <summary>
	/// One entry per MetaState state, in ms.States order, indexed by ms.State.
	/// </summary>
	public AppearanceInfo[] m_vis = new AppearanceInfo[0];
	
	/// <summary>
	/// If sprite:
	///    This time is how long the fade-in (based on alpha blend) should take.
	/// If mesh:
	///    This time is the delay after which the switch will take place.
	/// </summary>
	public static float CrossfadeTime
	{
		// Static, so shared by every Appearance. SetStateVarsAction sets it around a batch and
		// puts it back to 0.
		get;
		set; 
	}
	
	public void RebuildParticleList()
	{
		m_customEmitters = GetComponentsInChildren<CustomMeshParticleEmitter>();
		m_emitters = GetComponentsInChildren<ParticleEmitter>();
		m_emitters = System.Array.FindAll(m_emitters, 
			(ParticleEmitter pe) =>
			{
				return !pe.GetComponent<CustomMeshParticleEmitter>();
			});
	}
	
	/// <summary>
	/// Only emitters whose current state is NONLOCKOUT are silenced; ON and OFF stay as they are. A
	/// state past m_vis is ignored.
	/// </summary>
	public void OnLockoutEnable()
	{
		MetaState ms = GetComponent<MetaState>();
		foreach (CustomMeshParticleEmitter cmpe in m_customEmitters)
		{
			if (ms.State < m_vis.Length && m_vis[ms.State].particleState == ParticleAppearance.NONLOCKOUT)
				cmpe.m_emit = false;
		}
		foreach (ParticleEmitter pe in m_emitters)
		{
			if (ms.State < m_vis.Length && m_vis[ms.State].particleState == ParticleAppearance.NONLOCKOUT)
				pe.emit = false;
		}
	}
	
	/// <summary>
	/// Mirror of OnLockoutEnable, again touching only NONLOCKOUT states.
	/// </summary>
	public void OnLockoutDisable()
	{
		MetaState ms = GetComponent<MetaState>();
		foreach (CustomMeshParticleEmitter cmpe in m_customEmitters)
		{
			if (ms.State < m_vis.Length && m_vis[ms.State].particleState == ParticleAppearance.NONLOCKOUT)
				cmpe.m_emit = true;
		}
		foreach (ParticleEmitter pe in m_emitters)
		{
			if (ms.State < m_vis.Length && m_vis[ms.State].particleState == ParticleAppearance.NONLOCKOUT)
				pe.emit = true;
		}
	}
	
	protected void Awake()
	{
		if (GetComponent<Sprite>())
			m_defaultSpriteUV = GetComponent<Sprite>().m_spriteUV;
		else
			m_defaultSpriteUV = null;
		
		RebuildParticleList();
	}
	
	/// <summary>
	/// Watches the lockout each time I'm enabled, as OnDisable stops that.
	/// </summary>
	protected void OnEnable()
	{
		// Paired with DeregisterWatcher in OnDisable, so a disabled object gets no lockout calls.
		SkippableLockout.RegisterWatcher(this);
	}

	/// <summary>
	/// Resets this instance when first added.
	/// </summary>
	protected void Reset()
	{
		m_vis = new AppearanceInfo[0];
		// Syncs at once so m_vis has an entry for every state from the start.
		SyncToMetaState(GetComponent<MetaState>());
	}
	
	protected void OnDisable()
	{
		SkippableLockout.DeregisterWatcher(this);
	}
	
	/// <summary>
	/// Handles the MetaState callback for an appearance.
	/// </summary>
	/// <param name='obj'>
	/// The metastate.
	/// </param>
	private void OnMetaStateChange(MetaState obj)
	{
		/// sanity check
		if (obj == null)
		{
			Debug.LogWarning(name + " cannot handle callback without MetaState component");
			return;
		}
		// Fewer entries than states means a missing sync, so nothing is changed.
		if (obj.State >= m_vis.Length)
		{
			Debug.LogWarning(name + " lacks info for state " + obj.State + ", is it synced?");
			return;
		}
		
		/// Animations are handled by the object, handle the object.
		SpriteAnimation sa = GetComponent<SpriteAnimation>();
		if (sa != null)
		{
			/// set to inactive
			if (!m_vis[obj.State].visible)
			{
				sa.Stop();
			}
			/// static sprite - kill animation if we're not meant to be animated
			else if (m_vis[obj.State].newSprite != null)
			{
				sa.Stop();
			}
			else
			{
				// Only animations set to play on awake resume; others stay stopped.
				if (sa.m_playOnAwake)
					sa.Play();
			}
		}
		
		/// Sprites can just be updated (at the end of the frame).
		Sprite sp = GetComponent<Sprite>();
		if (sp != null)
		{
			if (!m_vis[obj.State].visible)
			{				
				sp.FadeToSpriteUV(null, CrossfadeTime);
			}
			/// set to alternative state
			else if (m_vis[obj.State].newSprite != null)
			{				
				sp.FadeToSpriteUV(m_vis[obj.State].newSprite, CrossfadeTime);
			}
			/// set to default state
			else
			{					
				sp.FadeToSpriteUV(m_defaultSpriteUV, CrossfadeTime);
			}
		}
		
		/// meshes must disable their mesh renderer component, at the end of the frame.
		else
		{
			// Objects without a Sprite toggle their MeshRenderer instead; CrossfadeTime is not
			// used on this path.
			MeshRenderer mr = GetComponent<MeshRenderer>();
			if (mr) mr.enabled = m_vis[obj.State].visible;
		}
		
		/// particle systems are animated, so anything they're doing they're already doing.
		/// except for lockout stuff
		foreach (CustomMeshParticleEmitter cmpe in m_customEmitters)
		{
			if (m_vis[obj.State].particleState == ParticleAppearance.ON)
				cmpe.m_emit = true;
			else if (m_vis[obj.State].particleState == ParticleAppearance.OFF)
				cmpe.m_emit = false;
			else if (m_vis[obj.State].particleState == ParticleAppearance.NONLOCKOUT)
				cmpe.m_emit = !SkippableLockout.Active();
		}
		foreach (ParticleEmitter pe in m_emitters)
		{
			if (m_vis[obj.State].particleState == ParticleAppearance.ON)
				pe.emit = true;
			else if (m_vis[obj.State].particleState == ParticleAppearance.OFF)
				pe.emit = false;
			else if (m_vis[obj.State].particleState == ParticleAppearance.NONLOCKOUT)
				pe.emit = !SkippableLockout.Active();
		}
	}
	
	/// <summary>
	/// Syncs this object with its metastate.
	/// </summary>
	/// <param name='ms'>
	/// The metastate!
	/// </param>
	public void SyncToMetaState(MetaState ms)
	{
		// Rebuilt in ms.States order and matched by id, so settings survive a reorder. Example:
		// old ids [3,7] with states [7,9] give [old 7 entry, new entry for 9]. 3 is dropped.
		AppearanceInfo[] newVis = new AppearanceInfo[ms.States.Length];
		
		/// Find
		for (int i = 0; i < ms.States.Length; ++i)
		{
			AppearanceInfo ai = null;
			for (int j = 0; j < m_vis.Length; ++j)
			{
				if (m_vis[j].msiID == ms.States[i].id)
				{
					ai = m_vis[j];
					break;
				}
			}
			if (ai == null)
			{
				ai = new AppearanceInfo();
				ai.msiID = ms.States[i].id;
			}
			newVis[i] = ai;
		}
		
		m_vis = newVis;
	}
}
