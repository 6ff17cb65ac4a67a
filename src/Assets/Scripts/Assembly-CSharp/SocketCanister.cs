using UnityEngine;

/// <summary>
/// A socket in the SocketMaster puzzle.
/// </summary>
public class SocketCanister : MonoBehaviour
{
	/// <summary>
	/// Each canister is linked and will toggle connected canister states.
	/// </summary>
	public SocketCanister[] m_linkedCanisters;
	
	/// <summary>
	/// Emitter used to indicate an open socket.
	/// (literally symbolic in this case, the y coord trick applies).
	/// </summary>
	public ParticleEmitter m_emitter;
	
	public SpriteUV m_outSpriteUV;
	public SpriteUV m_inSpriteUV;
	
	public SocketMaster Owner   { get; set; }
	public bool Placed
	{
		// True only while a MetaState is present and in its Start state. Until then clicks and
		// toggles do nothing.
		get { return GetComponent<MetaState>() && GetComponent<MetaState>().State == MetaStateIndex.Start; }
	}
	public bool Engaged     { get; set; }
	
	private void OnInputDown()
	{
		if (Placed)
		{
			// The sound is chosen by this canister's own state before any toggling.
			if (Engaged)
			{
				Owner.PlaySoundOut();
			}
			else
			{
				Owner.PlaySoundIn();
			}
			
			// Only linked canisters flip, so this one changes only if it lists itself.
			for (int i = 0; i < m_linkedCanisters.Length; i++)
			{
				m_linkedCanisters[i].Toggle();
			}
			
			Owner.CheckComplete();
		}
	}
	
	public void Toggle()
	{
		if (Placed)
		{
			if (Engaged)
			{
				GetComponent<Sprite>().SetSpriteUV(m_outSpriteUV);
				Engaged = false;
				m_emitter.emit = false;
			}
			else
			{
				GetComponent<Sprite>().SetSpriteUV(m_inSpriteUV);
				m_emitter.emit = true;
				Engaged = true;
			}
		}
	}
	
	protected void OnMetaStateChange()
	{
		Owner.CheckActive();
	}
}
