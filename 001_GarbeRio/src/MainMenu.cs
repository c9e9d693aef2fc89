using UnityEngine;

/// <summary>
/// This class contains the main menu logic for Firerocks. It is a state that
/// handles transitioning to other parts of the game.
/// </summary>
public class MainMenu : State
{
	public MainMenu()
	{
		state = STATES.MainMenu;

		TabJoy.InitializeUser();
	}

	public override void Trigger(SM_EVENTS eventType)
	{
		switch (eventType) 
		{
			case SM_EVENTS.QuickChallenge:
				StateMachine.ChangeState(STATES.DeckSelection);
				break;
			case SM_EVENTS.Leaderboards:	
				StateMachine.ChangeState(STATES.Leaderboard);
				break;
			case SM_EVENTS.OfflineGame:
				StateMachine.ChangeState (STATES.SinglePlayerLobby);
				break;
			case SM_EVENTS.DeckManager:	
				StateMachine.ChangeState(STATES.DeckManagement);
				break;
			case SM_EVENTS.AccountManager:
				StateMachine.ChangeState(STATES.AccountManagement);
				break;
			case SM_EVENTS.HelpMenu:
				StateMachine.ChangeState(STATES.HelpMenu);
				break;
			case SM_EVENTS.Options:
				StateMachine.ChangeState(STATES.OptionsScreen);
				break;
			case SM_EVENTS.ShopScreen:
				StateMachine.ChangeState(STATES.ShopScreen);
				break;
			case SM_EVENTS.Back:
				// Back returns to the login screen, so the single-player state is reset before the
				// state changes.
				SinglePlayerGame.ResetState();
				StateMachine.ChangeState(STATES.LoginScreen);
				break;
			// Any other event only logs, and the menu stays in this state.
			default:
				Debug.Log("no action defined");
				break;
		}
	}
}
