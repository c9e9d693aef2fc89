// Stand-in for the Flurry analytics SDK's cross-platform wrapper (FlurryCrossplatform): it only logs
// the calls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each call is only written to Unity's log and nothing is sent, unlike the Flurry SDK, which
/// reports sessions and events to its service.
/// </summary>
public class FlurryCrossplatform {
	public static readonly FlurryCrossplatform Instance = new FlurryCrossplatform();

	public void onStartSession(string apiKey) {
		Debug.Log("Flurry: onStartSession");
	}

	public static void setUserID(string userId) {
		Debug.Log("Flurry: setUserID " + userId);
	}

	public static void logEvent(string eventName) {
		Debug.Log("Flurry: logEvent " + eventName);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters) {
		string text = "";
		foreach (KeyValuePair<string, string> p in parameters)
			text += " " + p.Key + "=" + p.Value;
		Debug.Log("Flurry: logEvent " + eventName + text);
	}

	public static void logTimedEvent(string eventName) {
		Debug.Log("Flurry: logTimedEvent " + eventName);
	}

	public static void endTimedEvent(string eventName) {
		Debug.Log("Flurry: endTimedEvent " + eventName);
	}
}
