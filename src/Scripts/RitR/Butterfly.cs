using UnityEngine;
using System.Collections;

/// <summary>
/// Butterfly logic.  The butterfly chooses a new bezier path to a randomly chosen
/// point every N seconds.  The point is chosen at random, with some chance of being
/// in the center region.  This gives the appearance of the butterfly flitting
/// about randomly, while also being interesting to watch.  If the butterfly
/// moves far enough offscreen, it is removed.  A new one comes in randomly,
/// after a random amount of time has passed.
/// </summary>
public class Butterfly : MonoBehaviour {
	public SpriteSequence m_animation; 
	public float m_frameRate = 24f;
	
	public float m_baseSpeed = 0.08f;	/// Unit distance along path traveled every second.
	
	public int m_centerSeekingPoints = 9;		/// Number of random points chosen to lead into center for every straight point.
	public float m_centerSeekingArc = 140f;		/// Angular range in which we may traverse towards center
	public float m_centerFleeingArc = 220f;		/// After traversing towards the center, we must turn towards this arc.
	public float m_minTimeBetweenCues = 4f;		/// Minimum time before a randomly selected butterfly starts at the start of its next cue.
	public float m_maxTimeBetweenCues = 20f;	/// Maximum time before next cue.
	public float m_initialDelayRandomTime = 5f;	/// Maximum amount of time from start of scene until first butterfly comes along.
	public Rect m_boundary = new Rect(-440f, -336f, 880f, 672f);	/// The region within which butterflies are allowed to roam during normal behavior.
	
	public float m_minScale = 0.16f;
	public float m_maxScale = 0.5f;
	public float m_pathLength = 32f;		/// The exact length of the bezier path
	
	protected int		m_seekPointsRemaining;	/// Random points remaining to be generated; this starts at centerSeekingPoints when a butterfly is tagged for addition.
	protected float		m_seekAngle;			/// Angle we will point at next time we run out of seek points.
	protected float		m_sizeT;				/// Scale parameter.  Actual scale will depend on MinScale and MaxScale.
	protected bool		m_hasOldPath = false;	/// Path points for previous cue carry over.
	protected bool		m_waiting;				/// Set while waiting to enter, so that Update() skips the butterfly.
	
	protected float m_pathProgress = 0f;		/// Normalized [0,1] position along the current segment.
	
	protected Vector2 m_pathPoint1;		/// Control points for the current Bezier segment.
	protected Vector2 m_pathPoint2;
	protected Vector2 m_pathPoint3;

	/// Initialize a butterfly.
	protected void Start() {
	    StartCoroutine(EnterFromOffScreen(Random.Range(0f, m_initialDelayRandomTime)));
	}
	
	/// <summary>
	/// Waits, then places the butterfly on a random edge of the boundary and starts a new path towards the center.
	/// </summary>
	/// <param name="waitTime">Wait time.</param>
	protected IEnumerator EnterFromOffScreen(float waitTime)
	{
		m_waiting = true;
		yield return new WaitForSeconds(waitTime);
		m_waiting = false;
		
		float randomNumber = Random.value;
		// The quarters of Random.value pick the yMax, y, x or xMax edge, with a random point along
		// it.
		if (randomNumber < .25f)
			transform.position = new Vector3 ( m_boundary.x + Random.value*m_boundary.width, m_boundary.yMax, transform.position.z);
		else if (randomNumber < .5f)
			transform.position = new Vector3 ( m_boundary.x + Random.value*m_boundary.width, m_boundary.y, transform.position.z);
		else if (randomNumber < .75f)
			transform.position = new Vector3 ( m_boundary.x, m_boundary.y + Random.value*m_boundary.height, transform.position.z);
		else
			transform.position = new Vector3 ( m_boundary.xMax, m_boundary.y + Random.value*m_boundary.height, transform.position.z);
		
		// The next m_centerSeekingPoints segments head roughly toward the origin.
		m_seekPointsRemaining = m_centerSeekingPoints;
		// Radians to degrees, pointing from the entry point to the world origin. Entering at (440,
		// 0) gives 180°.
		m_seekAngle = 57.2957795f*Mathf.Atan2( -transform.position.y, -transform.position.x );
	
		m_sizeT = Random.value;
		m_hasOldPath = false;
		GeneratePath();
		m_pathProgress = 0f;
	}
	
