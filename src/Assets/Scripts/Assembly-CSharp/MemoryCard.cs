using UnityEngine;

/// <summary>
/// A single memory card on the memory puzzle bulletin board.
/// </summary>
public class MemoryCard : MonoBehaviour
{
    /// <summary>
    /// An ID value used to compare cards. When a revealed card matches
    /// its ID with a second revealed card, both cards will clear.
    /// Identifier *cannot* match card index, because cards are shuffled.
    /// </summary>
    public string id;

    /// <summary>
    /// Color of emitted particles when the card is cleared.
    /// </summary>
    public Color m_particleColour;

    public AudioClip m_revealSound;

    private Sprite    m_sprite;
    private SpriteUV  m_spriteUV;
    private ParticleEmitter m_particleEmitter;

    public Memory Owner { get; set; }
    public bool IsClear { get; set; }

    /// <summary>
    /// Plays the sound, fades the face in and moves the card to the ignore layer, so a face-up card
    /// takes no input and the first card can't be picked again as its own pair.
    /// </summary>
    public void Reveal()
    {
        AudioManager.PlaySFX(m_revealSound);
        m_sprite.FadeToSpriteUV(m_spriteUV, 0.2f);
		this.gameObject.layer = Layer.GetIgnore( this.gameObject );
    }

    /// <summary>
    /// Restores the default layer so the card can be clicked again.
    /// </summary>
    public void Hide()
    {
        m_sprite.FadeToSpriteUV(null, 0.2f);
		this.gameObject.layer = Layer.GetDefault( this.gameObject );
    }

    /// <summary>
    /// Cleared cards keep the ignore layer and set IsClear, so they stay out of play.
    /// </summary>
    public void Clear()
    {
        m_particleEmitter.emit = true;
        m_sprite.FadeToSpriteUV(null, 0.25f);
        IsClear = true;
    }

    private void Start()
    {
        m_sprite = GetComponent<Sprite> ();
        m_particleEmitter = GetComponentInChildren<ParticleEmitter>();

        // Don't want the sprite to start revealed, that would be silly.
        m_spriteUV = m_sprite.GetSpriteUV();
        m_sprite.SetSpriteUV(null);

        // Don't want particles on at start, either.
        m_particleEmitter.emit = false;

        // Only entries 1 to 3 take the card colour and entry 0 keeps its own, so the animator
        // needs at least four colour entries.
        ParticleAnimator animator = m_particleEmitter.gameObject.GetComponent<ParticleAnimator>();
        Color[] colors = animator.colorAnimation;
        colors[1] = colors[2] = colors[3] = m_particleColour;
        animator.colorAnimation = colors;
    }

    private void OnInputDown()
    {
        if(IsClear)
            return;

        // The first card of a pair is held on Owner until the second flip resolves.
        if (Owner.RevealedCard == null)
        {
            Owner.RevealedCard = this;
            Reveal();
        }
        else
        {
            StartCoroutine(SecondFlip());
        }
    }

    private System.Collections.IEnumerator SecondFlip()
    {
        // Input is locked while both cards stay visible for 0.75 s, so no third card can be
        // flipped mid-check.
        SkippableLockout.Add();

        Reveal();

        yield return new WaitForSeconds(0.75f);

        if (Owner.RevealedCard.id == id)
        {
            Owner.RevealedCard.Clear();
            Clear();
            Owner.MatchSFX();
            Owner.CheckComplete();
        }
        else
        {
            Owner.HideSFX();
            Hide();
            Owner.RevealedCard.Hide();
        }

        // Cleared on both outcomes so the next click starts a new pair.
        Owner.RevealedCard = null;

        SkippableLockout.Subtract();
    }
}
