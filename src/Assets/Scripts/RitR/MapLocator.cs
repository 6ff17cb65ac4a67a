/*
 * Puts an indicator over the map point for the player's current location. Awake indexes child
 * MapLocations by node name, and a later duplicate name replaces an earlier one. Each enable looks
 * up profile_currentLocation and shows the indicator there, or hides it when no point matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapLocator : MonoBehaviour
{
	public Transform m_indicator;
	
	protected Dictionary<string, MapLocation> m_locations;
	
	protected void Awake()
	{
		m_locations = new Dictionary<string, MapLocation>();
		
		foreach (MapLocation location in GetComponentsInChildren<MapLocation>())
		{
			m_locations[location.m_nodeName] = location;
		}
	}
	
	protected void OnEnable()
	{
		MapLocation location;
		// On a miss TryGetValue leaves location null, which hides the indicator.
		m_locations.TryGetValue(StateManager.GetString("profile_currentLocation"), out location);
		
		if (location)
		{
			m_indicator.position = location.transform.position;
			m_indicator.gameObject.active = true;
		}
		else
		{
			m_indicator.gameObject.active = false;
		}
	}
}
