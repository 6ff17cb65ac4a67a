/*
 * Runs a scene where the player drops Detail pieces onto goal points. Static helpers reach the
 * active scene through m_instance, which is set in Start and cleared in OnDisable. Once every
 * detail reports Locked, OnCompleted plays the fanfare, sets a state flag and either starts an
 * action queue or loads another scene. The scene also serves hints and passes taps that lock
 * nothing on to a click blocker.
 */
using UnityEngine;

public class DetailPlacementScene : MonoBehaviour, IHintUser
{
	// Global ref for other objects to get at.
	protected static DetailPlacementScene m_instance;	
	public static bool InDetailPlacementScene()
	{
		// Uses Unity's object-to-bool conversion, so this is true only while a live scene instance
		// is registered.
		return m_instance;
	}
	public static void PlaceAllDetails()
	{
		if( m_instance )
			m_instance._PlaceAllDetails();
	}
	public static void PlayPlacementSound()
	{
		// Cycles through the clips in turn; with 3 clips, calls 0, 1, 2, 3 play clips 0, 1, 2, 0.
		AudioManager.PlaySFX( m_instance.m_placementSFX[ m_instance.m_currentSFX++ % m_instance.m_placementSFX.Length ] );
	}
	public static void CheckCompleted()
	{
		// Called from Detail each time a piece locks; completion starts only when every detail in
		// m_details is locked.
		if( System.Array.TrueForAll( m_instance.m_details, delegate( Detail d ) { return d.Locked; } ) )
			m_instance.StartCoroutine( m_instance.OnCompleted() );
	}
	
	// Fields.
	public string m_stateVar;
	public string m_ejectionNode;
	public ActionQueue m_completionActionQueue;
	
	public Detail[] m_details;
	public Vector2[] m_slots;
	
	public AudioClip[] m_placementSFX;
	public HOHintRing m_hintEffect;
	public HiddenObjectClickAbsorber m_clickBlocker;
	protected int m_currentSFX;

	public void _PlaceAllDetails()
	{
		for( int i = 0; i < m_details.Length; i++ )
			m_details[ i ].SetAsPlaced();
	}
	
	/// <summary>
	/// Pairs details and slots by index, puts each detail at z = -20 and makes its slot the point
	/// it returns to.
	/// </summary>
	public void ArrangeDetails()
	{
		for( int i = 0; i < m_details.Length; i++ )
		{
			m_details[ i ].transform.position = new Vector3( m_slots[ i ].x, m_slots[ i ].y, -20 );
			m_details[ i ].m_restPoint = m_slots[ i ];
		}
	}
	
	// Hints.
	public HintMode GetHintMode()
	{
		return HintMode.HINT;
	}
	public HintUsageMode OnHintRequest()
	{
		// Hints point at the first unlocked detail in array order. A hint is only consumed when
		// such a detail exists.
		Detail d = System.Array.Find( m_details, delegate( Detail t ) { return !t.Locked; } );
		if( d )
		{
			Object.Instantiate( m_hintEffect, new Vector3( d.m_goalPoint.x, d.m_goalPoint.y, -50 ), Quaternion.identity );
			return HintUsageMode.CONSUME;
		}
		else
		{
			return HintUsageMode.FREE;
		}
	}
	
	// Lifecycle.
	void Start()
	{
		m_instance = this;
		HintStatus.RegisteredHintUser = this;
		InventoryDisplay.TurnOff();
	}
		
	/// <summary>
	/// Undoes what Start set up, and also turns the cursor back on.
	/// </summary>
	protected void OnDisable()
	{
		Screen.showCursor = true;
		m_instance = null;
		HintStatus.RegisteredHintUser = null;
		InventoryDisplay.TurnOn();
	}

	protected System.Collections.IEnumerator OnCompleted()
	{
		// Input stays locked out while the fanfare plays and is released once it finishes.
		SkippableLockout.Add();
		InventoryDisplay.TurnOn();
		
		yield return CompletionFanfare.Go();
		
		SkippableLockout.Subtract();
		
		// State.
		if( m_stateVar != string.Empty ) StateManager.Set( m_stateVar, true );
		
		// ActionQueue.
		if( m_completionActionQueue != null )
		{
			// The action queue takes priority; the ejection scene is loaded only when no queue is
			// assigned.
			m_completionActionQueue.MakeCritical();
			m_completionActionQueue.StartActionQueue();
		}
		else if( m_ejectionNode != string.Empty )
		{	
			SceneLoader.LoadSceneThroughBlack( m_ejectionNode );
		}
	}
	
	// Input.
	protected void OnInputUp( Vector2 position )
	{
		// Locked this frame?
		bool consumed = false;
		// A tap can lock any unlocked detail whose goal lies within its threshold of the tap
		// position.
		foreach( Detail d in m_details )
		{
			if( !d.Locked )
			{
				d.CheckProximity( position );
				if( d.Locked ) consumed = true;
			}
		}
		
		// Taps that lock nothing go to the click blocker.
		if( !consumed )
			m_clickBlocker.OnInputDown( position );
	}
}
