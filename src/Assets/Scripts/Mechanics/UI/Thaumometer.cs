/*
 * Tracks a meter level as two shared static values: s_logicalAmount, the target raised by hits,
 * and s_displayAmount, which Update eases toward it. GiveAnimatedHit may trigger tutorials, spawns
 * one comet per unit and keeps the meter slid out. The non-book instance is the singleton; it
 * slides in and out and, while visible, redraws its sprites and plays a burst when it fills. A
 * book instance neither slides nor eases and positions from the logical amount.
 */
using UnityEngine;
using System.Collections;

public class Thaumometer : MonoBehaviour
{
	/// <summary>
	/// A book instance never becomes s_instance, and its Awake and Update do nothing.
	/// </summary>
	public bool m_bookThaum;
	public ParticleEmitter m_particleEmitter;
	public float m_thaumSlideTime;
	public float m_thaumSlideDistance;
	/// <summary>
	/// The fraction of the remaining gap closed per second: with a gap of 0.5 at 60 fps, one frame
	/// adds about 0.5 × 0.1 / 60 ≈ 0.00083.
	/// </summary>
	public float m_thaumFillFactor = 0.1f;
	public float m_timeBetweenHits = 0.5f;
	public float m_pauseAfterHits = 2.0f;
	public Comet m_cometEffect;
	public Sprite m_fullSprite;
	public Sprite m_emptySprite;
	public string m_tutorialShownVar;
	public string[] m_fullTutorialVars;
	/// <summary>
	/// m_topPercentage and m_bottomPercentage are the fractions of sprite height above and below
	/// the fillable part.
	/// </summary>
	public float m_topPercentage;
	public float m_bottomPercentage;
	public ParticleEmitter m_filledUpParticles;
	public AudioClip m_filledUpSound;
	static Thaumometer s_instance;
	
	/// <summary>
	/// Static, so the levels are shared by all instances.
	/// </summary>
	static float s_displayAmount;
	static float s_logicalAmount;
	Vector3 m_extendedPosition;
	Vector3 m_retractedPosition;
	bool m_showThaum;
	bool m_thaumForcedToShow;
	float m_thaumSlideParam;
	float m_retractionTimeStamp;
	bool m_emittedBurst;
	
	public static void GiveAnimatedHit (int quantity, Vector3 origin)
	{
		s_instance.GiveHitInstance (quantity, origin);
	}
	
	public static void IncrementThaumometerDisplay ()
	{
		s_instance.IncrementThaumometerDisplayInternal ();
	}
	
	/// <summary>
	/// Setting both levels skips the easing.
	/// </summary>
	public static void SetInstant (float f) { s_displayAmount = s_logicalAmount = f; }
	
	public static Vector3 TopOfMainThaumometerJuice ()
	{
		return s_instance.PositionOfTop();
	}
	
	public static float CurrentLevel {
		get {
			return s_logicalAmount;
		}
	}
	
	public static bool ForceToShow {
		set {
			s_instance.m_thaumForcedToShow = value;
		}
	}
	
	/// <summary>
	/// At amount 0 the full sprite's top border is 1 - bottom; at 1 it is m_topPercentage. The
	/// emitter stops only when the meter is exactly empty or full.
	/// </summary>
	public void UpdateSprites (float amount)
	{
		m_fullSprite.m_topBorder = Mathf.Lerp (1.0f - m_bottomPercentage, m_topPercentage, amount);
		m_emptySprite.m_bottomBorder = Mathf.Lerp (m_bottomPercentage, 1.0f - m_topPercentage, amount);
		m_fullSprite.SyncWithAtlas ();
		m_emptySprite.SyncWithAtlas ();
		m_particleEmitter.transform.position = TopOfJuice();
		if (amount == 1.0f || amount == 0) {
			m_particleEmitter.emit = false;
		} else {
			m_particleEmitter.emit = true;
		}
	}
	
	public Vector3 TopOfJuice ()
	{
		return PositionOfTop();
	}
	
	void GiveHitInstance (int quantity, Vector3 origin)
	{
		StartCoroutine (GiveHitCoroutine(quantity, origin));
	}
	
