using System;
using System.Collections;

namespace GarbeRio.GameEngine
{
	/// <summary>
	/// 	Represents a deck of cards. PC and NPC are normal decks, Deck and Trash are not.
	/// </summary>
	public class Deck
	{
		/// <summary>
		/// What cards does a Deck contain? List of references to those cards.
		/// </summary>
		public ArrayList cards = new ArrayList();
		
		/// <summary>
		/// Is this a deck intended for AI.
		/// </summary>
		public bool AI_COPY;
		
		/// <summary>
		/// Class to keep information about cards in decks.
		/// </summary>
		public struct CardInfo
		{
			/// <summary>
			/// What's the CardDefinition class of a card?
			/// </summary>
			public int CardClass;
			
			/// <summary>
			/// What's the card's CardID?
			/// </summary>
			public int CardID;
			
			/// <summary>
			/// Constructor with all info
			/// </summary>
			/// <param name="cClass">
			/// CardDefinition class.
			/// </param>
			/// <param name="id">
			/// Card's ID.
			/// </param>
			public CardInfo(int cClass, int id)
			{
				this.CardClass = cClass;
				this.CardID = id;
			}
			
			/// <summary>
			/// Constructor with CardDefinition class info only (left with a dummy card)
			/// </summary>
			/// <param name="cClass">
			/// CardDefinition class.
			/// </param>
			public CardInfo(int cClass)
			{
				this.CardClass = cClass;
				// dummy card
				this.CardID = 0;
			}
			
		}
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public Deck()
		{				
		}
		
		/// <summary>
		/// Copy constructor for a Deck.
		/// </summary>
		/// <param name='copy'>
		/// Deck to be copied
		/// </param>
		/// <param name='game'>
		/// What game this deck copy belongs to?
		/// </param>
		/// <param name='playerID'>
		/// Which player does this deck copy belong to?
		/// </param>
		/// <param name='AI_copy'>
		/// Will it be used in an AI simulation?
		/// </param>
		public Deck(Deck copy, Game game, Player.PLAYER_ID playerID, bool AI_copy)
		{
			AI_COPY = AI_copy;
			
			// Each card is rebuilt from its class and ID for the new game and owner, so the copy
			// shares no card objects with the source deck.
			foreach (Card card in copy.cards)
			{
				this.cards.Add(
					CardManager.GetCopyOfCard(game, card.CardClass, card.CardID, playerID, AI_copy)
					);
			}
		}		
		
		/// <summary>
		/// Shuffles the specified deck.
		/// </summary>
		/// <returns>
		/// A new deck with the same cards shuffled around within.
		/// </returns>
		/// <param name='deck'>
		/// The original deck to take the cards from.
		/// </param>
		public static Deck Shuffle(Deck deck)
		{
			Deck shuffledDeck = new Deck();
			
			// This is a shallow clone: the shuffled deck holds the same card references as the
			// source, and the source keeps its order.
			shuffledDeck.cards = deck.cards.Clone() as ArrayList;
			shuffledDeck.Shuffle();
			
			return shuffledDeck;
		}
		
		/// <summary>
		/// Shuffle the cards in this deck.
		/// </summary>
		public void Shuffle()
		{
			ArrayList shuffled = new ArrayList();
			// This is a new unseeded Random, not the game's randomizer, so shuffles can't be
			// replayed from the game's random seed. Two calls made within the same clock tick may
			// also produce the same order.
			Random rnd = new Random();
			
			// This drains the list by picking at random, which empties this.cards until the swap
			// below. An empty deck stays empty.
			while (this.cards.Count > 0) 
			{
	           int next = rnd.Next(0, this.cards.Count);
	           shuffled.Add(this.cards[next]);
	           this.cards.RemoveAt(next);
	    	}
			
	    	this.cards = shuffled;
		}
		
		/// <summary>
		/// Puts the specified card at the top of the deck
		/// </summary>
		/// <param name='card'>
		/// A reference to a card that will be put on top.
		/// </param>
		public void Add(Card card)
		{
			// Index 0 is the top of the deck, so a card added here is the next one found from the
			// top.
			this.cards.Insert(0, card);
		}
		
		/// <summary>
		/// Removes the card from the deck.
		/// </summary>
		/// <param name='card'>
		/// Reference to the card that will be removed.
		/// </param>
		public void Remove(Card card)
		{
			// Only the first matching reference is removed. A card that isn't in the deck leaves
			// it unchanged.
			this.cards.Remove(card);
		}
		
		/// <summary>
		/// Finds a card with a particular ID in the deck and returns a reference.
		/// </summary>
		/// <returns>
		/// The found card.
		/// </returns>
		/// <param name='cardID'>
		/// Card ID of the card.
		/// </param>
		public Card Find(int cardID)
		{
			// Returns the first card with this ID, counting from the top. Returns null if none
			// matches.
			foreach (Card card in cards) 
			{
				if (card.CardID == cardID)
				{
					return card;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Clears the deck. Does not release the memory along with the references inside.
		/// </summary>
		public void Clear()
		{
			cards.Clear();
		}
		
		/// <summary>
		/// Checks the deck for size restrictions.
		/// </summary>
		/// <returns>
		/// A deck's error code if it doesn't pass checks, none otherwise.
		/// </returns>
		public DECK_ERROR checkRestrictions()
		{
			// Both limits are inclusive: a count equal to the minimum or the maximum passes.
			if (cards.Count < GameConstants.MIN_NUMBER_OF_CARDS_IN_DECK) {
				return DECK_ERROR.NOT_ENOUGH_CARDS;
			} else if (cards.Count > GameConstants.MAX_NUMBER_OF_CARDS_IN_DECK) {
				return DECK_ERROR.TOO_MANY_CARDS;
			}
			
			return DECK_ERROR.NONE;
		}
	}
}
