// Stand-in for the Android in-app billing plug-in's calls (IABAndroid): there is no store here, so it
// answers as an unpaid device would. Billing reports itself supported, and every purchase ends
// cancelled (through IABAndroidManager, a frame later, as the store would answer); what the game
// hands it is recorded.
using System.Collections.Generic;

/// <summary>
/// The billing calls.
/// </summary>
public static class IABAndroid {
	/// <summary>The public key given to init.</summary>
	public static string PublicKey { get; private set; }
	/// <summary>Each confirmPurchase argument, in order.</summary>
	public static readonly List<string> ConfirmedPurchases = new List<string>();
	/// <summary>How often stopBillingService was called.</summary>
	public static int BillingServiceStops { get; private set; }

	public static void init(string publicKey) {
		PublicKey = publicKey;
	}

	/// <summary>Answers at once through billingSupportedEvent: billing is supported.</summary>
	public static void startCheckBillingAvailableRequest() {
		IABAndroidManager.BillingSupported(true);
	}

	/// <summary>Nothing is bought: purchaseCancelledEvent answers in the next frame with the reason.</summary>
	public static void purchaseProduct(string productId) {
		IABAndroidManager.Post(() => IABAndroidManager.PurchaseCancelled("Purchase of " + productId + " cancelled: no store on this device"));
	}

	public static void confirmPurchase(string notificationId) {
		ConfirmedPurchases.Add(notificationId);
	}

	public static void stopBillingService() {
		BillingServiceStops++;
	}
}
