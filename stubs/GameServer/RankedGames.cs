// Stands in for the game's server: the quick-match queue, ranked games between two sessions, their
// hands, the relay of moves through the sessions' queues, forfeits and time-outs.
using System;
using System.Collections.Generic;
using System.Linq;

using GenericServer;
using GarbeRio.GameEngine;

namespace GarbeRio.Extraordinaries.Server
{
	/// <summary>
	/// One player of a ranked game: the deck brought, the shuffled pile and the hand dealt from it.
	/// </summary>
	public class GameSide
	{
		public Session session;
		public DeckData deck;
		public List<CardData> pile = new List<CardData>();
		public List<CardData> hand = new List<CardData>();
		/// <summary>
		/// Set once this player has been told the game is over, by a poll or its next message, so
		/// the end is told only once; the player who forfeits is told too.
		/// </summary>
		public bool told;
	}

	/// <summary>
	/// Side 0 is P1 and has the first turn. winner stays -1 while the game runs.
	/// </summary>
	public class RankedGame
	{
		public GameSide[] sides = { new GameSide(), new GameSide() };
		public int randomSeed;
		public string boardLayout;
		public int turn;
		public int turnNumber = 1;
		public DateTime lastTurnActivity = DateTime.Now;
		public int winner = -1;
		public bool expired;

		public int SideOf(Session session)
		{
			return sides[0].session == session ? 0 : 1;
		}
	}

	public partial class GameServer : OpponentMatcher
	{
		/// <summary>
		/// The player with the turn sends StillAlive at least every 63 s, so a longer silence
		/// means it has gone.
		/// </summary>
		private const int TURN_SILENCE_LIMIT = 90;
		/// <summary>
		/// P1 draws 7 at the start; P2 draws 1 + 7 on its first turn; later turns draw 1.
		/// </summary>
		private const int FIRST_HAND = 7;
		private const int SECOND_HAND = 8;

		private List<Session> queue = new List<Session>();
		private Dictionary<Session, RankedGame> games = new Dictionary<Session, RankedGame>();

		private Message HandleMatch(Session session, Account account, ToServerMessage msg)
		{
			switch (msg) {
			case WaitForQuickMatchMessage m:
				return WaitForQuickMatch(session, account, m.deckId);
			case CancelWaitForQuickMatch _:
				sessionClosed(session);
				return new CancelWaitForQuickMatchReply();
			case PollMessage _:
				return Poll(session);
			case InitPlayerMessage _:
				return InitPlayer(session);
			}

			RankedGame game;
			if (!games.TryGetValue(session, out game)) {
				throw new InvalidOperationException("No game");
			}
			// A player whose game has ended learns so from its next message, as from a poll.
			ReplyMessage ended = isGameExpiredDuringPolling(session);
			if (ended != null) {
				return ended;
			}
			int side = game.SideOf(session);
			GameSide own = game.sides[side];
			GameSide opponent = game.sides[1 - side];
			if (side == game.turn) {
				game.lastTurnActivity = DateTime.Now;
			}
			switch (msg) {
			case CurrentHandMessage _:
				return new CurrentHandReply { cards = own.hand.ToArray() };
			case StillAliveMessage _:
				return new StillAliveReply();
			case ForfeitMessage _:
				if (game.winner < 0) {
					game.winner = 1 - side;
					RecordResult(accounts[opponent.session.userId], opponent.deck.deckId, account, own.deck.deckId);
				}
				return new ForfeitReply();
			case EndTurnMessage _:
				game.turn = 1 - side;
				game.turnNumber++;
				DrawHand(opponent, game.turnNumber == 2 ? SECOND_HAND : 1);
				break;
			case DeployCreatureMessage m:
				own.hand.RemoveAll(c => c.id == m.card.id);
				break;
			case ActivateAbilityMessage m:
				own.hand.RemoveAll(c => c.id == m.card.id);
				break;
			case ActivateAbilityTargetNodeMessage m:
				own.hand.RemoveAll(c => c.id == m.card.id);
				break;
			case ActivateAbilityTargetCreatureMessage m:
				own.hand.RemoveAll(c => c.id == m.card.id);
				break;
			case MoveCreatureMessage _:
				break;
			default:
				throw new InvalidOperationException("Not supported");
			}
			if (game.winner < 0) {
				opponent.session.addMessage((ToOpponentMessage)msg);
			}
			return ReplyFor(msg.GetType().FullName);
		}

		/// <summary>
		/// Another session of the same account leaves the queue and is told so; whatever the
		/// joining session still had queued from an earlier game is dropped.
		/// </summary>
		private Message WaitForQuickMatch(Session session, Account account, int deckId)
		{
			if (account.decks.Find(d => d.deckId == deckId) == null) {
				throw new InvalidOperationException("Unknown deck " + deckId);
			}
			foreach (Session other in queue.FindAll(s => s.userId == session.userId && s != session)) {
				other.addMessage(new RemovedFromQuickMatchQueue());
				sessionClosed(other);
			}
			while (session.getMessage() != null) {
			}
			games.Remove(session);
			session.chosenDeck = deckId;
			session.rating = account.info.rating;
			session.joinedQueue = DateTime.Now;
			session.updateLastQuickmatchPollTime();
			session.setInQuickmatchQueue(true);
			if (!queue.Contains(session)) {
				queue.Add(session);
			}
			return new WaitForQuickMatchReply { maxWaitTime = GameConstants.AI_MATCH_WAIT_TIME };
		}

