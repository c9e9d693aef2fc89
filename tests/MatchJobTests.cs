using System.Linq;
using GarbeRio.GameEngine;
using UnityEngine;
using Xunit;
using static GarbeRio.Tests.SinglePlayerJobTests;

namespace GarbeRio.Tests
{
	/// <summary>What the player does in a match besides playing units: inspect, zoom, abilities, the pause menu, tips.</summary>
	public class MatchJobTests
	{
		[Fact]
		public void InAMatchThePlayerGetsTipsZoomsPausesMovesAUnitAndUsesTheHeroAbility ()
		{
			GameHost.Ready ();
			EnterLobby ();
			Game game = PlayScenario ();
			MainGameUIController ui = MainGameUIController.Instance;

			// Tips: shown on a bar tap only when enabled.
			SaveManager.SetShowTips (false);
			GameHost.Run ("press BarResourceClick");
			Assert.Empty (All<Tip> ());
			SaveManager.SetShowTips (true);
			GameHost.Run ("press BarResourceClick");
			Assert.Single (All<Tip> ());

			// A second tap on the selected hand card zooms it.
			IfMainGameCard card = All<IfMainGameCard> ().First (c => c.GetType () == typeof(IfMainGameCard));
			GameHost.Run ("tap " + card.name, "wait 0.5", "tap " + card.name);
			Assert.Equal (MainGameUIController.UI_MODE.ZOOMED_CARD_VIEW, ui.UIMode);
			Assert.Same (card.Card, ui.ZoomedCard);
			Assert.NotNull (All<ZoomedCardView> ().Single ().DisplayedCard);
			GameHost.Run ("wait 1", "back", "wait 1");
			Assert.NotEqual (MainGameUIController.UI_MODE.ZOOMED_CARD_VIEW, ui.UIMode);

			// The pause menu: sound is toggled and saved; music stays off against the AI.
			GameHost.Run ("press MenuClick", "tap soundToggleButton");
			bool music, sound;
			SaveManager.GetAudioPreferences (out music, out sound);
			Assert.False (sound);
			Assert.Equal ("MUSIC OFF", ui.musicToggleButton.Text);
			GameHost.Run ("tap soundToggleButton", "press DismissMenu");
			SaveManager.GetAudioPreferences (out music, out sound);
			Assert.True (sound);

			// A unit dragged onto a cell is deployed there, and cards can be selected again.
			Creature unit = (Creature)Deploy (game, true).Card;
			IfMainGameCard other = All<IfMainGameCard> ().First (c => c.GetType () == typeof(IfMainGameCard) && c.Card != null);
			Assert.True (other.GetComponent<UIButton> ().Tap ());
			Assert.Same (other.Card, ui.SelectedCard ());

			// Next turn the unit moves out of the stronghold, and the hero's ability (inspector, its
			// ability marker, the target) gives it +1 stamina.
			EndTurn (game);
			IfNode to = All<IfNode> ().First (n => n.node.Card == null && !(n.node is Stronghold) && Customization.CanEnterNode (unit, n.node));
			IfMiniCard mini = All<IfMiniCard> ().First (m => m.Card == unit);
			Assert.True (mini.GetComponent<UIButton> ().Tap ());
			GameHost.Run ("wait 0.5");
			Assert.True (to.GetComponent<UIButton> ().Tap ());
			GameHost.Run ("wait 1");
			Assert.Same (unit, to.node.Card);

			GameHost.Run ("press LocalHeroClick");
			Assert.Equal (MainGameUIController.UI_MODE.CARD_INSPECT, ui.UIMode);
			int stamina = ((CreatureStats)unit.GetActiveStats ()).stamina.Value;
			GameHost.Run ("tap AbilityMarker(Clone)");
			Assert.Equal (MainGameUIController.UI_MODE.FRIENDLY_CREATURE_SELECTION, ui.UIMode);
			Assert.True (mini.GetComponent<UIButton> ().Tap ());
			GameHost.Run ("wait 0.5");
			Assert.Equal (stamina + 1, ((CreatureStats)unit.GetActiveStats ()).stamina.Value);

			GameHost.Run ("press Forfeit", "tap YesButton", "wait 1");
			LeaveGameOver ();
			GameHost.Run ("back");
			GameHost.WaitForState (STATES.MainMenu);
		}

		[Fact]
		public void AnActionCardIsPlayedOnTheTargetItAsksFor ()
		{
			GameHost.Ready ();
			EnterLobby ();
			Game game = PlayScenario ();
			Player me = game.LocalPlayer, enemy = game.OpposingPlayer;
			EndTurn (game);
			// The AI has drawn its hand. The starter deck's "Your opponent discards 1 card", drawn as the engine draws.
			me.AddCardsToDeck (new System.Collections.ArrayList { new Deck.CardInfo (55, 9000) });
			PlayController.Instance.DrawCards (me.PlayerID, 1);
			GameHost.Frames (2);
			IfMainGameCard card = All<IfMainGameCard> ().First (c => c.Card != null && c.Card.CardID == 9000);
			Card spell = card.Card;
			int resources = ((PlayerStats)me.GetPlayerStats ()).resources.Value, hand = enemy.HandSize, graveyard = enemy.GraveyardSize;

			// The hand may hold another copy of the card, so the card is tapped itself, not by name.
			Assert.True (card.GetComponent<UIButton> ().Tap ());
			GameHost.Run ("wait 0.5");
			// A spell on a player, either one, waits for the tap on the player's own hero.
			Assert.Equal (MainGameUIController.UI_MODE.HERO_SELECTION, MainGameUIController.Instance.UIMode);
			Assert.Contains ("Activate ability by pressing hero name", GameHost.Show ());
			GameHost.Run ("press LocalHeroClick", "wait 1");
			Assert.Equal (hand - 1, enemy.HandSize);
			Assert.Equal (graveyard + 1, enemy.GraveyardSize);
			Assert.Equal (resources - spell.ResourceCost, ((PlayerStats)me.GetPlayerStats ()).resources.Value);
			Assert.Same (spell, me.Graveyard.cards[0]);

			GameHost.Run ("press Forfeit", "tap YesButton", "wait 1");
			LeaveGameOver ();
			GameHost.Run ("back");
			GameHost.WaitForState (STATES.MainMenu);
		}
	}
}
