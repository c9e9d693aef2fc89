/*
 * State for choosing a deck before a match. Back returns to wherever it came from, Default enters
 * the game scene, and the online and offline events start the matching kind of game.
 */
using UnityEngine;

using GarbeRio.GameEngine;

public class DeckSelection: State
{
	public DeckSelection(){state = STATES.DeckSelection;}

	public override void Trigger(SM_EVENTS eventType)
	{
		switch (eventType)
		{
		case SM_EVENTS.Back:
			// Debug builds throw if the previous state is anything other than the main menu, the
			// single-player lobby or none.
			if(Debug.isDebugBuild && StateMachine.previousState != STATES.MainMenu 
			                      && StateMachine.previousState != STATES.SinglePlayerLobby
			                      && StateMachine.previousState != STATES.Null){
				throw new System.Exception("DeckSelection: invalid return state ");
			}				
			if(StateMachine.previousState==STATES.Null)
				StateMachine.ChangeState(STATES.MainMenu);
			else
				StateMachine.ChangeState(StateMachine.previousState);
			break;

		case SM_EVENTS.Default:
			StateMachine.ChangeState(STATES.MainGame);
			break;
			
		case SM_EVENTS.StartOnlineGame:
			Game g = new Game(null, null, Game.GameType.REMOTE);
			new RemotePlayController(g);
			StateMachine.ChangeState(STATES.MainGame);
			FlurryCrossplatform.logEvent("Ranked Match: Found Human Opponent");
			break;
			
		case SM_EVENTS.OnlineAIGame:
            // Offline starts are handed to GridTest without a state change here; the argument true
            // marks the online-AI variant.
            GridTest.StartOfflineGame(true);
            break;

		case SM_EVENTS.OfflineGame:
            GridTest.StartOfflineGame(false);
            break;
			
		default:
			Debug.Log("no action defined");
			break;
		}
	}
}
