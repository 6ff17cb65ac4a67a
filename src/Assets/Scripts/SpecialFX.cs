using UnityEngine;
using System.Collections;

/// <summary>
/// A static front for the single scene instance stored in Awake. The static methods spawn effect
/// prefabs, play clips and drive the banner, and they need that instance to exist. The coroutine
/// effects must be started by a caller's StartCoroutine. Yielding on them waits 7 s for
/// NextLevelEffect and GameCompleteEffect, 2.5 s for StartLevelEffect, 4 s for
/// TimeLimitReachedEffect and 3 s for MojoModeEffect.
/// </summary>
public class SpecialFX : MonoBehaviour
{
	public GameObject pureEffect;
	public GameObject superEffect;
	public MojoModeEffect mojoModeEffect;
	public BackgroundSwitcher background;
	public BannerDisplay banner;
	public AudioClip impureMatchSfx;
	public AudioClip pureMatchSfx;
	public AudioClip superMatchSfx;
	public AudioClip levelUpSfx;
	public AudioClip readySfx;
	public AudioClip goSfx;
	public AudioClip timeWarningSfx;
	public AudioClip timeOverSfx;
	public AudioClip gameCompleteSfx;

	private static SpecialFX _instance;

	public static void PureEffect(Vector3 pos)
	{
		Instantiate(_instance.pureEffect, pos, Quaternion.identity);
		AudioManager.PlaySFX(_instance.pureMatchSfx);
	}

	public static void ImpureEffect()
	{
	}

	public static void SuperEffect(Vector3 pos)
	{
		Instantiate(_instance.superEffect, pos, Quaternion.identity);
		AudioManager.PlaySFX(_instance.superMatchSfx);
	}

	public static IEnumerator NextLevelEffect()
	{
		yield return new WaitForSeconds(3f);
		AudioManager.PlaySFX(_instance.levelUpSfx);
		_instance.banner.LevelUp();
		yield return new WaitForSeconds(4f);
	}

	public static IEnumerator StartLevelEffect()
	{
		AudioManager.PlaySFX(_instance.readySfx);
		_instance.banner.Ready();
		yield return new WaitForSeconds(2.5f);
		AudioManager.PlaySFX(_instance.goSfx);
		_instance.banner.Go();
	}

	public static IEnumerator TimeLimitReachedEffect()
	{
		AudioManager.PlaySFX(_instance.timeOverSfx);
		_instance.banner.TimesUp();
		yield return new WaitForSeconds(4f);
	}

	public static IEnumerator GameCompleteEffect()
	{
		yield return new WaitForSeconds(3f);
		AudioManager.PlaySFX(_instance.gameCompleteSfx);
		yield return new WaitForSeconds(4f);
	}

	public static void TimeWarningEffect()
	{
		AudioManager.PlaySFX(_instance.timeWarningSfx);
	}

	public static IEnumerator MojoModeEffect()
	{
		// Spawned 2500 units along -z and given the background, so its SwitchBG call has a target.
		MojoModeEffect mme = (MojoModeEffect)Instantiate(_instance.mojoModeEffect, -2500f * Vector3.forward, Quaternion.identity);
		mme.background = _instance.background;
		yield return new WaitForSeconds(3f);
	}

	private void Awake()
	{
		// A second instance logs a warning and replaces the first.
		if (_instance != null)
		{
			Debug.LogWarning("Duplicate SpecialFX singleton.");
		}
		_instance = this;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
