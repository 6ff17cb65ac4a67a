/*
 * Marks a map point with the node name that MapLocator looks it up by.
 */
using UnityEngine;

public class MapLocation : MonoBehaviour
{
	public string m_nodeName;
}
