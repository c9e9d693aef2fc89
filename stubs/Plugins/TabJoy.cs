// Stand-in for the Tapjoy offer-wall SDK's wrapper (TabJoy): it only logs the calls.
using UnityEngine;

public static class TabJoy {
	public static void Initialize() {
		Debug.Log("TabJoy: Initialize");
	}

	public static void InitializeUser() {
		Debug.Log("TabJoy: InitializeUser");
	}

	public static void OpenOfferWall() {
		Debug.Log("TabJoy: OpenOfferWall");
	}
}
