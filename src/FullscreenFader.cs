/*
 * Fades a full-screen renderer to or from a colour. Static helpers start a Fade coroutine on the
 * instance registered in Awake and return it so callers can yield on it. Every fade takes a new
 * ID, and a running fade stops as soon as a newer one starts. The renderer is enabled while fading
 * and disabled after a fade to zero alpha, which is what Visible reports.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MeshRenderer))]
public class FullscreenFader : MonoBehaviour
{
	public const float s_blackFadingTime = 0.4f;
	public const float s_whiteFadingTime = 0.4f;
	
	static protected FullscreenFader s_instance;
	/// <summary>
	/// ID of the most recent fade; older Fade coroutines compare their own ID against it and stop.
	/// </summary>
	protected int m_currentCoroutineId;
	
	public static bool Visible
	{
		get
		{
			if( s_instance == null )
			{
				Debug.LogError( "FullscreenFader has no instance." );
				return false;
			}
			return s_instance.renderer.enabled;
		}
	}
	
	public static Coroutine FadeToBlack()
	{
		if( s_instance == null )
		{
			Debug.LogError( "FullscreenFader has no instance." );
			return null;
		}
		return s_instance.StartCoroutine( s_instance.Fade( 1, s_blackFadingTime, Color.black ) );
	}
	
	public static Coroutine FadeFromBlack()
	{
		if( s_instance == null )
		{
			Debug.LogError( "FullscreenFader has no instance." );
			return null;
		}
		return s_instance.StartCoroutine( s_instance.Fade( 0, s_blackFadingTime, Color.black ) );
	}

	public static Coroutine FadeToWhite()
	{
		if( s_instance == null )
		{
			Debug.LogError( "FullscreenFader has no instance." );
			return null;
		}
		return s_instance.StartCoroutine( s_instance.Fade( 1, s_whiteFadingTime, Color.white ) );
	}
	
	public static Coroutine FadeFromWhite()
	{
		if( s_instance == null )
		{
			Debug.LogError( "FullscreenFader has no instance." );
			return null;
		}
		// Lasts 1 second, not s_whiteFadingTime.
		return s_instance.StartCoroutine( s_instance.Fade( 0, 1, Color.white ) );
	}

	public static Coroutine FadeCustom( float endAlpha, float duration, Color colour )
	{
		if( s_instance == null )
		{
			Debug.LogError( "FullscreenFader has no instance." );
			return null;
		}
		return s_instance.StartCoroutine( s_instance.Fade( endAlpha, duration, colour ) );
	}
	
	protected int GetNewCoroutineID()
	{
		return ++m_currentCoroutineId;
	}

	protected int CurrentCoroutineID
	{
		get { return m_currentCoroutineId; }
	}

	protected void Awake()
	{
		if( s_instance != null )
		{
			Debug.LogWarning( "Multiple instances of FullscreenFader." );
		}
		else
		{
			s_instance = this;
			// Starts hidden; the first Fade call enables the renderer.
			DontDestroyOnLoad( renderer.material );
			renderer.enabled = false;
		}
	}
	
	protected IEnumerator Fade( float destAlpha, float overTime, Color destColour )
	{
		// Example: FadeToBlack takes ID 1, then FadeFromBlack takes ID 2; on its next frame the
		// first fade sees the mismatch and stops, leaving the second in control.
		int id = GetNewCoroutineID();
		
		renderer.enabled = true;
		
		Color startColor = renderer.material.color;
		Color endColor = destColour;
		// When the fader is fully transparent, the start takes the target colour at zero alpha, so
		// the fade does not pass through the old colour. After a white fade-out, FadeToBlack goes
		// from (0,0,0,0) to (0,0,0,1), not through grey.
		if( startColor.a == 0f )
		{
			startColor = endColor;
			startColor.a = 0f;
		}
		endColor.a = destAlpha;
		
		float u = 0f;
		while(  u < overTime )
		{
			renderer.material.color = Color.Lerp( startColor, endColor, Mathf.SmoothStep( 0f, 1f, u / overTime ) );

			// Waits one frame. Stopping is checked before the elapsed time grows, so a superseded
			// fade never writes the colour again.
			yield return 1;
			if( id != CurrentCoroutineID )
				yield break;
			
			u += Time.deltaTime;
		}		
		
		// Snaps to the exact end colour, because the loop stops before u reaches overTime.
		renderer.material.color = endColor;
		if( destAlpha == 0 )
			renderer.enabled = false;
	}
}
