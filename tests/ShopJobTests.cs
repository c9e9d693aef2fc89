using System;
using System.IO;
using System.Linq;
using GarbeRio.GameEngine;
using UnityEngine;
using Xunit;

namespace GarbeRio.Tests
{
	/// <summary>
	/// The shop, from the main menu, against the server stand-in (a new account holds 2000 influence).
	/// Its rows are list items of one prefab, so a row is tapped by its title.
	/// </summary>
	public class ShopJobTests
	{
		[Fact]
		public void TheShopListsItsCategoriesAndTheInfluenceAndBackWalksUpTheSubScreens ()
		{
			EnterShop ();
			string shown = GameHost.Show ();
			foreach (string title in new[] { "Influence", "Booster packs", "Starter decks", "Card shop", "Playsets" })
				Assert.Contains ("Title: " + title, shown);

			TapRow ("Card shop");
			TapRow ("Heroes");
			Assert.Equal (Shop.SUB_STATE.HERO_SHOP, Shop.Instance.SubState);
			GameHost.Run ("back");
			Assert.Equal (Shop.SUB_STATE.CARD_SHOP, Shop.Instance.SubState);
			GameHost.Run ("back");
			Assert.Equal (Shop.SUB_STATE.MAIN, Shop.Instance.SubState);
			Leave ();
		}

		[Fact]
		public void BuyingACardLowersTheInfluenceAndCountsItOwnedButAnOwnedHeroCannotBeBought ()
		{
			EnterShop ();
			int influence = Shop.Instance.influenceCounter.GetInfluence ();
			TapRow ("Card shop");
			GameHost.WaitFor (() => !GameHost.Show ().Contains ("FeedbackText"));
			TapRow ("Danann Covenant");
			ShopListItem row = Rows ().First ();
			int cardClass = row.Card.CardClass;
			int owned = CardStorage.Instance.GetCardCountFromPool (cardClass);
			Tap (row);
			GameHost.WaitFor (() => GameHost.Show ().Contains ("Count: " + owned + " owned"));
			int price = Shop.Instance.ActiveProductPrice;

			GameHost.Run ("tap buyButton");
			GameHost.WaitFor (() => GameHost.Show ().Contains ("Count: " + (owned + 1) + " owned"));
			Assert.Equal (owned + 1, CardStorage.Instance.GetCardCountFromPool (cardClass));
			Assert.Equal ((owned + 1) + " owned", Text (row, "Subtitle"));
			WaitForInfluence (influence - price);

			// Once the loader is gone, back puts the card away; a card tapped while it leaves is shown
			// next. Then back leaves the cabal's cards. A hero the account owns is shown with its buy
			// button greyed out.
			GameHost.WaitFor (() => !GameHost.Show ().Contains ("FeedbackText"));
			GameHost.Run ("back");
			Assert.True (Shop.Instance.zoomView.IsDismissInProgress ());
			ShopListItem next = Rows ().Skip (1).First ();
			Tap (next);
			GameHost.WaitFor (() => Shop.Instance.zoomView.DisplayedCard == next.Card);
			GameHost.Run ("wait 1", "back");
			GameHost.WaitFor (() => !Shop.Instance.zoomView.IsDismissInProgress ());
			GameHost.Run ("back");
			TapRow ("Heroes");
			Tap (Rows ().First (item => Text (item, "Subtitle") == "Owned"));
			Assert.DoesNotContain ("buyButton", GameHost.Show ());
			Leave ();
		}

		[Fact]
		public void BuyingABoosterAddsItsCardsToThePoolAndShowsThemUnderCovers ()
		{
			EnterShop ();
			// A deck's card, only viewed, is put away before the booster is bought.
			TapRow ("Starter decks");
			TapFirstRow ();
			TapFirstRow ();
			GameHost.WaitFor (() => Shop.Instance.zoomView.DisplayedCard != null);
			GameHost.Run ("back");
			GameHost.WaitFor (() => !Shop.Instance.zoomView.IsDismissInProgress () && Shop.Instance.CanBuy);
			GameHost.Run ("back", "back");
			int influence = Shop.Instance.influenceCounter.GetInfluence ();
			int pool = CardStorage.Instance.GetCardPool ().Values.Sum ();
			TapRow ("Booster packs");
			TapFirstRow ();
			GameHost.WaitFor (() => Shop.Instance.zoomView.DisplayedProduct != null);
			int price = Shop.Instance.ActiveProductPrice;

			GameHost.Run ("tap buyButton");
			GameHost.WaitFor (() => CardStorage.Instance.GetCardPool ().Values.Sum () == pool + 10);
			Assert.Equal (influence - price, Shop.Instance.influenceCounter.GetInfluence ());
			// After the zoom view leaves, each card lies under a cover the user taps away; buying stays
			// off while they are shown.
			GameHost.WaitFor (() => Covers ().Length == 10);
			Assert.False (Shop.Instance.CanBuy);
			UIButton cover = Covers () [0];
			Assert.True (cover.Tap ());
			Assert.True (cover.IsHidden ());
			Leave ();
		}

		[Fact]
		public void BuyingAStarterDeckAfterConfirmingAddsItsCardsAndReturnsToTheDecks ()
		{
			EnterShop ();
			int influence = Shop.Instance.influenceCounter.GetInfluence ();
			int pool = CardStorage.Instance.GetCardPool ().Values.Sum ();
			TapRow ("Starter decks");
			TapFirstRow ();
			Assert.Equal (Shop.SUB_STATE.DECK_VIEW, Shop.Instance.SubState);
			// The view lists the hero and each card once, with how many the deck holds.
			Assert.Contains ("RightSide: x", GameHost.Show ());

			GameHost.Run ("press PurchaseDeck");
			GameHost.Run ("tap YesButton");
			GameHost.WaitFor (() => Shop.Instance.SubState == Shop.SUB_STATE.STARTER_DECKS);
			WaitForInfluence (influence - 400);
			GameHost.WaitFor (() => CardStorage.Instance.GetCardPool ().Values.Sum () > pool);
			Leave ();
		}

