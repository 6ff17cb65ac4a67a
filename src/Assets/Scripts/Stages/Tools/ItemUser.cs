using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attach this script (abstract class) to a UnityGUI object to make it interact with the inventory.
/// </summary>
public abstract class ItemUser : MonoBehaviour
{	
	public abstract ItemUsage TryUsing( InventoryItem item );
	public abstract List<InventoryItem> DesiredItems();
	
	protected bool m_started;
	
	protected virtual void Start()
	{
		m_started = true;
		InventoryDisplay.RegisterItemUser ( this );
	}
	
	/// <summary>
	/// Unity calls OnEnable before Start, and Start registers, so m_started prevents registering
	/// twice.
	/// </summary>
	protected virtual void OnEnable()
	{
		// enabled again: take part in the inventory again
		if ( m_started )
		{
			InventoryDisplay.RegisterItemUser ( this );
		}
	}
	
	/// <summary>
	/// Deregistering means a disabled user no longer keeps the inventory forced up.
	/// </summary>
	protected virtual void OnDisable()
	{
		InventoryDisplay.DeregisterItemUser ( this );
	}
}
