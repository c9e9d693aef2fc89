/*
 * Slides a card-inspection panel in and out with iTween and fills it with a card image, an ability
 * marker, cost-prefixed ability text and, for creatures that cannot act, a clickable indicator.
 * BringIn rebuilds the content on every call but animates only when the panel is hidden, and
 * Dismiss animates it back out. The panel also dismisses itself when the UI leaves card-inspect
 * mode for any mode except the zoomed card view.
 */
using UnityEngine;

using GarbeRio.GameEngine;

public class CreatureInspector : MonoBehaviour {

	public Transform cardPicture;
	public GameObject cardStatIndicatorPrefab;
	public SpriteText abilityText;
	public float timeToMoveIn;
	
	public GameObject abilityMarkerPrefab;

	Vector3 hiddenPosition;
	Vector3 visiblePosition;
	bool visible;
	
	void Start () {
		visiblePosition = gameObject.transform.position;
		// The hidden position keeps y and z but moves x to twice the camera's orthographic size;
		// for example, a size of 5 gives x = 10.
		hiddenPosition = new Vector3(Camera.main.orthographicSize*2, gameObject.transform.position.y, gameObject.transform.position.z);
		gameObject.transform.position = hiddenPosition;		
	}
	
	/// <summary>
	/// Subscribes on every enable, since OnDisable unsubscribes and Start runs only once.
	/// </summary>
	void OnEnable( )
	{
		MainGameUIController.UIModeChanged += HandleUIModeChanged;
	}
	
	void OnDisable( )
	{
		MainGameUIController.UIModeChanged -= HandleUIModeChanged;
	}

	void HandleUIModeChanged(MainGameUIController.UI_MODE newMode, MainGameUIController.UI_MODE oldMode)
	{
		if(newMode == oldMode) return;
		// Going from CARD_INSPECT to ZOOMED_CARD_VIEW keeps the panel up, so zooming into a card
		// does not close the inspector; leaving for any other mode dismisses it.
		if(oldMode == MainGameUIController.UI_MODE.CARD_INSPECT && 
		   newMode != MainGameUIController.UI_MODE.ZOOMED_CARD_VIEW)Dismiss();
	}
	
	public void BringIn(Card card){
		Setup(card);
		if(visible == false){
			// Stopping first cancels a running Dismiss tween so the two moves do not conflict; the
			// visible flag stops repeated calls from restarting the animation while the content
			// still refreshes.
			iTween.Stop(gameObject);
			iTween.MoveTo(gameObject,visiblePosition,timeToMoveIn);
			visible = true;
		}
	}
			
	void Setup(GarbeRio.GameEngine.Card card){
		
		// Unity defers Destroy to the end of the frame, so childCount stays constant while this
		// loop clears the previous card image.
		for(int i=0 ; i < cardPicture.childCount ; ++i){
			Destroy(cardPicture.transform.GetChild(i).gameObject);
		}
		
		GameObject go = CardToPrefab.GetSimpleUIButtonInstance(card);
		go.name = "CreatureInspector image";
		
		go.transform.parent = cardPicture;
		go.transform.localPosition = Vector3.zero;

		abilityText.Text = string.Empty;

		if(card.Ability != null)
		{
			GameObject goIndicatorAbilityReady = Instantiate(abilityMarkerPrefab,Vector3.zero,Quaternion.identity) as GameObject;
			IfTargeting ifTargeting = goIndicatorAbilityReady.GetComponent<IfTargeting>();
			
			goIndicatorAbilityReady.transform.parent = go.transform;
			goIndicatorAbilityReady.transform.localPosition = new Vector3(0,0,-0.1f);

			// The marker is attached whenever an ability exists, but it animates only when
			// Customization reports that the local player can activate it now.
			if (Customization.CanActivateAbility(Game.Instance, Game.Instance.LocalPlayerID, card))
				ifTargeting.StartAnimation();


			abilityText.Text = string.Empty;
			bool cost = false;

			// Costs form a prefix before the description: resourceCost 2 and dominationCost 1 give
			// "2# 1@ : ", dominationCost 1 alone gives "1@ : ", and no costs give no prefix.
			if(card.Ability.resourceCost > 0)
			{
				abilityText.Text = card.Ability.resourceCost + "# ";
				cost = true;
			}
            
			if(card.Ability.dominationCost > 0)
			{
				abilityText.Text += card.Ability.dominationCost + "@ ";
				cost = true;
			}
			
			if(cost){
				abilityText.Text += ": ";
			}
		}
		
		abilityText.Text += card.GetAbilityDescriptions();
			
		
		if(card is Creature)
		{
			GameObject cardStatInducator;
			UIButton button;
			CreatureStats stats = (card as Creature).GetActiveStats() as CreatureStats;
			// A creature that can neither use its ability nor move gets a half-scale mini copy of
			// card 74 at offset (2.15, 2). Its button calls ShowConstantEffectCard by name, so
			// renaming that method breaks the click.
			if(stats.canUseAbility == false && stats.movementPoints == 0)
			{
				cardStatInducator = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(74),true,false);
	            cardStatInducator.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
	            cardStatInducator.transform.parent = go.transform;
	            cardStatInducator.transform.localPosition = new Vector3(2.15f, 2f, -0.1f);
				button = cardStatInducator.GetComponent<UIButton>();
				button.scriptWithMethodToInvoke = this;
				button.methodToInvoke = "ShowConstantEffectCard";
					
			}
		}
	}
	
	void ShowConstantEffectCard()
	{
		MainGameUIController.Instance.ShowZoomedViewOf(CardManager.GetCopyOfCard(74));
	}
	
	public void Dismiss(){
		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject,hiddenPosition,timeToMoveIn);		
		visible = false;
	}
}
