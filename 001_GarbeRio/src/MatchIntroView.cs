using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Intro screen that fades in both heroes, then hides itself after autoHideTime or on click,
/// holding UI input locked until the fade-in ends.
/// </summary>
public class MatchIntroView : MonoBehaviour {
	public GameObject matchIntroPlayerInfoPrefab;

	// Time spent transition between showing and invisible.
	public float fadeTime;

	// Time how long utill transition to invisible will start
	public float autoHideTime;


	private bool initialized;

	private Transform localParent;
	private Transform opponentParent;

	Vector3 hiddenPosition;

	Vector3 visiblePosition;

	private bool dismissInProgress;

	void Awake() {
		localParent = transform.FindChild("LocalHero");
		opponentParent = transform.FindChild("OpponentHero");
		// Hidden position is two orthographic half-heights to the left, off screen for a landscape
		// view.
		hiddenPosition = new Vector3(-Camera.main.orthographicSize * 2f, gameObject.transform.position.y, gameObject.transform.position.z);
		visiblePosition = new Vector3(0f, 0f, Camera.main.transform.position.z + 20f);

		// so that user cannot accidently start drawing his hand before intro screen disapears
		UIButton uiButton = GetComponent<UIButton>();
		uiButton.methodToInvoke = "Dismiss";
		uiButton.scriptWithMethodToInvoke = this;

		// So that user cannot do nothing before intro screen disapears
		UIManager.instance.LockInput();
	}

	public void BringIn () {
		if (!initialized) {
			Debug.LogError("Intro screen not initialized");
			return;
		}

		StartCoroutine(Show());
	}

	/// <summary>
	/// Null names become empty strings so the SpriteText assignments get a string.
	/// </summary>
	public void BringIn(int localHeroId, string localPlayerName, int localPlayerRating,  int opponentHeroId, string opponentPlayerName, int opponentPlayerRating) {

		// Prevent null errors
		if(localPlayerName == null) {
			localPlayerName = string.Empty;
		}

		if(opponentPlayerName == null) {
			opponentPlayerName = string.Empty;
		}

		// Instantiate components
		GameObject goLocalInfo = (GameObject)Object.Instantiate(matchIntroPlayerInfoPrefab);
		goLocalInfo.transform.parent = localParent;
		goLocalInfo.transform.localPosition = Vector3.zero;
		MatchIntroPlayerInfo localUI = goLocalInfo.GetComponent<MatchIntroPlayerInfo>();
		localUI.Initialize(localHeroId, localPlayerName, localPlayerRating);

		GameObject goOpponentInfo = (GameObject)Object.Instantiate(matchIntroPlayerInfoPrefab);
		goOpponentInfo.transform.parent = opponentParent;
		goOpponentInfo.transform.localPosition = Vector3.zero;
		MatchIntroPlayerInfo opponentUI = goOpponentInfo.GetComponent<MatchIntroPlayerInfo>();
		opponentUI.Initialize(opponentHeroId, opponentPlayerName, opponentPlayerRating);

		StartCoroutine(Show());

		// Set after Show starts; the parameterless BringIn relies on this flag to replay an
		// already built screen.
		initialized = true;
	}

	/// <summary>
	/// Hides the screen once per showing; Show clears the flag, so a replayed intro is hidden
	/// again.
	/// </summary>
	public void Dismiss () {
		if (dismissInProgress) {
			return;
		}

		dismissInProgress = true;
		StartCoroutine(Hide());
	}

	IEnumerator Show () {
		iTween.Stop(gameObject);
		dismissInProgress = false;
		// Everything starts fully transparent so the two second wait shows nothing before the
		// fade-in.
		BroadcastMessage ("SetColor", new Color(0f, 0f, 0f, 0f), SendMessageOptions.DontRequireReceiver);
		transform.localPosition = visiblePosition;
		
		yield return new WaitForSeconds(2f);

		
		iTweenHelper.FadeInGameObject(gameObject, fadeTime, 0f, 1f, true, false);
		// Input unlocks only once the fade-in finishes, not when it starts.
		Invoke("FadeInFinished", fadeTime);
		// autoHideTime counts from the start of the fade, so it should be at least fadeTime for a
		// full fade before hiding.
		yield return new WaitForSeconds(autoHideTime);

		Dismiss();
	}

	void FadeInFinished () {
		UIManager.instance.UnlockInput();
	}


	IEnumerator Hide () {
		iTween.Stop(gameObject);

		iTweenHelper.FadeOutGameObject(gameObject, fadeTime, 0f, 0f, true, false);
		yield return new WaitForSeconds(fadeTime);
		// Moved off screen only after the fade so the button no longer catches clicks.
		transform.localPosition = hiddenPosition;
	}
}
