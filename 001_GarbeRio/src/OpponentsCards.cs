/*
 * Keeps a row of card-back objects whose count matches the opposing player's hand size, and slides
 * them into an even spread across this object's box collider. Start subscribes to the game-start
 * event unless the cheat flag is set. That handler caches the collider and the opposing player,
 * then subscribes to hand-size changes. Each change adds or destroys objects and restarts the
 * layout coroutine.
 */
using UnityEngine;
using System.Collections;
using GarbeRio.GameEngine;

public class OpponentsCards : MonoBehaviour {
	
	private const float cardWidth = 4.517246f;
	private const float cardHeight = 5.66671f;
	
	private BoxCollider touchArea;
	private Player opposingPlayer;
	public GameObject partialCardPrefab;
	private ArrayList activeGOs = new ArrayList();
	
	void Start () {
		if (!CHEATS.DisableOpponentsCards) {
			Game.Instance.GameStarting += new System.Action(GameStartingHandler);
		}
	}
	
	private void GameStartingHandler(){
		touchArea = gameObject.GetComponent<BoxCollider > ();
		opposingPlayer = Game.Instance.OpposingPlayer;
		
		opposingPlayer.CardCountChanged += new System.Action(CardCountChangedHandler);
	}
	
	private void OnDisable(){
		if (Game.Instance != null) {
			Game.Instance.GameStarting -= new System.Action(GameStartingHandler);
		}
		if (opposingPlayer != null) {
			opposingPlayer.CardCountChanged -= new System.Action(CardCountChangedHandler);
		}
	}

	
	/// <summary>
	/// Adds new objects at the end of the list and destroys them from the front until the list
	/// count equals HandSize.
	/// </summary>
	private void CardCountChangedHandler(){
		int targetNumCards = opposingPlayer.HandSize;
		while (targetNumCards != activeGOs.Count) {
			if (targetNumCards > activeGOs.Count) {
				GameObject go = Instantiate(partialCardPrefab) as GameObject;
				go.transform.parent = transform;
				go.transform.localPosition = new Vector3(Camera.main.orthographicSize,0,-5);
				activeGOs.Add(go);
			} else 
			if (targetNumCards < activeGOs.Count) {
				// This is only reachable with a negative HandSize, where the break ends the loop
				// instead of indexing an empty list.
				if (activeGOs.Count == 0) {
					// can't get rid of a card I don't have
					break;
				} else {
					Destroy(activeGOs[0] as GameObject);
					activeGOs.RemoveAt(0);
				}
			} 
		} 
		
		StopCoroutine("animateCards");
		StartCoroutine(animateCards());
	}
	
	private IEnumerator animateCards() {
		// Give a frame for the added/removed cards to be processed
		yield return new WaitForEndOfFrame();
		Vector3 position = Vector3.zero;
		// With a collider width of 20 and 4 cards, spacing is 5 and the x positions are about
		// -7.74, -2.74, 2.26 and 7.26, while z steps 1, 0.9, 0.8, 0.7 so each card gets its own
		// depth.
		float spacing = touchArea.size.x / activeGOs.Count;
		position.x = position.x - touchArea.size.x / 2;
		position.x += cardWidth / 2;
		position.z = 1;
		
		foreach (GameObject go in activeGOs) {
			iTween.Stop(go);
			iTween.MoveTo(go, iTween.Hash("position",position,"time",0.7f,"islocal",true,"easetype",iTween.EaseType.easeOutQuart));
			position.x += spacing;
			position.z -= 0.1f;
		}
		
	}
}
