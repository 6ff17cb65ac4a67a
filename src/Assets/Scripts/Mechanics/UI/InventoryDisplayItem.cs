/// <summary>
/// An inventory item together with how many of it the player has.
/// </summary>
public class InventoryDisplayItem
{
	public InventoryItem item;
	/// <summary>
	/// Updated in place by RebuildInternalList, so the entry keeps its position in the list.
	/// </summary>
	public int quantity;
}
