/*
 * State for the single-player lobby, loaded asynchronously: Back returns to the main menu, and
 * choosing an AI opponent moves on to deck selection.
 */
using UnityEngine;

public class SinglePlayerLobby : State
{
	public SinglePlayerLobby()
	{
		state = STATES.SinglePlayerLobby;
		asyncLoadingRequired = true;	
	}
	
	public override void Trigger(SM_EVENTS eventType)
	{
		switch (eventType)
		{
		case SM_EVENTS.Back:
			StateMachine.ChangeState(STATES.MainMenu);
			break;

		case SM_EVENTS.AIOpponentSelected:
			StateMachine.ChangeState(STATES.DeckSelection);
			break;

		default:
			Debug.Log("no action defined: " + eventType);
			break;
		}
	}
}
