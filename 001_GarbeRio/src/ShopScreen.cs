/*
 * State for the shop, where Back climbs one level in the Shop sub-state tree. Hero and faction
 * shops return to the card shop, the deck view returns to starter decks, other sections return to
 * MAIN, and MAIN releases the shop and leaves.
 */
using UnityEngine;
using System;

public class ShopScreen : State
{
	public ShopScreen()
	{
		state = STATES.ShopScreen;	
	}
	
	public override void Trigger(SM_EVENTS eventType)
	{
		switch (eventType)
		{
		case SM_EVENTS.Back:

			switch (Shop.Instance.SubState){

			case Shop.SUB_STATE.MAIN:
				Shop.Release();
				if(StateMachine.previousState!=STATES.Null){
					StateMachine.ChangeState(StateMachine.previousState);
				}else{
					StateMachine.ChangeState(STATES.MainMenu);
				}
				break;

			case Shop.SUB_STATE.INFLUENCE:
			case Shop.SUB_STATE.BOOSTER:
			case Shop.SUB_STATE.STARTER_DECKS:
			case Shop.SUB_STATE.CARD_SHOP:
			case Shop.SUB_STATE.PLAYSETS:
			case Shop.SUB_STATE.EXTRAS:
				Shop.ChangeSubState(Shop.SUB_STATE.MAIN);
				break;

			case Shop.SUB_STATE.HERO_SHOP:
			case Shop.SUB_STATE.FACTION_SHOP:
				Shop.ChangeSubState(Shop.SUB_STATE.CARD_SHOP);
				break;

			case Shop.SUB_STATE.DECK_VIEW:
				Shop.ChangeSubState(Shop.SUB_STATE.STARTER_DECKS);
				break;

			default:
				// A sub-state missing from this switch throws, so each new shop section needs a
				// Back mapping here.
				throw new NotImplementedException();
			}
			
			break;

		default:
			Debug.Log("no action defined");
			break;
		}
	}
}
