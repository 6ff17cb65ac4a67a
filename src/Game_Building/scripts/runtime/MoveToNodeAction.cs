using UnityEngine;
using System.Collections;

/// <summary>
/// Play the default transition sounds before going to the next node
/// </summary>
[AddComponentMenu("")]
public class MoveToNodeAction : Action
{	
	public string m_nodeName = string.Empty;
	
	/// <summary>
	/// If true, fade to white rather than black
	/// </summary>
	public bool m_whiteOut = false;
	
	/// <summary>
	/// If true, give us a quick little fanfare when we go.
	/// </summary>
	public bool m_useStandardSFX = false;
	
	public override string ActionName { get { return "Move to Node"; } }
	
	/// <summary>
	/// It must hold Critical to leave the node, and any later Critical action in the same queue
	/// gets flagged.
	/// </summary>
	public override bool RequiresCritical { get { return true; } }
	public override bool RemovesCritical { get { return true; } }
	
	protected override IEnumerator _StartAction()
	{
		if (m_useStandardSFX)
			TransitionSounds.Play();
		float fadeTime;
		// The loader returns the fade length. The wait covers only that fade.
		if (m_whiteOut) fadeTime = SceneLoader.LoadSceneThroughWhite(m_nodeName);
		else fadeTime = SceneLoader.LoadSceneThroughBlack(m_nodeName);
		/// wait for fade to complete
		float endTime = Time.time + fadeTime;
		while (Time.time < endTime && !m_skipping)
		{
			yield return 1;
		}
		m_skipping = false;
		yield break;
		
	}
	
	public override void Skip()
	{
		// A skip still loads the node; only the fade wait is lost.
		if (m_whiteOut) SceneLoader.LoadSceneThroughWhite(m_nodeName);
		else SceneLoader.LoadSceneThroughBlack(m_nodeName);
	}
}
