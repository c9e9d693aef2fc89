/*
 * Shows one card or booster product enlarged over a darkened background, then hides it, queuing
 * cards that arrive while a transition runs. BringIn moves the view to its visible spot, fades in
 * the background and the zoomed object, and slides the picture holder into place. Dismiss fades
 * everything out, and the zoomed object then calls MoveOffscreen by name. MoveOffscreen parks the
 * view off-screen and destroys the picture, and after a short delay the dismiss flag is cleared,
 * the delegate runs and the next queued card is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GarbeRio.GameEngine;
using GarbeRio.Extraordinaries.Server;

public class ZoomedCardView : MonoBehaviour {
	
	private Transform cardPictureHolder;
	private Vector3 cardPictureHolderOrigPos;
	
	public float transitionTime;
	public iTween.EaseType movementEase;
	
	private SimpleSprite darkBackground;
	
	private Vector3 hiddenPosition, visiblePosition;
	public Vector3 offsetToNormalVisiblePosition;
	public Vector3 fadeInOffset;
	
	/// <summary>
	/// Both flags gate BringIn and Dismiss so no transition starts while another runs;
	/// dismissInProgress stays set until SetDismissNotInProgress clears it.
	/// </summary>
	private bool dismissInProgress;
	private bool bringinInProgress;
	
	private IfZoomedObject zoomedObject;
	
	private bool mainGame;
	
	private DelegatePopup del;
	
	/// <summary>
	/// Holds cards requested while the view was busy; SetDismissNotInProgress takes one from the
	/// front per dismissal.
	/// </summary>
	private List<Card> displayQueue = new List<Card>();
	
	private bool dismissAllowed = true;
	
	private Card displayedCard;
	private string displayedProduct;
	
	void Start () {
		
		// Decided once here; the enable, disable, dismiss and queue paths only use
		// MainGameUIController when it is true.
		mainGame = MainGameUIController.Instance != null;
		
		if (mainGame) {
			MainGameUIController.UIModeChanged += new MainGameUIController.UIModeChangedHandler(HandleUIModeChanged);
		}
		
		cardPictureHolder = transform.FindChild("Card Picture");
		
		cardPictureHolderOrigPos = cardPictureHolder.transform.localPosition;
		
		darkBackground = transform.FindChild("Background darkener").GetComponent<SimpleSprite>();
		
		// The hidden spot lies to the right at twice the camera's orthographic size and keeps the
		// current y and z; the visible spot is centred 20 units along z from the camera, plus the
		// inspector offset.
		hiddenPosition = new Vector3(Camera.main.orthographicSize * 2.0f, gameObject.transform.position.y, gameObject.transform.position.z);
		visiblePosition = new Vector3(0, 0, Camera.main.transform.position.z + 20) + offsetToNormalVisiblePosition;
		
		gameObject.transform.position = hiddenPosition;
	}
	
	private void OnEnable(){
		// mainGame is still false on the first enable, before Start subscribes.
		if (mainGame) {
			MainGameUIController.UIModeChanged += new MainGameUIController.UIModeChangedHandler(HandleUIModeChanged);
		}
	}
	
	private void OnDisable(){
		if (mainGame) {
			MainGameUIController.UIModeChanged -= new MainGameUIController.UIModeChangedHandler(HandleUIModeChanged);
		}
	}
	
	private void HandleUIModeChanged(MainGameUIController.UI_MODE newMode, MainGameUIController.UI_MODE oldMode){
		if (newMode == MainGameUIController.UI_MODE.ZOOMED_CARD_VIEW) {
			BringIn(MainGameUIController.Instance.ZoomedCard);
		}
	}

	public void BringIn(Card card) {
		BringIn(card, null);
	}
	
	public void BringIn(Card card, DelegatePopup del) {
		// A null card, or any card arriving while busy, is queued instead of shown.
		if (card == null || dismissInProgress || bringinInProgress) {
			displayQueue.Add(card);
			return;
		}
		
		bringinInProgress = true;
		displayedCard = card;
		this.del = del;
		
		AudioManager.Instance.PlaySfx(SFX.ZoomOnCard);
		
		Setup(card);
		
		iTween.Stop(gameObject);
		gameObject.transform.position = visiblePosition;
		darkBackground.SetColor(new Color(1, 1, 1, 0));
		iTweenHelper.FadeInGameObject(darkBackground.gameObject, transitionTime, 0.0f, 1.0f, true, false);
		// The holder starts displaced by fadeInOffset and tweens back to its original local
		// position while the background alpha rises from 0 to 1.
		cardPictureHolder.localPosition = cardPictureHolderOrigPos - fadeInOffset;
		iTween.MoveTo(cardPictureHolder.gameObject, iTween.Hash("position",cardPictureHolderOrigPos, "easetype",movementEase,"time",transitionTime,"islocal",true));
		zoomedObject.FadeIn(transitionTime);
		
		// bringinInProgress is cleared only after transitionTime, so Dismiss is ignored until
		// then.
		Invoke("BringInComplete", transitionTime);
		BroadcastMessage("BecomingVisible", SendMessageOptions.DontRequireReceiver);
	}
	
	public void BringIn(BoosterProduct product) {
		// Unlike the card overload, a product arriving while busy is dropped rather than queued.
		if (product == null || dismissInProgress || bringinInProgress) {
			return;
		}
		
		bringinInProgress = true;
		displayedProduct = product.productID;
		del = null;
		
		iTween.Stop(gameObject);
		gameObject.transform.position = visiblePosition;
		darkBackground.SetColor(new Color(1, 1, 1, 0));
		iTweenHelper.FadeInGameObject(darkBackground.gameObject, transitionTime, 0.0f, 1.0f, true, false);
		
		GameObject instance = Instantiate(Resources.Load("CardStuff/ZoomedBoosterPrefab")) as GameObject;
		
		zoomedObject = instance.GetComponent<IfZoomedBooster>();
		
		instance.transform.parent = cardPictureHolder;
		instance.transform.localPosition = Vector3.zero;
		
		((IfZoomedBooster)zoomedObject).BoosterProduct = product;
		
		// The zoomed object calls MoveOffscreen on this script by name when its fade-out ends,
		// which is the step that completes a dismissal.
		zoomedObject.fadeOutCompleteMethodName = "MoveOffscreen";
		zoomedObject.fadeOutCompleteHandlerScript = this;
		
		cardPictureHolder.localPosition = new Vector3(0, 0, 1) - fadeInOffset;
		iTween.MoveTo(cardPictureHolder.gameObject, iTween.Hash("position",new Vector3(0, 0, 1), "easetype",movementEase,"time",transitionTime,"islocal",true));
		zoomedObject.FadeIn(transitionTime);
		
		Invoke("BringInComplete", transitionTime);
		BroadcastMessage("BecomingVisible", SendMessageOptions.DontRequireReceiver);
	}
	
	private void Setup(Card card) {
		
		// Destroy is deferred to the end of the frame, so childCount stays fixed and the index
		// reaches every child.
		for (int i = 0; i < cardPictureHolder.childCount; i++) {
			Destroy(cardPictureHolder.transform.GetChild(i).gameObject);
		}
		
		GameObject instance = CardToPrefab.GetZoomedCard(card);
		
		instance.transform.parent = cardPictureHolder.transform;
		instance.transform.localPosition = Vector3.zero;
		
		zoomedObject = instance.GetComponent<IfZoomedCard>();
		
		zoomedObject.fadeOutCompleteMethodName = "MoveOffscreen";
		zoomedObject.fadeOutCompleteHandlerScript = this;
	}
	
	private void BringInComplete() {
		bringinInProgress = false;
	}
	
	private void MoveOffscreen() {
		
		gameObject.transform.position = hiddenPosition;
		
		for (int i = 0; i < cardPictureHolder.childCount; i++) {
			Destroy(cardPictureHolder.transform.GetChild(i).gameObject);
		}
		
		displayedCard = null;
		displayedProduct = null;
		
		Resources.UnloadUnusedAssets();
		StartCoroutine(SetDismissNotInProgress());
	}
	
	private IEnumerator SetDismissNotInProgress() {
		
		// During this 0.4 second wait dismissInProgress stays set, so a card brought in during the
		// gap is queued.
		yield return new WaitForSeconds(0.4f);
		dismissInProgress = false;
		if (del != null) {
			del(true);
		}
		
		// In the main game the next card goes through the UI controller; otherwise it goes
		// straight to BringIn.
		if (displayQueue.Count > 0) {
			if (mainGame) {
				MainGameUIController.Instance.ShowZoomedViewOf(displayQueue[0]);
			} else {
				BringIn(displayQueue[0]);
			}
			displayQueue.RemoveAt(0);
		}
	}
	
	public void Dismiss() {
		// Ignored during any transition or while SetDismissAllowed(false) is in effect.
		if (dismissInProgress || !dismissAllowed || bringinInProgress) {
			return;
		}
		
		dismissInProgress = true;
		
		iTween.Stop(gameObject);
		
		if (mainGame) {
			MainGameUIController.Instance.ReturnToPreviousMode();
		}
		
		zoomedObject.FadeOut(transitionTime);
		iTweenHelper.FadeOutGameObject(darkBackground.gameObject, transitionTime, 0.0f, 0.0f, true, false);
		iTween.MoveTo(cardPictureHolder.gameObject, iTween.Hash("position",-fadeInOffset, "easetype",movementEase,"time",transitionTime,"islocal",true));
	}
	
	public Card DisplayedCard {
		get {
			return displayedCard;
		}
	}
	
	public string DisplayedProduct {
		get {
			return displayedProduct;
		}
		
		set {
			displayedProduct = value;
		}
	}
	
	public void SetDismissAllowed(bool allowed) {
		dismissAllowed = allowed;
	}
	
	public bool IsDismissInProgress() {
		return dismissInProgress;
	}
}
