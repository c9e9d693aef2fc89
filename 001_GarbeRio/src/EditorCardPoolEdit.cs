using System;
using System.Collections.Generic;
using UnityEngine;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;

/// <summary>
/// Card pool list for the deck editor. Its cardCounts hold how many copies of each card class are
/// left in the pool once the deck's copies are taken out.
/// </summary>
public class EditorCardPoolEdit : EditorScrollList
{
	/// <summary>
	/// Items zigzag: index 0 is at (x, y+4), index 1 at (x+4.5, y-4), index 2 at (x+9, y+4), so
	/// even indices sit above and odd ones below.
	/// </summary>
	private const float yVariation = 4f;
	private const float xVariation = 4.5f;

	private GameConstants.Faction filterFaction;
	private CardStorage.CardType filterCardType;

	private int factionIndex;
	private bool disableFactionFilter;
	
	private int cardTypeIndex;

	/// <summary>
	/// Positions in these arrays are the toggle state indices that SetToggleStates passes to the
	/// faction and card type toggles.
	/// </summary>
	private GameConstants.Faction[] factionOrder = new GameConstants.Faction[4];
	private CardStorage.CardType[] cardTypeOrder = new CardStorage.CardType[2];


	/// <summary>
	/// constructor
	/// </summary>
	public EditorCardPoolEdit()
	{
	}

	/// <summary>
	/// monobehaviour callback
	/// runs on script instantiate
	/// </summary>
	protected override void Awake()
	{
		factionOrder[0] = GameConstants.Faction.ALCHEMISTS;	
		factionOrder[1] = GameConstants.Faction.COVENANT;	
		factionOrder[2] = GameConstants.Faction.MYSTICS;	
		factionOrder[3] = GameConstants.Faction.UBERMEN;	

		cardTypeOrder[0] = CardStorage.CardType.Creature;
		cardTypeOrder[1] = CardStorage.CardType.Spell;
		
		base.Awake();
	}

	/// <summary>
	/// clean up on unload
	/// </summary>
	public override void Clean()
	{
		// Filters go back to the first faction and first card type in their order arrays.
		factionIndex = 0;
		disableFactionFilter = false;
		cardTypeIndex = 0;

		base.Clean();
	}

	public void Initialize(bool newDeck, GameConstants.Faction faction, CardStorage.CardType cardType, Dictionary<int, int> cardPool, List<CardCountData> deckCards)
	{
		Clean();
		
		cardItemsOnPage = 5;
		// This keeps a reference to the caller's dictionary, not a copy, so the sync below changes
		// cardPool itself.
		cardCounts = cardPool;
		dragCardZOffset = -10f;

		// A new deck starts by picking a hero from every faction. An existing deck first has its
		// cards taken out of the pool, then shows the non-hero cards.
		if(newDeck)
		{
			disableFactionFilter = true;
			filterCardType = CardStorage.CardType.Hero;
		} else
		{
			disableFactionFilter = false;
			// This has to run before CreateFilteredCardList so that the offsets and availability
			// show the copies that are left.
			SyncDeckCardPoolAndDeck(cardPool, deckCards);
			filterCardType = CardStorage.CardType.AllExceptHero;
		}

		filterFaction = faction;
		CreateFilteredCardList();

		// Only the faction toggle follows the argument. cardTypeIndex stays at 0 from Clean.
		factionIndex = GetFactionOrderIndexForFaction(faction);
		SetToggleStates();

		ResetPagePosition();
		SetCardItemsActiveOnPage(0);
		SetScrollButtonAvailability();
	}

	public void SetHeroSelection()
	{
		// Empties the dictionary currently in use, then reloads the full pool from storage, so no
		// deck copies are subtracted any more.
		cardCounts.Clear();
		cardCounts = cardStorage.GetCardPool();
		
		ChangeCardTypeFilter(CardStorage.CardType.Hero);
		MoveListToPage(0);		
	}

