using UnityEngine;

/// <summary>
/// Plays the game's sound effects and voices through AudioSources on objects of its own,
/// at the volumes chosen in the options (saved by GameSettings).
/// A sound effect's object goes when its clip ends; unless asked to go on over a level load,
/// it also dies with the level. There is one voice at a time.
/// </summary>
public static class AudioManager
{
	public static float BGMVolume = 1f;
	public static float VoiceVolume = 1f;
	public static float SFXVolume = 1f;
	public static float AmbVolume = 1f;

	static AudioSource s_voice;

	public static void PlaySFX(AudioClip clip)
	{
		PlaySFX(clip, false);
	}

	/// <summary>
	/// Plays one of the clips, chosen at random.
	/// </summary>
	public static void PlaySFX(AudioClip[] clips)
	{
		PlaySFX(clips, false);
	}

	public static void PlaySFX(AudioClip[] clips, bool continueOverLevelLoad)
	{
		PlaySFX(Randomx.Element(clips), continueOverLevelLoad);
	}

	public static void PlaySFX(AudioClip clip, bool continueOverLevelLoad)
	{
		if (clip == null)
		{
			return;
		}

		AudioSource source = CreateSource("SFX " + clip.name, false);
		if (continueOverLevelLoad)
		{
			Object.DontDestroyOnLoad(source.gameObject);
		}
		source.clip = clip;
		source.Play();

		Object.Destroy(source.gameObject, clip.length);
	}

	/// <summary>
	/// Plays a voice line, stopping the one before.
	/// </summary>
	public static void PlayVoice(AudioClip clip)
	{
		if (clip == null)
		{
			return;
		}

		if (s_voice == null)
		{
			s_voice = CreateSource("Voice", true);
			Object.DontDestroyOnLoad(s_voice.gameObject);
		}

		s_voice.Stop();
		s_voice.clip = clip;
		s_voice.Play();
	}

	public static void StopVoice()
	{
		if (s_voice != null)
		{
			s_voice.Stop();
		}
	}

	static AudioSource CreateSource(string name, bool voice)
	{
		GameObject go = new GameObject(name);
		AudioSource source = go.AddComponent<AudioSource>();
		source.volume = voice ? VoiceVolume : SFXVolume;
		go.AddComponent<AudioManagerSource>().m_voice = voice;
		return source;
	}
}

/// <summary>
/// Keeps an AudioManager source at the volume chosen in the options, as it changes.
/// </summary>
public class AudioManagerSource : MonoBehaviour
{
	public bool m_voice;

	protected void Update()
	{
		GetComponent<AudioSource>().volume = m_voice ? AudioManager.VoiceVolume : AudioManager.SFXVolume;
	}
}
