using UnityEngine;
using System.Collections;

/// <summary>
/// An item parade is a group of items that permanently change the next maps.
/// </summary>
[AddComponentMenu("Inventory/Item Parade")]
public class ItemParade : MonoBehaviour
{
	public const float m_initialAutoCollectDelay = 0.6f;
	public const float m_perItemAutoCollectDelay = 0.5f;
	
	// the one and only item parade
	protected static ItemParade m_instance;
	
	public string[] m_setToTrueWhenDone;
	public float m_spread = 200;
	public float m_itemVerticalPosition = -40;
	public ItemParadePair[] m_items;
	public string m_exitNode;
	public Sprite m_itemPrefab;
	public GameObject[] m_children;
	public float m_exitNodeDelay = 4;
	public SubtitledAudio m_subtitle;
	public AudioClip[] m_appearSFX;
	
	protected int m_currentSFX;
	/// <summary>
	/// Incremented when items are picked up, allows us to see if they're all gotten yet.
	/// </summary>
	protected int m_itemsPickedUp;
	
	public static bool ItemParadeExists
	{
		// Uses Unity's object-to-bool conversion, so a destroyed parade also reads false.
		get { return m_instance; }
	}
	
	public static void StartItemParade()
	{
		if (! m_instance) {
			Debug.LogError("Asked for Item Parade when there is none.");
			return;
		}
		for ( int i = 0; i < m_instance.m_children.Length; i++ ) {
			m_instance.m_children[i].SetActiveRecursively(true);
		}
		m_instance.StartCoroutine( m_instance.Appear() );
	}
	
	public static void PickedUpItem()
	{
		m_instance.m_itemsPickedUp++;
		// Completion is a plain count, so each item must report once; the guard in
		// ItemParadeItem.Collect ensures that.
		if (m_instance.m_itemsPickedUp == m_instance.m_items.Length) {
			// done
			for ( int i = 0; i < m_instance.m_setToTrueWhenDone.Length; i++ ) {
				StateManager.Set (m_instance.m_setToTrueWhenDone[i], true);
			}
			m_instance.StartCoroutine( LeaveScene() );
		}
	}
	
	protected static IEnumerator LeaveScene()
	{
		yield return new WaitForSeconds (m_instance.m_exitNodeDelay);
		SceneLoader.LoadSceneThroughBlack( m_instance.m_exitNode );
	}
	
	protected void Awake()
	{
		// The last parade to wake becomes the instance, and OnDisable clears it.
		m_instance = this;
		// Children stay hidden until StartItemParade.
		for ( int i = 0; i < m_children.Length; i++ ) {
			m_children[i].SetActiveRecursively(false);
		}
	}
	
	protected void OnDisable()
	{
		m_instance = null;
	}
	
	protected IEnumerator Appear()
	{
		// Skipping is locked for the whole appear-and-collect sequence and released at the end.
		SkippableLockout.Add();
		animation.Play();
		yield return new WaitForSeconds (animation.clip.length);
		
		if (m_subtitle) {
			Subtitles.PlaySubtitle( m_subtitle );
		}
		
		Sprite[] collectables = new Sprite[m_items.Length];
		for ( int i = 0; i < m_items.Length; i++ ) {
			// Centres the row: with 3 items and a spread of 200, x is -200, 0 and 200.
			Vector3 itemPosition = new Vector3((( 1 - m_items.Length) / 2.0f + i) * m_spread, 0, 0);
			itemPosition.y = m_itemVerticalPosition;
			itemPosition.z = -2200;
			Sprite itemSprite = (Sprite) Instantiate ( m_itemPrefab, itemPosition, Quaternion.identity );
			collectables[i] = itemSprite;
			itemSprite.SetSpriteUV ( m_items[i].largeSprite );
			itemSprite.AlignToScreen();
			// ensure the inventory item is on there
			ItemParadeItem collectScript = itemSprite.GetComponent<ItemParadeItem>();
			collectScript.m_item = m_items[i].item;
			collectScript.m_sprite = itemSprite;
			collectScript.m_stateVariable = m_items[i].m_stateVariable;
			// size the collider around the item
			itemSprite.gameObject.layer = Layer.IgnoreRaycast;
			BoxCollider itemCollider = itemSprite.GetComponent<BoxCollider>();
			itemCollider.size = new Vector3(itemSprite.m_spriteUV.size.x, itemSprite.m_spriteUV.size.y, 0);
			itemSprite.animation.Play();
			// Appear sounds cycle: with three clips, the fourth item reuses the first.
			AudioManager.PlaySFX(m_appearSFX[m_currentSFX++ % m_appearSFX.Length]);
			// wait for the bounce-in to end
			yield return new WaitForSeconds (itemSprite.animation.clip.length);
			itemSprite.gameObject.layer = Layer.Default;
		}
		// wait a moment after the last item
		yield return new WaitForSeconds (m_initialAutoCollectDelay);
		// collect the items 
		for ( int i = 0; i < collectables.Length; i++ ) {
			// Items the player already clicked are skipped by Collect's own guard.
			collectables[i].GetComponent<ItemParadeItem>().Collect ();
			yield return new WaitForSeconds(m_perItemAutoCollectDelay);
		}
		
		SkippableLockout.Subtract ();
	}
	
}

[System.Serializable]
public class ItemParadePair
{
	// the actual inventory item given
	public InventoryItem item;
	// the large sprite UV
	public SpriteUV largeSprite;
	// the state variable that the animation plays from
	public string m_stateVariable;
}

/// <summary>
/// Attach this script to an animating object.
/// </summary>
[AddComponentMenu("Inventory/Item Parade Item")]
public class ItemParadeItem : MonoBehaviour
{
	public InventoryItem m_item;
	public Sprite m_sprite;
	public string m_stateVariable;
	
	protected bool m_collected;
	
	public void Collect()
	{
		// Clicking and auto-collect can both call this, so the item is given only once.
		if (! m_collected ) {
			m_collected = true;
			
			SpriteUV smallSpriteUV = m_sprite.GetSpriteUV();
			SpriteMaterial smallSpriteMaterial = m_sprite.SpriteMaterial;
			
			StateManager.Set(m_stateVariable, true);
			
			InventoryDisplay.AnimateItemAcquisition( m_item, m_sprite.transform, smallSpriteUV, smallSpriteMaterial );
			ItemParade.PickedUpItem();
			
			// Only the renderer is hidden. The object and its collider remain, but further Collect
			// calls do nothing.
			renderer.enabled = false;
		}
	}
}
