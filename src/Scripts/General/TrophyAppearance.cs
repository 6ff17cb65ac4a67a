							/*
							 * Shows the renderer and any child particle emitter only when
							 * ZemFinale.TrophyLevel of the current profile's high score reaches
							 * m_trophyLevel. The check runs once, in Start.
							 */
							using UnityEngine;

#pragma warning disable 109

												public class TrophyAppearance : MonoBehaviour 
												{
	public int m_trophyLevel;
	private void Start()
	{
		bool trophied = ZemFinale.TrophyLevel(ZemFinale.UserHighScore(ProfileManager.CurrentProfile.Name)) >= m_trophyLevel;
		
		this.renderer.enabled = trophied;
		
		ParticleEmitter emitter = GetComponentInChildren<ParticleEmitter>();
		
		if(emitter != null)
		{
			emitter.emit = trophied;
		}
		
		Debug.Log(name + " is " + trophied + " high score is: " + ZemFinale.UserHighScore(ProfileManager.CurrentProfile.Name));
	}
}
