using UnityEngine;

/// <summary>
/// Formatting and sort helpers. FormatMoney takes cents, so 1234 becomes "$12.34". FormatTime
/// rounds up, so 61.2 s becomes "1:02".
/// </summary>
public class Utility
{
	/// <summary>
	/// Used as a comparison to sort larger values first.
	/// </summary>
	public static int DescendingSort(int x, int y)
	{
		if (x > y)
		{
			return -1;
		}
		if (x < y)
		{
			return 1;
		}
		return 0;
	}

	public static string FormatMoney(int amount)
	{
		float dollars = amount / 100f;
		return string.Format("${0:0.00}", dollars);
	}

	public static string FormatTime(float seconds)
	{
		int totalSeconds = Mathf.CeilToInt(seconds);
		int minutes = totalSeconds / 60;
		int remainder = totalSeconds % 60;
		return string.Format("{0:0}:{1:00}", minutes, remainder);
	}
}
