using System;
using System.Collections;
using System.Linq;
using System.Threading;
using GarbeRio.GameEngine;
using UnityEngine;
using Xunit;
using P = GarbeRio.GameEngine.Player.PLAYER_ID;

namespace GarbeRio.Tests
{
	/// <summary>
	/// Matches on the shipped cards and board 6 (P1's stronghold at column 2, row 4; P2's at
	/// column 2, row 0), started as GridTest starts an offline game.
	/// </summary>
	[Collection("Game")]
	public class EngineTests : IDisposable
	{
		Game game;
		PlayController pc;
		Player p1, p2;
		P winner;
		Game.VictoryType? victory;

		static EngineTests()
		{
			// The game's UI answers these, when a played ability still needs a target or a sacrifice.
			Ability.TargetingRequiredEvent += c => { };
			Ability.SacrificeRequiredEvent += c => { };
		}

		/// <summary>
		/// Each player starts with the predefined deck of its number; P1's is replaced by cards of
		/// the given classes when some are given.
		/// </summary>
		void Start(bool aiOpponent, params int[] p1Cards)
		{
			CardManager.Initialize((Resources.Load("cards", typeof(TextAsset)) as TextAsset).text);
			Game.Release();
			game = new Game(null, null, Game.GameType.LOCAL_AI);
			pc = new PlayController(game);
			game.PlayController = pc;
			p1 = new Player(P.P1, game, pc);
			p2 = aiOpponent ? new AIOpponent(P.P2, game, pc) : new Player(P.P2, game, pc);
			if (p1Cards.Length > 0) {
				p1.InitDeck(new ArrayList(p1Cards.Select(c => new Deck.CardInfo(c)).ToArray()));
			}
			game.SetPlayerForID(p1, P.P1);
			game.SetPlayerForID(p2, P.P2);
			game.LocalPlayerID = P.P1;
			game.InitGrid(NodeGrid.GetLayout(6));
			game.GameOverEvent += (w, v) => { winner = w; victory = v; };
			game.InitGame();
		}

		public void Dispose()
		{
			Game.Release();
		}

		int ResourcesOf(Player p)
		{
			return (p.GetPlayerStats() as PlayerStats).resources.Value;
		}

		Creature Place(int cardClass, int id, P owner, int column, int row)
		{
			Creature c = CardManager.GetCopyOfCard(game, cardClass, id, owner) as Creature;
			c.HostNode = game.Grid.GetNode(column, row);
			return c;
		}

		[Fact]
		public void AMatchAgainstTheAIIsPlayedToAWinner()
		{
			Start(true);
			AIOpponent ai = (AIOpponent)p2;
			ai.SetLevel(15);
			for (int turn = 0; turn < 200 && !game.IsGameOver(); turn++) {
				if (game.PlayerIDWithTurn == P.P1) {
					PlayScriptedTurn();
					continue;
				}
				// As MainGameUIController's poller: the AI searches on its own thread, and each
				// ready move is played here until the AI has finished its turn.
				ai.BeginTurn();
				bool done = false;
				while (!done && !game.IsGameOver()) {
					while (!ai.IsAIMoveReady()) {
						Thread.Sleep(10);
					}
					done = ai.MakeMove();
				}
				pc.EndTurn(P.P2);
			}
			Assert.True(game.IsGameOver());
			Assert.NotNull(victory);
		}

		/// <summary>
		/// P1 deploys what it can on its stronghold and marches every unit at P2's stronghold,
		/// fighting what stands in the way.
		/// </summary>
		void PlayScriptedTurn()
		{
			Node home = p1.Stronghold, goal = p2.Stronghold;
			foreach (Creature c in p1.HandCards.cards.OfType<Creature>().ToList()) {
				pc.DeployCreature(P.P1, c, home);
			}
			foreach (Creature c in game.Grid.GetCreaturesForPlayer(P.P1)) {
				foreach (Node n in game.Grid.AdjacentNodesTo(c.HostNode).OrderBy(n => game.Grid.GetDistanceBetweenNodes(n, goal))) {
					if (c.HostNode == null || game.IsGameOver() || pc.MoveCreature(P.P1, c, n)) {
						break;
					}
				}
			}
			pc.EndTurn(P.P1);
		}