	/// Update position each frame, animate sprite, and decide when to stop being visible and start back up.
	protected void Update () {
		if ( m_waiting ) {
			return;
		}
		
		// The frame comes from absolute time, so at 24 fps time 1.0 s gives frame 24 modulo the
		// sprite count.
		int currFrame = Mathf.FloorToInt(Time.time*m_frameRate) % m_animation.sprites.Length;
		GetComponent<Sprite>().SetSpriteUV(m_animation.sprites[currFrame]);
		
		// A small random walk in size, clamped to [0,1].
		m_sizeT += Random.Range(-0.05f, 0.05f) * Time.deltaTime;
		if ( m_sizeT	  > 1 ) {
			m_sizeT = 1;
		}	
		if ( m_sizeT < 0 ) {
			m_sizeT = 0;
		}
		// Scale
		float scale = Mathf.Lerp ( m_minScale, m_maxScale, m_sizeT );
		transform.localScale = new Vector3 ( scale, scale, 1f );
		
		
		// Smaller butterflies move slower. At scale 0.16 of 0.5 the speed is 0.32 of base, and a
		// full-size segment takes 1/0.08 = 12.5 s.
		m_pathProgress += m_baseSpeed * (scale/m_maxScale) * Time.deltaTime;
		if( m_pathProgress >= 1 ) 
		{
			GeneratePath();
			// Overshoot past 1 is dropped, not carried into the new segment.
			m_pathProgress = 0f;
		}
		
		// We do all these calculations by hand because we are manipulating the Vector2 returned from Mathfx.
		Vector2 target = Mathfx.Bezier ( m_pathPoint1, m_pathPoint2, m_pathPoint3, m_pathProgress );
		transform.position = new Vector3 ( target.x, target.y, transform.position.z);
		// Gated on the seek count because a butterfly starts on or beyond the boundary. m_waiting
		// is set before the coroutine's first yield, so later frames return early and start no
		// second entry.
		if ( m_seekPointsRemaining <= 0 && IsOutOfBounds() ) {
			StartCoroutine(EnterFromOffScreen(Random.Range(m_minTimeBetweenCues, m_maxTimeBetweenCues)));
		}
	}

	/// <summary>
	/// Chooses a new location to send the butterfly towards.  The point is chosen boldly once
	/// for the next iteration to guarantee continuity of the new segment with the previous one.
	/// This function is also capable of arranging for butterflies to seek the center for several segments
	/// in order to turn back towards the edges of the screen, giving the impression of the butterfly
	/// following parabolic paths which don't simply bounce off the edge of the screen.
	/// </summary>
	protected void GeneratePath() {
		// The new segment starts where the butterfly is now, at the end of the previous one.
		m_pathPoint1 = new Vector2( transform.position.x, transform.position.y);
		if( !m_hasOldPath ) 
		{
			float angle = Random.Range( 0f, 6.28318548f ); // TAU
			m_pathPoint2 = m_pathPoint1 + (new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * m_pathLength);
			m_hasOldPath = true;
		} 
		else 
		{
			// Mirrors the old middle point through the old end, so the path leaves in the same
			// direction it arrived. Old P2 (0,0) and P3 (10,0) give a new P2 of (20,0).
			m_pathPoint2 = m_pathPoint1 + m_pathPoint3 - m_pathPoint2;
		}
		// If we haven't seeded enough points yet to cover the desired arc, we choose points inside the center.
		float angle2;
		if( m_seekPointsRemaining > 0 ) 
		{
			m_seekPointsRemaining--;
			// Degrees to radians; by default within ±70° of the seek angle.
			angle2 = ( m_seekAngle + Random.Range(-m_centerSeekingArc/2, m_centerSeekingArc/2) )*0.01745329f; // pi radians/180
			// After the last inward segment, a new random heading is picked for flying back out.
			if( m_seekPointsRemaining == 0 ) 
				m_seekAngle = Random.Range(0f, 360f);
		} 
		else  // else we turn the particle back towards the boundaries.
		{			
			// By default ±110° around the new heading, which eventually carries the butterfly out
			// of bounds.
			angle2 = ( m_seekAngle + Random.Range(-m_centerFleeingArc/2f, m_centerFleeingArc/2f) )*0.01745329f; // pi radians/180;
		}
		/// Have to use an angle here because that way we are guaranteed to get a curved path.
		m_pathPoint3 = m_pathPoint2 + (new Vector2( Mathf.Cos( angle2 ), Mathf.Sin( angle2 ) ) * m_pathLength);
	}
	
	/// <summary>
	/// Determines whether the butterfly is outside of the acceptable boundary.
	/// </summary>
	/// <returns><c>true</c> if is out of bounds the specified position; otherwise, <c>false</c>.</returns>
	protected bool IsOutOfBounds() {
		return !m_boundary.Contains( new Vector2( transform.position.x, transform.position.y ) );
	}
}
