using System;
using System.Linq;
using GarbeRio.GameEngine;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace GarbeRio.Tests
{
	/// <summary>The single-player campaign: lobby, scenario, deck, a match against the AI, its result.</summary>
	public class SinglePlayerJobTests
	{
		internal static void EnterLobby ()
		{
			GameHost.Run ("press buttonMainMenuPlay", "press buttonMainMenuOffline");
			GameHost.WaitForState (STATES.SinglePlayerLobby);
		}

		/// <summary>From the lobby: its first scenario and the first deck, to the player's first turn.</summary>
		internal static Game PlayScenario ()
		{
			GameHost.Run ("tap EnemyTab(Clone)");
			GameHost.WaitForState (STATES.DeckSelection);
			GameHost.Run ("tap listItemPrefab(Clone)");
			GameHost.WaitForState (STATES.MainGame);
			GameHost.WaitFor (() => GameHost.Show ().Contains ("Your turn."));
			GameHost.Run ("wait 1");
			return Game.Instance;
		}

		internal static T[] All<T> () where T : Component
		{
			return Object.FindObjectsOfType (typeof(T)).Cast<T> ().ToArray ();
		}

		/// <summary>
		/// Deploys a playable unit of the hand to a node it may go to, by tapping the card, then the
		/// node, or by dragging the card onto the node; returns that node, which then holds the unit,
		/// paid for. While the shuffled hand holds no unit the player can pay for, the turn passes,
		/// with opponentTurn playing the opponent's side where the test drives it.
		/// </summary>
		internal static Node Deploy (Game game, bool byDrag = false, Action opponentTurn = null)
		{
			IfMainGameCard card;
			GameHost.WaitFor (() => game.LocalPlayer.HandSize > 0);
			GameHost.Run ("wait 1");
			while ((card = All<IfMainGameCard> ().FirstOrDefault (c => c.GetType () == typeof(IfMainGameCard) && c.Card is Creature && Customization.CanHandCardBePlayed (game, c.Card, game.LocalPlayerID))) == null)
				EndTurn (game, opponentTurn);
			IfNode node = All<IfNode> ().First (n => Customization.CanDeployToNode (game.LocalPlayerID, (Creature)card.Card, n.node));
			int resources = Resources (game.LocalPlayer);
			if (byDrag) {
				Assert.True (card.GetComponent<UIButton> ().Drag (Vector3.zero, node.transform.position, node.gameObject));
			} else {
				Assert.True (card.GetComponent<UIButton> ().Tap ());
				GameHost.Frames (3);
				Assert.True (node.GetComponent<UIButton> ().Tap ());
			}
			GameHost.Run ("wait 1");
			Assert.Same (card.Card, node.node.Card);
			Assert.True (Resources (game.LocalPlayer) < resources);
			return node.node;
		}

		/// <summary>
		/// Ends the turn and lets the opponent play its own: the AI, or opponentTurn where the test
		/// plays that side. An action card the AI plays is shown zoomed until tapped away.
		/// </summary>
		internal static void EndTurn (Game game, Action opponentTurn = null)
		{
			GameHost.Run ("tap endturnButton");
			if (opponentTurn != null)
				opponentTurn ();
			GameHost.WaitFor (() => {
				if (MainGameUIController.Instance.UIMode == MainGameUIController.UI_MODE.ZOOMED_CARD_VIEW)
					GameHost.Run ("back");
				return game.PlayerIDWithTurn == game.LocalPlayerID;
			}, 40);
			GameHost.Run ("wait 1");
		}

		/// <summary>Taps the game-over popup away: back in the lobby once the experience is saved.</summary>
		internal static void LeaveGameOver ()
		{
			GameHost.Run ("tap Background");
			GameHost.WaitForState (STATES.SinglePlayerLobby);
			GameHost.WaitFor (() => !SinglePlayerGame.Instance.waitingForRewardResults);
			GameHost.Frames (2);
		}

		static int Resources (Player player)
		{
			return ((PlayerStats)player.GetPlayerStats ()).resources.Value;
		}

		[Fact]
		public void AScenarioIsPlayedAgainstTheAIAndForfeitingIsALossWithoutExperience ()
		{
			GameHost.Ready ();
			int experience = SinglePlayerGame.Instance.Experience;
			EnterLobby ();
			Assert.Contains ("XPBarPlayerLevel: Level 1", GameHost.Show ());
			Assert.Contains ("ScenarioLabel: ", GameHost.Show ());

			Game game = PlayScenario ();
			Assert.Equal (Game.GameType.LOCAL_AI, game.Type);
			Assert.Contains ("Player name: " + SinglePlayerGame.Instance.chosenEnemy.scenarioType.ToString ().Replace ('_', ' '), GameHost.Show ());
			Node node = Deploy (game);
			Assert.Equal (game.LocalPlayerID, node.Card.Owner);

			int turn = game.TurnNumber;
			EndTurn (game);
			Assert.True (game.TurnNumber > turn);
			Assert.Contains ("Your turn.", GameHost.Show ());

			// The experience save fails, the server being out of reach; the game goes on.
			GameHost.WithServerOutOfReach (() => {
				GameHost.Run ("press Forfeit", "tap YesButton", "wait 1");
				GameHost.WaitFor (() => !SinglePlayerGame.Instance.waitingForRewardResults);
			});
			string shown = GameHost.Show ();
			Assert.Contains ("*DEFEATED*", shown);
			Assert.Contains ("You forfeited.\n0 experience gained.", shown);
			Assert.Equal (experience, SinglePlayerGame.Instance.Experience);
			LeaveGameOver ();
			GameHost.Run ("back");
			GameHost.WaitForState (STATES.MainMenu);
		}

		[Fact]
		public void WinningScenariosGivesExperienceAndALevelUpWithRewardCards ()
		{
			GameHost.Ready ();
			int pool = CardStorage.Instance.GetCardPool ().Values.Sum ();
			int experience = SinglePlayerGame.Instance.Experience;
			int level = SinglePlayerGame.Instance.currentLevel;
			EnterLobby ();
			while (SinglePlayerGame.Instance.currentLevel == level) {
				Game game = PlayScenario ();
				int gain = SinglePlayerGame.Instance.GetXPGainFromScenario ();
				// The AI gives up: a win for the player, as the engine ends any match.
				PlayController.Instance.Forfeit (game.OpposingPlayer.PlayerID);
				GameHost.WaitFor (() => GameHost.Show ().Contains ("*VICTORY*"));
				Assert.Contains ("Your opponent forfeited.\n" + gain + " experience gained.", GameHost.Show ());
				experience += gain;
				Assert.Equal (experience, SinglePlayerGame.Instance.Experience);
				LeaveGameOver ();
			}
			Assert.Contains ("* Level up *", GameHost.Show ());
			Assert.Contains ("XPBarPlayerLevel: Level " + (level + 1), GameHost.Show ());
			Assert.True (CardStorage.Instance.GetCardPool ().Values.Sum () > pool);
			GameHost.Run ("tap Background");
			Assert.NotNull (All<ZoomedCardView> ().Single ().DisplayedCard);
			GameHost.Run ("back", "back");
			GameHost.WaitForState (STATES.MainMenu);
		}
	}
}
