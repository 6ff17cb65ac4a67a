using System;
using UnityEngine;

[System.Serializable]
public class JournalPage
{
	public string m_spriteName;
	public string m_var;
	public int m_tiebreaker;
	
	/// <summary>
	/// -1 means the page has not been obtained. Otherwise this is its position in the journal
	/// ordering, renumbered 0, 1, 2… by SortJournal.
	/// </summary>
	protected int m_recency = -1;
	public int Recency
	{
		get { return m_recency; }
		set { m_recency = value; }
	}

	public SpriteUV FetchSpriteUV()
	{
		// Expects a prefab at Resources/JournalPages/<m_spriteName> carrying a Sprite component.
		GameObject asset = (GameObject)Resources.Load( "JournalPages/" + m_spriteName );
		return asset.GetComponent<Sprite>().m_spriteUV;
	}
}

/// <summary>
/// The player's book: a singleton that shows the journal, map and quest tabs,
/// the current challenge's hint, and saves the journal page ordering with the profile.
/// </summary>
public class Book : MonoBehaviour, IStateListener, IProfileData
{
	/// <summary>
	/// The page-sized sprite whose image is changed for each tab.
	/// </summary>
	public Sprite m_backgroundSprite;
	
	/// <summary>
	/// The background sprite for the map tab.
	/// </summary>
	public SpriteUV m_mapBackground;
	
	/// <summary>
	/// The background sprite for the journal tab.
	/// </summary>
	public SpriteUV m_journalBackground;
	
	/// <summary>
	/// The background sprite for the quest tab.
	/// </summary>
	public SpriteUV m_questBackground;
	
	/// <summary>
	/// A link to the thaometer component of the Book prefab, just so we can update its tier.
	/// </summary>
	public Thaumometer m_bookThaumometer;
	
	/// <summary>
	/// A GameObject that collects the many GUI elements that show hints.
	/// </summary>
	public GameObject m_hintElements;
	public OnGUIText m_hintText;
	
	/// <summary>
	/// What tab does pressing on the journal takes you to.
	/// </summary>
	public BookTabButton m_journalTabButton;
	
	/// <summary>
	/// What tab does pressing on the map tab take you to
	/// </summary>
	public BookTabButton m_mapTabButton;
	
	/// <summary>
	/// What tab does pressing on the quest tab take you to
	/// </summary>
	public BookTabButton m_questTabButton;
	
	/// <summary>
	/// The collected diminishing symbols that go on the map.
	/// </summary>
	public GameObject m_mapItems;
	
	/// <summary>
	/// The collected pages that we go through upon rescuing collectibles.
	/// </summary>
	public GameObject m_journalItems;
	
	/// <summary>
	/// The collected bookmark symbols that go on the quest stuff.
	/// </summary>
	public GameObject m_questItems;
	
	public AudioClip m_bookOpenSound;
	
	public AudioClip m_bookCloseSound;
	
	public AudioClip[] m_pageTurnSound;
	
	/// <summary>
	/// A sprite object we activate when a mouse is hovering over a map item.
	/// </summary>
	public Sprite m_mapBubble;
	
	public JournalPage[] m_journalPageData;
	public GameObject m_nextPageButton;
	public GameObject m_prevPageButton;
	public GUISkin m_guiSkin;
	public Rect m_mapLabelRect;
	
	public Sprite m_journalLockSprite;
	public GameObject m_mapLock;
	public GameObject m_questLock;
	public SpriteUV m_journalLockSpriteUV;
	public ParticleEmitter m_journalLockParticleEmitter;
	
	private static bool s_bookVisibility;
	private static BookTab s_currentTab;
	private static Book s_instance;
	
	private static int s_pageMax;
	private static int s_currentPage;
	
