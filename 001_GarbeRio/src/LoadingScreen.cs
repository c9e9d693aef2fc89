/*
 * State shown while a scene loads. On entry it starts loading the scene named after the pending
 * STATES value and then clears that value, so a second entry without a new request reports an
 * error.
 */
using UnityEngine;
using System.Threading;

public class LoadingScreen:State
{
	public LoadingScreen() {state = STATES.LoadingScreen;}
	
	public override void Trigger(SM_EVENTS eventType){
		switch(eventType){
		case SM_EVENTS.OnEnter:
			if(StateMachine.levelToLoadAsynchronously!=STATES.Null){
				Debug.Log("loading " + StateMachine.levelToLoadAsynchronously);
				Application.LoadLevelAsync(StateMachine.levelToLoadAsynchronously.ToString());
				StateMachine.levelToLoadAsynchronously = STATES.Null;
			}else{
				DebugSupport.TNE("Error: Dont know what to load!");
			}
			break;
		default:
			Debug.Log("no such action defined");
			break;
		}
	}
}