	/// <summary>
	/// Subtracts each deck card's count from its pool count. Example: pool 3 and deck 2 leave 1. A
	/// card missing from the pool counts as 0, so a deck card the pool can't cover throws.
	/// </summary>
	public void SyncDeckCardPoolAndDeck(Dictionary<int, int> cardPool, List<CardCountData> deckCards)
	{
		foreach(CardCountData cardCountData in deckCards)
		{
			int currentCount = 0;
			cardCounts.TryGetValue(cardCountData.cardClass, out currentCount);

			currentCount -= cardCountData.count;

			if(currentCount < 0) {
				throw new Exception("Card count in pool cannot be negative! card class: " + cardCountData.cardClass);
			}

			// Remove and then Add overwrite the entry, or create it when the key was absent.
			cardCounts.Remove(cardCountData.cardClass);
			cardCounts.Add(cardCountData.cardClass, currentCount);
		}
	}

	/// <summary>
	/// Returns the position for a card item at the given index
	/// </summary>
	/// <returns>The position for card item at index.</returns>
	/// <param name="index">Index.</param>
	public override Vector3 GetPositionForCardItem(int index)
	{
		Vector3 mPosition = mover.position;

		float yDirection = -1f;
		if(index % 2 == 0) {
			yDirection = 1f;
		}

		return new Vector3(mPosition.x + (xVariation * index), mPosition.y + (yVariation * yDirection), mPosition.z);
	}

	/// <summary>
	/// Changes the card type filter to the specified card type
	/// </summary>
	/// <param name="cardType">Card type.</param>
	public void ChangeCardTypeFilter(CardStorage.CardType cardType)
	{
		// Hero cards are listed from every faction.
		if(cardType == CardStorage.CardType.Hero) {
			disableFactionFilter = true;
		} else {
			disableFactionFilter = false;
		}

		filterCardType = cardType;

		ClearCardItemList();
		CreateFilteredCardList();
	}

	/// <summary>
	/// Changes the card type filter to next in sequence of card type order
	/// </summary>
	public void ChangeToNextCardTypeFilter()
	{
		// Wraps around the order array: Creature, Spell, Creature, and so on.
		if(cardTypeIndex + 1 < cardTypeOrder.Length) {
			cardTypeIndex++;
		} else {
			cardTypeIndex = 0;
		}

		ChangeCardTypeFilter(cardTypeOrder[cardTypeIndex]);
	}

	/// <summary>
	/// Sets the index of the faction order in the list to the given faction,
	/// this set state is used when toggling the faction filter.
	/// </summary>
	/// <param name="faction">Faction to set.</param>
	public void SetFactionOrderIndexForFaction(GameConstants.Faction faction)
	{
		factionIndex = GetFactionOrderIndexForFaction(faction);
	}

	/// <summary>
	/// Gets the index in the faction order list for given faction
	/// </summary>
	/// <returns>The faction order index for faction.</returns>
	/// <param name="faction">Faction.</param>
	public int GetFactionOrderIndexForFaction(GameConstants.Faction faction)
	{
		for(int i = 0, j = factionOrder.Length; i < j; i++)
		{
			GameConstants.Faction fac = factionOrder[i];
			if(faction == fac) {
				return i;
			}
		}

		// An unknown faction falls back to index 0 (ALCHEMISTS).
		Debug.Log("faction not found");
		return 0;
	}

	/// <summary>
	/// Sets the index of the card type order in the list to the given card type,
	/// this set state is used when toggling the card type filter.
	/// </summary>
	/// <param name="cardType">Card type.</param>
	public void SetCardTypeIndexForType(CardStorage.CardType cardType)
	{
		cardTypeIndex = GetCardTypeIndexForType(cardType);
	}

