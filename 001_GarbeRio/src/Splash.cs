/*
 * A state-machine splash state that starts analytics and TabJoy when constructed and goes to the
 * login screen on the default event.
 */
using UnityEngine;

public class Splash : State {
	
	public Splash()
	{
		state = STATES.Splash;
		FlurryCrossplatform.Instance.onStartSession("YOUR_FLURRY_API_KEY");
		TabJoy.Initialize();
	}
	
	public override void Trigger(SM_EVENTS eventType)
	{
		switch (eventType)
		{
			case SM_EVENTS.Default:
			{
				StateMachine.ChangeState(STATES.LoginScreen);
				break; 
			}
			default:
			{
				Debug.Log ("no such action defined"); 
				break;
			}
		}
	}
}
