using UnityEngine;
using System;

/// <summary>
/// Move To Node: A component that can be attached to any
/// panning zoomup object to make it allow input and be clicked
/// from the current zoom root to move to a specific zoom root
/// node.
/// 
/// Via MetaState, the target zoomup can optionally be disabled
/// in certain states.
/// </summary>
[AddComponentMenu("Game Building/Move To Node")]
public class MoveToNode : MonoBehaviour, ILockoutWatcher
{
	/// <summary>
	/// The name of the node to convert into the root before clear color
	/// updates and zoomup updates.
	/// </summary>
	public string m_nodeName;
	
	/// <summary>
	/// Set clear color to white after transition.
	/// </summary>
	public bool m_whiteOut;
	
	/// <summary>
	/// The emitters I control.
	/// </summary>
	protected CustomMeshParticleEmitter[] m_customEmitters;
	/// <summary>
	/// Both arrays are filled by RebuildParticleList in Awake. Objects carrying a
	/// CustomMeshParticleEmitter appear only in the custom array.
	/// </summary>
	protected ParticleEmitter[] m_emitters;
	
	/// <summary>
	/// Permit this zoomup to be accessed, depending on
	/// the meta state.
	/// </summary>
	public LinkedBool[] m_info = new LinkedBool[0];
	
	//--------------------Callback Code-----------------------
	
	/// <summary>
	/// Invoked by the HybridInput mouse emulator.
	/// </summary>
	/// <param name="position">
	/// A <see cref="Vector2"/>: The top left device coordinate.
	/// </param>
	public void OnInputUp(Vector2 position)
	{
		// React to an input up...
		ExecuteMove();
	}

	/// <summary>
	/// Hook for child classes to override the transition of this node.
	/// This one just does the standard move, child classes may override
	/// this to provide a conditional transition or something.
	/// </summary>
	public virtual void ExecuteMove()
	{
		// The sound plays before the load starts. m_whiteOut only picks the fade colour.
		TransitionSounds.Play();
		if(m_whiteOut)
		{
			SceneLoader.LoadSceneThroughWhite(m_nodeName);
		}
		else
		{
			SceneLoader.LoadSceneThroughBlack(m_nodeName);
		}
	}
	
	/// <summary>
	/// Invoked by the skippable lockout if I'm floating in the
	/// root, sucking it up it lockout, or who knows,
	/// when the lockout comes through.
	/// </summary>
	public void OnLockoutEnable()
	{
		// A lockout stops every emitter, whatever the state.
		foreach(CustomMeshParticleEmitter particles in m_customEmitters)
		{
			particles.m_emit = false;
		}
		foreach(ParticleEmitter emitter in m_emitters)
		{
			emitter.emit = false;
		}
	}

	/// <summary>
	/// Invoked by the skippable lockout if... er,
	/// well the other one above.
	/// </summary>
	public void OnLockoutDisable()
	{
		MetaState ms = GetComponent<MetaState>();
		foreach(CustomMeshParticleEmitter particles in m_customEmitters)
		{
			// After a lockout, emitters restart only if there is no MetaState or the current state
			// is allowed. An out-of-range state leaves them off.
			if(ms == null || (ms.State < m_info.Length && m_info[ms.State].val))
			{
				particles.m_emit = true;
			}
		}
		foreach(ParticleEmitter emitter in m_emitters)
		{
			if(ms == null || (ms.State < m_info.Length && m_info[ms.State].val))
			{
				emitter.emit = true;
			}
		}
	}
	
	//-----------------Assembly Methods------------------------------

	/// <summary>
	/// To support prefab changes to the emitters in this object, you should allow
	/// user interfaces to refresh this list when the editor is opened.
	/// 
	/// I also make sure to leave off any of the custom emitters.
	/// </summary>
	public void RebuildParticleList()
	{
		m_customEmitters = this.gameObject.GetComponentsInChildren<CustomMeshParticleEmitter>();
		m_emitters = this.gameObject.GetComponentsInChildren<ParticleEmitter>();
		// A missing component converts to false. Emitters that share a GameObject with a custom
		// emitter are therefore dropped here and driven only through m_emit.
		m_emitters = System.Array.FindAll(m_emitters, pe => !pe.GetComponent<CustomMeshParticleEmitter>());
	}
	