	private bool m_mapAreaActive;
	private string m_bubbleText;
	
	
	/// <summary>
	/// Gets or sets a value indicating whether this instance is open. If setting to true,
	/// also set the tab to either journal, map or quest.
	/// </summary>
	public static bool Open
	{
		get { return s_bookVisibility; }
		// The sound, animation and show/hide only run on an actual change. Setting true while
		// already open still refreshes the hint.
		set
		{
			// This shouldn't be happening.
			if( s_instance == null )
			{
				Debug.LogWarning( "Trying to open/close book, but there's no instance yet." );
			}
			if (value == true)
			{
				UpdateHintDisplay();
			}

			// Opening needs s_instance set; the warning above does not stop the accesses below.
			if( value && !s_bookVisibility )
			{
				AudioManager.PlaySFX( s_instance.m_bookOpenSound );
				ShowBook();
				// Before the tutorial fixes the book, the map and quest tabs stay covered by their
				// locks.
				if ( BookIsFixed ) {
					BookButton.AnimateBookOpen();
					s_instance.m_mapLock.SetActiveRecursively(false);
					s_instance.m_questLock.SetActiveRecursively(false);
				}
				else {
					s_instance.m_mapLock.SetActiveRecursively(true);
					s_instance.m_questLock.SetActiveRecursively(true);
				}
			}
			if( !value && s_bookVisibility)
			{
				AudioManager.PlaySFX( s_instance.m_bookCloseSound );
				if( BookIsFixed ) {
					BookButton.AnimateBookClosed();
				}
				HideBook();
			}
		}
	}

	
	/// <summary>
	/// This method just checks a state value which is set by the tutorial
	/// (or could be set by a decent function).
	/// </summary>
	/// <value><c>true</c> if book is fixed; otherwise, <c>false</c>.</value>
	public static bool BookIsFixed
	{
		get
		{
			return StateManager.GetBool( "Hub_AssemblyMG_BookFixed" );
		}
	}
	
	/// <summary>
	/// This property exists only to make it easy for book button to show that
	/// there are new entries in the journal.
	/// </summary>
	/// <value><c>true</c> if journal has unread entries; otherwise, <c>false</c>.</value>
	public static bool JournalHasUnreadEntries {
		// Pages are indexed 0 to s_pageMax-1. With 3 pages obtained and highest read 1, 1 < 2
		// means there are unread entries.
		get { return StateManager.GetInt("Book_HighestPageNumberRead") < s_pageMax - 1; }
	}
	
	/// <summary>
	/// Gets or sets the current tab. If setting to map, you'll want to set the icon and label
	/// that will be displayed in the map bubble. If the book is open, the book's page-sized
	/// sprite to the associated tab.
	/// </summary>
	/// <value>The current tab.</value>
	public static BookTab CurrentTab
	{
		get { return s_currentTab; } 
		
		set
		{
			// Sets common fields: these will be correct regardless of the number of tabs.
			if( s_currentTab != value )
			{
				// Until the book is fixed, any tab change is forced to the journal on page 1,
				// whatever value was requested.
				if (BookIsFixed) {
					s_currentTab = value;
					// If the tab change was initiated by the book tab buttons.
					if( s_bookVisibility )
					{
						AudioManager.PlaySFX( s_instance.m_pageTurnSound );
					}
				} else {
					s_currentTab = BookTab.JOURNAL;
					s_currentPage = 1; // Easier this way, doesn't make sense yet.
				}
				UpdateTab();
			}
		}
	}
	
	/// <summary>
	/// Resets the and hide.
	/// </summary>
	public static void ResetAndHide()
	{
		if (s_instance != null)
		{
			Debug.Log("Resetting challenge to null.");
			// With the book unfixed this also forces page 1.
			CurrentTab = BookTab.JOURNAL;
			CurrentChallenge = null;
			HideBook();
		}
	}
	
	/// <summary>
	/// Needed for popup messages
	/// </summary>
	public static ChallengeNode CurrentChallenge { get; set; }

	public static void MapAreaHovered( SpriteUV icon, string textKey )
	{
		// This must be called every frame to keep the bubble up; Update clears it on the first
		// frame without a call.
		s_instance.m_mapAreaActive = true;
		s_instance.m_mapBubble.SetSpriteUV( icon );
		s_instance.m_bubbleText = LocalText.Get( textKey );
	}
	
