/*
 * Lays out a list of cards in a grid inside the size box, each under a cover, and moves the view
 * to visiblePosition. Tapping a cover hides it; tapping a card opens it in zoomedView. Hide
 * destroys everything under Holder, moves the view to hiddenPosition and runs the callback given
 * to Show.
 */
using UnityEngine;
using System.Collections.Generic;
using GarbeRio.GameEngine;

public class BoosterView : MonoBehaviour {

	public GameObject boosterCoverPrefab;
	public ZoomedCardView zoomedView;
	public int rows;
	public int columns;
	public Vector3 size;
	public Vector3 hiddenPosition;
	public Vector3 visiblePosition;
	Vector3 adjustment = new Vector3(0.11f, 0, 0);

	Transform holder;

	int addedItemsCount;
	int totalItemCount;
	float gapX;
	float gapY;
	Vector3 posHelper;
	System.Action delDismissed;


	public void Awake() {
		holder = transform.FindChild("Holder");
		// The columns-1 gaps span size.x, so the first and last columns sit on the box edges; e.g.
		// size.x 4 with 5 columns gives gapX 1.
		gapX = size.x / (columns-1);
		gapY = size.y / (rows-1);
	}
	
	
	public void Show(List<Card> cards, System.Action dismissed) {
		delDismissed = dismissed;
		addedItemsCount = 0;
		totalItemCount = cards.Count;
		// The cursor starts at the box's top-left corner, at z -1.
		posHelper = new Vector3(-size.x/2, size.y/2, -1);
		foreach (var card in cards) {
			GameObject cardSingle = CreateNewCardGO(card);
			CreateCover(cardSingle);
		}
		transform.position = visiblePosition;
	}
	
	public void Hide() {
		foreach (Transform child in holder) {
			Destroy(child.gameObject);
		}
		transform.position = hiddenPosition;
		if(delDismissed != null) { delDismissed(); }
	}

	public GameObject CreateNewCardGO(Card card) {
		GameObject newCardGO = CardToPrefab.GetMiniCardInstanceForMenus(card, true, true);
		newCardGO.transform.parent = holder;
		newCardGO.transform.localPosition = posHelper + adjustment;
		UIButton button = newCardGO.GetComponent<UIButton>();
		button.AddValueChangedDelegate(ShowFull);
		posHelper = posHelper + new Vector3(gapX, 0, 0);
		addedItemsCount++;
		// After each full row the cursor returns to the left edge one row down. A shorter final
		// row is centred: with gapX 1 and 2 cards left, x becomes -0.5, so they land at -0.5 and
		// 0.5.
		if(addedItemsCount % columns == 0 ) {
			posHelper = posHelper + new Vector3(-columns * gapX, -gapY, 0);
			int itemsToAdd = totalItemCount - addedItemsCount;
			if(itemsToAdd < columns) {
				posHelper.x = -((itemsToAdd-1) * gapX )/ 2;
			}
			
		}
		return newCardGO;
	}

	void CreateCover(GameObject parent) {
		GameObject cover = Instantiate(boosterCoverPrefab) as GameObject;
		cover.transform.parent = parent.transform;
		cover.transform.localPosition = Vector3.back - 2 * adjustment;
		UIButton button = cover.GetComponent<UIButton>();
		button.AddValueChangedDelegate(HideCover);
	}

	void HideCover(IUIObject cover) {
		UIButton button = cover as UIButton;
		button.Hide(true);
	}

	void ShowFull(IUIObject cardButton) {
		var ifc = cardButton.gameObject.GetComponent<IfCard>();
		zoomedView.BringIn(ifc.Card);
	}

	void OnDrawGizmosSelected() {
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(transform.position, size);
	}
}
