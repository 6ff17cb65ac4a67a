							/*
							 * Two tutorials register themselves in static fields during Awake, and
							 * the static Go methods start DisplayTutorial on whichever one is
							 * registered. The coroutine holds SkippableLockout while it moves the
							 * blocker and its own hierarchy to the default layer, forces the
							 * Thaumometer visible, and fades in the tutorial and continue sprites.
							 * It then releases the lock and waits for a click that arrives after
							 * m_dismissable is set. Finally it fades both sprites out and destroys
							 * its parent object.
							 */
							using UnityEngine;
							using System.Collections;

#pragma warning disable 109

												public class CrystalFairyTutorial : MonoBehaviour 
												{
	public bool filledTutorial;
	public GameObject m_continueIcon;
	public SpriteUV m_tutorialUV;
	public SpriteUV m_tutorialContinueUV;
	public Collider m_blocker;
	
	public static CrystalFairyTutorial m_meterInstance;
	public static CrystalFairyTutorial m_filledInstance;
	
	public static void GoMeterTutorial()
	{
		if(m_meterInstance)
		{
			m_meterInstance.StartCoroutine(m_meterInstance.DisplayTutorial());
		}
	}

	public static bool FilledTutorialExists()
	{
		return m_filledInstance;
	}

	public static void GoFilledTutorial()
	{
		if(m_filledInstance)
		{
			m_filledInstance.StartCoroutine(m_filledInstance.DisplayTutorial());
		}
	}
	
	protected bool m_dismissed = false;
	protected bool m_dismissable = false;
	
	protected void Awake()
	{
		// A later instance with the same flag replaces the earlier one in its static field.
		if(filledTutorial)
		{
			m_filledInstance = this;
		}
		else
		{
			m_meterInstance = this;
		}
	
		m_continueIcon.active = false;
		
		//Have to make sure it stops casting shadows on thaumometer, start with an ignore raycast layer
		m_blocker.gameObject.layer = Layer.IgnoreRaycast;
	}
	
	protected IEnumerator DisplayTutorial()
	{
		SkippableLockout.Add();

		yield return new WaitForSeconds(1.0f);
		
		//Stop blocking shadows
		m_blocker.gameObject.layer = Layer.Default;
		
		Thaumometer.ForceToShow = true;
		
		Layer.SetLayerRecursive(gameObject, Layer.Default);
		
		yield return transform.GetComponent<Sprite>().FadeToSpriteUV(m_tutorialUV, 0.5f);
		yield return new WaitForSeconds(2.0f);
		
		m_continueIcon.active = true;
		yield return m_continueIcon.GetComponent<Sprite>().FadeToSpriteUV(m_tutorialContinueUV, 0.5f);
		m_dismissable = true;
		SkippableLockout.Subtract();

		// Clicks before this point are ignored, because OnInputUp sets m_dismissed only once
		// m_dismissable is true.
		while(!m_dismissed)
		{
			yield return 1;
		}

		Thaumometer.ForceToShow = false;
		
		transform.GetComponent<Sprite>().FadeToSpriteUV(null, 0.5f);
		yield return m_continueIcon.GetComponent<Sprite>().FadeToSpriteUV(null, 0.5f);
		
		Destroy (transform.parent.gameObject);
	}
	
	protected void OnInputUp(Vector2 position)
	{
		if(m_dismissable)
		{
			m_dismissed = true;
		}
	}
}
