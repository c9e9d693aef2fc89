/*
 * Drives the main menu and the screens it opens through the shared running game, pressing buttons
 * by name and reading the text that GameHost.Show returns. Each test starts from GameHost.Ready,
 * opens its screen and returns to the main menu, and any setting a test flips is flipped back,
 * because later tests run on the same game and the same saved preferences.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace GarbeRio.Tests
{
	/// <summary>The main menu and the screens it opens: options, help pages, leaderboard.</summary>
	public class MenuJobTests
	{
		/// <summary>
		/// Returns to the main menu through Ready first, so the button is pressed from a known
		/// screen.
		/// </summary>
		static void Open (string button, STATES state)
		{
			GameHost.Ready ();
			GameHost.Run ("press " + button);
			GameHost.WaitForState (state);
		}

		/// <summary>
		/// The back key is used, not a screen button, so every screen's back handling is covered.
		/// </summary>
		static void BackToMainMenu ()
		{
			GameHost.Run ("back");
			GameHost.WaitForState (STATES.MainMenu);
		}

		[Fact]
		public void ThePlaySubmenuOpensAndClosesWithItsButtonAndTheBackKey ()
		{
			GameHost.Ready ();
			GameHost.Run ("press buttonMainMenuPlay");
			// The submenu is judged by whether its SinglePlayerButton appears on screen.
			Assert.Contains ("SinglePlayerButton", GameHost.Show ());
			GameHost.Run ("press buttonMainMenuPlayBack");
			Assert.DoesNotContain ("SinglePlayerButton", GameHost.Show ());

			// The back key closes only the submenu; the state stays MainMenu.
			GameHost.Run ("press buttonMainMenuPlay", "back");
			Assert.DoesNotContain ("SinglePlayerButton", GameHost.Show ());
			Assert.Equal (STATES.MainMenu, StateMachine.currentState);
		}

		[Fact]
		public void OptionsSavesANewUserName ()
		{
			Open ("buttonMainMenuOptions", STATES.OptionsScreen);
			// The field starts out showing the current nick; the trailing newline makes the match
			// exact.
			Assert.Contains ("TextFieldUserName [field]: " + MainSupport.playerNick + "\n", GameHost.Show ());
			// A random suffix keeps the name new on every run against the shared server.
			string name = "Nick" + System.Guid.NewGuid ().ToString ("N").Substring (0, 8);

			GameHost.Run ("type TextFieldUserName " + name, "tap ButtonSaveUserName");
			GameHost.WaitFor (() => MainSupport.playerNick == name);
			BackToMainMenu ();
		}

		[Fact]
		public void ARefusedUserNameShowsWhyAndTheFieldReverts ()
		{
			Open ("buttonMainMenuOptions", STATES.OptionsScreen);
			string saved = MainSupport.playerNick;

			// "ab" is refused as too short and the 17-letter name as too long; both times the
			// field goes back to the saved nick.
			GameHost.Run ("type TextFieldUserName ab", "tap ButtonSaveUserName");
			GameHost.WaitFor (() => GameHost.Show ().Contains ("FeedbackText: Name too short"));
			Assert.Contains ("TextFieldUserName [field]: " + saved + "\n", GameHost.Show ());

			GameHost.Run ("type TextFieldUserName abcdefghijklmnopq", "tap ButtonSaveUserName");
			GameHost.WaitFor (() => GameHost.Show ().Contains ("FeedbackText: Name too long"));
			Assert.Contains ("TextFieldUserName [field]: " + saved + "\n", GameHost.Show ());
			Assert.Equal (saved, MainSupport.playerNick);

			// A save the server can't be reached for reverts the field too, and its loader goes.
			GameHost.WithServerOutOfReach (() => {
				GameHost.Run ("type TextFieldUserName abcdef", "tap ButtonSaveUserName");
				GameHost.WaitFor (() => GameHost.Show ().Contains ("TextFieldUserName [field]: " + saved + "\n"));
			});
			Assert.Equal (saved, MainSupport.playerNick);

			// The feedback text goes away on its own; waiting for it keeps it out of the next
			// test's screen.
			GameHost.WaitFor (() => !GameHost.Show ().Contains ("FeedbackText"));
			BackToMainMenu ();
		}

		[Fact]
		public void TheMusicSoundAndTipsTogglesFlipTheirLabelsAndAreSaved ()
		{
			Open ("buttonMainMenuOptions", STATES.OptionsScreen);
			bool music, sound;
			SaveManager.GetAudioPreferences (out music, out sound);
			bool tips = SaveManager.GetShowTips ();

			// One tap each should flip all three labels and saved values; the label shown is the
			// action the next tap would take.
			GameHost.Run ("tap MusicToggle", "tap SoundToggle", "tap TipsToggle");
			string shown = GameHost.Show ();
			Assert.Contains ("MusicToggle: " + (music ? "MUSIC OFF" : "MUSIC ON"), shown);
			Assert.Contains ("SoundToggle: " + (sound ? "SOUND OFF" : "SOUND ON"), shown);
			Assert.Contains ("TipsToggle: " + (tips ? "Show Tips" : "Hide Tips"), shown);
			bool musicNow, soundNow;
			SaveManager.GetAudioPreferences (out musicNow, out soundNow);
			Assert.Equal (new[] { !music, !sound, !tips }, new[] { musicNow, soundNow, SaveManager.GetShowTips () });

			// Tapped again so the saved preferences are as they were for later tests.
			GameHost.Run ("tap MusicToggle", "tap SoundToggle", "tap TipsToggle");
			BackToMainMenu ();
		}

		[Fact]
		public void OnALargeScreenTheZoomToggleSwitchesThePixelPerfectCamera ()
		{
			// The zoom toggle is only tested on a large screen, hence the 1536×2048 resolution,
			// put back to 640×960 in finally.
			Screen.SetResolution (1536, 2048, true);
			try {
				Open ("buttonMainMenuOptions", STATES.OptionsScreen);
				bool pixelPerfect = SaveManager.GetCameraPixelPerfect ();

				GameHost.Run ("press ToggleZoom");
				Assert.Equal (!pixelPerfect, SaveManager.GetCameraPixelPerfect ());
				Assert.Contains ("ZoomToggle: " + (pixelPerfect ? "Unzoom" : "Zoom"), GameHost.Show ());

				GameHost.Run ("press ToggleZoom");
				BackToMainMenu ();
			} finally {
				Screen.SetResolution (640, 960, true);
			}
		}

		[Fact]
		public void HelpPagesTurnAndTheBackKeyClosesThePageThenTheScreen ()
		{
			Open ("buttonMainMenuTutorial", STATES.HelpMenu);
			Assert.Contains ("DeckNameSpriteText: * ADVANCED *", GameHost.Show ());

			// Opening the first list item and tapping next lands on page 2 of 15.
			GameHost.Run ("tap listItemPrefab(Clone)", "tap nextButton");
			Assert.Contains ("Title: * GAME BOARD *", GameHost.Show ());
			Assert.Contains ("pageNumber: 2/15", GameHost.Show ());
			GameHost.Run ("tap prevButton");
			Assert.Contains ("Title: * OVERVIEW *", GameHost.Show ());
			Assert.Contains ("pageNumber: 1/15", GameHost.Show ());

			// The first back closes the page (page number 0) but stays on HelpMenu; the second
			// leaves the screen.
			GameHost.Run ("back");
			Assert.Contains ("pageNumber: 0/15", GameHost.Show ());
			Assert.Equal (STATES.HelpMenu, StateMachine.currentState);
			BackToMainMenu ();
		}

		[Fact]
		public void TheLeaderboardListsTheRanksAndThePlayersOwnRating ()
		{
			Open ("buttonMainMenuLeaderboards", STATES.Leaderboard);
			// Waits for rank 1 because the list arrives from the server after the screen opens.
			GameHost.WaitFor (() => GameHost.Show ().Contains ("PlayerRankSpriteText: 1\n"));

			string shown = GameHost.Show ();
			Assert.Matches (new Regex ("PlayerPointsSpriteText: \\d+ Points"), shown);
			Assert.Matches (new Regex ("LabelSubTitle:  \\d+\n"), shown);
			Assert.DoesNotContain ("Retrieving leaderboards", shown);
			BackToMainMenu ();
		}
	}
}
