using UnityEngine;

/// <summary>
/// The sound of moving from one node to another: the AudioClip at Resources/kClipPath.
/// </summary>
public static class TransitionSounds
{
	public const string kClipPath = "Sounds/NodeTransition";

	public static void Play()
	{
		// it goes on over the level load that the move starts
		AudioManager.PlaySFX(Resources.Load(kClipPath) as AudioClip, true);
	}
}
