using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// A type of Puzzle that must be solved by connecting draggable plugs
/// into sockets.
/// </summary>
[AddComponentMenu("Puzzles/WireConnectPuzzle")]
public class WireConnectPuzzle : Puzzle
{
    /// <summary>
	/// Instance of this puzzle class. Only one WireConnectPuzzle may exist at a given time.
	/// </summary>
	protected static WireConnectPuzzle	m_instance;
	
	/// <summary>
	/// Plugs that make up this puzzle.
	/// </summary>
	public WireConnectPlug[] m_plugs;
	
	/// <summary>
	/// Sockets that are on this puzzle.
	/// </summary>
	public WireConnectSocket[] m_sockets;
	
	/// <summary>
	/// Lights activated on successful configuration.
	/// </summary>
	public WireConnectLight[] m_lights;
	
	/// <summary>
	/// Prefix for state manager variables - this is used to store plug-socket associations
	/// in a persistent manner.
	/// </summary>
	public string m_stateVariablePrefix;
	
	
	// Particle Systems.
	public ParticleEmitter m_sparkParticles;
	
	public ActionQueue m_completionAction;
	public AudioClip[] m_placementSounds;
	public AudioClip[] m_placementFailSounds;
	public AudioClip[] m_disconnectSounds;
	public AudioClip[] m_lightOnSounds;

	
	// Collider obscuring the field until the puzzle is opened.
	public Collider         m_blocker;

    /// <summary>
    /// If a plug is dropped within this distance from any socket, it 
    /// will be placed in that socket.
    /// </summary>
    public float m_connectDistance = 20;
	
    /// <summary>
    /// Returns the active instance of WireConnectPuzzle.
    /// </summary>
    public WireConnectPuzzle Current
    {
        get { return m_instance; }
    }

	/// <summary>
	/// Try making a connection between the specified plug and any sockets in range.
	/// This is a convenience method for components that do not wish to manage
	/// references to their containing puzzle object.
	/// </summary>
	public static void TryConnect(WireConnectPlug plug)
	{
		// Calls are logged and dropped when no enabled instance holds the slot.
		if (!m_instance)
		{
			Debug.LogError("WireConnectPuzzle.TryConnect() called with no puzzle instance.");
			return;
		}
		
		m_instance._TryConnect(plug);
	}
	
	/// <summary>
	/// Disconnects a plug from a socket.
	/// </summary>
	public static void TryDisconnect(WireConnectPlug plug)
	{
		if (!m_instance)
		{
			Debug.LogError("WireConnectPuzzle.TryDisconnect() called with no puzzle instance.");
			return;
		}
		
		m_instance._TryDisconnect(plug);
	}
	
	protected void OnMetaStateChange(MetaState meta)
	{
		// Switch into open state.
		if (meta.State == MetaStateIndex.Start)
		{
			Active = true;
			// Moving the blocker to the ignore layer lets input reach the plugs.
			m_blocker.gameObject.layer = Layer.GetIgnore( m_blocker.gameObject );
		}
	}
	
