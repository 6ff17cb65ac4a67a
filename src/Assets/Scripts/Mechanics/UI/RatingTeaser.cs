/*
 * Shows a rating prompt box through a static instance. ShowTeaser turns on the renderer and the
 * OnGUI box, and either button hides the box and returns to the main menu. The Rate button first
 * marks the game as rated and opens a review URL built from two configured strings.
 */
using UnityEngine;
using System;

[AddComponentMenu("GUI/RatingTeaser")]
public class RatingTeaser : MonoBehaviour 
{
	protected static RatingTeaser m_instance;
	public GUISkin m_skin;
	public Rect m_boxRect;
	protected bool m_showing;
	public static bool ShowTeaser()
	{
		// Returns false when no instance exists, because OnDestroy clears the static reference.
		if( m_instance )
		{
			m_instance.m_showing = true;
			m_instance.renderer.enabled = true;
			return true;
		}
		return false;
	}
	protected void Awake()
	{
		m_instance = this;
	}
	protected void OnDestroy()
	{
		m_instance = null;
	}
	protected void OnGUI()
	{
		if( !m_showing )
		{
			return;
		}

		GUI.skin = m_skin;
		GUILayout.BeginArea( m_boxRect, GUI.skin.box );

		GUILayout.Label( "Empress of the Deep is only the first in the series. " +
		                "Help us make the sequels faster by giving it a five-star rating!" );

		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		if( GUILayout.Button( "Not Now" ) )
		{
			StopShowing();
		}

		GUILayout.FlexibleSpace();

		if( GUILayout.Button( "Rate" ) )
		{
			string url = BFGLib.GetString( "bfgrating/review_url_ipad" );
			string app_id = BFGLib.GetString( "bfgrating/apple_store_id" );
			// The APP_ID placeholder in the configured URL is replaced by the configured store ID.
			url = url.Replace( "APP_ID", app_id );

			BFGLib.AlreadyRated = true;
			StopShowing();

			Application.OpenURL(url);
		}
		GUILayout.EndHorizontal();

		GUILayout.EndArea();
	}
	protected void StopShowing()
	{
		m_showing = false;
		renderer.enabled = false;
		SystemGUI.StartMainMenu();
	}
}
