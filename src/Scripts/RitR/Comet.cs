using UnityEngine;
using System.Collections;

/// <summary>
/// Billboard that slowly and steadily flies towards the end of the thaumometer juice, then
/// stops emitting, destroys itself and notifies Thaumometer that a bit of light has been added.
/// </summary>
[RequireComponent(typeof(ParticleEmitter))]
public class Comet : MonoBehaviour
{
	/// <summary>
	/// Sound used for the comet effect.
	/// </summary>
	public AudioClip m_soundEffect;
	
	/// <summary>
	/// The attraction rate is always implicit to the size of the screen, since we
	/// cannot use "camera.ScreenToWorld..." to do the proper conversion.
	/// </summary>
	public float m_attractionRate = 1000;
	
	/// <summary>
	/// Start this instance, start willy-nilly movement towards the juice, and start
	/// the sound effect.
	/// </summary>
	private void Start()
	{
		StartCoroutine( FlyToTarget() );
		AudioManager.PlaySFX( m_soundEffect, true );
	}

	/// <summary>
	/// Fly the comet to the target, with the duration set by the distance and the
	/// "attraction rate" member variable.  The target is fetched again every frame,
	/// so the comet always ends up at the designated point of the Thaumometer.
	/// </summary>
	private IEnumerator FlyToTarget()
	{
		// Setup stuff. Ugh.
		Vector3 startPos = transform.position;
		Vector3 endPos = Thaumometer.TopOfMainThaumometerJuice(); 
		// Integer Range: each offset is a whole number from -200 to 199.
		Vector3 intermediate = new Vector3( Random.Range(-200,200), Random.Range(-200,200), 0f );
		float distance = (startPos - endPos).magnitude;
		// 500 units at 1000 takes 0.5 s. At zero distance the loop is skipped and the display
		// increments at once.
		float duration = distance / m_attractionRate;
		// Well, here's the actual bit... flying.  Slow, a little spastic, but with an obvious direction.
    	for( float t = 0f; t < duration; t += Time.deltaTime ) 
		{
			float u = t / duration;
			// The target is refetched each frame because the juice top can move during the flight.
			endPos = Thaumometer.TopOfMainThaumometerJuice();
			startPos.z = endPos.z;
			// 1-(2u-1)^2 is 0 at both ends and 1 at u=0.5, so the random offset peaks midway and
			// vanishes at start and end.
			transform.position = Vector3.Lerp ( startPos, endPos, u ) + intermediate*( 1 - Mathf.Pow( 2*u - 1, 2 ) );
			yield return 1;
		}
        particleEmitter.emit = false;
		// The object lives 5 s more so particles already emitted can fade out.
		Destroy ( gameObject, 5f ); // We don't need these anymore, the particles must fade.
		Thaumometer.IncrementThaumometerDisplay();
    	yield break;
	}

}
