							/*
							 * Plays a credits roll. A coroutine steps through the static m_credits
							 * table one block at a time, and OnGUI draws the current block with a
							 * fade and a slide. An entry's text before a tab holds flag letters:
							 * "h" selects the heading style, "l" marks the text as a LocalText
							 * key, and "b" ends a block; an entry with no tab is a plain name.
							 * FindNextStop sets the half-open range m_startIndex to m_stopIndex,
							 * ShowCredits times the fade-in, hold and fade-out around it, and
							 * OnGUI reads those fields every frame. When the table runs out, or on
							 * input, ReturnFromCredits leaves for the exit scene.
							 */
							using UnityEngine;
							using System.Collections;

#pragma warning disable 109

												public class Credits : MonoBehaviour 
												{
	public string m_exitToLevel;
	public float m_baseDelay;
	public float m_perNameDelay;
	public float m_betweenEntryDelay;
	public GUISkin m_skin;
	public string m_headingStyle;
	public string m_nameStyle;
	public float m_fadeTime;
	public float m_fadeOffset;
	
	public static string[] m_credits = new string[]
	{
		"hl\t... to be continued.",
		"b\t",
		"hl\tEmpress of the Deep 2",
		"l\tSong of the Blue Whale",
		"b\t",
		"hl\tExecutive Producers",
		"Alan Brooks",
		"Nora Whitfield",
		"b\t",
		"hl\tLead Developers",
		"Peter Lang",
		"Simon Hale",
		"b\t",
		"hl\tProgramming",
		"Simon Hale",
		"Owen Price",
		"Peter Lang",
		"b\t",
		"hl\tCharacter Design/2D lead",
		"Victor Ames",
		"b\t",
		"hl\t2D Art",
		"Ruth Dalby",
		"Nora Whitfield",
		"b\t",
		"hl\t3D Design, Modelling, Texturing",
		"Evan Kerr",
		"Leo Barton",
		"Ruth Dalby",
		"Hugo Pratt",
		"Alan Brooks",
		"Victor Ames",
		"b\t",
		"hl\tGraphic User Interface",
		"Peter Lang",
		"b\t",
		"hl\tHidden Object Scenes",
		"Nora Whitfield",
		"Ruth Dalby",
		"b\t",
		"hl\tOriginal Music composed by",
		"Carl Mercer",
		"b\t",
		"hl\tSound Design",
		"Alan Brooks",
		"b\t",
		"hl\tStory By",
		"Peter Lang",
		"Alan Brooks",
		"hl\tAdditional Writing By",
		"Victor Ames",
		"Ivan Dobrev",
		"Owen Price",
		"b\t",
		"hl\tVoices",
		"Mara Lindqvist",
		"Carl Mercer",
		"Felix Brooks",
		"Alan Brooks",
		"Ruth Dalby",
		"b\t",
		"hl\tQA testers",
		"Tara Novak",
		"Irene Whitfield",
		"Wen Cho",
		"Jo Harper",
		"Greta Olsen",
		"Martin Voss",
		"Elsa Quinn",
		"Dora Fenn",
		"Felix Brooks",
		"Beth Harper",
		"Clara Moyle",
		"Amy Rourke",
		"Lena Ames",
		"Kim Sutter",
		"Dana Vale",
		"Neil Ashby",
		"b\t",
		"hl\tSpecial Thanks",
		"Gordon Whitfield",
		"Rudolf Voss",
		"Frank Ellery",
		"b\t",
		"b\t",
		"l\terror precedes truth...",
		"b\t",
		"l\t                pandora is eternal",
		"b\t",
	};
	
	/// <summary>
	/// A non-empty value takes precedence over the scene passed to ReturnFromCredits; null or empty
	/// falls back to that argument.
	/// </summary>
	public static string OverrideReturnToScene
	{ get; set; }
	
	public static void ReturnFromCredits(string returnTo)
	{
		if (OverrideReturnToScene == string.Empty || OverrideReturnToScene == null)
		{
			SceneLoader.LoadSceneThroughBlack(returnTo);
		}
		else
		{
			SceneLoader.LoadSceneThroughBlack(OverrideReturnToScene);
		}
	}
	
	protected bool m_transitioning = false;
	
	protected int m_startIndex = 0;
	protected int m_stopIndex = 0;
	
	protected float m_startTime;
	protected float m_endTime;
	
	protected bool m_fadeIn;
	protected bool m_fadeOut;
	
	protected void Start()
	{
		StartCoroutine(ShowCredits());
	}

	protected IEnumerator ShowCredits()
	{
		// Both indices start at -1 so the first FindNextStop begins at index 0.
		m_startIndex = m_stopIndex = -1;
		
		FindNextStop();
		
		// The loop ends once FindNextStop moves the start to or past the table's end. The trailing
		// break entry leaves start equal to Length, which ends it.
		while(m_startIndex < m_credits.Length)
		{
			m_startTime = Time.time;
			m_endTime = Time.time + m_fadeTime;
			
			m_fadeOut = false;
			m_fadeIn = true;
			
			yield return new WaitForSeconds(m_fadeTime);
			
			m_fadeIn = false;
			
			// The hold time grows with the block size. With a base delay of 2 and a per-name delay
			// of 0.5, a heading plus three names (4 entries) holds for 4 seconds. Two consecutive
			// break entries make an empty block that still fades and holds for the base delay.
			yield return new WaitForSeconds(m_baseDelay + (m_perNameDelay * (m_stopIndex - m_startIndex)));
			
			m_startTime = Time.time;
			m_endTime = Time.time + m_fadeTime;
			
			m_fadeOut = true;
			
			yield return new WaitForSeconds(m_fadeTime + m_betweenEntryDelay);
			
			FindNextStop();
		}
		
		ReturnFromCredits(m_exitToLevel);
	}
	
	protected void OnGUI()
	{				
		float alpha;
		float offset;
		
		// InverseLerp clamps to 0..1. During fade-in the alpha goes from 0 to 1 while the area
		// slides from m_fadeOffset down to 0; fade-out runs the other way and slides upward. With
		// a 1 second fade, at 0.5 s alpha is 0.5 and the offset is half of m_fadeOffset.
		if(m_fadeIn)
		{
			alpha = Mathf.InverseLerp(m_startTime, m_endTime, Time.time);
			offset = m_fadeOffset * (1.0f - Mathf.InverseLerp(m_startTime, m_endTime, Time.time));
		}
		else if(m_fadeOut)
		{
			alpha = 1.0f - Mathf.InverseLerp(m_startTime, m_endTime, Time.time);
			offset = -m_fadeOffset * Mathf.InverseLerp(m_startTime, m_endTime, Time.time);
		}
		else
		{
			alpha =  1.0f;
			offset = 0.0f;
		}
		
		GUI.color = new Color(1.0f, 1.0f, 1.0f, alpha);
		
		// The flexible spaces above and below the labels center the block vertically inside the
		// 824 by 768 area.
		GUILayout.BeginArea(new Rect(200, offset, 824, 768));
		GUILayout.FlexibleSpace();
		for(int i = m_startIndex; i < m_stopIndex; ++i)
		{
			char[] splitChar = new char[] {'\t'};
			
			string[] words = m_credits[i].Split(splitChar);
			
			// With no tab, the entry is a name. With a tab, "h" picks the heading style; otherwise
			// the name style is used with 20 pixels of space before it. "l" looks the text up in
			// LocalText.
			if(words.Length == 1)
			{
				GUILayout.Label (words[0], m_skin.GetStyle(m_nameStyle));
			}
			else 
			{
				GUIStyle style;
				float space = 0.0f;
				bool hasKey = false;
				
				if (words[0].Contains ("h"))
				{
					style = m_skin.GetStyle (m_headingStyle);
				}
				else 
				{
					style = m_skin.GetStyle(m_nameStyle);
					space = 20.0f;
				}
				
				if (words[0].Contains ("l"))
				{
					hasKey = true;
				}
				
				if (space != 0.0f) 
				{
					GUILayout.Space (space);
				}
				
				if (hasKey) 
				{
					GUILayout.Label (LocalText.Get (words[1]), style);
				}
				else
				{
					GUILayout.Label (words[1], style);
				}				
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Any input skips straight to the exit scene.
	/// </summary>
	protected void OnInputDown()
	{
		ReturnFromCredits(m_exitToLevel);
	}
	
	protected void FindNextStop()
	{
		// The new block starts just past the previous break entry, so break entries themselves are
		// never drawn.
		m_startIndex = m_stopIndex + 1;
		m_stopIndex = m_startIndex;
		
		while(m_stopIndex < m_credits.Length)
		{
			char[] splitChar = new char[] {'\t'};
			
			string[] words = m_credits[m_stopIndex].Split(splitChar);
			
			if(words.Length > 1 && words[0].Contains("b"))
				break;
			
			++m_stopIndex;
		}
	}
}
