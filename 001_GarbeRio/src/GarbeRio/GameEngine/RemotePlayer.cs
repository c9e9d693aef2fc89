namespace GarbeRio.GameEngine
{
	/// <summary>
	/// 	A player of an online match. The server keeps its deck, so here the deck is only a
	/// 	count: the local player's cards arrive from the server onto the deck just before they are
	/// 	drawn, and the opponent's draws are unknown cards, held in its hand as nulls.
	/// </summary>
	public class RemotePlayer : Player
	{
		private int deckCount;

		public RemotePlayer(PLAYER_ID id, Game aGame, PlayController aPlayController, int deckSize) : base(id, aGame, aPlayController)
		{
			deck.Clear();
			deckCount = deckSize;
		}

		public override int DeckSize
		{
			get { return deckCount; }
		}

		public override void MoveCardFromDeckToHand()
		{
			if (deckCount < 1)
			{
				return;
			}

			deckCount--;
			if (deck.cards.Count == 0)
			{
				deck.cards.Add(null);
			}
			base.MoveCardFromDeckToHand();
		}

		/// <summary>
		/// A card the opponent plays is added to its hand from the server's message first, so an
		/// unknown card leaves the hand with it.
		/// </summary>
		public override void RemoveCardFromHand(Card card)
		{
			if (card != null && hand.cards.Contains(null))
			{
				hand.cards.Remove(null);
			}
			base.RemoveCardFromHand(card);
		}

		/// <summary>
		/// An unknown card discarded from the opponent's hand is not shown in the graveyard.
		/// </summary>
		public override void AddToGraveyard(Card card)
		{
			if (card != null)
			{
				base.AddToGraveyard(card);
			}
		}
	}
}
