/*
 * Slides the inventory tab up and down, and draws a tooltip for the hovered inventory item. The
 * tab ought to be up while code has forced it up or the player has raised it. Forcing is a count,
 * so nested ForceUp and DoneForceUp calls balance. Each AnimateTab run takes a fresh ID, and older
 * runs stop at their next frame, so the latest call wins. Update raises the tab on hover, lowers
 * it once the pointer rises above m_mouseOutHeight, and fades the tooltip alpha that OnGUI draws
 * with.
 */
using UnityEngine;
using System.Collections;

public class InventoryTab : MonoBehaviour, IProfileDependent
{
	public SpriteUV m_inventoryLabelUV;
	public SpriteUV m_closeLabelUV;
	public Sprite m_labelSprite;
	public Sprite m_closeButtonSprite;
	public SpriteUV m_closeButtonSpriteUV;
	
	public float m_tooltipFadeInTime;
	public float m_tooltipFadeOutTime;
	public GUISkin m_guiskin;
	public Rect m_tooltipTextRect;
	
	public Sprite m_tooltipBacking;
	public SpriteUV m_tooltipBackingSpriteUV;
	
	public float m_mouseOutHeight;
	
	private bool m_transitioning;
	
	private Vector3 m_extendedOffset;
	public float m_retractDistance = 100;
	private Vector3 m_retractedOffset;
	
	private int m_currentCoroutineID;
	
	public float m_transitionTime = 0.5f;
	
	private static int s_upCount;
	private static bool s_playerUp;
	
	private static InventoryTab s_instance = null;
	
	public static void ForceUpInventory()
	{
		s_upCount++;
		
		// Each call starts a new slide, which supersedes any slide in progress.
		s_instance.StartCoroutine(s_instance.AnimateTab());
	}
	
	public static void DoneForceUpInventory()
	{
		// Clamped at zero, so extra Done calls cannot drive the count negative.
		s_upCount = Mathf.Max(0, s_upCount-1);
		
		// The tab retracts only when no force remains and the player has not raised it.
		if (!OughtToBeUp)
		{
			s_instance.StartCoroutine(s_instance.AnimateTab());
		}
	}
	
	/// <summary>
	/// Snaps the tab down without animation, clears every force and the player flag, restores the
	/// inventory label and blanks the close button.
	/// </summary>
	protected static void ResetTab()
	{
		if (s_instance != null)
		{
			s_instance.transform.localPosition = s_instance.m_retractedOffset;

			s_upCount = 0;
			s_playerUp = false;

			s_instance.m_labelSprite.SetSpriteUV(s_instance.m_inventoryLabelUV);
			s_instance.m_closeButtonSprite.SetSpriteUV(null);
		}
	}
	
	protected bool m_tooltipActive;
	protected float m_tooltipAlpha;
	protected InventoryDisplayItem m_tooltipItem;
	
	public static void SetTooltip(InventoryDisplayItem item)
	{
		// Update clears m_tooltipActive after one frame, so a caller must call SetTooltip every
		// frame to keep the tooltip showing.
		s_instance.m_tooltipActive = (item != null);
		s_instance.m_tooltipItem = item;
	}
	
	private static bool OughtToBeUp
	{
		get { return s_upCount > 0 || s_playerUp; }
	}
	
	private int NewCoroutineID()
	{
		return ++m_currentCoroutineID;
	}
	
	private IEnumerator AnimateTab()
	{
		int myID = NewCoroutineID();
		m_currentCoroutineID = myID;
		
		m_transitioning = true;
		
		Vector3 startingOffset = transform.localPosition;
		// The target is chosen once, at the start. A later change to OughtToBeUp needs a new
		// AnimateTab run to take effect.
		Vector3 endingOffset = OughtToBeUp ? m_extendedOffset : m_retractedOffset;
		
		m_labelSprite.FadeToSpriteUV(OughtToBeUp ? m_closeLabelUV : m_inventoryLabelUV, m_transitionTime);
		m_closeButtonSprite.FadeToSpriteUV(OughtToBeUp ? m_closeButtonSpriteUV : null, m_transitionTime);
		
		float u = 0;
		
		while (u < m_transitionTime)
		{
			// SmoothStep eases the motion: a quarter of the way through the time gives 0.15625 of
			// the distance, and halfway gives 0.5.
			transform.localPosition = Vector3.Lerp(startingOffset, endingOffset, Mathf.SmoothStep(0, 1, u / m_transitionTime));
			InventoryDisplay.PleaseRebuildDisplay();
			yield return 1;
			
			// A superseded run exits without the final snap and without clearing m_transitioning,
			// leaving both to the newer run.
			if (myID != m_currentCoroutineID) yield break;
			
			u += Time.deltaTime;
		}
		
		transform.localPosition = endingOffset;
		
		m_transitioning = false;
	}

