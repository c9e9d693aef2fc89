using System.Linq;
using UnityEngine;
using Xunit;

namespace GarbeRio.Tests
{
	/// <summary>
	/// The state machine as the scenes join it: MainSupport, placed in the Splash scene, carries each
	/// scene load to the states, and every change goes through the LoadingScreen scene.
	/// </summary>
	public class StateMachineTests
	{
		[Fact]
		public void EventsLeadFromSplashThroughTheLoadingSceneToEachStatesScene()
		{
			Application.sceneNames = Enumerable.Range(0, (int)STATES.DeckSelection + 1).Select(i => ((STATES)i).ToString()).ToArray();
			MainSupport support = null;
			Application.sceneBuilder = name => {
				if (name == "Splash") support = new GameObject("MainSupport").AddComponent<MainSupport>();
			};
			Application.LoadLevel("Splash");
			Assert.Equal(STATES.Splash, StateMachine.currentState);

			Go(SM_EVENTS.Default, STATES.LoginScreen);
			Go(SM_EVENTS.Default, STATES.MainMenu);
			Go(SM_EVENTS.QuickChallenge, STATES.DeckSelection);
			// Back returns to the state before, which the loading scene must not have replaced.
			Go(SM_EVENTS.Back, STATES.MainMenu);

			Application.sceneBuilder = null;
			Object.Destroy(support.gameObject);
			PlayerLoop.RunFrame();
		}

		static void Go(SM_EVENTS e, STATES to)
		{
			StateMachine.Trigger(e);
			Assert.Equal("LoadingScreen", Application.loadedLevelName);
			PlayerLoop.RunFrame();
			Assert.Equal(to.ToString(), Application.loadedLevelName);
			Assert.Equal(to, StateMachine.currentState);
		}
	}
}