	/// <summary>
	/// Gets the index in the card type order list for given card type
	/// </summary>
	/// <returns>The card type index for type.</returns>
	/// <param name="cardType">Card type.</param>
	public int GetCardTypeIndexForType(CardStorage.CardType cardType)
	{
		for(int i = 0, j = cardTypeOrder.Length; i < j; i++)
		{
			CardStorage.CardType cType = cardTypeOrder[i];
			if(cardType == cType) {
				return i;
			}
		}

		// Types that are not in cardTypeOrder (Hero, All, AllExceptHero) fall back to index 0,
		// which is Creature.
		Debug.Log("card type not found");
		return 0;
	}

	/// <summary>
	/// Changes the type of the faction and card type filter, clears the card item list 
	/// and sets default toggle state and reloads list with filters
	/// </summary>
	/// <param name="faction">Faction.</param>
	/// <param name="cardType">Card type.</param>
	public void ChangeFactionAndCardTypeFilter(GameConstants.Faction faction, CardStorage.CardType cardType)
	{
		filterFaction = faction;

		if(cardType == CardStorage.CardType.Hero) {
			disableFactionFilter = true;
		} else {
			disableFactionFilter = false;
		}
		
		filterCardType = cardType;
		
		ClearCardItemList();
		
		// The indices must be updated before SetToggleStates, or the toggles show the old filter.
		SetFactionOrderIndexForFaction(faction);
		SetCardTypeIndexForType(cardType);
		SetToggleStates();

		CreateFilteredCardList();
	}

	/// <summary>
	/// Changes the faction filter
	/// clears the card item list and reloads list with given faction
	/// </summary>
	/// <param name="faction">Faction.</param>
	public void ChangeFactionFilter(GameConstants.Faction faction)
	{
		filterFaction = faction;

		ClearCardItemList();
		CreateFilteredCardList();

		SetFactionOrderIndexForFaction(faction);
		SetToggleStates();
	}

	/// <summary>
	/// Sets the state of the sprite toggles so the current filters are being displayed.
	/// </summary>
	public void SetToggleStates()
	{
		DeckEditor de = DeckEditor.Instance;
		de.toggleFaction.SetState(factionIndex);
		de.toggleFaction.SetToggleState(factionIndex);
		de.toggleCardType.SetState(cardTypeIndex);
		de.toggleCardType.SetToggleState(cardTypeIndex);
	}

	/// <summary>
	/// Changes the faction filter to next in the sequence of the faction order.
	/// </summary>
	public void ChangeToNextFactionFilter()
	{
		// Reads the faction at the current factionIndex and filters by its FactionPair result.
		// ChangeFactionFilter then moves factionIndex to that faction.
		GameConstants.Faction currentFaction = factionOrder[factionIndex];
		ChangeFactionFilter(cardStorage.FactionPair(currentFaction));
	}
	
	/// <summary>
	/// Creates the card item game objects based on current filters 
	/// and loads all the cards matching filters into the deck edit card pool. 
	/// </summary>
	public void CreateFilteredCardList()
	{
		// Cards of the paired faction are held back so they come after the filtered faction's own
		// cards.
		List<GameObject> neutralCards = new List<GameObject>();
		List<int> neutralCardCounts = new List<int>();

		// Cards of the paired faction pass the faction filter along with filterFaction.
		GameConstants.Faction neutralFaction = cardStorage.FactionPair(filterFaction);

		int localCardCount = 0;

		foreach(KeyValuePair<int, int> cardPoolData in cardCounts)
		{
			Card card = cardStorage.GetCard(cardPoolData.Key);
			CardStorage.CardType type = cardStorage.GetCardType(card);
			
			// While the faction filter is disabled (hero selection), cards of every faction pass.
			if(card.Faction == filterFaction || 
				card.Faction == neutralFaction || 
				disableFactionFilter)
			{
				
				// AllExceptHero matches every type except Hero, and All matches everything.
				if(type == filterCardType || 
					filterCardType == CardStorage.CardType.All || 
					(type != CardStorage.CardType.Hero && filterCardType == CardStorage.CardType.AllExceptHero)) 
				{
					// A hero is always shown as a single copy, whatever its pool count.
					if(type == CardStorage.CardType.Hero) {
						localCardCount = 1;
					} else {
						localCardCount = cardPoolData.Value; 
					}
					GameObject cardItem = CreateCardButtonGameObject (card);
					AddRingsToCard (cardItem);

					if(card.Faction == neutralFaction)
					{
						neutralCards.Add(cardItem);
						neutralCardCounts.Add(localCardCount);
						continue;
					}

	
					// Availability is set again for every item by SetAllCardsAvailability after
					// the loop. That final pass also covers the held-back cards, which skip this
					// call.
					AddCardItemToList(cardItem);
					SetCardOffset(cardItem, localCardCount);
					SetCardAvailability(cardItem);
				}
			}
		}

		for(int i = 0, j = neutralCards.Count; i < j; i++)
		{
			GameObject cardItem = neutralCards[i];
			localCardCount = neutralCardCounts[i];
			AddCardItemToList(cardItem);
			SetCardOffset(cardItem, localCardCount);
		}

		SetAllCardsAvailability();
	}