		/// <summary>
		/// A queued poll first drops the sessions that stopped polling, then looks for an
		/// opponent. What the poll returns: the end of the game once, else the oldest queued
		/// message, else an empty PollReply.
		/// </summary>
		private Message Poll(Session session)
		{
			if (session.isInQuickmatchQueue()) {
				session.updateLastQuickmatchPollTime();
				queue.FindAll(s => s.isQuicmatchQueueingTimedOut() || s.isTimedOut() || s.isLoggedOut()).ForEach(s => sessionClosed(s));
				Session opponent = findMatch(session, queue);
				if (opponent != null) {
					StartGame(opponent, session);
				}
			}
			ReplyMessage ended = isGameExpiredDuringPolling(session);
			if (ended != null) {
				return ended;
			}
			return (Message)session.getMessage() ?? new PollReply();
		}

		/// <summary>
		/// Card ids run from 1 over both decks, so each is unique in the game.
		/// </summary>
		private void StartGame(Session first, Session second)
		{
			RankedGame game = new RankedGame { randomSeed = random.Next(), boardLayout = NodeGrid.GetRandomLayout() };
			Session[] both = { first, second };
			int nextCardId = 1;
			for (int i = 0; i < 2; i++) {
				GameSide side = game.sides[i];
				side.session = both[i];
				side.deck = accounts[both[i].userId].decks.Find(d => d.deckId == both[i].chosenDeck);
				foreach (CardCountData entry in side.deck.cards) {
					for (int n = 0; n < entry.count; n++) {
						side.pile.Add(new CardData(nextCardId++, entry.cardClass));
					}
				}
				side.pile = side.pile.OrderBy(c => random.Next()).ToList();
				sessionClosed(both[i]);
				games[both[i]] = game;
				both[i].addMessage(new StartGameMessage { firstTurn = i == 0 });
			}
			DrawHand(game.sides[0], FIRST_HAND);
		}

		private static void DrawHand(GameSide side, int count)
		{
			int drawn = Math.Min(count, side.pile.Count);
			side.hand.AddRange(side.pile.GetRange(0, drawn));
			side.pile.RemoveRange(0, drawn);
		}

		/// <summary>
		/// Both players get the same seed and board; the rank changes come from the rating
		/// calculator's two outcomes.
		/// </summary>
		private Message InitPlayer(Session session)
		{
			if (!sessionPlayerHasGame(session)) {
				throw new InvalidOperationException("No game");
			}
			RankedGame game = games[session];
			int side = game.SideOf(session);
			GameSide own = game.sides[side];
			GameSide other = game.sides[1 - side];
			UserInformation ownInfo = accounts[session.userId].info;
			UserInformation otherInfo = accounts[other.session.userId].info;
			RatingCalculatorTest.RatingsResult ownWon, otherWon;
			RatingCalculatorTest.GetPotentialRatings(ownInfo.rating, ownInfo.ratingsDeviation, DeckRD(accounts[session.userId], own.deck.deckId),
				otherInfo.rating, otherInfo.ratingsDeviation, DeckRD(accounts[other.session.userId], other.deck.deckId), out ownWon, out otherWon);
			return new InitPlayerReply {
				playerId = side + 1,
				ownName = ownInfo.username, ownRating = (int)ownInfo.rating, ownHeroClass = own.deck.heroId, ownDeckSize = own.deck.cards.Sum(c => c.count),
				opponentName = otherInfo.username, opponentRating = (int)otherInfo.rating, opponentHeroClass = other.deck.heroId, opponentDeckSize = other.deck.cards.Sum(c => c.count),
				randomSeed = game.randomSeed,
				boardLayout = game.boardLayout,
				rankChangeIfWon = (int)Math.Round(ownWon.p1Rating - ownInfo.rating),
				rankChangeIfLost = (int)Math.Round(otherWon.p1Rating - ownInfo.rating) };
		}

		#region OpponentMatcher

		/// <summary>
		/// The longest-waiting other account in the queue.
		/// </summary>
		public Session findMatch(Session playerSession, List<Session> opponentSessions)
		{
			return opponentSessions.Find(s => s.userId != playerSession.userId && s.isInQuickmatchQueue());
		}

		public ReplyMessage sessionClosed(Session session)
		{
			session.setInQuickmatchQueue(false);
			queue.Remove(session);
			return null;
		}

		public bool sessionPlayerHasGame(Session session)
		{
			RankedGame game;
			return games.TryGetValue(session, out game) && game.winner < 0;
		}

		/// <summary>
		/// A silent player with the turn loses the game by time-out; a player whose game ended
		/// without it learns so here, once.
		/// </summary>
		public ReplyMessage isGameExpiredDuringPolling(Session session)
		{
			RankedGame game;
			if (!games.TryGetValue(session, out game)) {
				return null;
			}
			if (game.winner < 0 && (DateTime.Now - game.lastTurnActivity).TotalSeconds > TURN_SILENCE_LIMIT) {
				game.winner = 1 - game.turn;
				game.expired = true;
			}
			int side = game.SideOf(session);
			if (game.winner < 0 || game.sides[side].told) {
				return null;
			}
			game.sides[side].told = true;
			return new NoGameMessage(true, game.expired, game.winner == side ? WinnerInfo.Self : WinnerInfo.Opponent);
		}

		#endregion
	}
}
