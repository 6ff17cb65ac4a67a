/*
 * Keeps a single on-screen inventory in step with game state and lets the player pick items up and
 * use them. Start subscribes to every state variable an item depends on, so any change runs
 * RebuildInternalList, which recomputes each item's quantity and merges the result into
 * m_displayList. RebuildDisplay then paints the slots, starting from m_scrollOffset. Clicking a
 * slot selects an item, which is shown on the cursor follower and removed from its slot's count.
 * InputUp offers the item to ItemUsers or flies it back using the same animation as item
 * acquisition. The static members dereference s_instance, so they need Awake to have run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Use this class for displaying uniques in the inventory.
/// The one instance (singleton) of this class is responsible for the display
/// and also acting as a central proxy for checking state changes and getting
/// the state of the current inventory.
/// </summary>
public class InventoryDisplay : MonoBehaviour, IProfileDependent, IStateListener, IInputInterloper
{
	public float m_fadeDuration = 0.25f;
	/// <summary>
	/// Flight speed in distance units per second: an item 250 units from its slot, at a rate of
	/// 500, takes 0.5 s.
	/// </summary>
	public float m_attractRate = 500;
	/// <summary>
	/// Items enter m_displayList in this array's order within one rebuild, but items already listed
	/// keep their place.
	/// </summary>
	public InventoryItem[] m_inventoryItems;
	/// <summary>
	/// Must match m_itemCountSlots in length, or RebuildDisplay only logs a warning and paints
	/// nothing.
	/// </summary>
	public Sprite[] m_itemGraphicSlots;
	public Sprite[] m_itemCountSlots;
	/// <summary>
	/// Indexed by quantity - 2, so element 0 is the graphic for a count of 2.
	/// </summary>
	public SpriteUV[] m_quantitySpriteUVs;
	public float m_retractDelayAfterItemAnimation;
	public AudioClip m_getItemSound;
	public AudioClip m_cancelItemSound;
	public CursorFollower m_inventoryItemCursorFollower;
	/// <summary>
	/// Set by the first Awake only.
	/// </summary>
	static InventoryDisplay s_instance;
	
	/// <summary>
	/// Dynamically changed list of currently available inventory items.
	/// </summary>
	List<InventoryDisplayItem> m_displayList = new List<InventoryDisplayItem>();
	
	/// <summary>
	/// The world position of the slot an animating item should land in, rewritten by every
	/// RebuildDisplay while that item's slot is visible.
	/// </summary>
	Dictionary<InventoryItem, Vector3> m_animatingItemTarget = new Dictionary<InventoryItem, Vector3>();
	/// <summary>
	/// How many units of each item are still flying in; these units are left out of the slot's
	/// shown count until they land.
	/// </summary>
	Dictionary<InventoryItem, int> m_animatingItemCount = new Dictionary<InventoryItem, int>();
	/// <summary>
	/// Filled and emptied by ItemUser's Start, OnEnable and OnDisable, and polled every Update.
	/// </summary>
	List<ItemUser> m_registeredItemUsers = new List<ItemUser>();
	/// <summary>
	/// Added to a slot number to get the m_displayList index.
	/// </summary>
	int m_scrollOffset;
	/// <summary>
	/// Written through CurrentlySelectedItem so that the cursor follower stays in step.
	/// </summary>
	InventoryItem m_currentlySelectedItem;
	/// <summary>
	/// Lets Update pair each ForceUpInventory with exactly one DoneForceUpInventory.
	/// </summary>
	bool m_forcedInventoryUp;
	
	public static void MouseDownOnSlot( int slotNumber)
	{
		s_instance.MouseDownOnSlot_Instance(slotNumber);
	}
    
    public static void MouseOverSlot(int slotNumber)
    {
        s_instance.MouseOverSlot_Instance(slotNumber);
    }
	
	/// <summary>
	/// Does nothing when no instance exists.
	/// </summary>
	public static void PleaseRebuildDisplay()
	{
		if (s_instance) {
			s_instance.RebuildDisplay();
		}
	}
	
	/// <summary>
	/// The sound plays at once, and the returned Coroutine lets callers yield until the item lands.
	/// </summary>
	public static Coroutine AnimateItemAcquisition (InventoryItem item, Transform trans, SpriteUV uv, SpriteMaterial mat)
	{
		AudioManager.PlaySFX (s_instance.m_getItemSound);
		return s_instance.StartCoroutine(s_instance.AnimateItemAcquisitionCoroutine(item, trans, uv, mat));
	}
	
	/// <summary>
	/// Hides the display by moving its x to 1000 and shows it again at 0; the object stays active,
	/// so Update and its coroutines keep running.
	/// </summary>
	public static bool Hidden {
		set {
			Vector3 pos = s_instance.transform.position;
			pos.x = value ? 1000 : 0;
			s_instance.transform.position = pos;
		}
	}
	
	public static void TurnOff()
	{
		if (s_instance != null) {
			Hidden = true;
		}
	}
	
	public static void TurnOn()
	{
		if (s_instance != null) {
			Hidden = false;
		}
	}
	
	public static InventoryItem CurrentlySelectedItem {
		get {
			return s_instance.m_currentlySelectedItem;
		}
		// A non-null item puts its icon on the cursor follower and activates it; null deactivates
		// it.
		private set {
			s_instance.m_currentlySelectedItem = value;
			if (value != null) {
				s_instance.m_inventoryItemCursorFollower.SetSpriteUV (value.m_icon);
				s_instance.m_inventoryItemCursorFollower.gameObject.active = true;
				s_instance.m_inventoryItemCursorFollower.UpdatePosition ();
			} else {
				s_instance.m_inventoryItemCursorFollower.gameObject.active = false;
			}
		}
	}
	
	public static void RegisterItemUser( ItemUser iu )
	{
		s_instance.m_registeredItemUsers.Add (iu);
	}
	
	public static void DeregisterItemUser( ItemUser iu )
	{
		s_instance.m_registeredItemUsers.Remove (iu);
	}
	
	/// <summary>
	/// Example: with a list [A×1, B×2] and state now giving A 3 and C 1, the fresh list is [A×3,
	/// C×1]. A is updated in place, C is appended and B is removed, giving [A×3, C×1], so slots do
	/// not reshuffle.
	/// </summary>
	void RebuildInternalList()
	{
		List<InventoryDisplayItem> freshlist = new List<InventoryDisplayItem>();
		// search all items and see if they should be in the list
		for ( int i = 0; i < m_inventoryItems.Length; i++ ) {
			int quantity = QuantityOughtToHave(m_inventoryItems[i]);
			if (quantity > 0) {
				InventoryDisplayItem thisIdi = new InventoryDisplayItem ();
				thisIdi.item = m_inventoryItems[i];
				thisIdi.quantity = quantity;
				freshlist.Add (thisIdi);
			}
		}
		
		// update the quantities in the display list
		for ( int i = 0; i < freshlist.Count; i++ ) {
			InventoryDisplayItem oldIdi = m_displayList.Find(
				(InventoryDisplayItem idi) => { return idi.item == freshlist[i].item; }
			);
			
			if (oldIdi == null) {
				m_displayList.Add(freshlist[i]);
			} else {
				oldIdi.quantity = freshlist[i].quantity;
			}
		}
		
		// remove items that shouldn't be in there anymore
		List<InventoryDisplayItem> removalList = new List<InventoryDisplayItem>();
		for ( int i = 0; i < m_displayList.Count; i++ ) {
			InventoryDisplayItem thisIdi = freshlist.Find(
				(InventoryDisplayItem idi) => { return idi.item == m_displayList[i].item; }
				);
			if (thisIdi == null) {
				removalList.Add (m_displayList[i]);
			}
		}
		// Any removal clears the tooltip, even when it showed a different item.
		if (removalList.Count > 0) {
			// we might have deleted the item that the tooltip is currently showing, break it
			InventoryTab.SetTooltip (null);
		}
		for ( int i = 0; i < removalList.Count; i++ ) {
			m_displayList.Remove(removalList[i]);
		}
		
		// fire off the display
		RebuildDisplay();
	}
	
	/// <summary>
	/// Slots past the end of the list fade out. An animating item shows its quantity minus the
	/// units in flight, so 3 with 1 flying shows a count of 2. The selected item shows one fewer
	/// because one unit is on the cursor.
	/// </summary>
	void RebuildDisplay()
	{
		if (m_itemGraphicSlots.Length != m_itemCountSlots.Length) {
			Debug.LogWarning("Number of inventory graphic sprites not equal to number of inventory count sprites.");
			return;	
		}
		for ( int i = 0; i < m_itemGraphicSlots.Length; i++ ) {
			int displayListIndex = i + m_scrollOffset;
			if (displayListIndex >= m_displayList.Count) {
				m_itemGraphicSlots[i].FadeToSpriteUV ( null, m_fadeDuration);
				m_itemCountSlots[i].SetSpriteUV ( null );
			} else {
				InventoryDisplayItem idi = m_displayList[displayListIndex];
				if (m_animatingItemCount.ContainsKey(idi.item)) {
					int n = m_animatingItemCount[idi.item];
					if (idi.quantity - n == 0) {
						m_itemGraphicSlots[i].SetSpriteUV (null);
						m_itemCountSlots[i].SetSpriteUV (null);
					} else {
						m_itemGraphicSlots[i].SetSpriteUV (idi.item.m_icon);
						SetQuantity (idi.quantity - n, m_itemCountSlots[i]);
					}
					// The coroutine reads this position every frame, so a slot that moves during a
					// rebuild retargets the flying item.
					m_animatingItemTarget[idi.item] = m_itemGraphicSlots[i].transform.position;
				} else if ( m_currentlySelectedItem == idi.item ) {
					if (idi.quantity == 1) {
						m_itemGraphicSlots[i].SetSpriteUV (null);
						m_itemCountSlots[i].SetSpriteUV (null);
					} else {
						m_itemGraphicSlots[i].SetSpriteUV (idi.item.m_icon);
						SetQuantity (idi.quantity-1, m_itemCountSlots[i]);
					}
				} else {
					m_itemGraphicSlots[i].SetSpriteUV (idi.item.m_icon);
					if (m_displayList[i].quantity >= 2) {
						SetQuantity (idi.quantity, m_itemCountSlots[i]);
					} else {
						m_itemCountSlots[i].SetSpriteUV ( null );
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Example: 5 uses m_quantitySpriteUVs[3]. A count above the array's range, or a negative
	/// count, only logs and leaves the sprite as it was.
	/// </summary>
	void SetQuantity( int quantity, Sprite sprite )
	{
		if ( quantity == 0 || quantity == 1 ) {
			// lower than 1 doesn't make sense, but making sure.
			sprite.SetSpriteUV( null );
		} else if ( m_quantitySpriteUVs.Length <= quantity - 2 || quantity < 2 ) {
			Debug.Log("Non existent quantity graphic. No SpriteUV for " + quantity + " of something.");
		} else {
			sprite.SetSpriteUV ( m_quantitySpriteUVs[quantity-2] );
		}
	}
	
	/// <summary>
	/// Each true bool enabler adds 1 and each int enabler adds its value; the disablers subtract
	/// the same way. Two true enablers plus an int enabler of 3, with one true disabler, gives 2 +
	/// 3 - 1 = 4. A negative total is logged and returned as 0.
	/// </summary>
	int QuantityOughtToHave(InventoryItem item)
	{
		int n = 0;
		for ( int i = 0; i < item.m_enablers.Length; i++ ) {
			if ( StateManager.GetBool(item.m_enablers[i]) ) {
				n++;
			}
		}
		for ( int i = 0; i < item.m_intEnablers.Length; i++ ) {
			n += StateManager.GetInt (item.m_intEnablers[i]);
		}
		for ( int i = 0; i < item.m_disablers.Length; i++ ) {
			if ( StateManager.GetBool(item.m_disablers[i]) ) {
				n--;
			}
		}
		for ( int i = 0; i < item.m_intDisablers.Length; i++ ) {
			n -= StateManager.GetInt (item.m_intDisablers[i]);
		}
		if ( n < 0 ) {
			Debug.LogWarning("According to en/dis-ablers for InventoryItem " + item.m_name + ", player should have " + n + " of them.");
			return 0;
		} else {
			return n;
		}
	}
	
	/// <summary>
	/// Clicking the held item's slot deselects it, while clicking another slot swaps the selection;
	/// clicks on empty slots are ignored.
	/// </summary>
	void MouseDownOnSlot_Instance( int slotNumber )
	{
		if (slotNumber + m_scrollOffset >= m_displayList.Count) {
			return;
		}
		if (CurrentlySelectedItem == m_displayList[slotNumber + m_scrollOffset].item) {
			CurrentlySelectedItem = null;
		} else {
			CurrentlySelectedItem = m_displayList[slotNumber + m_scrollOffset].item;
		}
		RebuildDisplay();
	}
    
    void MouseOverSlot_Instance( int slotNumber )
	{
		if (slotNumber + m_scrollOffset >= m_displayList.Count) {
			return;
		}
		InventoryTab.SetTooltip (m_displayList[slotNumber]);
    }
	
	/// <summary>
	/// The early exit comes before ForceUpInventory, so every Force is matched by the Done at the
	/// end.
	/// </summary>
	IEnumerator AnimateItemAcquisitionCoroutine( InventoryItem item, Transform trans, SpriteUV spriteUV, SpriteMaterial material )
	{
		if (trans == null || item == null) {
			Debug.LogWarning("Can't animate item acquisition without item and transform.");
			yield break;
		}
		InventoryTab.ForceUpInventory();
		if (m_animatingItemCount.ContainsKey (item)) {
			m_animatingItemCount[item]++;
		} else {
			m_animatingItemCount[item] = 1;
		}
		
		GameObject acquisitionActor = new GameObject("Inventory Pickup Actor " + item.name, typeof(Sprite));
		Sprite mainSprite = acquisitionActor.GetComponent<Sprite>();
		mainSprite.SpriteMaterial = material;
		mainSprite.SetSpriteUV (spriteUV);
		mainSprite.transform.position = trans.position;
		mainSprite.transform.localScale = trans.localScale;
		mainSprite.transform.eulerAngles = trans.eulerAngles;
		
		Vector3 startScale = acquisitionActor.transform.localScale;
		// Scales the actor to icon size: an icon 64 wide from a 256-wide sprite ends at a scale of
		// 0.25.
		Vector3 endScale = new Vector3(item.m_icon.size.x/spriteUV.size.x, item.m_icon.size.y/spriteUV.size.y, 1);
		// This rebuild hides the incoming unit and records its landing slot in
		// m_animatingItemTarget.
		RebuildDisplay();
		Vector3 start = acquisitionActor.transform.position;
		Vector3 target;
		m_animatingItemTarget.TryGetValue(item, out target); // none while the item has no slot shown
		// Matching z keeps depth out of the distance and so out of the duration.
		start.z = target.z;
		float distance = (start - target).magnitude;
		float duration = distance / m_attractRate;
		
		for ( float t = 0.0f; t < duration; t += Time.deltaTime ) {
			// Stops early when the level load cleared the targets or the actor was destroyed.
			if ( m_animatingItemTarget.ContainsKey(item) == false || acquisitionActor == false ) {
				break;
			}
			float param = t / duration;
			Vector3 end = m_animatingItemTarget[item];
			acquisitionActor.transform.position = Vector3.Lerp(start, end, Mathf.SmoothStep(0,1,param));
			acquisitionActor.transform.localScale = Vector3.Lerp (startScale, endScale, Mathf.SmoothStep (0, 1, param));
			// Waits one frame.
			yield return 1;
		}
		
		// Guarded because OnLevelWasLoaded may have cleared the counts mid-flight.
		if (m_animatingItemCount.ContainsKey(item)) {
			m_animatingItemCount[item]--;
			if (m_animatingItemCount[item] == 0) {
				m_animatingItemCount.Remove(item);
			}
		}
		if ( acquisitionActor ) {
			Destroy (acquisitionActor);
		}
		// With the count decremented, the landed unit shows in its slot again.
		RebuildDisplay();
		yield return new WaitForSeconds (m_retractDelayAfterItemAnimation);
		InventoryTab.DoneForceUpInventory();
	}
	
	#region Interface implementations
	
	/// <summary>
	/// Called by StateManager for every subscribed variable.
	/// </summary>
	public void OnStateChange ()
	{
		RebuildInternalList();
	}
	
	public bool InputDown (Vector2 inputPosition, GameObject hitObject)
	{
		return false;
	}
	
	public bool InputDrag (Vector2 inputPosition, GameObject hitObject)
	{
		return false;	
	}
	
	/// <summary>
	/// Accepted ends the loop with no return flight, and the item is consumed. WrongItem still
	/// flies the item back but returns false. Releasing over the held item's own slot returns
	/// early, so the selection is kept. Any other release, including one over nothing, plays the
	/// cancel sound and flies the item home.
	/// </summary>
	public bool InputUp (Vector2 inputPosition, GameObject hitObject)
	{
		if ( m_currentlySelectedItem == null ) {
			return false;
		}
		bool ignore = false;
		bool handled = true;
		if (hitObject != null) {
			ItemUser[] iu = hitObject.GetComponents<ItemUser>();
			if (iu.Length > 0) {
				for ( int i = 0; i < iu.Length; i++ ) {
					ItemUsage usage = iu[i].TryUsing (m_currentlySelectedItem);
					if (usage == ItemUsage.Accepted) {
						ignore = false;
						handled = false;
						break;
					} else if (usage == ItemUsage.WrongItem) {
						ignore = true;
					}
					handled = true;
				}
			} else {
				InventoryButton ib = hitObject.GetComponent<InventoryButton>();
				if (ib != null && ib.SlotNumber + m_scrollOffset < m_displayList.Count) {
					if (m_displayList[ib.SlotNumber + m_scrollOffset].item == m_currentlySelectedItem) {
						return false;
					} else {
						handled = true;
					}
				}
			}
		}
		if (handled) {
			AudioManager.PlaySFX (m_cancelItemSound);
			// StartCoroutine runs up to the first yield at once, so the follower's transform is
			// copied before the next line deactivates it.
			StartCoroutine ( AnimateItemAcquisitionCoroutine ( 
				CurrentlySelectedItem, 
				m_inventoryItemCursorFollower.transform, 
				m_inventoryItemCursorFollower.GetComponent<Sprite>().GetSpriteUV(),
				m_inventoryItemCursorFollower.GetComponent<Sprite>().SpriteMaterial) );
		}
		CurrentlySelectedItem = null;
		// The in-flight count keeps the returning unit hidden until it lands.
		RebuildDisplay();
		// still legitimately handled input, because we're handling it in inverse.
		return !ignore;
	}
	#endregion
	
	/// <summary>
	/// Later instances only warn, but they still register as profile dependents.
	/// </summary>
	void Awake()
	{
		if ( s_instance != null ) {
			Debug.LogWarning("Multiple instances of InventoryDisplay singleton.");
		} else {
			s_instance = this;
		}
		ProfileManager.RegisterDependent(this);
	}
	
	/// <summary>
	/// Repaints from the current list without recomputing quantities from state.
	/// </summary>
	public void ProfileReset()
	{
		PleaseRebuildDisplay();
	}
	
	/// <summary>
	/// Clearing the targets makes in-flight animations break out on their next frame. The flag is
	/// reset without calling DoneForceUpInventory.
	/// </summary>
	void OnLevelWasLoaded ()
	{
		m_animatingItemTarget.Clear();
		m_animatingItemCount.Clear();
		m_forcedInventoryUp = false;
	}
	
	void Start()
	{
		// Lets this object receive InputDown, InputDrag and InputUp.
		HybridInput.RegisterInterloper (this);
		// subscribe to state changes
		
		// first, make sure the inventory items are all OK
		for ( int i = 0; i < m_inventoryItems.Length; i++ ) {
			InventoryItem ii = m_inventoryItems[i];
			if (ii == null) {
				Debug.LogError("There's a null item in the inventory display item list. List needs to be rebuilt.");
				continue;
			}
			if ( ii.m_enablers == null ) {
				Debug.LogError ("No enablers for " + ii.name);
			} else {
				for ( int j = 0; j < ii.m_enablers.Length; j++ ) {
					StateManager.Subscribe(ii.m_enablers[j], this);
				}
			}
			if ( ii.m_disablers == null ) {
				Debug.LogError ("No disablers for " + ii.name);
			} else {
				for ( int j = 0; j < ii.m_disablers.Length; j++ ) {
					StateManager.Subscribe(ii.m_disablers[j], this);
				}
			}
			if ( ii.m_intEnablers == null ) {
				Debug.LogError ("No enablers for " + ii.name);
			} else {
				for ( int j = 0; j < ii.m_intEnablers.Length; j++ ) {
					StateManager.Subscribe(ii.m_intEnablers[j], this);
				}
			}
			if ( ii.m_intDisablers == null ) {
				Debug.LogError ("No disablers for " + ii.name);
			} else {
				for ( int j = 0; j < ii.m_intDisablers.Length; j++ ) {
					StateManager.Subscribe(ii.m_intDisablers[j], this);
				}
			}
		}
		
		RebuildInternalList();
	}
	
	/// <summary>
	/// Each frame this calls DesiredItems on every registered user for each listed item. It only
	/// acts on a change, so Force and Done alternate.
	/// </summary>
	void Update()
	{
		bool shouldBeUp = false;
		for ( int i = 0; i < m_displayList.Count; i++ ) {
			InventoryDisplayItem item = m_displayList[i];
			if (m_registeredItemUsers.Exists(
				(ItemUser iu) => { 
					return iu.DesiredItems().Contains(item.item); 
				}
				)) {
				shouldBeUp = true;
				break;
			}
		}
		
		if (shouldBeUp && ! m_forcedInventoryUp) {
			m_forcedInventoryUp = true;
			InventoryTab.ForceUpInventory();
		} else if (!shouldBeUp && m_forcedInventoryUp) {
			m_forcedInventoryUp = false;
			InventoryTab.DoneForceUpInventory();
		}
	}
}
