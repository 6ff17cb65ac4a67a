/*
 * Runs the in-app purchase screen that unlocks the full version. Start subscribes to the
 * StoreKitManager events and asks for the product whose ID is read from a text file. The callbacks
 * move m_purchaseState, and OnGUI draws a waiting, buy, or can't-buy layout for the current state.
 * A successful purchase sets the static Unlocked flag, saves settings and loads NextSceneName.
 * Leaving with the "Not yet" or "Back to Title" buttons loads the title scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class FullVersionUpgrade : MonoBehaviour 
{
    /// <summary>
    /// Relative to Application.dataPath; ReadFullVersionProductID joins the two with the platform
    /// directory separator.
    /// </summary>
    private const string m_productIdPath = "TextAssets/fullVersionProductId.txt";
    
    /// <summary>
    /// Finished draws nothing in OnGUI; it is set once a scene load has begun.
    /// </summary>
    public enum PurchaseState
    {
        Verifying,
        CanPurchase,
        Purchasing,
        Finished,
		CantPurchase,
        FailedPurchase
    }
	
	protected static FullVersionUpgrade m_instance;
	protected static string m_fullVersionProductId;
	
    /// <summary>
    /// Read lazily from the file on first access. If the read fails, the ID stays null and the next
    /// access tries again.
    /// </summary>
    public static string ProductId
    {
        get
        {
            if ( m_fullVersionProductId == null )
            {
                ReadFullVersionProductID();
            }
            return m_fullVersionProductId;
        }
    }

	public GUISkin m_guiSkin;
	public Rect m_buttonRect = new Rect( 30f, 586f, 963f, 155f );
	public Texture m_waitIcon;
	public Rect m_waitIconRect = new Rect( 480f, 600f, 64f, 64f );
	protected PurchaseState m_purchaseState = PurchaseState.Verifying;
    protected string m_failedPurchaseString = string.Empty;

    /// <summary>
    /// Only the first line of the file is used as the product ID.
    /// </summary>
    protected static void ReadFullVersionProductID()
    {
        string fullVersionProductIdPath = Application.dataPath + System.IO.Path.DirectorySeparatorChar + m_productIdPath;
        System.IO.FileInfo fileInfo = new System.IO.FileInfo( fullVersionProductIdPath );
        if( fileInfo.Exists == false )
        {
            Debug.LogError( "Could not find " + fullVersionProductIdPath + "! null and incorrect values used all around!" );
            return;
        }
                
        try
        {
            System.IO.StreamReader reader = fileInfo.OpenText();
            m_fullVersionProductId = reader.ReadLine();
            reader.Close();
			// ReadLine returns null when the file is empty.
			if ( m_fullVersionProductId == null )
            {
                Debug.LogError( "Could not read product ID from " + fullVersionProductIdPath + "!" );
                return;
			}
        }
        catch( System.Exception e )
        {
            Debug.LogError( "Could not read " + fullVersionProductIdPath + ": " + e.ToString() );
        }
    }

    /// <summary>
    /// The state starts at Verifying, so the waiting GUI shows until productListReceived or
    /// productListRequestFailed changes it.
    /// </summary>
    protected void Start() 
	{
		m_instance = this;
        StoreKitManager.purchaseSuccessful += purchaseSuccessful;
        StoreKitManager.purchaseCancelled += purchaseCancelled;
        StoreKitManager.purchaseFailed += purchaseFailed;
        StoreKitManager.productListReceived += productListReceived;
        StoreKitManager.productListRequestFailed += productListRequestFailed;
        StoreKitManager.restoreTransactionsFailed += restoreTransactionsFailed;
        StoreKitManager.restoreTransactionsFinished += restoreTransactionsFinished;
        StoreKitBinding.requestProductData( ProductId );
    }

    /// <summary>
    /// Unsubscribes the same handlers Start added, so the static events hold no reference to a
    /// destroyed component.
    /// </summary>
    protected void OnDestroy()
    {
        m_instance = null;
        StoreKitManager.purchaseSuccessful -= purchaseSuccessful;
        StoreKitManager.purchaseCancelled -= purchaseCancelled;
        StoreKitManager.purchaseFailed -= purchaseFailed;
        StoreKitManager.productListReceived -= productListReceived;
        StoreKitManager.productListRequestFailed -= productListRequestFailed;
        StoreKitManager.restoreTransactionsFailed -= restoreTransactionsFailed;
        StoreKitManager.restoreTransactionsFinished -= restoreTransactionsFinished;
    }
    
    protected void OnGUI()
    {
		GUI.skin = m_guiSkin;
		
        switch ( m_purchaseState )
        {
            case PurchaseState.Verifying:
				WaitingGUI();
                break;
                
            case PurchaseState.CanPurchase:
				CanPurchaseGUI();
                break;

            case PurchaseState.Purchasing:			
            	WaitingGUI();
                break;
				
			case PurchaseState.CantPurchase:
				CantPurchaseGUI();
				break;
                
            // A failed purchase shows the buy layout again, with m_failedPurchaseString saying
            // what went wrong.
            case PurchaseState.FailedPurchase:			
            	CanPurchaseGUI();
                break;
        }
    }

	/// <summary>
	/// Shows a label and a spinning icon.
	/// </summary>
	protected void WaitingGUI()
	{
        GUILayout.BeginArea( m_buttonRect );
			GUILayout.Space( 90 );
			GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Label( "Waiting for Store...");
				GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();					
        GUILayout.EndArea( );
		
		// The angle is -Time.time * 300, about 300 degrees per second. The pivot is the icon's
		// centre: the default rect (480, 600, 64, 64) gives (512, 632).
		GUIUtility.RotateAroundPivot( -Time.time * 300f, new Vector2( m_waitIconRect.x + m_waitIconRect.width / 2f, m_waitIconRect.y + m_waitIconRect.height / 2f ) );
		GUI.DrawTexture( m_waitIconRect, m_waitIcon );	
	}
	
	/// <summary>
	/// The top row holds the unlock button. The bottom row holds "Not yet", the failure message and
	/// "Already Paid?".
	/// </summary>
	protected void CanPurchaseGUI()
	{
        GUILayout.BeginArea( m_buttonRect );
            GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
                if( GUILayout.Button( "", "UnlockButton" ) )
                {
                    Debug.Log( "Contacting store for purchase..." );
                    StoreKitBinding.purchaseProduct( ProductId, 1 );
                    // Switches to the waiting GUI until a StoreKit callback sets the next state.
                    m_purchaseState = PurchaseState.Purchasing;
                }
				GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            
            GUILayout.FlexibleSpace();

            GUILayout.BeginHorizontal();
                if( GUILayout.Button( "Not yet" ) )
                {
                    Debug.Log( "Not yet" );
                    SceneLoader.LoadSceneThroughWhite( TitleSceneName );
                    m_purchaseState = PurchaseState.Finished;
                }
				GUILayout.FlexibleSpace();
                GUILayout.Label( m_failedPurchaseString );
				GUILayout.FlexibleSpace();
                if( GUILayout.Button( "Already Paid?" ) )
                {
                    Debug.Log( "already paid!" );
                    StoreKitBinding.restoreCompletedTransactions();
                    // The outcome comes later from the restore and purchase callbacks.
                    m_purchaseState = PurchaseState.Purchasing;
                }
            GUILayout.EndHorizontal();
        GUILayout.EndArea( );
	}

	/// <summary>
	/// Shown after the product list request fails; the only way on is back to the title scene.
	/// </summary>
	protected void CantPurchaseGUI()
	{
        GUILayout.BeginArea( m_buttonRect );
			GUILayout.Space( 20 );
			GUILayout.BeginHorizontal();
				GUILayout.Space( 90 );
				GUILayout.Label( "Unable to purchase. Make sure your internet connection is active and that you have permission to make in-app purchases.");
				GUILayout.Space( 90 );
			GUILayout.EndHorizontal();
			
			GUILayout.FlexibleSpace();
			
			GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				if( GUILayout.Button( "Back to Title" ) )
                {
                    Debug.Log( "Not yet" );
                    SceneLoader.LoadSceneThroughWhite( TitleSceneName );
                    m_purchaseState = PurchaseState.Finished;
                }
				GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        GUILayout.EndArea( );
	}

    /// <summary>
    /// Only the first product returned is checked. An empty list or a different ID leaves the state
    /// at Verifying.
    /// </summary>
    protected void productListReceived( List<StoreKitProduct> productList )
    {
        Debug.Log( "total productsReceived: " + productList.Count );
        
        if( productList.Count > 0 )
        {
            Debug.Log( "product id 0: " + productList[0].productIdentifier );
            if( productList[0].productIdentifier == ProductId )
            {
                m_purchaseState = PurchaseState.CanPurchase;
            }
        }
    }
    
    protected void productListRequestFailed( string error )
    {
        Debug.Log( "productListRequestFailed: " + error );
        m_purchaseState = PurchaseState.CantPurchase;
    }
	
    protected void purchaseFailed( string error )
    {
        Debug.Log( "purchase failed with error: " + error );
        m_failedPurchaseString = "Purchase failed. Please try again.";
        m_purchaseState = PurchaseState.FailedPurchase;
    }
    
    /// <summary>
    /// A cancel goes back to the buy layout without setting a new message.
    /// </summary>
    protected void purchaseCancelled( string error )
    {
        Debug.Log( "purchase cancelled with error: " + error );
        m_purchaseState = PurchaseState.CanPurchase;
    }
    
    /// <summary>
    /// Acts only on the first matching purchase with a quantity of at least 1. Later calls while
    /// Unlocked is set are ignored.
    /// </summary>
    protected void purchaseSuccessful( string productIdentifier, string receipt, int quantity )
    {
        Debug.Log( "purchased product: " + productIdentifier + ", quantity: " + quantity );
        if ( !Unlocked && productIdentifier == ProductId && quantity >= 1 )
        {
            Debug.Log( "Unlocking game and returning to " );
            // Unlocked is only a static property here; GameSettings.SaveSettings is called right
            // after it is set.
            Unlocked = true;
            GameSettings.SaveSettings();
            SceneLoader.LoadSceneThroughWhite( NextSceneName );
            m_purchaseState = PurchaseState.Finished;
        }
    }
    
    protected void restoreTransactionsFailed( string error )
    {
        Debug.Log( "restore transactions failed with error : " + error );
        m_failedPurchaseString = "Error looking up purchase record. Please try again.";
        m_purchaseState = PurchaseState.FailedPurchase;
    }
    
    /// <summary>
    /// purchaseSuccessful is the only callback that sets Finished. If the state is not Finished
    /// when the restore ends, no matching purchase is taken to have been restored.
    /// </summary>
    protected void restoreTransactionsFinished()
    {
        Debug.Log( "restore transactions finished" ) ;
        if ( m_purchaseState != PurchaseState.Finished ) 
        {
            m_failedPurchaseString = "No purchase record found. Please try again.";
            m_purchaseState = PurchaseState.FailedPurchase;
        }
    }
    
    public static bool Unlocked
    {
        get;
        set;
    }
    
    public static string PayWallSceneName
    {
        get { return "Pay Wall"; }
    }
    
    public static string TitleSceneName
    {
        get { return "Title"; }
    }
    
    /// <summary>
    /// Written from outside with the scene to load after a successful purchase; only this class can
    /// read it.
    /// </summary>
    public static string NextSceneName
    {
        protected get;
        set;
    }
}
