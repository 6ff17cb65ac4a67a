using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attach this script (abstract class) to a UnityGUI object to make it interact with the inventory.
/// </summary>
public abstract class ItemUser : MonoBehaviour
{	
	public abstract ItemUsage TryUsing( InventoryItem item );
	public abstract List<InventoryItem> DesiredItems();
	
	protected virtual void Start()
	{
		InventoryDisplay.RegisterItemUser ( this );
	}
	
	protected virtual void OnDisable()
	{
		InventoryDisplay.DeregisterItemUser ( this );
	}
}
