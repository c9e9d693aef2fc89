/*
 * On Awake, builds three menu mini-cards from the card ids set on this component and places each
 * under its matching parent transform. Each card is fetched as a copy from CardManager and turned
 * into a GameObject by CardToPrefab.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class TutorialCombatPage : MonoBehaviour {
	

	public Transform parentToughnessCard;
	public Transform parentFastAttackCard;
	public Transform parentSlowAttackCard;

	public int toughnessCardId;
	public int fastAttackCardId;
	public int slowAttackCardId;

	// Use this for initialization
	void Awake () {
		GameObject cardInstance;
		
		// The three blocks repeat the same steps, so every id and parent must be assigned before
		// Awake runs.
		Card toughnessCard = CardManager.GetCopyOfCard(toughnessCardId);
		cardInstance = CardToPrefab.GetMiniCardInstanceForMenus(toughnessCard, false, true);
		cardInstance.transform.parent = parentToughnessCard;
		// Setting the parent keeps the world position, so localPosition is set afterwards to put
		// the card one unit toward negative z from its slot.
		cardInstance.transform.localPosition = Vector3.back;
		
		Card fastCard = CardManager.GetCopyOfCard(fastAttackCardId);
		cardInstance = CardToPrefab.GetMiniCardInstanceForMenus(fastCard, false, true);
		cardInstance.transform.parent = parentFastAttackCard;
		cardInstance.transform.localPosition = Vector3.back;
		
		Card slowCard = CardManager.GetCopyOfCard(slowAttackCardId);
		cardInstance = CardToPrefab.GetMiniCardInstanceForMenus(slowCard, false, true);
		cardInstance.transform.parent = parentSlowAttackCard;
		cardInstance.transform.localPosition = Vector3.back;
		
		
	}
}