	/// <summary>
	/// Each comet resets the timestamp, so the meter stays out until m_pauseAfterHits after the
	/// last one; the filled tutorial needs every listed variable to be true.
	/// </summary>
	IEnumerator GiveHitCoroutine(int quantity, Vector3 origin)
	{
		if (!StateManager.GetBool (m_tutorialShownVar)) {
			StateManager.Set (m_tutorialShownVar, true);
			CrystalFairyTutorial.GoMeterTutorial ();
		}
		if (CrystalFairyTutorial.FilledTutorialExists()) {
			int c = 0;
			for ( int i = 0; i < m_fullTutorialVars.Length; i++ ) {
				if (StateManager.GetBool (m_fullTutorialVars[i])) {
					c++;
				}
			}
			if (c == m_fullTutorialVars.Length) {
				CrystalFairyTutorial.GoFilledTutorial ();
			}
		}
		m_showThaum = true;
		m_retractionTimeStamp = Time.time;
		for ( int i = 0; i < quantity; i++ ) {
			Vector3 o = origin;
			o.z = transform.position.z;
			Instantiate (m_cometEffect, o, Quaternion.identity);
			m_retractionTimeStamp = Time.time;
			yield return new WaitForSeconds (m_timeBetweenHits);
		}
	}
	
	void IncrementThaumometerDisplayInternal()
	{
		// Not clamped here; Update clamps it on the next visible frame.
		s_logicalAmount += StageDataManager.CurrentSingleThaumHitFactor;
	}
	
	/// <summary>
	/// Example: height 200 with both percentages at 0.1 gives 20 below and 160 of range, so at 0.5
	/// the y offset is -100 + 20 + 80 = 0, and z is shifted 50 along -forward.
	/// </summary>
	Vector3 PositionOfTop()
	{
		float amount = m_bookThaum ? s_logicalAmount : s_displayAmount;
		
		float height = m_emptySprite.GetSpriteUV().size.y;
		float howFarBelowTheBottomIShouldBe = height * m_bottomPercentage;
		float totalEmptySpaceAfterBottomUntilTop = height - height * m_topPercentage - howFarBelowTheBottomIShouldBe;
		Vector3 spaceToTop = new Vector3 (0, - height / 2 + howFarBelowTheBottomIShouldBe + amount * totalEmptySpaceAfterBottomUntilTop, 0) - Vector3.forward * 50;
		return transform.position + spaceToTop;
	}
	
	void Awake()
	{
		if (!m_bookThaum) {
			if (s_instance != null) {
				Debug.LogWarning ("Multiple instances of Thaumometer singleton");
			} else {
				s_instance = this;
			}
			m_extendedPosition = transform.position;
			m_retractedPosition = m_extendedPosition + Vector3.left * m_thaumSlideDistance;
			transform.position = m_retractedPosition;
		}
	}
	
	void Update ()
	{
		if (!m_bookThaum) {
			if (m_showThaum || m_thaumForcedToShow) {
				// The slide parameter moves 1/m_thaumSlideTime per second, clamped between 0 and
				// 1.
				m_thaumSlideParam = Mathf.Clamp01 (m_thaumSlideParam + Time.deltaTime / m_thaumSlideTime);
			} else {
				m_thaumSlideParam = Mathf.Clamp01 (m_thaumSlideParam - Time.deltaTime / m_thaumSlideTime);	
			}
			if (Time.time > m_retractionTimeStamp + m_pauseAfterHits) {
				m_showThaum = false;
			}
			transform.position = Vector3.Lerp (m_retractedPosition, m_extendedPosition, Mathf.SmoothStep (0.0f, 1.0f, m_thaumSlideParam));
			// While fully retracted, easing and redraw pause.
			if (m_thaumSlideParam == 0) {
				return;	
			}
			
			s_displayAmount += (s_logicalAmount-s_displayAmount) * m_thaumFillFactor * Time.deltaTime;
			s_displayAmount = Mathf.Clamp01 (s_displayAmount);
			s_logicalAmount = Mathf.Clamp01(s_logicalAmount);
			UpdateSprites (s_displayAmount);
			// Bursts once per rise above 0.99 and re-arms when the display drops below it.
			if (s_displayAmount > 0.99) {
				if (!m_emittedBurst) {
					m_emittedBurst = true;
					m_filledUpParticles.Emit ();
					AudioManager.PlaySFX(m_filledUpSound);
				}
			} else {
				m_emittedBurst = false;
			}
		}
	}
}
