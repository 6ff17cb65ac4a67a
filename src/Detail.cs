/*
 * A draggable piece the player drops onto its goal point. It locks there when dropped within a
 * threshold distance and otherwise flies back to its rest point. Moves run as coroutines that hold
 * the piece on the ignore layer during flight. Locking plays a spawned effect and a placement
 * sound through DetailPlacementScene and asks the scene whether every piece is now locked.
 */
using UnityEngine;

public class Detail : MonoBehaviour
{
	protected bool m_startedPlacing;
	public Vector2 m_goalPoint;
	public Vector2 m_restPoint;
	public GameObject m_effectPrefab;
	
	protected bool m_locked;
	protected float m_lockedZ = -10f;
	/// <summary>
	/// Maximum distance, in world units, between the drop point and m_goalPoint for the piece to
	/// lock.
	/// </summary>
	protected float m_threshold = 24f;	
	protected float m_flyTime = .3f;
	
	public bool Locked
	{
		get { return m_locked; }
		// Setting true moves the piece to the ignore layer and to z = m_lockedZ. Setting false
		// only clears the flag.
		private set {
			if( value )
			{
				Layer.SetLayerRecursive( gameObject, Layer.GetIgnore( gameObject ) );
				transform.position = new Vector3( transform.position.x, transform.position.y, m_lockedZ );
			}
			
			m_locked = value;
		}
	}

	public void SetAsPlaced()
	{
		StartCoroutine( _SetAsPlaced() );
	}
	
	System.Collections.IEnumerator _SetAsPlaced()
	{
		// Guards against placing the piece twice when SetAsPlaced is called again.
		if( m_startedPlacing ) yield break;
		m_startedPlacing = true;
		
		// The piece first returns to its rest point and then flies to its goal inside
		// LockInEffect, before it counts as locked.
		yield return StartCoroutine( FlyToPoint( m_restPoint ) );
		yield return StartCoroutine( LockInEffect() );
		Locked = true;
		DetailPlacementScene.CheckCompleted();
	}
	
	public void OnDragEnded()
	{
		renderer.material.color = Color.white * 0.5f;
		
		if( !Locked )
			CheckProximity( new Vector2( transform.position.x, transform.position.y ) );
			
		// Checked again because CheckProximity may have just locked the piece.
		if( !Locked )
			StartCoroutine( FlyToPoint( m_restPoint ) );
	}
	
	public void CheckProximity( Vector2 point )
	{
		// Example: goal (100, 100) and drop at (110, 115) gives a distance of about 18, which is
		// below 24, so the piece locks.
		if( ( m_goalPoint - point ).magnitude < m_threshold )
		{
			Locked = true;		
			StartCoroutine( LockInEffect() );
			DetailPlacementScene.CheckCompleted();
		}
	}

	protected void OnInputDown()
	{
		renderer.material.color = Color.white * 0.5f;				
	}
	
	/// <summary>
	/// Setting the ignore layer again is needed because FlyToPoint ends by restoring the default
	/// layer.
	/// </summary>
	protected System.Collections.IEnumerator LockInEffect()
	{
		// Fly to goal point.
		yield return StartCoroutine( FlyToPoint( m_goalPoint ) );

		// Set ignore.		
		Layer.SetLayerRecursive( gameObject, Layer.GetIgnore( gameObject ) );
		
		// Show effect.
		Object.Instantiate( m_effectPrefab, transform.position - Vector3.forward * 10f, Quaternion.identity );
		
		// Play SFX.
		DetailPlacementScene.PlayPlacementSound();
	}
	
	/// <summary>
	/// Only x and y change; the current z is kept. The position is set after each yield, so the
	/// last pass runs with a time at or past the end; SmoothStep clamps that to 1 and the piece
	/// lands exactly on the target.
	/// </summary>
	protected System.Collections.IEnumerator FlyToPoint( Vector2 point )
	{
		// Set to ignore.
		Layer.SetLayerRecursive( gameObject, Layer.GetIgnore( gameObject ) );
		
		// Lerp.
		Vector3 startPos = transform.position;
		Vector3 endPos = new Vector3( point.x, point.y, transform.position.z );
		float startTime = Time.time;
		while( startTime + m_flyTime > Time.time )
		{
			yield return 1;
			transform.position = Vector3.Lerp( startPos, endPos, Mathf.SmoothStep( 0f, 1f, ( Time.time - startTime ) / m_flyTime ) );
		}
				
		// Re-set Default layer.
		Layer.SetLayerRecursive( gameObject, Layer.GetDefault( gameObject ) );
	}
}
