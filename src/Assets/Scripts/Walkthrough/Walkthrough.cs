/*
 * Shows a walkthrough over the scene. A toggle opens a menu of area buttons, and each button jumps
 * to a numbered page loaded from Resources, with text, lettered screenshots and previous, next and
 * close buttons. Showing and CurrentPage hold the state, and setting them loads or drops the menu
 * and page assets. Update picks the background sprite from that state, while OnGUI draws and
 * handles the controls. Any page number below m_firstPage means the area menu is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("GUI/Walkthrough")]
public class Walkthrough : MonoBehaviour
{
	/// <summary>
	/// Activated when the walkthrough opens and deactivated a tenth of a second after it closes.
	/// </summary>
	public GameObject m_blocker;
	public Sprite m_background;
	public int m_firstPage;
	public int m_lastPage;
	
	protected WalkthroughMenu m_walkthroughMenu;
	protected WalkthroughPage m_currentWalkthroughPage;
	protected int m_currentArea;
	protected bool m_showing;
	
	/// <summary>
	/// Letters drawn beside screenshots, indexed by screenshot position on the page.
	/// </summary>
	protected readonly string[] kLetters = { "A", "B", "C", "D", "E" };
	/// <summary>
	/// Reference screen area used as an invisible full-screen button while a screenshot is
	/// enlarged.
	/// </summary>
	protected readonly Rect kScreenRect = new Rect(0.0f, 0.0f, 1024.0f, 768.0f);
			
	protected bool Showing
	{
		get { return m_showing; }
		// Only real transitions act; setting the current value again does nothing. Opening
		// activates the blocker, loads the menu and finds the current area. Closing drops both
		// assets and returns to the menu page.
		set
		{
			if (!m_showing && value)
			{
				m_showing = m_blocker.active = true;
				m_walkthroughMenu = (WalkthroughMenu)Resources.Load("Walkthrough/Menu");
				UpdateCurrentArea();
			}
			else if (m_showing && !value)
			{
				m_showing = false;
				StartCoroutine(WaitAndDisableBlocker());
				m_walkthroughMenu = null;
				m_currentWalkthroughPage = null;
				// Assigned to the field, not through CurrentPage, so no page loads; the next open
				// starts on the area menu.
				m_currentPage = m_firstPage - 1;
				Resources.UnloadUnusedAssets();
			}
		}
	}
	
	/// <summary>
	/// Starts below any ordinary first page, so before the first close the walkthrough opens on the
	/// menu.
	/// </summary>
	protected int m_currentPage = -10000;
	/// <summary>
	/// Index of the enlarged screenshot, or -1 when none; every page change resets it.
	/// </summary>
	protected int m_currentImage = -1;
	protected int CurrentPage
	{
		get { return m_currentPage; }
		// Out-of-range values snap to m_firstPage - 1, the menu, with no page loaded. For example,
		// with pages 1 to 20, setting 0 or 21 shows the menu, so previous on the first page and
		// next on the last both return there. In-range values load "Walkthrough/Page N".
		set
		{
			if (value != m_currentPage)
			{
				m_currentPage = value;
				m_currentImage = -1;
				m_currentWalkthroughPage = null;
				
				if (m_currentPage > m_lastPage || m_currentPage < m_firstPage)
				{
					m_currentPage = m_firstPage - 1;
				}
				else
				{
					string filename = "Walkthrough/Page " + m_currentPage;
					m_currentWalkthroughPage = (WalkthroughPage)Resources.Load(filename);
				}
				
				Resources.UnloadUnusedAssets();
			}
		}
	}
		
	protected IEnumerator WaitAndDisableBlocker()
	{
		yield return new WaitForSeconds(0.1f);
		m_blocker.active = false;
	}
		
	/// <summary>
	/// Checks the story flags in order, and the first flag not yet set gives the area index 0 to 8;
	/// the index is 9 when all are set. The menu highlights the area button with this index.
	/// </summary>
	protected void UpdateCurrentArea()
	{
		if (!StateManager.GetBool("Hub_Main_SpringDoorOpen"))
		{
			m_currentArea = 0;
		}
		else if (!StateManager.GetBool("Hub_Main_SummerDoorOpen"))
		{
			m_currentArea = 1;
		}
		else if (!StateManager.GetBool("Hub_Main_FallDoorOpen"))
		{
			m_currentArea = 2;
		}
		else if (!StateManager.GetBool("Hub_Main_WinterDoorOpen"))
		{
			m_currentArea = 3;
		}
		else if (!StateManager.GetBool("Hub_Main_GotSeahorseGreen"))
		{
			m_currentArea = 4;
		}
		else if (!StateManager.GetBool("Hub_Main_GotSeahorseGold"))
		{
			m_currentArea = 5;
		}
		else if (!StateManager.GetBool("Hub_Main_GotSeahorseRed"))
		{
			m_currentArea = 6;
		}
		else if (!StateManager.GetBool("Hub_Main_GotSeahorseBlue"))
		{
			m_currentArea = 7;
		}
		else if (!StateManager.GetBool("Finale_JacobZapped"))
		{
			m_currentArea = 8;
		}
		else
		{
			m_currentArea = 9;
		}
	}
		
	/// <summary>
	/// Returns the last area whose start page is not greater than the page, relying on
	/// areaButtonPages ascending. For example, with starts {1, 5, 9}, page 6 stops at 9 and returns
	/// 1, and page 12 falls through to 2. A page below the first start returns -1.
	/// </summary>
	protected int AreaFromPage(int page)
	{
		for (int i = 0; i < m_walkthroughMenu.areaButtonPages.Length; i++)
		{
			if (m_walkthroughMenu.areaButtonPages[i] > page)
			{
				return i - 1;
			}
		}
		
		return m_walkthroughMenu.areaButtonPages.Length - 1;
	}
	
	protected void OnButtonPressed()
	{
		Showing = !Showing;
	}
	
	
	
	
	
	protected void Awake()
	{
		// The blocker stays inactive until the walkthrough first opens.
		m_blocker.active = false;
	}
	
	protected void Update()
	{
		if (!Showing)
		{
			// Uses no UV while closed, the menu background on the menu, and the page background on
			// a page.
			m_background.SetSpriteUV(null);
		}
		else if (CurrentPage < m_firstPage)
		{
			m_background.SetSpriteUV(m_walkthroughMenu.menuBackground);
		}
		else
		{
			m_background.SetSpriteUV(m_walkthroughMenu.pageBackground);
		}
	}
	
	protected void OnGUI()
	{
		if (!Showing) return;
		// A lower GUI depth draws this GUI above other OnGUI callers with higher depth.
		GUI.depth = -2;
		
		if (CurrentPage < m_firstPage)
		{
			for (int i = 0; i < m_walkthroughMenu.areaButtonPositions.Length; i++)
			{
				// Draw buttons.
				if (BlankButton(m_walkthroughMenu.areaButtonPositions[i], m_walkthroughMenu.areaButtonSize))
				{
					// Area i's button position and start page share index i in the menu asset.
					CurrentPage = m_walkthroughMenu.areaButtonPages[i];
				}
				
				// Show current location.
				if (m_currentArea == i)
				{
					// Pulse in and out.
					GUI.color = new Color(1.0f, 1.0f, 1.0f, Mathf.Sin(Time.time * 3.0f) * 0.4f + 0.6f);
					
					// Centres the highlight on the button by offsetting it by half the size
					// difference; for example, a 100-wide button with a 120-wide glow shifts it by
					// -10.
					Rect highlightRect = Rectx.MakeRect(
						m_walkthroughMenu.areaButtonPositions[i]
							+ (m_walkthroughMenu.areaButtonSize - m_walkthroughMenu.areaButtonHighlightSize) * 0.5f,
						m_walkthroughMenu.areaButtonHighlightSize);
					
					GUI.DrawTexture(highlightRect, m_walkthroughMenu.glowImage);
					// Resets the matrix and colour so the later buttons draw unpulsed.
					GUI.matrix = Matrix4x4.identity;
					GUI.color = Color.white;
				}
			}
			
			// Draw the close button.
			if (BlankButton(m_walkthroughMenu.navigationCentrePosition, m_walkthroughMenu.navigationButtonSize))
			{
				Showing = false;
			}
		}
		else
		{
			// Close the expanded screenshot.
			if (m_currentImage > -1 && GUI.Button(kScreenRect, string.Empty, GUIStyle.none))
			{
				// The full-screen invisible button was drawn before every other control on the
				// page, and a click on it dismisses the enlarged screenshot.
				m_currentImage = -1;
			}
			
			// Draw labels.
			GUI.Label(m_walkthroughMenu.titleRect,
					  LocalText.Get(m_walkthroughMenu.areaTitles[AreaFromPage(m_currentPage)]),
					  m_walkthroughMenu.screenshotSmallStyle);
			GUI.Label(m_walkthroughMenu.textRect,
					  LocalText.Get(m_currentWalkthroughPage.text.text),
					  m_walkthroughMenu.textStyle);
			// Shows the raw page number over the page count; for example, pages 3 to 12 show "3 /
			// 10" on page 3.
			GUI.Label(m_walkthroughMenu.pageNumberRect,
					  CurrentPage + " / " + (m_lastPage - m_firstPage + 1),
					  m_walkthroughMenu.screenshotSmallStyle);
		
			// Draw screenshots.
			for (int i = 0; i < m_currentWalkthroughPage.screenshots.Length; i++)
			{
				// Label and screenshot positions are indexed by screenshot, so the menu asset
				// needs as many positions as a page has screenshots.
				GUI.Label(Rectx.MakeRect(m_walkthroughMenu.screenshotLabelPositions[i], m_walkthroughMenu.screenshotLabelSize),
						  kLetters[i],
						  m_walkthroughMenu.screenshotSmallStyle);
					
				Rect screenshotRect = Rectx.MakeRect(m_walkthroughMenu.screenshotPositions[i], m_walkthroughMenu.screenshotSmallSize);
				GUI.DrawTexture(screenshotRect, m_currentWalkthroughPage.screenshots[i]);
				
				if (GUI.Button(screenshotRect, string.Empty, m_walkthroughMenu.screenshotSmallStyle))
				{
					m_currentImage = i;
				}
			}
			
			// Draw the large screenshot.
			if (m_currentImage > -1)
			{
				// Drawn after the thumbnails so the enlarged image sits over them, centred on
				// screen.
				Rect screenshotRect = GUIUtilityx.CentredRect(m_walkthroughMenu.screenshotFullSize);
				GUI.Label(screenshotRect, string.Empty, m_walkthroughMenu.screenshotFullStyle);
				GUI.DrawTexture(screenshotRect, m_currentWalkthroughPage.screenshots[m_currentImage]);	
			}
			
			// Menu navigation. Draw blank buttons and set events.
			if (BlankButton(m_walkthroughMenu.navigationCentrePosition, m_walkthroughMenu.navigationButtonSize))
			{
				// Close the walkthrough.
				CurrentPage = m_firstPage - 1;
			}
			// Previous and next step through CurrentPage, which turns a step out of range into a
			// return to the menu.
			if (BlankButton(m_walkthroughMenu.navigationLeftPosition, m_walkthroughMenu.navigationButtonSize))
			{
				// Go to the previous page.
				CurrentPage--;
			}
			if (BlankButton(m_walkthroughMenu.navigationRightPosition, m_walkthroughMenu.navigationButtonSize))
			{
				// Go to the next page.
				CurrentPage++;
			}
		}
	}
	
	protected bool BlankButton(Vector2 position, Vector2 size)
	{
		// Every button has no text and uses the menu's shared button style over artwork drawn
		// elsewhere.
		return GUI.Button(Rectx.MakeRect(position, size), string.Empty, m_walkthroughMenu.buttonStyle);	
	}
}
