/*
 * Draws the hint button as an orb whose fill tracks a fraction, and swaps its label by hint mode.
 * Each Update polls HintStatus for the mode, and a mode change fades in the skip, can't-skip or
 * hint label. In HINT mode the fill follows HintStatus.Fullness and the hint label shows only when
 * it is full. In CANTSKIP mode the fill follows the active puzzle's hint fill factor. A press is
 * forwarded to HintStatus.PressedHintButton.
 */
using UnityEngine;

public class HintButton : MonoBehaviour
{
	public SpriteUV m_hintLabel;
	public SpriteUV m_cantSkipLabel;
	public SpriteUV m_skipLabel;
	
	public Sprite m_fullButtonSprite;
	public Sprite m_backgroundButtonSprite;
	public Sprite m_labelSprite;
	
	public float m_fadeDuration = 0.5f;
	
	private HintMode m_mode;
	
	private float m_fullness;
	private float m_orbHeight = 0.74342f;  // magic numbers for UV tops and bottoms
	private float m_orbAltitude = 0.02632f; // magic numbers for UV tops and bottoms
	
	private bool m_labelVisible;
	
	private void Start()
	{
		m_fullness = HintStatus.Fullness;
		SetButtonFullness(m_fullness);
	}
	
	private void Update()
	{
		HintMode newMode = HintStatus.DetectCurrentMode();
		
		if (m_mode != newMode)
		{
			m_mode = newMode;
			
			switch (m_mode)
			{
			case HintMode.SKIP:
				// Skip mode always draws the orb full.
				SetButtonFullness(1);
				m_labelSprite.FadeToSpriteUV(m_skipLabel, m_fadeDuration);
				m_labelVisible = true;
				break;
				
			case HintMode.CANTSKIP:
				m_labelSprite.FadeToSpriteUV(m_cantSkipLabel, m_fadeDuration);
				m_labelVisible = true;
				break;
				
			case HintMode.HINT:
				// The exact comparison works because Fullness is clamped with Clamp01, so a full
				// meter is exactly 1.
				if (HintStatus.Fullness == 1)
				{
					m_labelSprite.FadeToSpriteUV(m_hintLabel, m_fadeDuration);
					m_labelVisible = true;
				}
				else
				{
					m_labelSprite.FadeToSpriteUV(null, m_fadeDuration);
					m_labelVisible = false;
				}
				break;
			}
		}
		
		if (m_mode == HintMode.HINT || m_mode == HintMode.CANTSKIP)
		{
			if (m_mode == HintMode.HINT)
			{
				if (m_fullness != HintStatus.Fullness)
				{
					m_fullness = HintStatus.Fullness;
					SetButtonFullness(m_fullness);
				}
				
				// These two checks keep the label in step with the fill: it fades out as soon as
				// the fill drops below 1 and back in once the fill is exactly 1 again.
				if (m_labelVisible && m_fullness < 1)
				{
					m_labelVisible = false;
					m_labelSprite.FadeToSpriteUV(null, m_fadeDuration);
				}
			
				if (!m_labelVisible && m_fullness == 1)
				{
					m_labelVisible = true;
					m_labelSprite.FadeToSpriteUV(m_hintLabel, m_fadeDuration);
				}
			}
			// check for finish puzzle timer...
			else if (Puzzle.m_activePuzzle)
			{
				float f = Puzzle.m_activePuzzle.GetHintFillFactor();
				
				if (m_fullness != f)
				{
					m_fullness = f;
					SetButtonFullness(m_fullness);
				}
			}
			else
			{
				Debug.LogError("In ``Can't Skip'' mode, but there is no active puzzle.");
			}
		}
	}
	
	private void SetButtonFullness(float f)
	{
		// determine new button look
		m_fullness = f;
		
		// Maps a fill of 0..1 onto the orb's UV span: f = 0 gives b = 0.02632, f = 0.5 gives about
		// 0.39803, and f = 1 gives 0.76974.
		float b = f * m_orbHeight + m_orbAltitude;
		
		// The full sprite is cropped from the top and the background from the bottom at the same
		// height b, so together they cover the button and split at the fill level.
		m_fullButtonSprite.m_topBorder = 1.0f - b;
		m_backgroundButtonSprite.m_bottomBorder = b;
		
		// The meshes are rebuilt because the new borders only take effect once each sprite is
		// synced again.
		m_fullButtonSprite.DestroyFilterMesh();
		m_fullButtonSprite.SyncWithAtlasNoCleanup();
		
		m_backgroundButtonSprite.DestroyFilterMesh();
		m_backgroundButtonSprite.SyncWithAtlasNoCleanup();
	}
	
	private void OnButtonPressed()
	{
		HintStatus.PressedHintButton();
	}
}