	/// <summary>
	/// Claims the slot only if it is empty, and OnDisable frees it only if held, so a second puzzle
	/// never clears the first one's slot.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		// claim the instance when enabled, and again after a disable
		if (!m_instance)
		{
			m_instance = this;
		}
	}
	
	protected void Start()
	{
		// Ensure we're working with only one instance of the class at a time.
		if (m_instance && m_instance != this)
		{
			// A second instance only logs an error and still restores its own plugs.
			Debug.LogError("More than one instance of WireConnectPuzzle");
		}
		else
		{
			m_instance = this;
		}

        // Restore P-S association where applicable.
        for (int i = 0; i < m_plugs.Length; i++)
        {
            // The stored value is socket index + 1, so 0 means unplugged. Plug 2 in socket 0 is
            // saved under prefix "_plug_2" as 1.
            int storedValue = StateManager.GetInt(m_stateVariablePrefix + "_plug_" + i);
            if (storedValue > 0)
            {
                ConnectPlugToSocket(m_plugs[i], m_sockets[storedValue - 1]);
            }
        }

        // Light stuff
        CheckLights();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		if (m_instance == this)
		{
			m_instance = null;
		}
	}
	
	protected void _TryConnect(WireConnectPlug plug)
	{
		// Caching the plug position.
		Vector3 plugPosition = plug.transform.position;
		
		// Find closest compatible socket.
		for(int i = 0; i < m_sockets.Length; i++)
		{
			Vector3 socketPosition = m_sockets[i].transform.position;
				
			// Sockets are flat, so Z position is false info.
			socketPosition.z = plugPosition.z;
				
			// The first free socket in array order within range wins, not the nearest. Z is
			// ignored because sockets are flat.
			if ( m_sockets[i].m_currentPlug == null
				&& Vector3.Distance(socketPosition, plugPosition) < m_connectDistance)
			{
				// A wrong socket still takes the plug. Only the spark and the sound differ.
				if (Array.IndexOf(plug.m_targetSockets, m_sockets[i]) >= 0)
				{
					// Spark.
					m_sparkParticles.transform.position = socketPosition;
					m_sparkParticles.Emit();
			
					AudioManager.PlaySFX(m_placementSounds);
				}
				else
				{
					AudioManager.PlaySFX(m_placementFailSounds);
				}
					
				ConnectPlugToSocket(plug, m_sockets[i]);
				return;
			}
		}
	}
	
	/// <summary>
	/// Links are set before CheckLights and TryComplete so both see the new connection. A previous
	/// socket is not freed here, so callers disconnect first.
	/// </summary>
	protected void ConnectPlugToSocket(WireConnectPlug plug, WireConnectSocket socket)
	{
		Vector3 socketPosition = socket.transform.position;
		socketPosition.z = plug.transform.position.z;
		
		plug.m_currentSocket = socket;
		socket.m_currentPlug = plug;
		plug.transform.position = socketPosition;
        plug.HideJack();
		CheckLights();
		TryComplete();
		
		// Plug and socket must be in m_plugs and m_sockets for the stored indices to restore.
		StateManager.Set(m_stateVariablePrefix + "_plug_" + GetPlugIndex(plug), GetSocketIndex(socket) + 1);
	}
	
	protected void CheckLights()
	{
		bool turningOn = false;
		
        for (int i = 0; i < m_lights.Length; i++)
        {
            int usedPlugCount = 0;
            // A light needs every listed plug in one of that plug's own target sockets.
            for (int j = 0; j < m_lights[i].plugs.Length; j++)
            {
                for (int k = 0; k < m_lights[i].plugs[j].m_targetSockets.Length; k++)
                {
                    if (m_lights[i].plugs[j].m_targetSockets[k] == m_lights[i].plugs[j].m_currentSocket)
				    {
                        usedPlugCount++;
				    }	
                }
			}
			
			// The sound plays once per call, only when at least one light goes from off to on.
			if (!m_lights[i].renderer.enabled && usedPlugCount == m_lights[i].plugs.Length)
			{
				turningOn = true;
			}
			
			m_lights[i].renderer.enabled = (usedPlugCount == m_lights[i].plugs.Length);
        }
		
		if (turningOn)
		{
			AudioManager.PlaySFX(m_lightOnSounds);
		}
	}
	
	protected void _TryDisconnect(WireConnectPlug plug)
	{
		// Does nothing for a plug that is already free.
		if (plug.m_currentSocket)
		{	
			plug.m_currentSocket.m_currentPlug = null;
			plug.m_currentSocket = null;
			plug.ShowJack();
			
			StateManager.Set(m_stateVariablePrefix + "_plug_" + GetPlugIndex(plug), 0);
			AudioManager.PlaySFX(m_disconnectSounds);
			
			CheckLights();
			
			TryComplete();
		}
	}
	
	protected int GetPlugIndex(WireConnectPlug plug)
	{
		return System.Array.LastIndexOf(m_plugs, plug);
	}
	
	protected int GetSocketIndex(WireConnectSocket socket)
	{
		return System.Array.LastIndexOf(m_sockets, socket);
	}
	
	/// <summary>
	/// Check whether the puzzle is in a solved state, and if so, tell
	/// the puzzle it is done.
	/// </summary>
	protected void TryComplete()
	{
		for(int i = 0; i < m_plugs.Length; i++)
		{
			// A plug with no targets counts as solved wherever it is. An empty m_plugs completes
			// at once.
			bool solved = (m_plugs[i].m_targetSockets.Length == 0);
			
			for (int j = 0; j < m_plugs[i].m_targetSockets.Length; j++)
			{
				if (m_plugs[i].m_currentSocket == m_plugs[i].m_targetSockets[j])
				{
					solved = true;
				}
			}
			
			if (!solved)
			{
				return;
			}
		}
		
		// We're done.
		StartCoroutine(OnCompleted());
	}

    public override void Skip()
    {
        // Unplugs everything first so every target socket is free. Each plug then takes its first
        // free non-null target.
        for (int i = 0; i < m_plugs.Length; i++)
        {
            _TryDisconnect(m_plugs[i]);
        }

        for (int plug = 0; plug < m_plugs.Length; plug++)
        {
            for (int socket = 0; socket < m_plugs[plug].m_targetSockets.Length; socket++)
            {
                if (m_plugs[plug].m_targetSockets[socket] != null && m_plugs[plug].m_targetSockets[socket].m_currentPlug == null)
                {
                    ConnectPlugToSocket(m_plugs[plug], m_plugs[plug].m_targetSockets[socket]);
                    break;
                }
            }
        }
    }

    protected override IEnumerator OnCompleted()
    {
        yield return StartCoroutine(base.OnCompleted());
        m_completionAction.MakeCritical();
        m_completionAction.StartActionQueue();
    }
}

[Serializable]
public class WireConnectLight
{
    public WireConnectPlug[] plugs;
    public MeshRenderer renderer;
}