	public static void NextPage()
	{
		// Stops at the last obtained page. With no pages s_pageMax-1 is -1, so nothing turns.
		if( s_currentPage >= s_pageMax - 1 )
		{
			return;
		}
		AudioManager.PlaySFX( s_instance.m_pageTurnSound );
		s_currentPage++;
		s_instance.LoadCurrentJournalPage();
	}


	
	public static void PrevPage()
	{
		if( s_currentPage <= 0 )
		{
			return;
		}
		AudioManager.PlaySFX( s_instance.m_pageTurnSound );
		s_currentPage--;
		s_instance.LoadCurrentJournalPage();
	}
	
	public static void LoadOrderingFromArray( string[] data )
	{
		if( s_instance == null )
		{
			Debug.Log( "There is no instance of the Book, and the pages are trying to be sorted." );
			return;
		}
		// A page's index in the saved array becomes its recency. Only pages already obtained, with
		// Recency >= 0 set by OnStateChange, accept it. If a name repeats, its later index wins.
		for( int i = 0; i < data.Length; i++ )
		{
			// I hope this is fast enough...?
			JournalPage page = Array.Find( s_instance.m_journalPageData, delegate( JournalPage jp )
			{
				return jp.m_spriteName == data[ i ];
			} );
			if( page != null && page.Recency >= 0 )
			{
				page.Recency = i;
			}
			else
			{
				Debug.LogWarning( "Journal entry " + data[ i ] + " not yet obtained or not valid" );
			}
		}
		
		// Sorting renumbers the recencies, so gaps left by skipped names close up.
		s_instance.SortJournal();
	}
	
	public static string[] OrderingToArray()
	{
		// After SortJournal, the first s_pageMax entries are exactly the obtained pages in display
		// order.
		string[] data = new string[ s_pageMax ];
		for( int i = 0; i < s_pageMax; i++ )
		{
			data[ i ] = s_instance.m_journalPageData[ i ].m_spriteName;
		}
		return data;
	}
	
	private static void HideBook()
	{
		s_bookVisibility = false;
		// Deactivating the object also stops this component's Update and OnGUI until it is shown
		// again.
		s_instance.gameObject.SetActiveRecursively( false );
	}

	private static void ShowBook()
	{
		s_instance.m_bookThaumometer.UpdateSprites( Thaumometer.CurrentLevel );
		// Must be set before UpdateTab, which does nothing while the book is closed.
		s_bookVisibility = true;
		s_instance.gameObject.SetActiveRecursively( true );
		UpdateTab();
		UpdateHintDisplay();
	}
	
	/// <summary>
	/// Show the map items, use is just for the tabs
	/// </summary>
	/// <value>
	/// <c>true</c> to show; otherwise, <c>false</c>.
	/// </value>
	private static bool MapShown
	{
		set
		{
			s_instance.m_mapItems.SetActiveRecursively( value );
		}
	}
	
	/// <summary>
	/// Show the journal items, use is just for the tabs
	/// </summary>
	/// <value>
	/// <c>true</c> to show; otherwise, <c>false</c>.
	/// </value>
	private static bool JournalShown
	{
		set
		{
			s_instance.m_journalItems.SetActiveRecursively( value );
		}
	}
	
	/// <summary>
	/// Show the quest items, use is just for the tabs
	/// </summary>
	/// <value>
	/// <c>true</c> to show; otherwise, <c>false</c>.
	/// </value>
	private static bool QuestShown
	{
		set
		{
			s_instance.m_questItems.SetActiveRecursively( value );
		}
	}
	
