/*
 * Connects Android in-app billing callbacks to the game and the game server. While the component
 * is enabled, it subscribes to the billing manager's static events. A successful purchase is sent
 * to the server for verification. Every outcome is reported through the static PurchaseEnded
 * event, where null means success. Once the server answers, the transaction ids are confirmed back
 * to the billing plugin as one joined string, except on retryable store errors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarbeRio.Extraordinaries;
using GarbeRio.Extraordinaries.Server;

public class IABAndroidEventListener : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler, so it can be raised without a null check; it receives null for
    /// a confirmed purchase and an error text otherwise.
    /// </summary>
    public static event Action<string> PurchaseEnded = (string a) => { };

	void OnEnable()
	{
		// Listen to all events
		IABAndroidManager.billingSupportedEvent += billingSupportedEvent;
		IABAndroidManager.purchaseSucceededEvent += purchaseSucceededEvent;
		IABAndroidManager.purchaseCancelledEvent += purchaseCancelledEvent;
		IABAndroidManager.purchaseRefundedEvent += purchaseRefundedEvent;
		IABAndroidManager.purchaseFailedEvent += purchaseFailedEvent;
		IABAndroidManager.transactionsRestoredEvent += transactionsRestoredEvent;
		IABAndroidManager.transactionRestoreFailedEvent += transactionRestoreFailedEvent;
	}
	/// <summary>
	/// The manager events are static, so handlers must be removed here or the disabled component
	/// would keep receiving callbacks.
	/// </summary>
	void OnDisable()
	{
		// Remove all event handlers
		IABAndroidManager.billingSupportedEvent -= billingSupportedEvent;
		IABAndroidManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		IABAndroidManager.purchaseCancelledEvent -= purchaseCancelledEvent;
		IABAndroidManager.purchaseRefundedEvent -= purchaseRefundedEvent;
		IABAndroidManager.purchaseFailedEvent -= purchaseFailedEvent;
		IABAndroidManager.transactionsRestoredEvent -= transactionsRestoredEvent;
		IABAndroidManager.transactionRestoreFailedEvent -= transactionRestoreFailedEvent;
	}


	void billingSupportedEvent(bool isSupported)
	{
		MainSupport.canMakePayments = isSupported;
		Debug.Log("billingSupportedEvent: " + isSupported);
	}


	void purchaseSucceededEvent(string orderId, string signedData, string signature)
	{
		Debug.Log("purchaseSucceededEvent: " + signedData + " signature: " + signature);
		// The server checks the signed data and signature, then answers through
		// purchaseSucceededConfirmed.
		MessageCreator._PurchasedInfluenceProduct(purchaseSucceededConfirmed, signedData, signature);
	}
	
	
	void purchaseSucceededConfirmed(StoreError errorCode, List<string> transactionIds)
	{
		if (errorCode == StoreError.OK)
		{
			Debug.Log("Purchase confirmed by cabals server: " + transactionIds);
			PurchaseEnded(null);
			ConfirmPurchases(transactionIds);
		}
		else if (errorCode == StoreError.COULD_NOT_REACH_APPSTORE || errorCode == StoreError.TRANSACTION_FAILED)
		{
			// These transactions are deliberately left unconfirmed.
			Debug.Log("Store error with transaction:" + transactionIds + " should retry");
			PurchaseEnded(errorCode.ToString());
		}
		else
		{
			// Any other error is treated as final: the failure is reported and the transactions
			// are still confirmed, as on success.
			Debug.Log("Purchase denied by cabals server: " + transactionIds);
			Debug.LogError(errorCode.ToString());
			PurchaseEnded(errorCode.ToString());
			ConfirmPurchases(transactionIds);
		}
	}
	
	void ConfirmPurchases(List<string> transactionIds)
	{
		if (transactionIds == null || transactionIds.Count == 0)
		{
			return;
		}

		// Joins the ids with "|||", so ["a","b","c"] becomes "a|||b|||c"; the first id is removed
		// from the caller's list itself.
		string ids = transactionIds[0];
		
		transactionIds.RemoveAt(0);
		foreach (string id in transactionIds)
		{
			ids += "|||" + id;
		}
		
		Debug.Log("Combined confirm ids: " + ids);
		
		IABAndroid.confirmPurchase(ids);
	}

	void purchaseCancelledEvent(string error)
	{
		Debug.Log("purchaseCancelledEvent: " + error);
		PurchaseEnded(error);
	}


	void purchaseRefundedEvent(string error)
	{
		Debug.Log("purchaseRefundedEvent: " + error);
		PurchaseEnded(error);
	}


	void purchaseFailedEvent(string error)
	{
		Debug.Log("purchaseFailedEvent: " + error);
		PurchaseEnded(error);
	}


	/// <summary>
	/// Restore results are only logged and raise no PurchaseEnded.
	/// </summary>
	void transactionsRestoredEvent()
	{
		Debug.Log("transactionsRestoredEvent");
	}


	void transactionRestoreFailedEvent(string error)
	{
		Debug.Log("transactionRestoreFailedEvent: " + error);
	}
	
}
