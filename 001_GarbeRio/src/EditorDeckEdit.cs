using System;
using System.Collections.Generic;
using UnityEngine;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;

/// <summary>
/// Deck list. cardCounts holds the copies per card class, with the hero at count 1, and each copy
/// has its own item.
/// </summary>
public class EditorDeckEdit : EditorScrollList
{
	public SpriteText labelDeckCardCount;
	private int selectedIndex;
	
	//tweakables
	private float listXPadding = 2.5f;
	private float listZPadding = 0.5f;
	
	private DeckData deck;

	/// <summary>
	/// Initialize, load the deck data - hero and creatures / spells
	/// </summary>
	/// <param name="deck">Deck.</param>
	public void Initialize(DeckData deck)
	{
		cardItemsOnPage = 8;
		yOffset = 0;

		// Clean sets deck to null, so deck is assigned after it.
		Clean();
		this.deck = deck;
		
		// A negative heroId means the deck has no hero. When there is one, the hero takes index 0.
		if(deck.heroId >= 0)
		{
			Card card = cardStorage.GetCard(deck.heroId);
			AddCardItemToList(CreateCardButtonGameObject(card));
			cardCounts.Add(deck.heroId, 1);
		}

		List<CardCountData> deckCards = deck.cards;
		foreach(CardCountData cardCountData in deckCards)
		{
			// Dictionary.Add throws on a duplicate key, so every card class must appear once in
			// deck.cards and be different from heroId.
			cardCounts.Add(cardCountData.cardClass, cardCountData.count);
			Card card = cardStorage.GetCard(cardCountData.cardClass);
			for(int i = 0; i < cardCountData.count; i++) {
				AddCardItemToList(CreateCardButtonGameObject(card));
			}
		}

		SetCardCountLabel(NumberOfCards());

		ResetPagePosition();
		SetCardItemsActiveOnPage(currentPage);
        SetScrollButtonAvailability();
	}

	public void ClearDeck()
	{
		EditorCardPoolEdit cpe = DeckEditor.Instance.cardPoolEdit;

		ClearCardItemList();
		ClearCardCounts();

		// -1 marks the deck as having no hero, which SaveDeck rejects. The pool then goes back to
		// hero selection.
		deck.heroId = -1;
		cpe.SetHeroSelection();

		SetCardCountLabel(NumberOfCards());
		MoveListToPage(0);
	}

	/// <summary>
	/// Clean this instance
	/// </summary>
	public override void Clean()
	{
		deck = null;
		selectedIndex = 0;

		base.Clean();
	}

	/// <summary>
	/// Gets the position for card item at index
	/// </summary>
	/// <returns>The position for card item.</returns>
	/// <param name="index">Index of the card to get the position for.</param>
	public override Vector3 GetPositionForCardItem(int index)
	{
		float yOffsetForSelection = 0;
		float xOffsetPadding = 0;

		Vector3 v = mover.position;

		// Cards after the selected one move right by one extra padding, which leaves a gap.
		// Example: with selectedIndex 2, index 2 is at x+5 and index 3 at x+10. z drops 0.5 per
		// index.
		if(index > selectedIndex) {
			xOffsetPadding = listXPadding;
		}

		return new Vector3(v.x + (listXPadding * index) + xOffsetPadding, v.y + yOffsetForSelection, v.z - (index * listZPadding)); 
	}

	/// <summary>
	/// Moves the card from deck card list to card pool
	/// </summary>
	/// <param name="index">Index.</param>
	public override void MoveCard(int cardClass, int index)
	{
		EditorCardPoolEdit cpe = DeckEditor.Instance.cardPoolEdit;
		
		RemoveCard(cardClass, index);
		cpe.AddCard (cardClass);
		
		// Taking out the hero empties the whole deck.
		if(cardStorage.IsTypeOfCard(cardClass, CardStorage.CardType.Hero)) {
			ClearDeck();
		}

		if(IsPageEmpty(currentPage)) {
			MoveLeft();
		}
	}

	/// <summary>
	/// removes card and decrases count in deck, set all cards positions and indexes again
	/// </summary>
	/// <param name="index">Index.</param>
	public override void RemoveCard(int cardClass, int index) 
	{	
		int count = GetCardCount(cardClass) - 1;

		RemoveCardItemFromList(index);
		ResetCardIndexes(index);

		if(count >= 0) {
			SetCardCount(cardClass, count);
		}
		else {
			throw new Exception("Cannot remove card when count is 0");
		}

		// Entries at zero are removed, so a key in AddCard always means at least one copy is in
		// the deck.
		if(count <= 0) {
			cardCounts.Remove(cardClass);
		}

		SetCardCountLabel(NumberOfCards());
		SetCardItemsActiveOnPage(currentPage);
		SetScrollButtonAvailability();
	}
	
	/// <summary>
	/// Adds a new card item to deck list
	/// </summary>
	/// <param name="cardClass">Card.</param>
	public override void AddCard(int cardClass)
	{
		GameObject cardItem = CreateCardButtonGameObject(cardClass);

		int index = 0;

		if(cardCounts.ContainsKey(cardClass)) 
		{
			int localCount = cardCounts[cardClass];
			// Copies of a class stay together. Example: first copy at 4 with 2 copies puts the new
			// one at 6.
			index = GetCardIndex(cardClass) + localCount;

			AddCardItemToList(cardItem, index);			
			cardCounts[cardClass] = localCount + 1;
		} else {

			cardCounts.Add(cardClass, 1);	
			AddCardItemToList(cardItem);
			
			if(cardStorage.IsTypeOfCard(cardClass, CardStorage.CardType.Hero)) {
				AddHeroCard(cardClass, cardItem);
			}

			index = GetCardIndex(cardClass);
		}

		// The added card becomes the selection, so the gap opens after it.
		selectedIndex = index;
		ResetCardPositionsAndIndexes(index);

		MoveListToCardAtIndex(index);

		SetCardCountLabel(NumberOfCards());
		SetScrollButtonAvailability();
	}
	
