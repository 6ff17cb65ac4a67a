using UnityEngine;

/// <summary>
/// Reset fills in a default clamp area spanning x -510 to 510 and y -382 to 382.
/// </summary>
[RequireComponent(typeof(Collider))]
public class Draggable : MonoBehaviour
{
	/// <summary>
	/// The area to constrain this draggable to
	/// </summary>
	public Rect m_clampTo;

	/// <summary>
	/// Offset the finger position by this amount, so the dragged image isn't hidden
	/// </summary>
	public Vector2 m_touchScreenOffset;

    public bool m_keepInitialOffset = true;

    /// <summary>
    /// Saves the drack start position, if the drag start, so we can keep it the same
    /// </summary>
    protected Vector2 m_dragOffset;
	
	/// <summary>
	/// Whether the object is currently being dragged
	/// </summary>
	protected bool m_dragging;
	
	protected Sprite m_sprite;
	
	public bool Dragging
	{
		get 
		{
			return m_dragging;
		}
	}
	
	protected void Reset()
	{
		m_clampTo = new Rect(-510, -382, 1020, 764);
	}
	
	protected void Awake()
	{
		m_sprite = GetComponent<Sprite>();
	}

	/// <summary>
	/// Called from HybridInput as a message
	/// </summary>
	/// <param name="position">Position.</param>
	protected void OnInputDown(Vector2 position)
	{
		m_dragging = true;
        if (m_keepInitialOffset)
        {
		    // Stores the gap between the press point and the object so it doesn't jump under the
		    // finger. For example, an object at (100, 50) pressed at (90, 40) keeps an offset of
		    // (10, 10).
		    m_dragOffset = new Vector2(transform.position.x, transform.position.y) - position;
        }
        else
        {
            m_dragOffset = Vector3.zero;
        }
	}
	
	protected void Update()
	{
		// If we're currently dragging and HybridInput is no longer dragging, send OnDragEnded
		if (m_dragging && !HybridInput.Dragging) 
		{
			// Cleared before the message is sent, so OnDragEnded handlers already see Dragging as
			// false and the message goes out only once per drag.
			m_dragging = false;
			
			// Have this component's GameObject act on the message
			SendMessage("OnDragEnded", null, SendMessageOptions.DontRequireReceiver);
		}
		
		if (m_dragging)
		{
			// Set position based on the input position
			Vector2 newPosition = HybridInput.LastInputPosition + m_dragOffset;
			
			// Max then Min keeps each axis inside the rect, so (600, 0) becomes (510, 0) with the
			// default area.
			newPosition.x = Mathf.Max(newPosition.x, m_clampTo.x);
			newPosition.x = Mathf.Min(newPosition.x, m_clampTo.xMax);
			
			newPosition.y = Mathf.Max(newPosition.y, m_clampTo.y);
			newPosition.y = Mathf.Min(newPosition.y, m_clampTo.yMax);
			
			// Only x and y follow the input; z is kept so depth ordering doesn't change.
			transform.position = new Vector3(newPosition.x, newPosition.y, transform.position.z);
			
			if (m_sprite)
			{
				m_sprite.AlignToScreen();
			}
		}
	}
}
