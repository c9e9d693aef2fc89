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

			Assert.Equal (STATES.MainMenu, StateMachine.currentState);
			Assert.Single (CardStorage.Instance.GetDeckList ());
			GameHost.Run ("press buttonMainMenuPlay");
			Assert.Contains ("SinglePlayerButton", GameHost.Show ());
		}
	}
}
