/*
 * On press, removes its collider so it fires only once, then fades to white. While the screen is
 * white it hides itself and the animal, shows the reward text, animation and sound. It fades back,
 * waits two seconds, records the medallion flag and loads the island scene through black.
 */
using System.Collections;
using UnityEngine;

public class AnimalSeqPhase3 : MonoBehaviour 
{	
	public GameObject m_happyAnimal;
	public GUIText m_youGotTheText;
	public Animation m_moneyshotItemAnimation;
	public AudioClip m_rewardSound;
	
	private void OnInputDown()
	{		
		Destroy(collider);
		StartCoroutine(Go());
	}
	
	private IEnumerator Go()
	{	
		yield return FullscreenFader.FadeToWhite();
		renderer.enabled = false;
		m_happyAnimal.renderer.enabled = false;
		m_youGotTheText.text = "You got the Medallion of Spring!";
		m_moneyshotItemAnimation.Play();
		AudioManager.PlaySFX(m_rewardSound);
		yield return FullscreenFader.FadeFromWhite();		
		yield return new WaitForSeconds(2.0f);
		
		StateManager.Set("Ascent_Dolphin_GotMedallion", true);
		SceneLoader.LoadSceneThroughBlack("Ascent_Island");
	}
}
