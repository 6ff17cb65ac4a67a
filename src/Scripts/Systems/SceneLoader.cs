using System.Collections;
using UnityEngine;

/// <summary>
/// Moves to another scene behind the FullscreenFader: fades out, loads the level, fades back in.
/// Each scene holds its own fader, so the move runs as a coroutine on an object kept over the load.
/// </summary>
public static class SceneLoader
{
	// how long FullscreenFader.FadeFromWhite takes
	const float kFromWhiteTime = 1f;

	// the object running the move under way, and when that move ends
	static DontDestroyOnLoad s_runner;
	static float s_endTime;

	/// <summary>
	/// Loads the scene through black; returns the time the fades take.
	/// </summary>
	public static float LoadSceneThroughBlack(string sceneName)
	{
		return LoadScene(sceneName, false);
	}

	/// <summary>
	/// Loads the scene through white; returns the time the fades take.
	/// </summary>
	public static float LoadSceneThroughWhite(string sceneName)
	{
		return LoadScene(sceneName, true);
	}

	static float LoadScene(string sceneName, bool white)
	{
		// asked again while a move is under way (e.g. a skip): that move goes on
		if (s_runner != null && Time.time < s_endTime)
		{
			return s_endTime - Time.time;
		}

		FullscreenFader fader = Object.FindObjectOfType(typeof(FullscreenFader)) as FullscreenFader;
		if (fader == null)
		{
			Application.LoadLevel(sceneName);
			return 0f;
		}

		float fadeTime = white ? FullscreenFader.s_whiteFadingTime + kFromWhiteTime : FullscreenFader.s_blackFadingTime * 2f;
		s_runner = new GameObject("SceneLoader").AddComponent<DontDestroyOnLoad>();
		s_endTime = Time.time + fadeTime;
		s_runner.StartCoroutine(Transition(sceneName, white));
		return fadeTime;
	}

	static IEnumerator Transition(string sceneName, bool white)
	{
		yield return white ? FullscreenFader.FadeToWhite() : FullscreenFader.FadeToBlack();

		Application.LoadLevel(sceneName);

		// the level is loaded at the end of this frame
		yield return null;

		Object.Destroy(s_runner.gameObject);
		s_runner = null;
		if (white)
		{
			FullscreenFader.FadeFromWhite();
		}
		else
		{
			FullscreenFader.FadeFromBlack();
		}
	}
}
