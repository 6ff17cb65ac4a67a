/*
 * Holds the voice-over, music and background for the mojo effect. SwitchBG does nothing until
 * SpecialFX assigns background.
 */
using UnityEngine;

public class MojoModeEffect : MonoBehaviour
{
	public AudioClip voiceOver;
	public AudioClip mojoMusic;

	[HideInInspector]
	public BackgroundSwitcher background;

	public void PlayVox()
	{
		AudioManager.PlaySFX(voiceOver);
	}

	public void SwitchBG()
	{
		if (background != null)
		{
			background.SetMojoMode(true);
		}
	}

	public void StartMusic()
	{
		AudioManager.PlaySFX(mojoMusic);
	}

	public void SelfDestruct()
	{
		Destroy(gameObject);
	}
}