		[Fact]
		public void BuyingAPlaysetAfterConfirmingGivesThreeOfEachCardOfTheCabal ()
		{
			// A playset costs 1500; a new account's welcome voucher adds 500.
			GameHost.Ready ();
			GameHost.Run ("press buttonMainMenuLogin");
			GameHost.WaitForState (STATES.LoginScreen);
			GameHost.LogInNewAccount ();
			string reward = null;
			MessageCreator._RedeemVoucher ((error, description) => reward = description, "WELCOME");
			GameHost.WaitFor (() => reward != null);
			EnterShop ();
			WaitForInfluence (2500);

			// Cancelled while the playsets download, the shop stays on its main page.
			Assert.True (Rows ().First (item => Text (item, "Title") == "Playsets").GetComponent<UIButton> ().Tap ());
			GameHost.WaitFor (() => GameHost.Show ().Contains ("FeedbackText: Downloading products"));
			GameHost.Run ("tap BackButton", "wait 1");
			Assert.Equal (Shop.SUB_STATE.MAIN, Shop.Instance.SubState);
			Assert.DoesNotContain (Rows (), item => Text (item, "Title").EndsWith (" playset"));

			TapRow ("Playsets");
			TapRow ("Danann Covenant playset");
			GameHost.Run ("tap YesButton");
			WaitForInfluence (1000);
			GameHost.WaitFor (() => CardManager.GetCardsMatching (c => c.Faction == GameConstants.Faction.COVENANT && !(c is Hero))
				.All (c => CardStorage.Instance.GetCardCountFromPool (c.CardClass) >= 3));
			Leave ();
			// The next tests start from an account that can still buy.
			GameHost.Run ("press buttonMainMenuLogin");
			GameHost.WaitForState (STATES.LoginScreen);
			GameHost.LogInNewAccount ();
		}

		[Fact]
		public void InfluenceForMoneyIsRefusedWhileTheStoreLeavesThePurchaseUnpaid ()
		{
			EnterShop ();
			int influence = Shop.Instance.influenceCounter.GetInfluence ();
			TapRow ("Influence");
			TapRow ("500 Influence");
			// The store answers the purchase cancelled; the shop's loader gives its reason.
			GameHost.WaitFor (() => GameHost.Show ().Contains ("FeedbackText: Purchase of influence500 cancelled"));
			Assert.Equal (influence, Shop.Instance.influenceCounter.GetInfluence ());
			Leave ();
		}

		[Fact]
		public void FreeInfluenceOpensTheOfferWall ()
		{
			EnterShop ();
			TapRow ("Influence");
			Logged (() => TapRow ("Free Influence"), "TabJoy: OpenOfferWall");
			Leave ();
		}

		[Fact]
		public void TheWebStoreOpensTheAddressTheServerGives ()
		{
			EnterShop ();
			Logged (() => GameHost.Run ("press OpenWebStore"), "OpenURL: " + GameConstants.WEB_SHOP_URL);
			Leave ();
		}

		static void EnterShop ()
		{
			GameHost.Ready ();
			GameHost.Run ("press buttonMainMenuShop");
			GameHost.WaitForState (STATES.ShopScreen);
			GameHost.WaitFor (() => Rows ().Any () && Shop.Instance.influenceCounter.GetInfluence () > 0);
		}

		/// <summary>Back from the shop's main page to the main menu.</summary>
		static void Leave ()
		{
			GameHost.WaitFor (() => !GameHost.Show ().Contains ("FeedbackText"));
			while (Shop.Instance != null && Shop.Instance.SubState != Shop.SUB_STATE.MAIN)
				GameHost.Run ("back");
			GameHost.Run ("back");
			GameHost.WaitForState (STATES.MainMenu);
		}

		/// <summary>The rows the shop's list shows.</summary>
		static ShopListItem[] Rows ()
		{
			return UnityEngine.Object.FindObjectsOfType (typeof(ShopListItem)).Cast<ShopListItem> ()
				.Where (item => item.transform.parent != null).ToArray ();
		}

		static void TapRow (string title)
		{
			GameHost.WaitFor (() => Rows ().Any (item => Text (item, "Title") == title));
			Tap (Rows ().First (item => Text (item, "Title") == title));
		}

		static string Text (ShopListItem row, string part)
		{
			return row.transform.FindChild (part).GetComponent<SpriteText> ().Text;
		}

		static void TapFirstRow ()
		{
			GameHost.WaitFor (() => Rows ().Any ());
			Tap (Rows ().First ());
		}

		static void Tap (ShopListItem row)
		{
			Assert.True (row.GetComponent<UIButton> ().Tap ());
			GameHost.Frames (2);
		}

		static void WaitForInfluence (int influence)
		{
			GameHost.WaitFor (() => GameHost.Show ().Contains ("NumberDisplay: " + influence + " ~"));
		}

		static UIButton[] Covers ()
		{
			return UnityEngine.Object.FindObjectsOfType (typeof(UIButton)).Cast<UIButton> ()
				.Where (button => button.name.StartsWith ("boosterCoverPrefab") && !button.IsHidden ()).ToArray ();
		}

		/// <summary>Runs the action and waits until the game writes the text to its log.</summary>
		static void Logged (Action action, string text)
		{
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter ();
			Console.SetOut (log);
			try {
				action ();
				GameHost.WaitFor (() => log.ToString ().Contains (text));
			} finally {
				Console.SetOut (console);
			}
		}
	}
}
