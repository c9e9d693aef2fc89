using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using GenericServer;
using UnityEngine;
using Xunit;

namespace GarbeRio.Tests
{
	/// <summary>
	/// Ranked play from the main menu. The game has one player, so the opponent a quick match finds is
	/// a second account sending the server what its client would.
	/// </summary>
	public class RankedJobTests
	{
		static Message Send (ToServerMessage message)
		{
			using (HttpClient http = new HttpClient ()) {
				FormUrlEncodedContent form = new FormUrlEncodedContent (new Dictionary<string, string> { { "data", MessageSerializer.serialize (message) } });
				return MessageDeserializer.deserialize (http.PostAsync (GameHost.Url, form).Result.Content.ReadAsStringAsync ().Result);
			}
		}

		static int LogIn (string email)
		{
			return ((LoginReply)Send (new LoginMessage { email = email, password = MessageCreator.HashString ("secret"), clientVersion = "1.0.7" })).newSessionId;
		}

		/// <summary>A second account with the Bearclaw starter deck, queued for a quick match.</summary>
		static int QueueSecondPlayer ()
		{
			string email = "second" + Guid.NewGuid ().ToString ("N").Substring (0, 8) + "@example.com";
			Send (new RegisterMessage { email = email, password = MessageCreator.HashString ("secret") });
			int session = LogIn (email);
			DeckData deck = ((ChooseDefaultDeckReply)Send (new ChooseDefaultDeckMessage (session) { heroId = 13 })).deck;
			Send (new WaitForQuickMatchMessage (session) { deckId = deck.deckId, clientVersion = "1.0.7" });
			return session;
		}

		/// <summary>Ranked match from the Play menu: the starter deck, and the search for an opponent.</summary>
		static void SearchWithTheStarterDeck ()
		{
			GameHost.Ready ();
			GameHost.Run ("press buttonMainMenuPlay", "press buttonMainMenuQuickChallenge");
			GameHost.WaitForState (STATES.DeckSelection);
			GameHost.Run ("tap listItemPrefab(Clone)");
			GameHost.WaitFor (() => GameHost.Show ().Contains ("Waiting for opponent"));
		}

		/// <summary>The second player joins the search and its poll starts the game; the player here has the first turn.</summary>
		static int StartMatchWithSecondPlayer ()
		{
			SearchWithTheStarterDeck ();
			int second = QueueSecondPlayer ();
			Assert.IsType<StartGameMessage> (Send (new PollMessage (second)));
			GameHost.WaitForState (STATES.MainGame);
			GameHost.WaitFor (() => GameHost.Show ().Contains ("Your turn."));
			Assert.Equal (Game.GameType.REMOTE, Game.Instance.Type);
			return second;
		}

		static void LeaveGameOverScreen ()
		{
			GameHost.Run ("tap Background");
			GameHost.WaitForState (STATES.MainMenu);
		}

		[Fact]
		public void WithNoOpponentInTimeTheSynchronisedDeckPlaysARankedMatchAgainstTheAIAndTheRatingChanges ()
		{
			SearchWithTheStarterDeck ();
			DeckData deck = CardStorage.Instance.GetDeckList () [0];
			Assert.Equal (deck.saveSlot, SaveManager.GetLastChosenDeck ());
			// The fallback waits 30 s of game time.
			PlayerLoop.frameStep = 1f;
			GameHost.WaitForState (STATES.MainGame);
			PlayerLoop.frameStep = 0f;

			Game game = Game.Instance;
			Assert.Equal (Game.GameType.LOCAL_AI, game.Type);
			Assert.Equal (deck.heroId, game.LocalPlayer.HeroCard.CardClass);
			Assert.True (game.OpposingPlayer.HeroCard != null && game.OpposingPlayer.DeckSize > 0);
			GameHost.Run ("press Forfeit", "tap YesButton");
			GameHost.WaitFor (() => GameHost.Show ().Contains ("rating lost."));
			string shown = GameHost.Show ();
			Assert.Contains ("*DEFEATED*", shown);
			Assert.True (int.Parse (Regex.Match (shown, @"(\d+) rating lost\.").Groups [1].Value) > 0, shown);
			LeaveGameOverScreen ();
		}

		[Fact]
		public void CancellingTheSearchLeavesTheQueueAndStartsNoMatch ()
		{
			// A deck sync the server can't be reached for; the deck tapped again at once keeps its own
			// loader while the failed one goes.
			GameHost.Ready ();
			GameHost.Run ("press buttonMainMenuPlay", "press buttonMainMenuQuickChallenge");
			GameHost.WaitForState (STATES.DeckSelection);
			GameHost.WithServerOutOfReach (() => {
				GameHost.Run ("tap listItemPrefab(Clone)");
				GameHost.WaitFor (() => GameHost.Show ().Contains ("Unable to connect to server"));
			});
			GameHost.Run ("tap listItemPrefab(Clone)");
			GameHost.WaitFor (() => GameHost.Show ().Contains ("Waiting for opponent"));
			GameHost.Run ("wait 2");
			Assert.Contains ("Waiting for opponent", GameHost.Show ());
			GameHost.Run ("tap BackButton");
			GameHost.WaitFor (() => !GameHost.Show ().Contains ("FeedbackText"));

			int second = QueueSecondPlayer ();
			Assert.IsType<PollReply> (Send (new PollMessage (second)));
			Send (new CancelWaitForQuickMatch (second));
			PlayerLoop.frameStep = 1f;
			GameHost.Run ("wait 35");
			PlayerLoop.frameStep = 0f;
			Assert.Equal (STATES.DeckSelection, StateMachine.currentState);
			GameHost.Run ("back");
			GameHost.WaitForState (STATES.MainMenu);
		}