	/// <summary>
	/// Implements ILockoutWatcher for the reason spelled out
	/// in the headline for the base class of this one.
	/// </summary>
	protected void Awake()
	{
		RebuildParticleList();
	}
	
	/// <summary>
	/// Watches the lockout each time I'm enabled, as OnDisable stops that.
	/// </summary>
	protected void OnEnable()
	{
		// Only enabled instances receive lockout callbacks, since OnDisable deregisters.
		SkippableLockout.RegisterWatcher(this);
	}
	
	/// <summary>
	/// Implements ILockoutWatcher for the reason spelled out
	/// in the headline for the base class of this one.
	/// </summary>
	protected void OnDisable()
	{
		SkippableLockout.DeregisterWatcher(this);
	}
	
	//---------------------------Editor Methods------------------------------

	/// <summary>
	/// Invoked in the editor when the object is reset.
	/// Guarantees the existence and sizing of the info array.
	/// </summary>
	protected void Reset()
	{
		// Without a MetaState the sync returns early, so m_info keeps its old entries.
		m_nodeName = string.Empty;
		SyncToMetaState(GetComponent<MetaState>());
	}
	
	/// <summary>
	/// Handles the meta state script invoking this custom callback
	/// when the meta state machine makes a transition.
	/// </summary>
	protected void OnMetaStateChange(MetaState obj)
	{
		// They should have attached me to a thing with the
		// meta state component, so let me know who's dumb
		// if they didn't.
		if(obj == null)
		{
			Debug.LogWarning(name + " cannot handle callback without MetaState component");
			return;
		}
		
		// If the state doesn't exist in my array somehow,
		// that's a bad sign.
		if(obj.State >= m_info.Length)
		{
			Debug.LogWarning(name + " lacks info for state " + obj.State + ", is it synced?");
			return;
		}
		
		// As long as the meta state machine has
		// some act to start in this state,
		// it'll need to be clickable. Otherwise,
		// what's the point?
		if(m_info[obj.State].val)
		{
			Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
			// Layer changes apply at once. Emitters are left alone during a lockout because
			// OnLockoutDisable reapplies them for the current state.
			if(!SkippableLockout.Active())
			{
				foreach(CustomMeshParticleEmitter particles in m_customEmitters)
				{
					particles.m_emit = true;
				}
				foreach(ParticleEmitter emitter in m_emitters)
				{
					emitter.emit = true;
				}
			}
		}
		else
		{
			// Otherwise, when there's not a playable
			// animation in this state, you're on your own.
			Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
			if(!SkippableLockout.Active())
			{
				foreach(CustomMeshParticleEmitter particles in m_customEmitters)
				{
					particles.m_emit = false;
				}
				foreach(ParticleEmitter emitter in m_emitters)
				{
					emitter.emit = false;
				}
			}
		}
	}
	
	//---------------------------Accessors----------------------------

	/// <summary>
	/// Refreshes the contents of this state machine to reflect the child objects of the
	/// given meta state component. Safe to call whether the game is running or not.
	/// Also safe to call whenever you have doubts about if this object is complete.
	/// </summary>
	/// <param name="ms">
	/// A <see cref="MetaState"/>, the state to sync this object to.
	/// </param>
	public void SyncToMetaState(MetaState ms)
	{
		// A missing MetaState is tolerated. OnLockoutDisable then treats the node as always
		// enabled.
		if(ms == null)
		{
			return;
		}
		
		// Create an empty info array of the same
		// size as the state array.
		LinkedBool[] syncedInfo = new LinkedBool[ms.States.Length];
		
		// Fill in the array.
		for(int i = 0; i < ms.States.Length; i++)
		{
			// First, see if this object's info already exists,
			// and we really only needed to update.
			LinkedBool info = null;
			for(int j = 0; j < m_info.Length; j++)
			{
				// Entries are matched by state id, so reordering states keeps each flag with its
				// state. Entries for removed ids are dropped.
				if(m_info[j].msiID == ms.States[i].id)
				{
					// I have info already
					info = m_info[j];
					break;
				}
			}
			
			// If what we wound up with was null, we need to
			// generate new info.
			if(info == null)
			{
				info = new LinkedBool();
				info.msiID = ms.States[i].id;
				// New states default to allowed, so adding a state never silently disables the
				// move.
				info.val = true;
			}
			
			// Write in the new info for this state.
			syncedInfo[i] = info;
		}
		
		// Now that we're done, assign the new states.
		this.m_info = syncedInfo;
	}
}
