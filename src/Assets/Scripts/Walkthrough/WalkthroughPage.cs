/*
 * One walkthrough page: text passed through localisation, plus its screenshots.
 */
using UnityEngine;

public class WalkthroughPage : ScriptableObject
{
	public TextAsset text;
	public Texture2D[] screenshots;
}
