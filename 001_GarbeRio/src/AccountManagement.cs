/*
 * State for the account screen whose only handled event is Back, which returns to the previous
 * state or, when none is recorded, to the login screen.
 */
using UnityEngine;

public class AccountManagement : State
{
	public AccountManagement()
	{
		state = STATES.AccountManagement;	
	}
	
	public override void Trigger(SM_EVENTS eventType)
	{
		switch (eventType)
		{
		case SM_EVENTS.Back:
			if(StateMachine.previousState == STATES.Null){
				StateMachine.ChangeState(STATES.LoginScreen);
			}else{
				StateMachine.ChangeState(StateMachine.previousState);
			}
			break;

		default:
			Debug.Log("no action defined");
			break;
		}
	}
}