	/// <summary>
	/// Updates the display of the hint dialog. 
	/// Takes the CurrentChallenge's hint.
	/// </summary>
	private static void UpdateHintDisplay()
	{
		if (CurrentChallenge != null && !CurrentChallenge.Complete)
		{
	        s_instance.m_hintElements.SetActiveRecursively( true );
	        s_instance.m_hintText.Text = CurrentChallenge.Hint;
		}
		else
		{
	        // A completed challenge is dropped, so its hint is not shown on later opens.
	        CurrentChallenge = null;
			s_instance.m_hintElements.SetActiveRecursively( false );
		}
	}
	
	
	/// <summary>
	/// Updates the tab.
	/// </summary>
	private static void UpdateTab()
	{
		// The tab chosen while closed is applied by ShowBook on the next open.
		if(!Open)
		{
			return;
		}
		// Change sprites here.
		switch( s_currentTab )
		{
			// Sets up the book for the Journal tab.
			case BookTab.JOURNAL:
				MapShown = false;
				JournalShown = true;
				QuestShown = false;
				s_instance.m_journalTabButton.Lit = true;
				s_instance.m_mapTabButton.Lit = s_instance.m_questTabButton.Lit = false;
				s_instance.m_backgroundSprite.SetSpriteUV( s_instance.m_journalBackground );
				s_instance.LoadCurrentJournalPage();
				
				break;
			// Sets up the book for the Map tab.
			case BookTab.MAP:
				MapShown = true;
				JournalShown = false;
				QuestShown = false;
				s_instance.m_mapTabButton.Lit = true;
				s_instance.m_questTabButton.Lit = s_instance.m_journalTabButton.Lit = false;
				s_instance.m_backgroundSprite.SetSpriteUV( s_instance.m_mapBackground );
				break;
			// Sets up the book for the Quest tab.
			case BookTab.QUEST:
				MapShown = false;
				JournalShown = false;
				QuestShown = true;
				s_instance.m_questTabButton.Lit = true;
				s_instance.m_mapTabButton.Lit = s_instance.m_journalTabButton.Lit = false;
				s_instance.m_backgroundSprite.SetSpriteUV( s_instance.m_questBackground );
				break;
			default:
				Debug.LogError( "Book is on an unknown tab." );
				break;
		}
	}
	
	public void OnStateChange()
	{
		for( int i = 0; i < m_journalPageData.Length; i++ )
		{
			JournalPage jp = m_journalPageData[ i ];
			if( !StateManager.GetBool( jp.m_var ) )
			{
				// A page whose state variable is false counts as not obtained.
				jp.Recency = -1;
			}
			else if( jp.Recency < 0 )
			{
				// A newly obtained page gets s_pageMax, which sorts after every existing page. Two
				// pages obtained at once both get it, and m_tiebreaker orders them.
				jp.Recency = s_pageMax;
			}
		}
		
		SortJournal();
	}
	
	protected void Awake()
	{
		if( s_instance != null )
		{
			Debug.LogWarning( "Multiple instances of Book singleton." );
		}
		else
		{
			s_instance = this;
		}
		
		foreach( JournalPage jp in m_journalPageData )
		{
			// Any change to a page's variable calls OnStateChange, which resorts the journal.
			StateManager.Subscribe( jp.m_var, this );
		}
		UserProfile.RegisterData( this );
	}
	
	private void Start()
	{
		OnStateChange();
	}
	
	
	private void Update()
	{
		// One-frame flag: it is set by MapAreaHovered and consumed here, so the bubble vanishes as
		// soon as the hovering stops.
		if( m_mapAreaActive )
		{
			m_mapAreaActive = false;
		}
		else
		{
			m_mapBubble.SetSpriteUV( null );
			m_bubbleText = string.Empty;
		}
	}
	
	private void OnGUI()
	{
		if( CurrentTab == BookTab.MAP )
		{
			GUI.skin = m_guiSkin;
			GUI.Label( m_mapLabelRect, m_bubbleText );
		}
	}
	