	public void OnButtonPressed()
	{
		// Presses during a slide are ignored.
		if (!m_transitioning)
		{
			if (OughtToBeUp)
			{
				// Closing also clears the force count, so a press overrides a forced-up tab.
				s_upCount = 0;
				s_playerUp = false;
			}
			else
			{
				s_playerUp = true;
			}
			
			StartCoroutine(AnimateTab());
		}
	}
	
	protected bool m_backingDisplayed;
	
	private void Awake()
	{
		if (s_instance != null)
		{
			Debug.LogWarning("Multiple instances of InventoryTab singleton.");
		}
		else
		{
			s_instance = this;
		}

		ProfileManager.RegisterDependent(this);
		
		// The position set in the scene is the extended position. Retracted is m_retractDistance
		// units below it, for example 100 by default.
		m_extendedOffset = transform.localPosition;
		m_retractedOffset = transform.localPosition + Vector3.down * m_retractDistance;
		transform.localPosition = m_retractedOffset;
		m_transitioning = false;
		
		s_upCount = 0;
		s_playerUp = false;
		
		ResetTab();
	}

	public void ProfileReset()
	{
		ResetTab();
	}

	protected void OnLevelWasLoaded()
	{
		ResetTab();
	}
	
	protected void Update()
	{
		// Hovering raises the tab only when it is down and not moving.
		if (HybridInput.LastHovered == gameObject && !m_transitioning && !OughtToBeUp)
		{
			s_playerUp = true;
			StartCoroutine(AnimateTab());
		}
		
		// Moving the pointer above the height lowers only a tab the player raised, never a forced
		// one.
		if (HybridInput.LastInputPosition.y > m_mouseOutHeight && s_upCount == 0 && s_playerUp && !m_transitioning)
		{
			s_playerUp = false;
			StartCoroutine(AnimateTab());
		}
		
		if (m_tooltipActive && OughtToBeUp)
		{
			if (!m_backingDisplayed)
			{
				m_tooltipBacking.FadeToSpriteUV(m_tooltipBackingSpriteUV, 0.5f);
				m_backingDisplayed = true;
			}
			
			m_tooltipActive = false;
			
			// A fade time of zero or less makes the change instant.
			if (m_tooltipFadeInTime <= 0)
			{
				m_tooltipAlpha = 1;
			}
			else
			{
				m_tooltipAlpha = Mathf.Clamp01(m_tooltipAlpha + Time.deltaTime / m_tooltipFadeInTime);
			}
		}
		else
		{
			if (m_backingDisplayed)
			{
				m_tooltipBacking.FadeToSpriteUV(null, 0.5f);
				m_backingDisplayed = false;
			}
			
			if (m_tooltipFadeOutTime <= 0)
			{
				m_tooltipAlpha = 0;
				m_tooltipActive = false;
			}
			else
			{
				m_tooltipAlpha = Mathf.Clamp01(m_tooltipAlpha - Time.deltaTime / m_tooltipFadeOutTime);
			}
			
			// Once fully faded out, the item is dropped, so OnGUI stops drawing.
			if (m_tooltipAlpha == 0)
			{
				m_tooltipActive = false;
				m_tooltipItem = null;
			}
		}
	}
	
	protected void OnGUI()
	{
		// No tooltip is drawn while the system GUI, the book or a fullscreen fade covers the
		// screen.
		if (SystemGUI.IsOpen || Book.Open || FullscreenFader.Visible) return;
		if (m_tooltipItem == null || m_tooltipItem.item == null) return;
		
		GUI.skin = m_guiskin;
		GUI.color = new Color(1, 1, 1, m_tooltipAlpha);
		GUI.Label(m_tooltipTextRect, LocalText.Get(m_tooltipItem.item.m_name));
	}
}
