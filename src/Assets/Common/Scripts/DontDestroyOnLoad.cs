using UnityEngine;

/// <summary>
/// Keeps its object, and everything under it, through level loads.
/// </summary>
[AddComponentMenu("Utilities/DontDestroyOnLoad")]
public class DontDestroyOnLoad : MonoBehaviour
{
	protected void Awake()
	{
		Object.DontDestroyOnLoad(gameObject);
	}
}