	/// <summary>
	/// Moves the card from card pool card list to the deck.
	/// Adds the card to the deck card list, removes it from card pool and resets card availability.
	/// </summary>
	/// <param name="index">Index of the card.</param>
	public override void MoveCard(int cardClass, int index)
	{
		EditorDeckEdit des = DeckEditor.Instance.deckEdit;

		// The deck is added to before the pool copy is removed, and availability is checked after
		// both, because IsCardAvailable reads both counts. RemoveCard throws when no copy is left.
		des.AddCard(cardClass);
		RemoveCard(cardClass, index);
		SetCardAvailability(index);
		
		// Choosing a hero switches the pool to that hero's faction and its non-hero cards.
		// AllExceptHero isn't in cardTypeOrder, so the type toggle falls back to index 0.
		if(filterCardType == CardStorage.CardType.Hero) 
		{
			GameConstants.Faction faction = cardStorage.GetCard(cardClass).Faction;
			CardStorage.CardType cardType = CardStorage.CardType.AllExceptHero;

			ChangeFactionAndCardTypeFilter(faction, cardType);
			MoveListToPage(0);
		}
	}

	/// <summary>
	/// Removes the card from pool and decreases the card count to pool card count dictionary.
	/// Resets the card offsets.
	/// </summary>
	/// <param name="index">Index.</param>
	public override void RemoveCard(int cardClass, int index)
	{
		// Removing from an empty stack throws. The ring offset then shows the copies that remain.
		int count = GetCardCount(cardClass);
		if(count > 0) {
			SetCardCount(cardClass, count - 1);
		}
		else {
			throw new Exception("Cannot remove card when count is 0");
		}

		SetCardOffset(GetCardItem(cardClass), GetCardCount(cardClass));
	}

	/// <summary>
	/// Adds the card to pool card count dictionary,
	/// Sets the offsets for the card item and moves list to card.
	/// </summary>
	/// <param name="index">Index.</param>
	public override void AddCard(int cardClass)
	{
		// The indexer throws if cardClass has no entry. The item is null when the current filter
		// hides the card, but the count is still updated.
		cardCounts[cardClass] = cardCounts[cardClass] + 1;

		GameObject cardItem = GetCardItem(cardClass);
		if (cardItem != null) 
		{
			SetCardAvailability(cardItem);
			SetCardOffset(cardItem, GetCardCount(cardClass));
			MoveListToCard(cardClass);
		}
	}

	public void SetAllCardsAvailability()
	{
		for(int i = 0, j = cardItems.Count; i < j; i++) {
			SetCardAvailability(i);
		}
	}

