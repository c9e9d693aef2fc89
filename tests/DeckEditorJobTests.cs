using System.Collections.Generic;
using System.Linq;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using UnityEngine;
using Xunit;

namespace GarbeRio.Tests
{
	/// <summary>
	/// The deck editor from the main menu: the list, a new deck (symbol, hero, cards), editing, saving
	/// to the server, leaving with and without saving, clearing and deleting. Each test leaves the
	/// account's decks as it found them.
	/// </summary>
	public class DeckEditorJobTests
	{
		[Fact]
		public void ADeckIsCreatedSavedEditedAndDeletedOnTheServer ()
		{
			GameHost.Ready ();
			int decksBefore = CardStorage.Instance.GetDeckList ().Count;
			OpenEditor ();
			Assert.Contains ("LabelTitle: Deck editor", GameHost.Show ());
			Assert.Contains ("DeckNameSpriteText: " + CardStorage.Instance.GetCard (62).Name, GameHost.Show ());

			GameHost.Run ("press buttonDeckManagerCreateDeck");
			Assert.Contains ("LabelTitle: Create a Deck", GameHost.Show ());
			List<UIButton> symbols = Object.FindObjectsOfType (typeof(DeckButton)).Select (b => ((DeckButton)b).GetComponent<UIButton> ()).ToList ();
			Assert.False (symbols.Single (b => (int)b.data == 0).AcceptsInput ());
			UIButton symbol = symbols.First (b => b.AcceptsInput ());
			int slot = (int)symbol.data;
			symbol.Tap ();
			GameHost.Frames (2);

			// The pool offers heroes only; a tap zooms one, a double tap puts it in the deck, which
			// then refuses to be saved short.
			EditorCardPoolEdit pool = DeckEditor.Instance.cardPoolEdit;
			Assert.All (Items (pool), item => Assert.IsType<Hero> (item.GetComponent<IfCard> ().Card));
			MoveCard (pool, 1);
			GameHost.Run ("wait 0.7");
			Assert.Contains ("txtName: " + CardStorage.Instance.GetCard (62).Name, GameHost.Show ());
			GameHost.Run ("tap DarkBackgroundButton", "wait 0.5");
			Assert.DoesNotContain ("DarkBackgroundButton", GameHost.Show ());
			MoveCard (pool, 2);
			Save ();
			Assert.Contains ("Mininum deck size is 30 cards + hero", GameHost.Show ());
			GameHost.Run ("tap Background", "press buttonDeckManagerHideConfirmMenus");
			MoveCards (pool, 2, 30);
			Save ();
			GameHost.WaitFor (() => GameHost.Show ().Contains ("FeedbackText: Upload complete"));
			GameHost.WaitFor (() => DeckEditor.Instance.SubState == DeckEditor.SUB_STATE.MAIN);
			DeckData saved = ServerDecks ().Single (d => d.saveSlot == slot);
			Assert.Equal (62, saved.heroId);
			Assert.Equal (30, saved.cards.Sum (c => c.count));

			TapDeck (slot);
			Assert.Contains ("labelDeckCardCount: 30/30 cards", GameHost.Show ());
			MoveCards (pool, 2, 31);
			Save ();
			GameHost.WaitFor (() => DeckEditor.Instance.SubState == DeckEditor.SUB_STATE.MAIN && !GameHost.Show ().Contains ("FeedbackText"));
			Assert.Equal (31, ServerDecks ().Single (d => d.saveSlot == slot).cards.Sum (c => c.count));

			TapDeck (slot);
			GameHost.Run ("tap ButtonTrash", "press buttonDeckManagerDeleteDeck");
			GameHost.WaitFor (() => GameHost.Show ().Contains ("FeedbackText: Upload complete"));
			GameHost.WaitFor (() => DeckEditor.Instance.SubState == DeckEditor.SUB_STATE.MAIN);
			Assert.DoesNotContain (ServerDecks (), d => d.saveSlot == slot);
			Assert.Equal (decksBefore, CardStorage.Instance.GetDeckList ().Count);
			GameHost.Run ("back");
			GameHost.WaitForState (STATES.MainMenu);
		}

