/*
 * State for the running match, loaded asynchronously. Leaving it releases the game, its UI
 * controller, the play controller and the cached card prefabs, while Back toggles the in-game menu
 * instead of leaving.
 */
using UnityEngine;

using GarbeRio.GameEngine;

public class MainGame : State
{
	public MainGame()
	{
		state = STATES.MainGame;
		asyncLoadingRequired = true;
	}
	
	public override void Trigger(SM_EVENTS eventType)
	{
		switch (eventType)
		{
		case SM_EVENTS.GameOver:
			StateMachine.ChangeState(STATES.MainMenu);
			break;

		case SM_EVENTS.OfflineGame:
			StateMachine.ChangeState(STATES.SinglePlayerLobby);
			break;
		
		case SM_EVENTS.OnEnter:
			break;
			
		case SM_EVENTS.OnExit:
			// Game.Release is guarded by an Instance check; the other releases run
			// unconditionally.
			if(Game.Instance != null) Game.Release();
			MainGameUIController.Release();
			PlayController.Release();
			CardToPrefab.ReleaseCaches();
			break;

		case SM_EVENTS.Back:
			MainGameUIController.Instance.ToggleMenu();
			break;

		default:
			Debug.Log("no action defined");
			break;
		}
	}
}
