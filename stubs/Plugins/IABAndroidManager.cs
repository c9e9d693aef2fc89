// Stand-in for the Android in-app billing plug-in's event manager (IABAndroidManager): the store's
// answers arrive as its static events. A purchase can succeed only through
// RaisePurchaseSucceeded, which only the tests' assembly can call.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

/// <summary>
/// Raises the billing events; answers that come later are delivered in its Update.
/// </summary>
public class IABAndroidManager : MonoBehaviour {
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string, string, string> purchaseSucceededEvent;
	public static event Action<string> purchaseCancelledEvent;
	public static event Action<string> purchaseRefundedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action transactionsRestoredEvent;
	public static event Action<string> transactionRestoreFailedEvent;

	private static IABAndroidManager instance;
	private readonly Queue<Action> answers = new Queue<Action>();

	/// <summary>Delivers an answer in the next frame.</summary>
	internal static void Post(Action answer) {
		if (instance == null) {
			GameObject go = new GameObject("IABAndroidManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<IABAndroidManager>();
		}
		instance.answers.Enqueue(answer);
	}

	internal static void BillingSupported(bool supported) {
		if (billingSupportedEvent != null)
			billingSupportedEvent(supported);
	}

	internal static void PurchaseCancelled(string error) {
		if (purchaseCancelledEvent != null)
			purchaseCancelledEvent(error);
	}

	/// <summary>For tests only: the store reports a purchase as paid, with its receipt.</summary>
	internal static void RaisePurchaseSucceeded(string orderId, string signedData, string signature) {
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(orderId, signedData, signature);
	}

	private void Update() {
		while (answers.Count > 0)
			answers.Dequeue()();
	}
}
