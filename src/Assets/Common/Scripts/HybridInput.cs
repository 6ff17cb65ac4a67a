using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class centralizes and normalizes input, so that input objects only need one method to find out input position (in world position)
/// HybridInput relays the value to the top-most input object.
/// </summary>
[AddComponentMenu("Input/HybridInput")]
public class HybridInput : MonoBehaviour
{
	/// <summary>
	/// A place to stash the interloper (which overrules where the input gets piped to, probably to make camera interesting,
	/// but not recieve input)
	/// </summary>
	protected static IInputInterloper m_interloper;
	
	/// <summary>
	/// Only colliders on these layers can be hovered or receive input messages.
	/// </summary>
	protected int m_layerMask;
	
	/// <summary>
	/// The last input position in world coordinates
	/// </summary>
	/// <value>The last input position.</value>
	public static Vector2 LastInputPosition
	{
		get;
		private set;
	}
	
	/// <summary>
	/// The time of the last input event
	/// </summary>
	/// <value>The last input time.</value>
	public static float LastInputTime
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Indicates whether the user is dragging the mouse or finger on the screen
	/// </summary>
	/// <value><c>true</c> if dragging; otherwise, <c>false</c>.</value>
	public static bool Dragging
	{
		get;
		private set;
	}
	
	public static GameObject LastHovered
	{
		get;
		private set;
	}
	
	
	public static List<InputInfo> RecentInput
	{
		get;
		private set;
	}
	
	/// <summary>
	/// The screen position of DragStart
	/// </summary>
	/// <value>The drag start position.</value>
	public Vector2 DragStartPosition
	{
		get;
		private set;
	}
	
	/// <summary>
	/// The time the most recent drag was started
	/// </summary>
	/// <value>The drag start time.</value>
	public float DragStartTime
	{
		get;
		private set;
	}
		
	protected DeviceOrientation m_currentOrientation;

	/// <summary>
	/// Call this to take over the position of a registered camera
	/// </summary>
	public static void RegisterInterloper(IInputInterloper newInterloper)
	{
		// Only one interloper is held, and registering replaces the previous one. Passing null
		// sends input straight to hovered objects again.
		m_interloper = newInterloper;
	}
	
	protected void Awake() {
		// RecentInput is static but created here, so it stays null until a HybridInput has woken.
		// A second instance would replace the list.
		RecentInput = new List<InputInfo>();
	}
	
	protected void Update()
	{	
		if (Zoomup.Current)
		{
			// Objects on the ZoomupOpen layer take input only while a Zoomup is open.
			m_layerMask = Layer.Mask(Layer.Default, Layer.ZoomupOpen);
		}
		else
		{
			m_layerMask = Layer.Mask(Layer.Default);
		}

		// Drops presses older than 15 seconds. Inserts go to index 0, so the list is newest first.
		RecentInput.RemoveAll(info => Time.time - info.time > 15f);
		
		bool inputDown = Input.GetMouseButtonDown(0);
		bool inputHeld = Input.GetMouseButton(0);
		bool inputDone = Input.GetMouseButtonUp(0);
		
		bool touchStarted = false;
		bool touchMoved = false;
		bool touchEnded = false;
		
		bool touching = false;
		
		// Only the first touch is read; any other fingers are ignored.
		if (Input.touchCount > 0)
		{
			touchStarted = Input.GetTouch(0).phase == TouchPhase.Began;
			// Stationary counts as moved so OnInputDrag keeps firing while a finger rests, as it
			// does for a held mouse button.
			touchMoved = Input.GetTouch(0).phase == TouchPhase.Moved
				|| Input.GetTouch(0).phase == TouchPhase.Stationary;
			touchEnded = Input.GetTouch(0).phase == TouchPhase.Ended
				|| Input.GetTouch(0).phase == TouchPhase.Canceled;
			touching = true;
		}
		
		Vector2 screenInputPosition = touching ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
		
		// Find out what we're hovering
		GameObject hoveredObject;
		RaycastHit hit;
		// Requires a camera tagged MainCamera; both this ray and the world conversion below use
		// it.
		Ray ray = Camera.main.ScreenPointToRay(screenInputPosition);
		
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, m_layerMask))
		{
			hoveredObject = hit.collider.gameObject;
		}
		else
		{
			hoveredObject = null;
		}
		
		LastHovered = hoveredObject;
		
		// Update input time
		if (inputDown || inputHeld || touchStarted || touchMoved || inputDone || touchEnded)
		{
			LastInputTime = Time.time;
		}
		
		// Find out what the input stats - if we're touching the screen, then the mouse position is bad.
		Vector3 worldInputPosition3 = Camera.main.ScreenToWorldPoint(new Vector3(screenInputPosition.x, screenInputPosition.y, Camera.main.nearClipPlane));		
		Vector2 worldInputPosition = new Vector2(worldInputPosition3.x, worldInputPosition3.y);

		
		// Set the last input position to the current position of contact
		LastInputPosition = worldInputPosition;
		
		// On the press frame both the down and held checks are true, so OnInputDown is followed by
		// OnInputDrag in the same frame. A press and release within one frame sends all three
		// messages.
		if (inputDown || touchStarted)
		{
			// Save the down position, so that app objects can know what drags are "too short"
			DragStartPosition = screenInputPosition;
			DragStartTime = Time.time;
			// Draggable.Update watches this flag to detect the end of a drag.
			Dragging = true;
			
			// Save recent input to the list
			RecentInput.Insert(0, new InputInfo(Time.time, hoveredObject != null));

			// Send message to the top object
			MessageTopObject(hoveredObject, worldInputPosition, "OnInputDown");
		}
		
		if (inputHeld || touchMoved)
		{
			// Send message to the top object
			MessageTopObject(hoveredObject, worldInputPosition, "OnInputDrag");
		}
		
		if (inputDone || touchEnded)
		{
			Dragging = false;
			
			// Send message to the top object
			MessageTopObject(hoveredObject, worldInputPosition, "OnInputUp");
		}				
	}
	
	/// <summary>
	/// The interloper gets first refusal. Only when it returns false does the hovered object get
	/// the message, and nothing is sent when nothing is hovered.
	/// </summary>
	protected void MessageTopObject(GameObject topObject, Vector2 worldInputPosition, string message)
	{
		if (!TryInterloper(message, worldInputPosition, topObject))
		{
			if (topObject != null)
			{
				topObject.SendMessage(message, worldInputPosition, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	protected bool TryInterloper(string functionName, Vector2 inputPosition, GameObject hitObject)
	{
		if (m_interloper == null) { return false; }
		
		switch (functionName)
		{
			case "OnInputDown":
				return m_interloper.InputDown(inputPosition, hitObject);
			case "OnInputUp":
				return m_interloper.InputUp(inputPosition, hitObject);
			case "OnInputDrag":
				return m_interloper.InputDrag(inputPosition, hitObject);
		}
		
		// Unknown message names are never consumed and fall through to the hovered object.
		return false;
	}
}

/// <summary>
/// One entry per press: when it happened and whether it landed on an object in the layer mask.
/// </summary>
public struct InputInfo
{
	public float time;
	public bool hit;
	
	public InputInfo(float time, bool hit)
	{
		this.time = time;
		this.hit = hit;
	}
}
