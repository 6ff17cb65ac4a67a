/*
 * Holds the walkthrough's layout, artwork and styles, loaded from Resources when the walkthrough
 * opens. The area arrays run in parallel: position i, start page i and title i describe one area,
 * and start pages must ascend. The screenshot position arrays are indexed by screenshot.
 */
using UnityEngine;

public class WalkthroughMenu : ScriptableObject
{
	public SpriteUV menuBackground;
	public SpriteUV pageBackground;
	public Texture2D glowImage;
	
	public Vector2 areaButtonSize;
	public Vector2[] areaButtonPositions;
	
	public Vector2 areaButtonHighlightSize;
	public int[] areaButtonPages;
	
	public Vector2 navigationButtonSize;
	public Vector2 navigationLeftPosition;
	public Vector2 navigationRightPosition;
	public Vector2 navigationCentrePosition;
	
	public Rect textRect;
	public Rect titleRect;
	public Rect pageNumberRect;
	public string[] areaTitles;
	
	public Vector2 screenshotSmallSize;
	public Vector2 screenshotFullSize;
	public Vector2 screenshotLabelSize;
	public Vector2[] screenshotPositions;
	public Vector2[] screenshotLabelPositions;
	
	public GUIStyle buttonStyle;
	public GUIStyle textStyle;
	public GUIStyle screenshotSmallStyle;
	public GUIStyle screenshotFullStyle;
}
