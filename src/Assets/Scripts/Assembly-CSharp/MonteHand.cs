using UnityEngine;

/// <summary>
/// A hand (with identical cup) used in the Monte Master monte puzzle.
/// </summary>
public class MonteHand : MonoBehaviour
{
    public Sprite       m_eye;
    /// <summary>
    /// Index 0 is the hand holding the eye, and MonteMaster treats a click on it as correct.
    /// </summary>
    public int          m_index;
	
	// Private stuff for Sprite.
	[HideInInspector]
	public SpriteUV     m_eyeUV;
	[HideInInspector]
	public SpriteUV     m_spriteUV;
	[HideInInspector]
	public Sprite       m_sprite;

    public MonteMaster  Owner { get; set; }

    /// <summary>
    /// Animation component used by MonteMaster to open and close
    /// the hand.
    /// </summary>
    [HideInInspector]
    public SpriteAnimation m_anim;

    /// <summary>
    /// Runs in Awake so both UVs are cached and blanked before MonteMaster fades to them. Hands
    /// start invisible.
    /// </summary>
    private void Awake()
    {
        m_eyeUV = m_eye.GetSpriteUV();
        m_eye.SetSpriteUV(null);
        m_sprite = GetComponent<Sprite>();
        m_spriteUV = m_sprite.GetSpriteUV();
        m_sprite.SetSpriteUV(null);
        m_anim = GetComponent<SpriteAnimation>();
    }

    private void OnInputUp()
    {
        Owner.Clicked(m_index);
    }
}
