/*
 * Drives the game's login flow through GameHost text commands ("press", "type", "tap", "back",
 * "wait") and checks the result in GameHost.Show's screen text and in static state such as
 * ConnectionManager._SessionId, StateMachine.currentState and SaveManager. Every test starts with
 * GameHost.Ready and uses LogOut to reach the login screen. Each test ends by logging in again,
 * either to GameHost.Account or through GameHost.LogInNewAccount.
 */
using UnityEngine;
using Xunit;

namespace GarbeRio.Tests
{
	/// <summary>The start-up and account jobs: log in and out, remember me, play offline, quit.</summary>
	public class AccountJobTests
	{
		/// <summary>
		/// Needs the main menu to be showing, because it presses that menu's login button.
		/// </summary>
		static void LogOut ()
		{
			GameHost.Run ("press buttonMainMenuLogin");
			GameHost.WaitForState (STATES.LoginScreen);
		}

		/// <summary>
		/// Does not wait for anything. Callers wait for the outcome they expect: the main menu,
		/// feedback text or the starter deck choice.
		/// </summary>
		static void LogIn (string account, string password)
		{
			GameHost.Run ("type TextFieldAccountName " + account, "type TextFieldPassword " + password, "press buttonLoginLogin");
		}

		/// <summary>
		/// Reads the toggle from the LoginMenu object in the scene, not from SaveManager.
		/// </summary>
		static bool RememberMeTicked ()
		{
			return ((LoginMenu)Object.FindObjectOfType (typeof(LoginMenu))).RememberMe ();
		}

		[Fact]
		public void ThePlayerLogsOutAndLogsBackInToTheSameAccount ()
		{
			GameHost.Ready ();
			int decks = CardStorage.Instance.GetDeckList ().Count;

			LogOut ();
			// A session id of -1 means no session.
			Assert.Equal (-1, ConnectionManager._SessionId);
			// The account field is shown empty when remember me is not ticked.
			Assert.Contains ("TextFieldAccountName [field]: \n", GameHost.Show ());

			LogIn (GameHost.Account, "secret");
			GameHost.WaitForState (STATES.MainMenu);
			Assert.NotEqual (-1, ConnectionManager._SessionId);
			// The deck count is the same as before logging out, so the same account's decks came
			// back.
			Assert.Equal (decks, CardStorage.Instance.GetDeckList ().Count);
		}

		[Fact]
		public void RememberMeFillsTheFieldsAtTheNextStartUntilItIsUnticked ()
		{
			GameHost.Ready ();
			LogOut ();
			// Ticks remember me before logging in, so the login is stored.
			GameHost.Run ("tap ToggleRememberMe");
			LogIn (GameHost.Account, "secret");
			GameHost.WaitForState (STATES.MainMenu);

			LogOut ();
			string shown = GameHost.Show ();
			Assert.Contains ("TextFieldAccountName [field]: " + GameHost.Account + "\n", shown);
			Assert.Contains ("TextFieldPassword [field]: secret\n", shown);
			Assert.True (RememberMeTicked ());

			// Unticking and logging in again clears both the stored flag and the stored account
			// name.
			GameHost.Run ("tap ToggleRememberMe", "press buttonLoginLogin");
			GameHost.WaitForState (STATES.MainMenu);
			Assert.False (SaveManager.GetLoginRememberMe ());
			Assert.Null (SaveManager.GetLoginAccountName ());
		}

		[Fact]
		public void AMalformedEmailOrAWrongPasswordKeepsThePlayerOnTheLoginScreen ()
		{
			GameHost.Ready ();
			LogOut ();

			LogIn ("not-an-email", "secret");
			Assert.Contains ("FeedbackText: Not valid email format", GameHost.Show ());

			// An unknown password fails the login, then the registration of the taken e-mail.
			LogIn (GameHost.Account, "wrong");
			// The feedback arrives after a server reply, so this polls instead of checking once.
			GameHost.WaitFor (() => GameHost.Show ().Contains ("FeedbackText: Wrong password"));
			// After 2.5 seconds the player is still on the login screen, with no session.
			GameHost.Run ("wait 2.5");
			Assert.Equal (STATES.LoginScreen, StateMachine.currentState);
			Assert.Equal (-1, ConnectionManager._SessionId);

			LogIn (GameHost.Account, "secret");
			GameHost.WaitForState (STATES.MainMenu);
		}

