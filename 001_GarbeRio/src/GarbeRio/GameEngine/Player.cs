using System;
using System.Collections;

namespace GarbeRio.GameEngine
{
	/// <summary>
	/// 	A participant of a game: its hero, deck, hand, graveyard and stats.
	/// </summary>
	public class Player
	{
		/// <summary>
		/// The values equal Node.NodeOwner's, since the code casts between the two.
		/// </summary>
		public enum PLAYER_ID
		{
			P1 = 1,
			P2 = 2,
		};

		protected PLAYER_ID playerID;
		protected Game game;
		protected PlayController playController;
		protected Hero heroCard;
		protected Deck deck = new PlayDeck();
		protected Deck hand = new Deck();
		protected Deck graveyard = new TrashDeck();
		protected PlayerStats stats;

		/// <summary>
		/// Last card ID handed out. Shared by all players, so no two cards of a game have the same
		/// ID, and the first one is 1 (0 means no card).
		/// </summary>
		private static int lastCardID;

		/// <summary>
		/// 	The number of cards in the deck, hand or graveyard has changed.
		/// </summary>
		public event Action CardCountChanged = delegate {};
		public event Action<PLAYER_ID, Card> DrewCardFromDeckEvent = delegate {};
		public event Action<PLAYER_ID, Card> CardRemovedFromHandEvent = delegate {};

		/// <summary>
		/// A new player starts with the predefined deck and hero of its number. A chosen deck
		/// replaces them through SetHeroCardWithClass and InitDeck.
		/// </summary>
		public Player(PLAYER_ID id, Game aGame, PlayController aPlayController)
		{
			playerID = id;
			game = aGame;
			playController = aPlayController;
			stats = new PlayerStats(0, 0, this);

			int heroClass;
			InitDeck(CardManager.GetDeck((int)id, out heroClass));
			SetHeroCardWithClass(heroClass);
		}

		/// <summary>
		/// Copy of a player for an AI simulation of the game aGame.
		/// </summary>
		protected Player(Player copy, Game aGame, PlayController aPlayController, bool AI_copy)
		{
			playerID = copy.playerID;
			game = aGame;
			playController = aPlayController;
			stats = copy.stats.MakeAICopy(this);
			heroCard = new Hero(copy.heroCard, AI_copy);
			heroCard.Game = aGame;
			deck = new Deck(copy.deck, aGame, playerID, AI_copy);
			hand = new Deck(copy.hand, aGame, playerID, AI_copy);
			graveyard = new Deck(copy.graveyard, aGame, playerID, AI_copy);
		}

		public PLAYER_ID PlayerID
		{
			get { return playerID; }
		}

		public Hero HeroCard
		{
			get { return heroCard; }
		}

		public Deck HandCards
		{
			get { return hand; }
		}

		/// <summary>
		/// The newest card is at index 0.
		/// </summary>
		public Deck Graveyard
		{
			get { return graveyard; }
		}

		public int HandSize
		{
			get { return hand.cards.Count; }
		}

		public virtual int DeckSize
		{
			get { return deck.cards.Count; }
		}

		public int GraveyardSize
		{
			get { return graveyard.cards.Count; }
		}

		/// <summary>
		/// This player's stronghold in the game's grid, looked up each time since the grid is
		/// filled after the players exist.
		/// </summary>
		public Node Stronghold
		{
			get
			{
				foreach (Node node in game.Grid.GetAllNodes())
				{
					if (node is GarbeRio.GameEngine.Stronghold && (int)Customization.NodePersistentOwner(node) == (int)playerID)
					{
						return node;
					}
				}
				return null;
			}
		}

		public PlayerVariables GetPlayerStats()
		{
			return stats;
		}

		public void SetHeroCardWithClass(int cardClass)
		{
			heroCard = CardManager.GetCopyOfCard(game, cardClass, ++lastCardID, playerID) as Hero;
		}

		public bool ApplyPlayerEffect(PlayerEffect pe, object causedBy)
		{
			return ApplyPlayerEffect(pe, causedBy, false);
		}

		/// <summary>
		/// With onlyTest, only tells whether an additive change would keep the stats at or above
		/// zero. Otherwise applies the change, the draws and the discards, then checks for a
		/// domination victory.
		/// </summary>
		public bool ApplyPlayerEffect(PlayerEffect pe, object causedBy, bool onlyTest)
		{
			if (pe.type == PlayerEffect.TYPE.ADDITIVE)
			{
				if (!stats.ApplyAdditive(pe.pEffect, onlyTest))
				{
					return false;
				}
			}
			else if (!onlyTest)
			{
				stats.ApplyReplacing(pe.pEffect);
			}

			if (onlyTest)
			{
				return true;
			}

			// Through the game's controller, which a remote game uses to resync the hand.
			if (pe.drawCards > 0)
			{
				game.PlayController.DrawCards(playerID, pe.drawCards);
			}
			if (pe.discardCards > 0)
			{
				game.PlayController.DiscardCards(playerID, pe.discardCards);
			}

			Customization.PlayerEffectApplied(game, playerID, pe, causedBy);
			Customization.CheckPlayerStatsForVictory(game, this);
			return true;
		}

		public virtual void RemoveCardFromHand(Card card)
		{
			hand.Remove(card);
			if (MainSupport.AllowEvents())
			{
				CardRemovedFromHandEvent(playerID, card);
				CardCountChanged();
			}
		}

		public virtual void AddToGraveyard(Card card)
		{
			graveyard.Add(card);
			if (MainSupport.AllowEvents())
			{
				CardCountChanged();
			}
		}

		/// <summary>
		/// Draws the top card. An empty deck draws nothing.
		/// </summary>
		public virtual void MoveCardFromDeckToHand()
		{
			if (deck.cards.Count == 0)
			{
				return;
			}

			Card card = deck.cards[0] as Card;
			deck.cards.RemoveAt(0);
			hand.Add(card);
			if (MainSupport.AllowEvents())
			{
				DrewCardFromDeckEvent(playerID, card);
				CardCountChanged();
			}
		}

		/// <summary>
		/// A forced discard: the cards are picked at random with the game's randomizer.
		/// </summary>
		public void DiscardFromHand(int howMany)
		{
			for (int i = 0; i < howMany && hand.cards.Count > 0; i++)
			{
				Card card = hand.cards[game.Randomizer.Next(hand.cards.Count)] as Card;
				RemoveCardFromHand(card);
				AddToGraveyard(card);
			}
		}

		/// <summary>
		/// Puts copies of the cards, with the IDs given, on top of the deck.
		/// </summary>
		public void AddCardsToDeck(ArrayList cardInfos)
		{
			foreach (Deck.CardInfo info in cardInfos)
			{
				deck.Add(CardManager.GetCopyOfCard(game, info.CardClass, info.CardID, playerID));
			}
			if (MainSupport.AllowEvents())
			{
				CardCountChanged();
			}
		}

		/// <summary>
		/// Replaces the deck with new cards of the classes given, each with its own ID, and shuffles
		/// it.
		/// </summary>
		public void InitDeck(ArrayList cardInfos)
		{
			deck.Clear();
			foreach (Deck.CardInfo info in cardInfos)
			{
				deck.Add(CardManager.GetCopyOfCard(game, info.CardClass, ++lastCardID, playerID));
			}
			deck.Shuffle();
			if (MainSupport.AllowEvents())
			{
				CardCountChanged();
			}
		}
	}
}
