using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the skippable things that are running (skippable ActionQueues) and skips them when the
/// player asks to. The skip button shows while there is something to skip.
/// </summary>
public static class SkipManager
{
	static List<ISkippable> s_skippables = new List<ISkippable>();

	public static void AddSkippable(ISkippable skippable)
	{
		if (skippable == null || s_skippables.Contains(skippable))
		{
			return;
		}

		s_skippables.Add(skippable);
		if (s_skippables.Count == 1 && SkipButton.m_instance != null)
		{
			SkipButton.Show();
		}
	}

	public static void RemoveSkippable(ISkippable skippable)
	{
		if (!s_skippables.Remove(skippable))
		{
			return;
		}

		if (s_skippables.Count == 0 && SkipButton.m_instance != null)
		{
			SkipButton.Hide();
		}
	}

	/// <summary>
	/// Skips everything skippable that is running.
	/// </summary>
	public static void TriggerSkip()
	{
		// a skipped queue removes itself, so go through a copy
		foreach (ISkippable skippable in s_skippables.ToArray())
		{
			skippable.Skip();
		}
	}
}
