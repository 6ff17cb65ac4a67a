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
}
