using UnityEngine;
using System.Collections;

/// <summary>
/// An action class to play subtitles (in slightly more helpful ways)
/// </summary>
[AddComponentMenu("")]
public class SubtitleAction : Action
{	
	public SubtitledAudio m_subtitle;
	
	public bool m_annoying;
	
	/// <summary>
	/// If subtitle is annoying, this is the timeout that it has
	/// </summary>
	public const float m_annoyingTimeout = 5.0f;
	/// <summary>
	/// Starting at -5 lets an annoying subtitle play at startup: 0 &lt; -5 + 5 is false.
	/// </summary>
	protected float m_lastPlayed = -5.0f;
	
	public override string ActionName { get { return "Play Subtitle"; } }
	
	protected override IEnumerator _StartAction()
	{
		if (m_annoying)
		{
			// Real time, so the timeout ignores time scale.
			if (Time.realtimeSinceStartup < m_lastPlayed + m_annoyingTimeout || Subtitles.IsPlaying())
			{
				/// Do nothing
				yield break;
			}
		}
		
		Subtitles.PlaySubtitle(m_subtitle);
		m_lastPlayed = Time.realtimeSinceStartup;
		
		/// wait for subtitle to complete
		float endTime = Time.time + m_subtitle.lines[m_subtitle.lines.Length - 1].endTime;
		while (Time.time < endTime && !m_skipping)
		{
			yield return 1;
		}
		m_skipping = false;
	}
	
	public override void SkipPostPlay()
	{
		Subtitles.HaltSubtitle();
	}
	
	public override void SkipWhilePlaying()
	{
		m_skipping = true;
		// Halts the subtitle and ends the wait loop.
		Subtitles.HaltSubtitle();
	}
}