		[Fact]
		public void TheSameAccountJoiningTheQueueElsewhereEndsTheSearchHere ()
		{
			SearchWithTheStarterDeck ();
			Send (new WaitForQuickMatchMessage (LogIn (GameHost.Account)) { deckId = CardStorage.Instance.GetDeckList () [0].deckId, clientVersion = "1.0.7" });
			GameHost.WaitFor (() => GameHost.Show ().Contains ("Same account joined quickmatch queue"));
			PlayerLoop.frameStep = 1f;
			GameHost.Run ("wait 35");
			PlayerLoop.frameStep = 0f;
			Assert.Equal (STATES.DeckSelection, StateMachine.currentState);
			Assert.DoesNotContain ("FeedbackText", GameHost.Show ());
			GameHost.Run ("back");
			GameHost.WaitForState (STATES.MainMenu);
		}

		[Fact]
		public void TwoQueuedPlayersPlayEachOtherThroughTheServerUntilOneForfeits ()
		{
			int second = StartMatchWithSecondPlayer ();
			Game game = Game.Instance;
			Player.PLAYER_ID opponent = game.OpposingPlayer.PlayerID;

			// Until the hand here holds a unit it can pay for, both sides end their turns.
			Creature first = (Creature)SinglePlayerJobTests.Deploy (game, false, () => {
				GameHost.WaitFor (() => GameHost.Show ().Contains ("Opponent's turn."));
				Assert.IsType<EndTurnMessage> (Send (new PollMessage (second)));
				Send (new EndTurnMessage (second));
			}).Card;
			GameHost.Run ("tap endturnButton");
			GameHost.WaitFor (() => GameHost.Show ().Contains ("Opponent's turn."));
			Assert.Equal (first.CardID, ((DeployCreatureMessage)Send (new PollMessage (second))).card.id);
			Assert.IsType<EndTurnMessage> (Send (new PollMessage (second)));

			// The second player deploys a unit from the hand the server dealt, and ends its turn.
			CardData[] hand = ((CurrentHandReply)Send (new CurrentHandMessage (second))).cards;
			Assert.Equal (game.OpposingPlayer.HandSize, hand.Length);
			Creature unit = hand.Select (c => CardManager.GetCopyOfCard (game, c.cardClass, c.id, opponent)).OfType<Creature> ()
				.First (c => Customization.CanHandCardBePlayed (game, c, opponent));
			Node target = game.Grid.GetAllNodes ().First (n => Customization.CanDeployToNode (opponent, unit, n));
			int x, y, handSize = game.LocalPlayer.HandSize;
			game.Grid.GetIndexFromReference (target, out x, out y);
			Send (new DeployCreatureMessage (second) { card = new CardData (unit.CardID, unit.CardClass), coordinate = new CoordinateData (x, y) });
			Send (new EndTurnMessage (second));
			GameHost.WaitFor (() => GameHost.Show ().Contains ("Your turn.") && game.LocalPlayer.HandSize == handSize + 1);
			Assert.Equal (unit.CardID, target.Card.CardID);

			// The player here polls only while the opponent has the turn: a forfeit now reaches it
			// as the answer to its next move.
			Send (new ForfeitMessage (second));
			IfNode to = UnityEngine.Object.FindObjectsOfType (typeof(IfNode)).Cast<IfNode> ()
				.First (n => n.node.Card == null && !(n.node is Stronghold) && Customization.CanEnterNode (first, n.node));
			UnityEngine.Object.FindObjectsOfType (typeof(IfMiniCard)).Cast<IfMiniCard> ().First (m => m.Card == first).GetComponent<UIButton> ().Tap ();
			GameHost.Frames (3);
			to.GetComponent<UIButton> ().Tap ();
			GameHost.WaitFor (() => GameHost.Show ().Contains ("*VICTORY*"));
			Assert.Matches (@"Your opponent forfeited\.\s+\d+ rating gained\.", GameHost.Show ());
			LeaveGameOverScreen ();
		}

		[Fact]
		public void ARankedTurnWarnsOfItsTimeLimitThenEndsAndAForfeitEndsTheGameForBoth ()
		{
			int second = StartMatchWithSecondPlayer ();
			MainGameUIController.Instance.LocalTurnStartTime = DateTime.Now.AddSeconds (-210);
			GameHost.WaitFor (() => GameHost.Show ().Contains ("Turn time-limit in: "));
			MainGameUIController.Instance.LocalTurnStartTime = DateTime.Now.AddSeconds (-221);
			GameHost.WaitFor (() => GameHost.Show ().Contains ("Opponent's turn."));
			Assert.IsType<EndTurnMessage> (Send (new PollMessage (second)));

			GameHost.Run ("press Forfeit", "tap YesButton");
			GameHost.WaitFor (() => GameHost.Show ().Contains ("*DEFEATED*"));
			Message end = null;
			GameHost.WaitFor (() => (end = Send (new PollMessage (second))) is NoGameMessage);
			Assert.Equal (WinnerInfo.Self, ((NoGameMessage)end).winnerInfo);
			// The player here forfeited while polling: its own end comes back, and polling stops.
			GameHost.WaitFor (() => !(bool)typeof (ConnectionManager).GetField ("pollServer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (ConnectionManager.Instance));
			LeaveGameOverScreen ();
		}
	}
}
