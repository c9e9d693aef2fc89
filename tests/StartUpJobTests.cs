/*
 * Drives a new account from the login button through login to the main menu, asserting that no gap
 * between polls while waiting for the login scene reaches two seconds, that one deck exists, and
 * that pressing play shows the single-player button.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Xunit;

namespace GarbeRio.Tests
{
	public class StartUpJobTests
	{
		[Fact]
		public void ANewAccountLogsInChoosesItsStarterDeckAndReachesTheMainMenu ()
		{
			GameHost.Ready ();
			// Back to the login screen, through the loading screen: no frame holds the game still.
			Stopwatch frame = Stopwatch.StartNew ();
			GameHost.Run ("press buttonMainMenuLogin");
			double longest = 0;
			GameHost.WaitFor (() => {
				// Each poll records the time since the previous one; the first gap also includes
				// the Run call above.
				longest = Math.Max (longest, frame.Elapsed.TotalSeconds);
				frame.Restart ();
				return StateMachine.currentState == STATES.LoginScreen && Application.loadedLevelName == "LoginScreen";
			});
			Assert.True (longest < 2, "A frame took " + longest + " s");
			GameHost.LogInNewAccount ();

			Assert.Equal (STATES.MainMenu, StateMachine.currentState);
			Assert.Single (CardStorage.Instance.GetDeckList ());
			GameHost.Run ("press buttonMainMenuPlay");
			Assert.Contains ("SinglePlayerButton", GameHost.Show ());
		}
	}
}
