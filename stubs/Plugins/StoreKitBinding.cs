// Stand-in for Prime31's StoreKit plug-in (StoreKitBinding): the calls to the App Store. This
// stand-in reaches no store and takes no payment. It answers as a store that sells the product to a
// player who has never paid: the product list holds the products asked for, a purchase fails, a
// restore finishes with nothing restored. The answers arrive later through StoreKitManager's events.
// Only a test's own call to ApproveNextPurchaseForTest makes the next purchase succeed; the approval
// is kept on the plug-in's object, so a purchase uses it up and a reset of the world clears it.
using System.Collections.Generic;

public class StoreKitBinding
{
	// Requests the products; productIdentifiers is a comma separated list of ids
	public static void requestProductData( string productIdentifiers )
	{
		List<StoreKitProduct> products = new List<StoreKitProduct>();
		if( productIdentifiers != null )
		{
			foreach( string id in productIdentifiers.Split( ',' ) )
			{
				string productIdentifier = id.Trim();
				if( productIdentifier.Length > 0 )
				{
					StoreKitProduct product = new StoreKitProduct();
					product.productIdentifier = productIdentifier;
					products.Add( product );
				}
			}
		}
		if( products.Count == 0 )
		{
			StoreKitManager.QueueProductListRequestFailed( "No product identifiers given" );
			return;
		}
		StoreKitManager.QueueProductListReceived( products );
	}

	// Purchases the given quantity of the product: fails, unpaid, unless a test approved it
	public static void purchaseProduct( string productIdentifier, int quantity )
	{
		bool approved = StoreKitManager.TakeApproval();

		if( string.IsNullOrEmpty( productIdentifier ) || quantity < 1 )
		{
			StoreKitManager.QueuePurchaseFailed( "Invalid product identifier or quantity" );
		}
		else if( approved )
		{
			StoreKitManager.QueuePurchaseSuccessful( productIdentifier, "approved by test", quantity );
		}
		else
		{
			StoreKitManager.QueuePurchaseFailed( "Cannot connect to iTunes Store" );
		}
	}

	// Restores the player's earlier purchases: there are none
	public static void restoreCompletedTransactions()
	{
		StoreKitManager.QueueRestoreTransactionsFinished();
	}

	// For tests only: the next purchaseProduct (and only that one) ends in purchaseSuccessful
	public static void ApproveNextPurchaseForTest()
	{
		StoreKitManager.Approve();
	}
}
