/*
 * Lets a click use the special ability of the card held by the IfCard on this object's parent,
 * only in NORMAL or CARD_INSPECT UI mode, and logs an analytics event when the use succeeds.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class IfAbility : MonoBehaviour {
    
    public void click() {
        if (MainGameUIController.Instance.UIMode == MainGameUIController.UI_MODE.NORMAL ||
            MainGameUIController.Instance.UIMode == MainGameUIController.UI_MODE.CARD_INSPECT) {
            bool success = MainGameUIController.Instance.UseAbility(GetCard());
            if (success) { FlurryCrossplatform.logEvent("Match: Used Hero Special Ability"); }
        }
    }
    
    private Card GetCard() {
        GameObject parent = gameObject.transform.parent.gameObject;
        IfCard ifCard = parent.GetComponent<IfCard>();
        return ifCard.Card;
    }
}