	public void AddHeroCard(int cardClass, GameObject cardItem)
	{
		if(cardStorage.IsTypeOfCard(cardClass, CardStorage.CardType.Hero)) {
			deck.heroId = cardClass;
		}
	}

	public bool SaveDeck()
	{
		bool valid = true;

		// Both checks run so both problems are logged before the popup.
		if(deck.heroId < 0) {
			valid = false;
			Debug.Log("Deck does not contain hero card, hero id: " + deck.heroId);
		}
		if(NumberOfCards() < 30) {
			valid = false;
			Debug.Log("Deck does not contain enough cards, card count: " + NumberOfCards());
		}

		if(valid) {
			cardStorage.SaveDeckLocally(deck);
		} else {
			SimplePopup simplePopup = SimplePopup._PopupSmall();
			simplePopup.Initialize("*Error*", "Mininum deck size is 30 cards + hero", true, -48f);
		}

		return valid;
	}

	/// <summary>
	/// Rebuilds deck.cards from cardCounts without the hero, which overwrites the deck's card list
	/// before the comparison.
	/// </summary>
	public bool IsDeckChanged()
	{
		List<CardCountData> cards = new List<CardCountData>();

		foreach(KeyValuePair<int, int> cardCountData in cardCounts)
		{
			if(cardCountData.Key == deck.heroId) {
				continue;
			}

			CardCountData ccData = new CardCountData(cardCountData.Key, cardCountData.Value);
			cards.Add(ccData);
		}

		deck.cards = cards;

		return cardStorage.IsDeckChanged(deck);
	}

	public bool DeleteDeck()
	{
		deck.heroId = -1;
		deck.cards.Clear();
		deck.cards = null;

		// A negative deckId means the deck was never saved, so there is nothing stored to delete
		// and this returns false.
		if(deck.deckId >= 0) {
			cardStorage.DeleteDeckLocally(deck.saveSlot);
			return true;
		}

		return false;
	}

	public void SetCardCountLabel(int count)
	{
		labelDeckCardCount.Text = count + "/30 cards";
	}

	#region vitrual methods overrides or overridden here
	/// <summary>
	/// resets positions when button is highlighted and clicked,
	/// if the index is not on the right page or the current element
	/// is not selected, moves list to the right card 
	/// </summary>
	protected override void ButtonPressed(int index)
	{
		// The first press selects and spreads the cards, and a second press on the same card
		// activates it.
		if(selectedIndex != index) {
			
			selectedIndex = index;
			ResetCardPositions();
			
			int indexOnPage = IndexIsOnPage(selectedIndex);
			if(indexOnPage != currentPage) {
				MoveListToPage(indexOnPage);
			}
		} else {
			ActivateButton(index);
		}
	}

	public override void MoveLeft()
	{
		int page = GetPage(-1);

		// GetPage returns the current page at the edge of the list, so nothing moves.
		if(page == currentPage) {
			return;
		}

		// Selection jumps to the first card of the new page. Example: 8 per page and page 2 give
		// index 16.
		selectedIndex = page * cardItemsOnPage;

		base.MoveLeft();

		ResetCardPositions();
	}

	public override void MoveRight()
	{
		int page = GetPage(1);
		
		if(page == currentPage) {
			return;
		}

		selectedIndex = page * cardItemsOnPage;

		base.MoveRight();
		
		ResetCardPositions();
	}

	/// <summary>
	/// Begins the drag for the card if finger swipe is "down"
	/// </summary>
	/// <param name="ptr">Ptr.</param>
	protected override bool BeginDrag(ref POINTER_INFO ptr)
	{	
		// Dragging starts only once the pointer has moved more than 100 units down.
		if((ptr.devicePos - ptr.origPos).y < -100f) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// First time drag on the button, remove card from list and set initial drag position with offset
	/// </summary>
	/// <param name="ptr">Ptr.</param>
	protected override void ButtonDragFirstTime(ref POINTER_INFO ptr)
	{
		GameObject cardItem = cardItems[activeButtonIndex];
		// The item stays hidden while it is dragged. A tap, or a release outside the pool area,
		// shows it again.
		cardItem.SetActiveRecursively(false);
		followPoint = DragPointWithOffset(ref ptr);
	}

	/// <summary>
	/// drag on button
	/// </summary>
	/// <param name="ptr">Ptr.</param>
	protected override void ButtonDrag(ref POINTER_INFO ptr)
	{
		followPoint = DragPointWithOffset(ref ptr);
	}
	
	protected override void ButtonPress(ref POINTER_INFO ptr)
	{

	}
	
	/// <summary>
	/// Card dragged to card pool area (top area), move card to card pool
	/// </summary>
	/// <param name="ptr">Ptr.</param>
	protected override void ButtonRelease(ref POINTER_INFO ptr)
	{
		bool poolArea = DeckEditor.Instance.cardPoolEdit.IsPointOnListArea(dragCard.position);
		if(poolArea) {
			int cardClass = GetCardClass(dragCard.gameObject);
			MoveCard(cardClass, activeButtonIndex);
		} else {
			GameObject cardItem = cardItems[activeButtonIndex];
			cardItem.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// tap button, 
	/// set card in place in list and return it to default position
	/// </summary>
	/// <param name="ptr">Ptr.</param>
	protected override void ButtonTap(ref POINTER_INFO ptr)
	{
		GameObject cardItem = cardItems[activeButtonIndex];
		cardItem.SetActiveRecursively(true);
	}
	#endregion
}
