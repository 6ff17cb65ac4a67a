/*
 * Passes inventory items used on this object to the JigsawPuzzle on the same GameObject and
 * reports whether one was accepted. Each frame it keeps the object on its default layer while an
 * inventory item is selected, and on its ignore layer otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class JigsawPuzzleItemCatcher : ItemUser
{
    public override ItemUsage TryUsing(InventoryItem item)
    {
        if (GetComponent<JigsawPuzzle>().ItemUsedOnPuzzle(item))
        {
            return ItemUsage.Accepted;
        }
        else
        {
            return ItemUsage.WrongItem;
        }
    }
    
    public override List<InventoryItem> DesiredItems()
    {
        return GetComponent<JigsawPuzzle>().DesiredItems();
    }

    protected void Update()
    {
        if (InventoryDisplay.CurrentlySelectedItem == null)
        {
            Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
        }
        else
        {
            Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
        }
    }
}
