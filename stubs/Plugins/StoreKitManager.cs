// Stand-in for Prime31's StoreKit plug-in (StoreKitManager): the object that receives the store's
// answers and raises them as events. This stand-in reaches no store: StoreKitBinding queues its
// answers here and they are raised in this object's next Update, on the main thread, never inside
// the call that asked, as the plug-in's native callbacks arrive. The object also holds a test's
// approval of the next purchase, so the approval goes with the object when the world is reset.
using UnityEngine;
using System.Collections.Generic;

public class StoreKitManager : MonoBehaviour
{
	public delegate void ProductPurchasedEventHandler( string productIdentifier, string receipt, int quantity );
	public delegate void ProductListReceivedEventHandler( List<StoreKitProduct> productList );
	public delegate void StoreKitErrorEventHandler( string error );
	public delegate void StoreKitEmptyEventHandler();

	// Fired when the requested product list returns
	public static event ProductListReceivedEventHandler productListReceived;
	// Fired when requesting product data fails
	public static event StoreKitErrorEventHandler productListRequestFailed;
	// Fired when a product is successfully paid for
	public static event ProductPurchasedEventHandler purchaseSuccessful;
	// Fired when a product purchase fails
	public static event StoreKitErrorEventHandler purchaseFailed;
	// Fired when a product purchase is cancelled by the user or system
	public static event StoreKitErrorEventHandler purchaseCancelled;
	// Fired when all transactions from the user's purchase history have been restored
	public static event StoreKitEmptyEventHandler restoreTransactionsFinished;
	// Fired when an error is encountered while restoring transactions
	public static event StoreKitErrorEventHandler restoreTransactionsFailed;

	// one answer of the store, waiting for the next Update
	protected delegate void StoreAnswer();

	protected static StoreKitManager s_instance;
	protected List<StoreAnswer> m_answers = new List<StoreAnswer>();
	protected bool m_approveNextPurchase;

	#region Answers (queued by StoreKitBinding)

	internal static void QueueProductListReceived( List<StoreKitProduct> productList )
	{
		Queue( delegate()
		{
			if( productListReceived != null )
			{
				productListReceived( productList );
			}
		} );
	}

	internal static void QueueProductListRequestFailed( string error )
	{
		Queue( delegate()
		{
			if( productListRequestFailed != null )
			{
				productListRequestFailed( error );
			}
		} );
	}

	internal static void QueuePurchaseSuccessful( string productIdentifier, string receipt, int quantity )
	{
		Queue( delegate()
		{
			if( purchaseSuccessful != null )
			{
				purchaseSuccessful( productIdentifier, receipt, quantity );
			}
		} );
	}

	internal static void QueuePurchaseFailed( string error )
	{
		Queue( delegate()
		{
			if( purchaseFailed != null )
			{
				purchaseFailed( error );
			}
		} );
	}

	internal static void QueueRestoreTransactionsFinished()
	{
		Queue( delegate()
		{
			if( restoreTransactionsFinished != null )
			{
				restoreTransactionsFinished();
			}
		} );
	}

	#endregion

	#region The approval of the next purchase (StoreKitBinding.ApproveNextPurchaseForTest)

	internal static void Approve()
	{
		Instance.m_approveNextPurchase = true;
	}

	// true once after an approval; a purchase uses it up
	internal static bool TakeApproval()
	{
		if( s_instance == null )
		{
			return false;
		}
		bool approved = s_instance.m_approveNextPurchase;
		s_instance.m_approveNextPurchase = false;
		return approved;
	}

	#endregion

	// the plug-in's object is made on first use and kept across scenes
	protected static StoreKitManager Instance
	{
		get
		{
			if( s_instance == null )
			{
				GameObject go = new GameObject( "StoreKitManager" );
				s_instance = go.AddComponent<StoreKitManager>();
				DontDestroyOnLoad( go );
			}
			return s_instance;
		}
	}

	protected static void Queue( StoreAnswer answer )
	{
		Instance.m_answers.Add( answer );
	}

	protected void Update()
	{
		if( m_answers.Count == 0 )
		{
			return;
		}

		// answers queued while these are raised wait for the next Update
		StoreAnswer[] answers = m_answers.ToArray();
		m_answers.Clear();
		foreach( StoreAnswer answer in answers )
		{
			answer();
		}
	}

	protected void OnDestroy()
	{
		m_answers.Clear();
		m_approveNextPurchase = false;
		if( s_instance == this )
		{
			s_instance = null;
		}
	}
}
