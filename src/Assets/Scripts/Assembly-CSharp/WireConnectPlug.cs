using UnityEngine;

/// <summary>
/// Represents a draggable plug in a WireConnect puzzle.
/// </summary>
[RequireComponent(typeof(Draggable))]
[AddComponentMenu("Puzzles/WireConnect/WireConnectPlug")]
public class WireConnectPlug : MonoBehaviour
{
	/// <summary>
	/// Any one of these sockets counts as solved.
	/// </summary>
	public WireConnectSocket[] m_targetSockets;		// Sockets the plug should be connected to on solution.
	
	// This is public, but NonSerialized, because we store it via StateManager
	// to track player progress throughout the puzzle and beyond.
	[System.NonSerialized]
	public WireConnectSocket m_currentSocket;
	
	public Sprite m_jack;
	
	protected Draggable m_draggable;
	protected Vector3 m_idlePosition;
	
    public float m_swingAmplitude = 30;
    public float m_swingFrequency = 0.5f;

    
    protected void Awake()
	{
		m_idlePosition = transform.localPosition;
		m_draggable = GetComponent<Draggable>();
	}
	
	protected void Update()
	{
		if (!m_currentSocket && !m_draggable.Dragging)
		{
			// Free plugs sway around their rest position, moving halfway to the target each frame.
			// At 0.5 rad/s a full sway takes about 12.6 s.
			transform.localPosition = Vector3.Lerp(transform.localPosition, m_idlePosition + Vector3.right * m_swingAmplitude * Mathf.Sin(Time.time * m_swingFrequency), 0.5f);
		}
	}
	
	public void OnInputDown()
	{
		// Pressing a plug unplugs it first, so a drag always starts free.
		WireConnectPuzzle.TryDisconnect(this);
	}
	
	public void OnDragEnded()
	{
		WireConnectPuzzle.TryConnect(this);
	}
	
	public void ShowJack()
	{
		m_jack.renderer.enabled = true;
	}
	
	public void HideJack()
	{
		m_jack.renderer.enabled = false;
	}
}
