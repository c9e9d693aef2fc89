using UnityEngine;
using Xunit;

namespace GarbeRio.Tests
{
	/// <summary>
	/// The state machine as the program joins it: MainSupport, placed by the host in the Splash
	/// scene, carries each scene load to the states (GameHost.Ready goes from Splash to the main
	/// menu so), and every change goes through the LoadingScreen scene.
	/// </summary>
	public class StateMachineTests
	{
		[Fact]
		public void AMainMenuEventReachesItsSceneThroughTheLoadingSceneAndBackReturns()
		{
			GameHost.Ready();

			Go(SM_EVENTS.QuickChallenge, STATES.DeckSelection);
			// Back returns to the state before, which the loading scene must not have replaced.
			Go(SM_EVENTS.Back, STATES.MainMenu);
		}

		static void Go(SM_EVENTS e, STATES to)
		{
			StateMachine.Trigger(e);
			Assert.Equal("LoadingScreen", Application.loadedLevelName);
			GameHost.Frames(1);
			Assert.Equal(to.ToString(), Application.loadedLevelName);
			Assert.Equal(to, StateMachine.currentState);
		}
	}
}
