/*
 * State for the login screen: Back quits the application, and Default, raised by the login form
 * after success, moves to the main menu.
 */
using UnityEngine;

public class LoginScreen: State
{
	public LoginScreen()
	{
		state = STATES.LoginScreen;	
	}
	
	public override void Trigger(SM_EVENTS eventType)
	{
		switch (eventType)
		{
		case SM_EVENTS.Back:
			Application.Quit();
			break;

		case SM_EVENTS.Default:
			StateMachine.ChangeState(STATES.MainMenu);
			break;

		default:
			Debug.Log("no action defined");
			break;
		}
	}
}
