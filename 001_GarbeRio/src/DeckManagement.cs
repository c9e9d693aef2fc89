/*
 * State for the deck editor that maps events onto DeckEditor sub-states. Back steps out of any
 * other sub-state to MAIN; from MAIN it releases the editor and leaves for the previous state or
 * the main menu.
 */
using UnityEngine;

public class DeckManagement : State
{
	public DeckManagement()
	{
		state = STATES.DeckManagement;
	}
	
	public override void Trigger(SM_EVENTS eventType)
	{
		switch (eventType)
		{
		case SM_EVENTS.Back:
			// Back does nothing in a sub-state not listed here.
			switch(DeckEditor.Instance.SubState){
			case DeckEditor.SUB_STATE.MAIN:
				DeckEditor.Release();
				if(StateMachine.previousState!=STATES.Null){
					StateMachine.ChangeState(StateMachine.previousState);
				}else{
					StateMachine.ChangeState(STATES.MainMenu);
				}
				break;
			case DeckEditor.SUB_STATE.CREATE_NEW:
				DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.MAIN);
				break;
			case DeckEditor.SUB_STATE.EDITING:
				DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.MAIN);
				break;
			case DeckEditor.SUB_STATE.DELETE:
				DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.MAIN);
				break;
			}
			break;

		case SM_EVENTS.CreateNewDeck:
			DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.CREATE_NEW);
			break;

		case SM_EVENTS.SymbolSelected:
			// Selecting a symbol and editing an existing deck both lead to the EDITING sub-state.
			DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.EDITING);
			break;

		case SM_EVENTS.EditDeck:
			DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.EDITING);
			break;

		case SM_EVENTS.DeleteDeck:
			DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.DELETE);
			break;
			
			
		default:
			Debug.Log("no action defined: " + eventType);
			break;
		}
	}
}
