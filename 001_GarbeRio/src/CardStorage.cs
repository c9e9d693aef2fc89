using System;
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;

/// <summary>
/// The player's card pool and decks (one per save slot) on the client. Every change is kept
/// locally through SaveManager, so offline mode finds the last state; decks edited here are sent
/// to the server with UploadDeck.
/// </summary>
public class CardStorage
{
	public enum CardType {
		All,
		AllExceptHero,
		Creature,
		Hero,
		Spell
	}

	private static CardStorage instance;

	public static CardStorage Instance {
		get {
			if(instance == null)
				instance = new CardStorage();
			return instance;
		}
	}

	private Dictionary<int, int> cardPool = new Dictionary<int, int>();	// cardClass:int / count:int
	private SortedDictionary<int, DeckData> decks = new SortedDictionary<int, DeckData>();
	/// <summary>
	/// Slots saved locally since the server last confirmed them.
	/// </summary>
	private HashSet<int> modifiedSlots = new HashSet<int>();
	/// <summary>
	/// Decks deleted locally whose deletion the server has not confirmed yet.
	/// </summary>
	private Dictionary<int, DeckData> deletedDecks = new Dictionary<int, DeckData>();

	private CardStorage()
	{
	}

	#region cards and decks from the server or local storage

	/// <summary>
	/// Takes the server's pool and decks and saves them locally.
	/// </summary>
	public void InitializeCards(List<CardCountData> cardPool, List<DeckData> decks)
	{
		SetCards(cardPool, decks);
		SaveManager.SaveCardPool(cardPool);
		SaveManager.SaveDecks(decks);
	}

	/// <summary>
	/// Takes what was saved locally for the last used account (nothing when never saved).
	/// </summary>
	public void LoadCardsForOfflineMode()
	{
		SetCards(SaveManager.LoadCardPool(), SaveManager.LoadAllDecks());
	}

	public void DownloadCardsFromServer()
	{
		DownloadCardsFromServer(null);
	}

	/// <summary>
	/// Replaces pool and decks with the server's; del gets the error, or null on success.
	/// </summary>
	public void DownloadCardsFromServer(DelegateResult del)
	{
		MessageCreator._GetDecksAndCardPool(delegate(string error, List<CardCountData> pool, List<DeckData> serverDecks) {
			if(error == null)
				InitializeCards(pool, serverDecks);
			if(del != null)
				del(error);
		});
	}

	private void SetCards(List<CardCountData> pool, List<DeckData> deckList)
	{
		cardPool = pool == null ? new Dictionary<int, int>() : CountsOf(pool);
		decks.Clear();
		modifiedSlots.Clear();
		deletedDecks.Clear();
		if(deckList != null) {
			foreach(DeckData deck in deckList)
				decks[deck.saveSlot] = deck;
		}
	}

	#endregion

	#region card pool

	/// <summary>
	/// A copy: the deck editor takes its cards out of it.
	/// </summary>
	public Dictionary<int, int> GetCardPool()
	{
		return new Dictionary<int, int>(cardPool);
	}

	/// <summary>
	/// Throws KeyNotFoundException for a card not in the pool; the shop counts that as none owned.
	/// </summary>
	public int GetCardCountFromPool(int cardClass)
	{
		return cardPool[cardClass];
	}

	public void AddCardToPool(int cardClass)
	{
		int count;
		cardPool.TryGetValue(cardClass, out count);
		cardPool[cardClass] = count + 1;

		List<CardCountData> pool = new List<CardCountData>();
		foreach(KeyValuePair<int, int> entry in cardPool)
			pool.Add(new CardCountData(entry.Key, entry.Value));
		SaveManager.SaveCardPool(pool);
	}

	public void IncrementCountInPoolFor(int cardClass)
	{
		AddCardToPool(cardClass);
	}

	#endregion

	#region cards

	public Card GetCard(int cardClass)
	{
		return CardManager.GetCopyOfCard(cardClass);
	}

	public CardType GetCardType(Card card)
	{
		if(card is Hero)
			return CardType.Hero;
		if(card is Spell)
			return CardType.Spell;
		return CardType.Creature;
	}

	/// <summary>
	/// All matches every card, AllExceptHero every card but a hero.
	/// </summary>
	public bool IsTypeOfCard(int cardClass, CardType type)
	{
		CardType cardType = GetCardType(GetCard(cardClass));
		return type == cardType || type == CardType.All || (type == CardType.AllExceptHero && cardType != CardType.Hero);
	}

	/// <summary>
	/// The faction whose cards a deck may hold besides its hero's own. The predefined decks of
	/// CardManager.GetDeck show the pairs: the Covenant and Bearclaw decks share their cards, as do
	/// the Zahir deck and the Vril one.
	/// </summary>
	public GameConstants.Faction FactionPair(GameConstants.Faction faction)
	{
		switch(faction) {
		case GameConstants.Faction.COVENANT:
			return GameConstants.Faction.MYSTICS;
		case GameConstants.Faction.MYSTICS:
			return GameConstants.Faction.COVENANT;
		case GameConstants.Faction.ALCHEMISTS:
			return GameConstants.Faction.UBERMEN;
		case GameConstants.Faction.UBERMEN:
			return GameConstants.Faction.ALCHEMISTS;
		}
		throw new NotSupportedException("Unknown faction");
	}

