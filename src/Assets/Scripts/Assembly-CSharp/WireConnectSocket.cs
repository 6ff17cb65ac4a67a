using UnityEngine;

/// <summary>
/// A socket in a WireConnect puzzle.
/// </summary>
[AddComponentMenu("Puzzles/WireConnectSocket")]
public class WireConnectSocket : MonoBehaviour
{
	/// <summary>
	/// Set and cleared by WireConnectPuzzle. It is not serialized, so links come back from saved
	/// state.
	/// </summary>
	[System.NonSerialized]
	public WireConnectPlug m_currentPlug;
}
