// Stand-in for Prime31's StoreKit plug-in (StoreKitProduct): one product of the App Store's answer
// to StoreKitBinding.requestProductData. This stand-in carries only the product's identifier.

public class StoreKitProduct
{
	public string productIdentifier;
}
