using System;
using System.Collections.Generic;
using System.IO;
using GarbeRio.Extraordinaries.Server;
using UnityEngine;
using Xunit;

namespace GarbeRio.Tests
{
	/// <summary>
	/// CardStorage as the deck editor and the shop use it, kept locally through SaveManager,
	/// Cryptography and PlayerPrefs (in a file of the test's own, set by UNITY_PLAYERPREFS).
	/// </summary>
	[Collection("PlayerPrefs")]
	public class CardStorageTests : IDisposable
	{
		readonly string prefsFile = Path.Combine(Path.GetTempPath(), "cardstorage-" + Guid.NewGuid() + ".txt");
		readonly CardStorage storage = CardStorage.Instance;

		public CardStorageTests()
		{
			Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsFile);
			SaveManager.SaveLastUsedAccount("ann");
			storage.InitializeCards(Cards(1, 3, 2, 2), new List<DeckData> { new DeckData(10, 0, 50, Cards(1, 2), DateTime.Today) });
		}

		public void Dispose()
		{
			File.Delete(prefsFile);
		}

		static List<CardCountData> Cards(params int[] classAndCount)
		{
			List<CardCountData> cards = new List<CardCountData>();
			for (int i = 0; i < classAndCount.Length; i += 2)
				cards.Add(new CardCountData(classAndCount[i], classAndCount[i + 1]));
			return cards;
		}

		[Fact]
		public void ANewDeckSavedInTheEditorTakesItsSlotAndIsThereInOfflineMode()
		{
			Assert.True(storage.IsSaveSlotAvailable(4));
			DeckData deck = storage.GetOrCreateDeck(4);
			Assert.False(storage.IsDeckChanged(deck));
			deck.heroId = 47;
			deck.cards.Add(new CardCountData(2, 2));
			Assert.True(storage.IsDeckChanged(deck));

			storage.SaveDeckLocally(deck);

			Assert.False(storage.IsDeckChanged(deck));
			Assert.False(storage.IsSaveSlotAvailable(4));
			// Saved here but not yet confirmed by the server, unlike the server's own deck.
			Assert.True(storage.IsDeckModified(4));
			Assert.False(storage.IsDeckModified(0));
			Assert.Equal(new List<int> { 0, 4 }, storage.GetDeckList().ConvertAll(d => d.saveSlot));

			storage.LoadCardsForOfflineMode();
			DeckData loaded = storage.GetDeck(4);
			Assert.Equal(47, loaded.heroId);
			Assert.Equal(2, loaded.cards[0].count);
			Assert.Equal(10, storage.GetDeck(0).deckId);
		}

		[Fact]
		public void TheEditorChangesACopyAndADeletedDeckFreesItsSlot()
		{
			DeckData deck = storage.GetOrCreateDeck(0);
			deck.cards[0].count = 3;
			Assert.True(storage.IsDeckChanged(deck));
			Assert.Equal(2, storage.GetDeck(0).cards[0].count);

			// As EditorDeckEdit.DeleteDeck does before asking storage to delete.
			deck.cards.Clear();
			storage.DeleteDeckLocally(0);

			Assert.True(storage.IsSaveSlotAvailable(0));
			Assert.Null(storage.GetDeck(0));
			storage.LoadCardsForOfflineMode();
			Assert.Empty(storage.GetDeckList());
		}

		[Fact]
		public void BoughtCardsCountInThePoolAndAreKeptLocally()
		{
			storage.IncrementCountInPoolFor(2);
			storage.AddCardToPool(9);

			Assert.Equal(3, storage.GetCardCountFromPool(2));
			Assert.Equal(1, storage.GetCardCountFromPool(9));
			// The shop counts a card it cannot find in the pool as none owned.
			Assert.Throws<KeyNotFoundException>(() => storage.GetCardCountFromPool(5));

			// The deck editor takes its deck's cards out of the pool it is given.
			storage.GetCardPool().Clear();
			Assert.Equal(3, storage.GetCardCountFromPool(2));

			storage.LoadCardsForOfflineMode();
			Assert.Equal(3, storage.GetCardCountFromPool(2));
			Assert.Equal(1, storage.GetCardCountFromPool(9));

			// A pool and a deck with no cards are kept locally too.
			storage.InitializeCards(new List<CardCountData>(), new List<DeckData> { new DeckData(11, 1, 47, new List<CardCountData>(), DateTime.Today) });
			storage.LoadCardsForOfflineMode();
			Assert.Empty(storage.GetCardPool());
			Assert.Equal(47, storage.GetDeck(1).heroId);
			Assert.Empty(storage.GetDeck(1).cards);
		}

		[Fact]
		public void TheRememberedLoginIsStoredEncryptedAndReadBack()
		{
			SaveManager.SetLoginInformation("ann@example.org", "pw 1");

			Assert.True(SaveManager.GetLoginRememberMe());
			Assert.DoesNotContain("ann", PlayerPrefs.GetString("LoginAccountName"));
			Assert.Equal("ann@example.org", SaveManager.GetLoginAccountName());
			Assert.Equal("pw 1", SaveManager.GetLoginPassword());

			SaveManager.CleanLoginInfo();
			Assert.False(SaveManager.GetLoginRememberMe());
			Assert.Null(SaveManager.GetLoginPassword());
		}
	}
}
