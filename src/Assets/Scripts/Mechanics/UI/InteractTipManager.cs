/*
 * Keeps the first instance as a static holder of icon prefabs, so SpawnIcon can instantiate the
 * prefab for an InteractionType at the origin from anywhere.
 */
using UnityEngine;

[RequireComponent(typeof(DontDestroyOnLoad))]
public class InteractTipManager : MonoBehaviour
{
    public GameObject[] m_interactIconPrefabs;
    protected static InteractTipManager m_instance;
    public static GameObject SpawnIcon(InteractionType type)
    {
        // The enum value indexes the array directly, so the prefab order must match the enum
        // order.
        return Instantiate(m_instance.m_interactIconPrefabs[(int)type],
                           Vector3.zero, Quaternion.identity) as GameObject;
    }
    protected void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
        }
        else
        {
            Debug.LogWarning("Tried to set up multiple InteractTipManagers", this);
        }
    }
}