	/// <summary>
	/// Sets the availability of the card at index
	/// card is available if the pool count > 0 and 
	/// deck card type count < 3
	/// </summary>
	/// <param name="index">Index.</param>
	public void SetCardAvailability(int index)
	{
		GameObject cardItem = cardItems[index];
		SetCardAvailability(cardItem);
	}

    public void SetCardAvailability(GameObject cardItem)
    {
        if (cardItem == null)
            return;

        // Reactivates the item, which may have been hidden, before its overlay is set.
        cardItem.SetActiveRecursively(true);

        IfDisabledHandCard disabledCard = cardItem.GetComponentInChildren<IfDisabledHandCard>();
        int cardClass = cardItem.GetComponent<IfCard>().Card.CardClass;

        if (IsCardAvailable(cardClass))
        {
            disabledCard.HideDisableOverlay(true);
        }
        else
        {
            disabledCard.HideDisableOverlay(false);
        }
    }

	public override bool IsCardAvailable(int cardClass)
	{	
		int poolCount = GetCardCount(cardClass);
		int deckCount = deckEditor.deckEdit.GetCardCount(cardClass);
		
		// A card is available only while the pool has a copy and the deck holds fewer than 3 of
		// it. Example: pool 2 and deck 3 make it unavailable.
		if(poolCount > 0 && deckCount < 3) {
			return true;
		}

		return false;
	}

	public override bool IsCardAvailable(GameObject cardItem)
	{
		return IsCardAvailable(GetCardClass(cardItem));
	}
	
	protected override void ButtonPressed(int index)
	{
		// Pressing a card on another page scrolls to that page instead of activating the card.
		int indexOnPage = IndexIsOnPage(index);

		if(indexOnPage != currentPage) {
			MoveListToPage(indexOnPage);
		} else {
			ActivateButton(index);
		}
	}

	/// <summary>
	/// Begins the drag for the card if finger swipe is "up"
	/// </summary>
	/// <param name="ptr">Ptr.</param>
	protected override bool BeginDrag(ref POINTER_INFO ptr)
	{	
		// Dragging starts only once the pointer has moved more than 100 units up from where it was
		// pressed.
		if((ptr.devicePos - ptr.origPos).y > 100f) {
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
		int localCount = GetCardCount(cardItem);
		// While dragging, the stack shows one copy fewer. A release outside the deck area restores
		// it with SetCurrentCardOffset.
		SetCardOffset(cardItem, localCount - 1);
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
	/// Button release.
	/// Moves the card if card dragged to the deck area, return card back to list if not in deck area
	/// </summary>
	/// <param name="ptr">Ptr.</param>
	protected override void ButtonRelease(ref POINTER_INFO ptr)
	{
		bool deckArea = DeckEditor.Instance.deckEdit.IsPointOnListArea(dragCard.position);
		if(deckArea) {
			int cardClass = GetCardClass(dragCard.gameObject);
			MoveCard(cardClass, activeButtonIndex);
		} else {
			GameObject cardItem = cardItems[activeButtonIndex];
			SetCurrentCardOffset(cardItem);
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
		SetCurrentCardOffset(cardItem);
	}

	public override void SetCardRingActive(GameObject go, int count)
	{
		// The ring is found by its clone name. If it isn't found, ring is null and GetChild throws.
		Transform ring = go.transform.FindChild("DeckEditorCardRing(Clone)");
		Transform border = ring.GetChild(0);

		float yOffsetRing = -yOffset;
		float yOffsetBorder = -yOffset;

		// count below 2 shows neither offset, 2 offsets only the border, and 3 or more offsets
		// both the ring and the border by -yOffset.
		if(count < 2) {
			yOffsetRing = 0;
			yOffsetBorder = 0;

		} else if(count == 2) {
			yOffsetRing = 0;
		}
		
		ring.localPosition = new Vector3(0,	yOffsetRing, 0.0001f);
		border.localPosition = new Vector3(0,	yOffsetBorder, 0.0001f);

	}

	private void OnDestroy()
	{
	}
}
