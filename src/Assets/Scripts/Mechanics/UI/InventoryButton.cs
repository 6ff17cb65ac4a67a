using UnityEngine;

/// <summary>
/// Attach this component to all the clickable buttons to make the inventory work.
/// Each button should have a unique number corresponding to the graphic slots in InventoryDisplay.
/// This component does more work than those on the graphic slots, so please use fewer in quantity.
/// </summary>
public class InventoryButton : GameGUIItem
{
	public int m_slotNumber;
	
	public int SlotNumber
    {
		get { return m_slotNumber; }
    }
	
	public void OnInputDown()
	{
		if ( GameGUIManager.Interactive ) {
			InventoryDisplay.MouseDownOnSlot(m_slotNumber);
		}
	}
	
    protected override void Update()
	{
		base.Update();
		// Polled every frame, so the slot keeps reporting hover for as long as its button is the
		// last object input marked as hovered.
		if ( HybridInput.LastHovered == gameObject ) {
			InventoryDisplay.MouseOverSlot(m_slotNumber);
		}
	}
}