	#endregion

	#region decks

	/// <summary>
	/// The deck in that slot, or null.
	/// </summary>
	public DeckData GetDeck(int saveSlot)
	{
		DeckData deck;
		decks.TryGetValue(saveSlot, out deck);
		return deck;
	}

	/// <summary>
	/// The decks in save slot order.
	/// </summary>
	public List<DeckData> GetDeckList()
	{
		return new List<DeckData>(decks.Values);
	}

	/// <summary>
	/// A copy of the slot's deck for the editor to change, or a new deck with no id (-1) and no
	/// hero (-1).
	/// </summary>
	public DeckData GetOrCreateDeck(int saveSlot)
	{
		DeckData deck = GetDeck(saveSlot);
		if(deck == null)
			return new DeckData(-1, saveSlot, -1, new List<CardCountData>(), DateTime.Now);
		return new DeckData(deck.deckId, deck.saveSlot, deck.heroId, deck.cards.ConvertAll(c => new CardCountData(c.cardClass, c.count)), deck.lastEdited);
	}

	public bool IsSaveSlotAvailable(int saveSlot)
	{
		return !decks.ContainsKey(saveSlot);
	}

	/// <summary>
	/// True when the edited deck differs from the one stored in its slot (hero or card counts); a
	/// new deck has changed once it has a hero.
	/// </summary>
	public bool IsDeckChanged(DeckData deck)
	{
		DeckData stored = GetDeck(deck.saveSlot);
		if(stored == null)
			return deck.heroId >= 0;
		if(stored.heroId != deck.heroId || stored.cards.Count != deck.cards.Count)
			return true;

		Dictionary<int, int> storedCounts = CountsOf(stored.cards);
		foreach(CardCountData card in deck.cards) {
			int count;
			if(!storedCounts.TryGetValue(card.cardClass, out count) || count != card.count)
				return true;
		}
		return false;
	}

	/// <summary>
	/// True when the slot's deck was saved locally and the server has not confirmed it since.
	/// </summary>
	public bool IsDeckModified(int saveSlot)
	{
		return modifiedSlots.Contains(saveSlot);
	}

	public void SaveDeckLocally(DeckData deck)
	{
		DeckData saved = new DeckData(deck.deckId, deck.saveSlot, deck.heroId, new List<CardCountData>(deck.cards), DateTime.Now);
		decks[saved.saveSlot] = saved;
		deletedDecks.Remove(saved.saveSlot);
		modifiedSlots.Add(saved.saveSlot);
		SaveManager.SaveDeck(saved);
	}

	public void DeleteDeckLocally(int saveSlot)
	{
		DeckData deck = GetDeck(saveSlot);
		if(deck != null)
			deletedDecks[saveSlot] = deck;
		decks.Remove(saveSlot);
		modifiedSlots.Remove(saveSlot);
		SaveManager.DeleteDeck(saveSlot);
	}

	/// <summary>
	/// Stores the deck as the server has it (with its id).
	/// </summary>
	public void SaveSynchronisedDeck(DeckData deck)
	{
		decks[deck.saveSlot] = deck;
		modifiedSlots.Remove(deck.saveSlot);
		SaveManager.SaveDeck(deck);
	}

	/// <summary>
	/// Sends the slot's deck to the server, or its deletion when it was deleted locally. False when
	/// nothing is sent: no session (offline) or nothing to send for the slot. del gets the error,
	/// or null once the server has confirmed.
	/// </summary>
	public bool UploadDeck(DelegateResult del, int saveSlot)
	{
		if(ConnectionManager._SessionId == -1)
			return false;

		DeckData deck = GetDeck(saveSlot);
		if(deck != null) {
			MessageCreator._SaveDeck(delegate(string error, DeckData serverDeck) {
				if(error == null)
					SaveSynchronisedDeck(serverDeck);
				del(error);
			}, deck);
			return true;
		}
		if(deletedDecks.TryGetValue(saveSlot, out deck)) {
			MessageCreator._DeleteDeck(delegate(string error, DeckData serverDeck) {
				if(error == null)
					deletedDecks.Remove(saveSlot);
				del(error);
			}, deck);
			return true;
		}
		return false;
	}

	#endregion

	/// <summary>
	/// Counts per card class; a class listed twice adds up.
	/// </summary>
	private static Dictionary<int, int> CountsOf(List<CardCountData> cards)
	{
		Dictionary<int, int> counts = new Dictionary<int, int>();
		foreach(CardCountData card in cards) {
			int count;
			counts.TryGetValue(card.cardClass, out count);
			counts[card.cardClass] = count + card.count;
		}
		return counts;
	}
}