		[Fact]
		public void ACreatureIsDeployedOnlyOnItsOwnFreeDeploymentNodeInItsTurnAndPaidFor()
		{
			Start(false, Enumerable.Repeat(11, 10).ToArray());
			Creature first = (Creature)p1.HandCards.cards[0], second = (Creature)p1.HandCards.cards[1];
			Assert.Equal(2, ResourcesOf(p1));

			Assert.False(pc.DeployCreature(P.P1, first, game.Grid.GetNode(2, 3)));
			Assert.False(pc.DeployCreature(P.P1, first, p2.Stronghold));
			Assert.False(pc.DeployCreature(P.P2, (Creature)CardManager.GetCopyOfCard(game, 11, 1001, P.P2), p2.Stronghold));

			Assert.True(pc.DeployCreature(P.P1, first, p1.Stronghold));
			Assert.Same(first, p1.Stronghold.Card);
			Assert.Equal(0, ResourcesOf(p1));
			Assert.Equal(6, p1.HandSize);
			Assert.False(pc.DeployCreature(P.P1, second, p1.Stronghold));

			// Deployed on a deployment point, it may leave at once; the freed stronghold still
			// takes no unit that P1 cannot pay for.
			Assert.True(pc.MoveCreature(P.P1, first, game.Grid.GetNode(2, 3)));
			Assert.False(pc.DeployCreature(P.P1, second, p1.Stronghold));
		}

		[Theory]
		[InlineData(15, 4, true, false)]
		[InlineData(4, 15, false, true)]
		[InlineData(11, 11, true, true)]
		[InlineData(12, 12, false, false)]
		public void AFightKillsTheLoserAndOnlyAWinningAttackerMovesIn(int attackerClass, int defenderClass, bool attackerLives, bool defenderLives)
		{
			Start(false);
			Creature attacker = Place(attackerClass, 1001, P.P1, 2, 3), defender = Place(defenderClass, 1002, P.P2, 2, 2);
			Node from = attacker.HostNode, to = defender.HostNode;

			Assert.True(pc.MoveCreature(P.P1, attacker, to));

			Assert.Equal(attackerLives, !attacker.IsDestroyed);
			Assert.Equal(defenderLives, !defender.IsDestroyed);
			Assert.Equal(defenderLives ? 0 : 1, p2.GraveyardSize);
			Assert.Same(defenderLives ? defender : attackerLives ? attacker : null, to.Card);
			// Neither won: the attacker stays where it was. Either way the fight spends it.
			Assert.Same(attackerLives && defenderLives ? attacker : null, from.Card);
			Assert.True(attacker.IsDestroyed || attacker.Exhausted);
			// A unit that died stands on no node any more.
			Assert.Same(defenderLives ? to : null, defender.HostNode);
			Assert.Same(attackerLives ? (defenderLives ? from : to) : null, attacker.HostNode);
		}

		[Fact]
		public void AHeroAbilityIsPaidForAndUsableOncePerTurn()
		{
			Start(false);
			Creature unit = Place(11, 1001, P.P1, 2, 3);

			// P1's hero gives a friendly unit +1 stamina, for 2 resources, once per turn.
			Assert.True(pc.ActivateAbilityWithTargetCreature(P.P1, p1.HeroCard, unit));
			Assert.Equal(0, ResourcesOf(p1));
			Assert.Equal(2, (unit.GetActiveStats() as CreatureStats).stamina);
			p1.ApplyPlayerEffect(Customization.CreateResourceChange(2, 0), null);
			Assert.False(pc.ActivateAbilityWithTargetCreature(P.P1, p1.HeroCard, unit));

			pc.EndTurn(P.P1);
			pc.EndTurn(P.P2);
			Assert.True(pc.ActivateAbilityWithTargetCreature(P.P1, p1.HeroCard, unit));
		}

		[Fact]
		public void ASpellThatCannotBePaidForIsNotPlayed()
		{
			// Card 26 draws 3 cards for 3 resources; P1 has 2.
			Start(false, Enumerable.Repeat(26, 10).ToArray());
			Card spell = (Card)p1.HandCards.cards[0];

			Assert.False(pc.PlayCard(P.P1, spell, null));
			Assert.Equal(7, p1.HandSize);
			Assert.Equal(2, ResourcesOf(p1));
		}