		[Fact]
		public void LeavingWithoutSavingOrAfterClearingKeepsTheStoredDeck ()
		{
			GameHost.Ready ();
			OpenEditor ();
			TapDeck (0);
			Assert.Contains ("labelDeckCardCount: 33/30 cards", GameHost.Show ());
			GameHost.Run ("tap ButtonBack");
			Assert.Equal (DeckEditor.SUB_STATE.MAIN, DeckEditor.Instance.SubState);

			// A change asks first; the confirmation can be cancelled.
			TapDeck (0);
			MoveCards (DeckEditor.Instance.deckEdit, 3, 32);
			Assert.Contains ("labelDeckCardCount: 32/30 cards", GameHost.Show ());
			GameHost.Run ("tap ButtonBack");
			Assert.True (DeckEditor.Instance.ExitMenuActive);
			GameHost.Run ("press buttonDeckManagerHideConfirmMenus");
			Assert.False (DeckEditor.Instance.ExitMenuActive);
			Assert.Equal (DeckEditor.SUB_STATE.EDITING, DeckEditor.Instance.SubState);

			// Clearing takes the hero out and the pool offers heroes again.
			GameHost.Run ("tap ButtonTrash", "press buttonDeckManagerClearDeck");
			Assert.Contains ("labelDeckCardCount: 0/30 cards", GameHost.Show ());
			Assert.All (Items (DeckEditor.Instance.cardPoolEdit), item => Assert.IsType<Hero> (item.GetComponent<IfCard> ().Card));
			GameHost.Run ("tap ButtonBack", "press buttonDeckManagerExit");
			Assert.Equal (DeckEditor.SUB_STATE.MAIN, DeckEditor.Instance.SubState);
			Assert.Equal (33, CardStorage.Instance.GetDeck (0).cards.Sum (c => c.count));
			Assert.False (CardStorage.Instance.IsDeckModified (0));
			GameHost.Run ("back");
			GameHost.WaitForState (STATES.MainMenu);
		}

		static void OpenEditor ()
		{
			GameHost.Run ("press buttonMainMenuDeckManager");
			GameHost.WaitForState (STATES.DeckManagement);
		}

		/// <summary>Taps the row of the deck in that save slot.</summary>
		static void TapDeck (int slot)
		{
			Object.FindObjectsOfType (typeof(UIButton)).Cast<UIButton> ().Single (b => b.name == "listItemPrefab(Clone)" && (int)b.data == slot).Tap ();
			GameHost.Frames (2);
		}

		/// <summary>The exit menu's save.</summary>
		static void Save ()
		{
			GameHost.Run ("tap ButtonBack", "press buttonDeckManagerExitAndSave");
		}

		static IEnumerable<GameObject> Items (EditorScrollList list)
		{
			return list.mover.Cast<Transform> ().Select (t => t.gameObject);
		}

		/// <summary>Moves cards to or from the deck until it holds the count.</summary>
		static void MoveCards (EditorScrollList list, int taps, int deckCount)
		{
			for (int i = 0; i < 60 && DeckEditor.Instance.deckEdit.NumberOfCards () != deckCount; i++)
				MoveCard (list, taps);
		}

		/// <summary>
		/// Taps, as a user moves a card to the other list (a double tap; in the deck a card is selected
		/// first), the first movable card but the deck's hero on the list's page; with none, pages right.
		/// </summary>
		static void MoveCard (EditorScrollList list, int taps)
		{
			foreach (GameObject item in Items (list)) {
				UIButton button = item.GetComponent<UIButton> ();
				if (button.AcceptsInput () && list.IsCardAvailable (item) && list.IndexIsOnPage (list.GetCardIndex (item)) == list.GetPage (0)
					&& !(list is EditorDeckEdit && item.GetComponent<IfCard> ().Card is Hero)) {
					for (int i = 0; i < taps; i++)
						button.Tap ();
					GameHost.Frames (2);
					return;
				}
			}
			DeckEditor.Instance.cardPoolEdit.buttonScrollRight.Tap ();
			GameHost.Frames (2);
		}

		/// <summary>The decks the server holds for the account, as the client downloads them.</summary>
		static List<DeckData> ServerDecks ()
		{
			bool done = false;
			CardStorage.Instance.DownloadCardsFromServer (error => done = error == null);
			GameHost.WaitFor (() => done);
			return CardStorage.Instance.GetDeckList ();
		}
	}
}
