using System.Threading;
using GarbeRio.GameEngine;
using UnityEngine;
using Xunit;

namespace GarbeRio.Tests
{
	/// <summary>
	/// The card data file the game loads at start (Resources/cards.xml), read as StaticInitializer
	/// reads it.
	/// </summary>
	[Collection("Game")]
	public class CardDataTests
	{
		static void LoadShippedCards()
		{
			TextAsset cards = Resources.Load("cards", typeof(TextAsset)) as TextAsset;
			CardManager.Initialize(cards.text);
		}

		[Fact]
		public void EveryDeckGetsItsHeroAndCardsItCanPlay()
		{
			LoadShippedCards();
			// The hero classes the single-player decks are chosen by; the first four are the
			// starter factions of DefaultDeckSelection, whose starter deck is their one-star list.
			int[] heroes = { 13, 62, 47, 65, 2, 50, 79 };
			GameConstants.Faction[] starterFactions = { GameConstants.Faction.MYSTICS, GameConstants.Faction.COVENANT,
				GameConstants.Faction.ALCHEMISTS, GameConstants.Faction.UBERMEN };

			for (int i = 0; i < heroes.Length; i++) {
				Hero hero = Assert.IsType<Hero>(CardManager.GetCopyOfCard(heroes[i]));
				Assert.NotNull(hero.Ability);
				if (i < starterFactions.Length) {
					Assert.Equal(starterFactions[i], hero.Faction);
				}
				for (int stars = 1; stars <= 3; stars++) {
					AssertPlayable(CardManager.GetSingleplayerAIDeck(heroes[i], stars));
				}
			}
			// The predefined decks a Player starts with.
			for (int deckId = 1; deckId <= 4; deckId++) {
				int heroId;
				AssertPlayable(CardManager.GetDeck(deckId, out heroId));
				Assert.IsType<Hero>(CardManager.GetCopyOfCard(heroId));
			}
		}

		static void AssertPlayable(System.Collections.ArrayList deck)
		{
			foreach (Deck.CardInfo info in deck) {
				Card card = CardManager.GetCopyOfCard(info.CardClass);
				Assert.True(card is Creature || card is Spell, "card " + info.CardClass + " is a " + card.GetType().Name);
			}
		}

		[Fact]
		public void StarterDeckAndSinglePlayerAIDeckPlayTheirFirstTurns()
		{
			LoadShippedCards();
			// The game runs without its UI: the object the AI asks for the UI controller has none.
			MainGameUIController.Release();
			GameObject noUI = new GameObject("MainGameUIController") { tag = "MainGameUIController" };
			Game.Release();
			Game game = new Game(null, null, Game.GameType.LOCAL_AI);
			PlayController pc = new PlayController(game);
			game.PlayController = pc;
			Player human = new Player(Player.PLAYER_ID.P1, game, pc);
			AIOpponent ai = new AIOpponent(Player.PLAYER_ID.P2, game, pc);
			human.SetHeroCardWithClass(62);
			human.InitDeck(CardManager.GetSingleplayerAIDeck(62, 1));
			ai.SetHeroCardWithClass(50);
			ai.InitDeck(CardManager.GetSingleplayerAIDeck(50, 2));
			game.SetPlayerForID(human, Player.PLAYER_ID.P1);
			game.SetPlayerForID(ai, Player.PLAYER_ID.P2);
			game.LocalPlayerID = Player.PLAYER_ID.P1;
			game.InitGrid(NodeGrid.GetLayout(6));
			try {
				game.InitGame();
				Assert.Equal(7, human.HandSize);
				Assert.True(pc.EndTurn(Player.PLAYER_ID.P1));

				// The AI plays its moves on this thread, as the game's UI has it do.
				ai.BeginTurn();
				do {
					while (!ai.IsAIMoveReady()) {
						Thread.Sleep(10);
					}
				} while (!ai.MakeMove());
				Assert.True(pc.EndTurn(Player.PLAYER_ID.P2));

				Assert.Equal(Player.PLAYER_ID.P1, game.PlayerIDWithTurn);
				// The eight cards of its first draw are in hand, on the board or spent.
				Assert.Equal(8, ai.HandSize + game.Grid.GetCreaturesForPlayer(Player.PLAYER_ID.P2).Count + ai.GraveyardSize);
			} finally {
				noUI.active = false;
				Game.Release();
			}
		}
	}
}