		[Fact]
		public void AnAbilityOnTheAdjacentNodesActsOnEachOfThem()
		{
			Start(false);
			Creature unit = Place(11, 1001, P.P1, 2, 3);
			// Card 32's "take control of a location", for 3 resources, given to the unit for every
			// node next to it.
			p1.ApplyPlayerEffect(Customization.CreateResourceChange(1, 0), null);
			unit.Ability = new Ability(CardManager.GetCopyOfCard(game, 32, 1002, P.P1).Ability) { card = unit, targetType = Ability.TARGET.ADJACENT_NODES };

			Assert.True(pc.ActivateAbility(P.P1, unit));
			foreach (Node n in game.Grid.AdjacentNodesTo(unit.HostNode)) {
				Assert.Equal(Node.NodeOwner.P1, (n.GetActiveStats() as NodeStats).controlledBy);
			}
		}

		int StrengthOf(Creature c)
		{
			return (c.GetActiveStats() as CreatureStats).strength.Value;
		}

		[Fact]
		public void ANodeEffectActsWhereItsOwnUnitStandsAndOnlyThere()
		{
			Start(false);
			// Card 48 gives adjacent friendly units +1 strength; card 11 has strength 2.
			Creature banner = Place(48, 1001, P.P1, 1, 3);
			Assert.Equal(3, StrengthOf(Place(11, 1002, P.P1, 2, 3)));

			// A copy of it given to the other player leaves the original's effect its own.
			Creature copy = (Creature)banner.Clone();
			copy.NewOwner(P.P2);
			Creature unit = Place(11, 1003, P.P1, 0, 3);
			Assert.Equal(3, StrengthOf(unit));

			// Cleared effects leave the nodes, and the unit still moves.
			banner.ClearOrigNodeEffects(null);
			Assert.Equal(2, StrengthOf(unit));
			banner.HostNode = game.Grid.GetNode(1, 2);
			Assert.Equal(2, StrengthOf(unit));

			// An effect on its unit's own node goes with the unit.
			Creature bearer = (Creature)CardManager.GetCopyOfCard(game, 11, 1004, P.P1);
			bearer.AddOrigNodeEffect(new NodeEffect { area = NodeEffect.AREA.SINGLE_NODE, type = NodeEffect.NODE_EFFECT_TYPE.ADDITIVE, creatureEffect = new CreatureStats { strength = 1 } });
			bearer.HostNode = game.Grid.GetNode(3, 3);
			bearer.HostNode = game.Grid.GetNode(3, 2);
			Assert.Equal(3, StrengthOf(bearer));
			Assert.Equal(2, StrengthOf(Place(11, 1005, P.P1, 3, 3)));
		}

		[Fact]
		public void DamageSoakedUpByATimedStrengthBonusIsGoneWhenTheBonusEnds()
		{
			Start(false);
			// Card 4 has strength 1 and stamina 1; card 35 gives a friendly unit +2 strength for 2
			// turns.
			Creature unit = Place(4, 1001, P.P1, 2, 3);
			Assert.True(pc.ActivateAbilityWithTargetCreature(P.P1, CardManager.GetCopyOfCard(game, 35, 1002, P.P1), unit));
			pc.EndTurn(P.P1);

			// Two units of card 7 deal 1 damage each.
			Assert.True(pc.ActivateAbilityWithTargetCreature(P.P2, Place(7, 1003, P.P2, 2, 2), unit));
			Assert.True(pc.ActivateAbilityWithTargetCreature(P.P2, Place(7, 1004, P.P2, 1, 2), unit));
			pc.EndTurn(P.P2);

			unit.GetActiveStats();
			Assert.Equal(2, unit.HPLeft);
		}

		[Fact]
		public void SixtyDominationWinsAtTheStartOfTheTurnThatBringsIt()
		{
			Start(false);
			// One point from the stronghold already, one more at P1's next turn.
			p1.ApplyPlayerEffect(Customization.CreateResourceChange(0, 58), null);
			pc.EndTurn(P.P1);
			Assert.False(game.IsGameOver());

			pc.EndTurn(P.P2);
			Assert.Equal(Game.VictoryType.DOMINATION, victory);
			Assert.Equal(P.P1, winner);
		}

		[Fact]
		public void AForfeitGivesTheOpponentTheWin()
		{
			Start(false);
			pc.Forfeit(P.P2);
			Assert.Equal(Game.VictoryType.FORFEIT, victory);
			Assert.Equal(P.P1, winner);
		}
	}
}
