/*
 * Plays a completion sound and, when a visual effect prefab is set, spawns it, waits for the
 * length of its animation clip and destroys it. The static Go runs this on the instance registered
 * in Awake and returns the Coroutine, so callers can yield until the fanfare ends.
 */
using UnityEngine;
using System.Collections;

public class CompletionFanfare : MonoBehaviour 
{
	public GameObject m_visualEffect;
	public AudioClip m_soundEffect;

	private static CompletionFanfare s_instance;

	public static Coroutine Go()
	{
		return s_instance.StartCoroutine( s_instance.Animate() );
	}
	
	IEnumerator Animate()
	{
		AudioManager.PlaySFX( m_soundEffect, true );
		if( m_visualEffect != null )
		{
			GameObject effect = (GameObject) Instantiate( m_visualEffect );
			
			// With no Animation component, the effect is destroyed in the same frame it was
			// spawned.
			if( effect.animation )
				yield return new WaitForSeconds( effect.animation.clip.length );
			else
				Debug.Log( "No animation in CompletionFanfare visual effect." );
			
			Destroy( effect );
		}
		yield break;
	}

	void Awake( )
	{
		if( s_instance != null )
		{ 
			Debug.Log( "Multiple instances of CompletionFanfare singleton."); 
		}
		else
		{
			s_instance = this;	
		}
	}
	
}
