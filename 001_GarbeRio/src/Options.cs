/*
 * State for the options screen: Back always returns to the main menu, and every other event is
 * only logged.
 */
using UnityEngine;

public class Options : State
{
	public Options()
	{
		state = STATES.OptionsScreen;	
	}
	
	public override void Trigger(SM_EVENTS eventType)
	{
		switch (eventType)
		{
		case SM_EVENTS.Back:
			StateMachine.ChangeState(STATES.MainMenu);
			break;

		default:
			Debug.Log("no action defined");
			break;
		}
	}
}
