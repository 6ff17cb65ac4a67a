using UnityEngine;

/// <summary>
/// The node of a location scene. Entering a node makes it the player's current location
/// (profile_currentLocation), where Play resumes. The title scene's node is there to set
/// things up only (m_titleInitOnly) and is no location.
/// </summary>
[AddComponentMenu("Game Building/Node")]
public class Node : MonoBehaviour
{
	/// <summary>
	/// True on the title scene's node.
	/// </summary>
	public bool m_titleInitOnly;

	/// <summary>
	/// The way back out of this location, which the HUD's back button does; none in a location without one.
	/// </summary>
	public Collider m_backHotspot;

	protected void Awake()
	{
		// in Awake, so that every Start of the scene (hidden objects, hints) sees the new location
		if (!m_titleInitOnly)
		{
			StateManager.Set("profile_currentLocation", Application.loadedLevelName);

			// the HUD that the title hid shows again in a location
			GameGUIManager.Reset();
		}
	}

	protected void Start()
	{
		// in Start, once the back button of the scene is awake
		if (!m_titleInitOnly && FindObjectOfType(typeof(BackButton)) != null)
		{
			BackButton.BackHotspot = m_backHotspot;
		}
	}
}