		[Fact]
		public void ANewAccountThatLeavesTheStarterDeckChoiceIsAskedAgainAtItsNextLogin ()
		{
			GameHost.Ready ();
			LogOut ();
			// Eight hex characters from a new Guid give an account that does not exist yet.
			string account = "starter" + System.Guid.NewGuid ().ToString ("N").Substring (0, 8) + "@example.com";
			LogIn (account, "secret");
			GameHost.WaitFor (() => GameHost.Show ().Contains ("ChooseDeckButton"));

			GameHost.Run ("back");
			GameHost.WaitForState (STATES.LoginScreen);
			Assert.DoesNotContain ("ChooseDeckButton", GameHost.Show ());

			LogIn (account, "secret");
			GameHost.WaitFor (() => GameHost.Show ().Contains ("ChooseDeckButton"));
			// Tapping the mini card of hero 13 shows its faction before the deck is chosen.
			GameHost.Run ("tap miniCard13(Clone)");
			Assert.Contains ("factionName: Bearclaw Brotherhood", GameHost.Show ());
			GameHost.Run ("tap ChooseDeckButton");
			GameHost.WaitForState (STATES.MainMenu);
			Assert.Equal (13, CardStorage.Instance.GetDeckList () [0].heroId);
		}

		[Fact]
		public void PlayingOfflineGreysOutTheOnlineItemsOfTheMainMenu ()
		{
			GameHost.Ready ();
			LogOut ();

			GameHost.Run ("press buttonLoginPlayOffline");
			GameHost.WaitForState (STATES.MainMenu);
			string shown = GameHost.Show ();
			// Offline, the menu lists only these three controls.
			Assert.Contains ("controls: LoginButton, OptionsButton, PlayButton\n", shown);
			Assert.Contains ("LoginButton: Login", shown);
			Assert.True (SinglePlayerGame.offlineGame);
			// The shop button does nothing while offline, so the state stays MainMenu.
			GameHost.Run ("press buttonMainMenuShop");
			Assert.Equal (STATES.MainMenu, StateMachine.currentState);

			LogOut ();
			GameHost.LogInNewAccount ();
			Assert.False (SinglePlayerGame.offlineGame);
		}

		[Fact]
		public void AnotherAccountLoggedInOnTheDevicePlaysOfflineWithoutTheFirstAccountsLocalDecks ()
		{
			GameHost.Ready ();
			LogOut ();
			LogIn ("other" + System.Guid.NewGuid ().ToString ("N").Substring (0, 8) + "@example.com", "secret");
			GameHost.WaitFor (() => GameHost.Show ().Contains ("ChooseDeckButton"));
			GameHost.Run ("back");
			GameHost.WaitForState (STATES.LoginScreen);

			GameHost.Run ("press buttonLoginPlayOffline");
			GameHost.WaitForState (STATES.MainMenu);
			// The other account sees none of the first account's locally saved decks.
			Assert.Empty (CardStorage.Instance.GetDeckList ());

			LogOut ();
			LogIn (GameHost.Account, "secret");
			GameHost.WaitForState (STATES.MainMenu);
			Assert.Equal (62, SaveManager.LoadAllDecks () [0].heroId);
		}

		[Fact]
		public void BackOnTheLoginScreenQuitsTheGame ()
		{
			GameHost.Ready ();
			LogOut ();

			GameHost.Run ("back");
			Assert.True (Application.quitRequested);

			// Clears the quit flag before logging in again.
			Application.quitRequested = false;
			GameHost.LogInNewAccount ();
		}
	}
}