	protected void SortJournal()
	{
		// This sorts the array in-place and defines what sorting entails.
		Array.Sort( m_journalPageData, delegate( JournalPage a, JournalPage b )
		{
			// Obtained pages come first, ascending by recency with m_tiebreaker on equal values.
			// Unobtained pages, with negative recency, go to the end.
			if( a.Recency < 0 )
			{
				if( b.Recency < 0 )
				{
					return 0;
				}
				return 1;
			}
			else if( b.Recency < 0 )
			{
				return -1;
			}
			else if ( a.Recency == b.Recency )
			{
				return a.m_tiebreaker.CompareTo( b.m_tiebreaker );
			}
			return a.Recency.CompareTo( b.Recency );
		} );

		// Fix the recencies now that they are ordered and sane, and count the number of pages
		// we expect to load.
		s_pageMax = 0;
		foreach( JournalPage jp in m_journalPageData )
		{
			if( jp.Recency >= 0 )
			{
				jp.Recency = s_pageMax;
				s_pageMax++;
			}
			else
			{
				// Unobtained pages are sorted last, so the first negative recency ends the
				// obtained run. Recencies 0, 2, 5, -1 become 0, 1, 2 with s_pageMax 3.
				break;
			}
		}
		
		// Load the last page.
		s_currentPage = s_pageMax - 1;
	}
	
	protected void LoadCurrentJournalPage()
	{
		if ( BookIsFixed )
		{
			if ( StateManager.GetBool( "Book_Lock_Removed" ) )
			{
				m_journalLockSprite.gameObject.layer = Layer.IgnoreRaycast;
				m_journalLockSprite.SetSpriteUV( null );
			}
			else
			{
				// The first load after the book is fixed jumps to page 1 and plays the lock
				// removal. The stored flag makes this happen once.
				s_currentPage = 1;
				// Turn off the lock if the book is fixed.
				m_journalLockParticleEmitter.Emit();
				m_journalLockSprite.FadeToSpriteUV( null, 1f);
				m_journalLockSprite.gameObject.layer = Layer.IgnoreRaycast;
				StateManager.Set( "Book_Lock_Removed", true );
			}
		}
		else if( s_currentPage == 1 )
		{
			// Turn on the lock if the page to be shown is number 1 and the book is not fixed
			m_journalLockSprite.gameObject.layer = Layer.Default;
			m_journalLockSprite.SetSpriteUV( m_journalLockSpriteUV );
		}
		// Turn off the lock if the page to be shown is NOT number 1 
		else
		{
			m_journalLockSprite.gameObject.layer = Layer.IgnoreRaycast;
			m_journalLockSprite.SetSpriteUV( null );
		}
		
		// Change the sprite to show the page just loaded
		if( s_currentPage >= 0 && s_currentPage < s_pageMax )
		{
			m_journalItems.GetComponent<Sprite>().FadeToSpriteUV( m_journalPageData[ s_currentPage ].FetchSpriteUV(), 0.2f );
		}
		else
		{
			m_journalItems.GetComponent<Sprite>().SetSpriteUV( null );
		}
		
		// Save the page being loaded to state value highest page read
		int highestPageRead = StateManager.GetInt("Book_HighestPageNumberRead");
		// The highest page read only ever increases.
		if (s_currentPage > highestPageRead) {
			StateManager.Set("Book_HighestPageNumberRead",s_currentPage);
		}
		// Deinitialize all other journal entries.
		Resources.UnloadUnusedAssets();		// Unused assets calls the GC, and unloads anything not currently used.
	
		if( s_currentPage < (s_pageMax - 1) )
		{
			m_nextPageButton.SetActiveRecursively( true );
		}
		else
		{
			m_nextPageButton.SetActiveRecursively( false );
		}
		if( s_currentPage > 0 )
		{
			m_prevPageButton.SetActiveRecursively( true );
		}
		else
		{
			m_prevPageButton.SetActiveRecursively( false );
		}
	}
	
	public string FileName
	{
		get { return "journal"; }
	}
	
	public string[] SaveToStrings()
	{
		return OrderingToArray();
	}
	
	public void LoadFromStrings( string[] strings )
	{
		// The tab and challenge are reset and the book hidden before the ordering is applied.
		ResetAndHide();
		LoadOrderingFromArray( strings );
	}
}
