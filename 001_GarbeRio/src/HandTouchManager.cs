/*
 * Keeps one list of hand-card GameObjects per player and lays out the active list as a fanned row
 * inside this object's BoxCollider, animated with iTween. Game and player events (draw, removal,
 * turn change, UI mode change, selection change, drag stop) add or destroy card objects, swap
 * which list is shown, slide the whole hand off or on screen, or restart the layout coroutine. The
 * handlers subscribed in GameStartingHandler depend on the players and touch area it caches, so
 * the layout cannot run before the game has started.
 */
using UnityEngine;
using System.Collections;
using GarbeRio.GameEngine;

public class HandTouchManager : MonoBehaviour {

	const float cardWidth = 7.8f;
	const float cardHeight = 7.8f;
	/// <summary>
	/// Always refers to p1gos or p2gos itself, so DrewCard compares it by reference to find out
	/// whether the drawing player's hand is the one on screen.
	/// </summary>
	private ArrayList activeGOs;
	
	private ArrayList p1gos = new ArrayList();
	private ArrayList p2gos = new ArrayList();
	/// <summary>
	/// Its x size is the total width the hand row may use when spacing is computed.
	/// </summary>
	private BoxCollider touchArea;
	private Player localPlayer;
	private Player opposingPlayer;
	
	public GameObject CardStatPrefab;
	
	Vector3 visiblePosition;
	Vector3 hiddenPosition;
	
	// How long it takes for the cards to move off/onscreen
	public float timeToMoveOffscreen;
	
	public GameObject targetingHighlightPrefab;
 	private GameObject targetingHighlight;
 	private float selectedCardPreviousDepth = 0;
	
	void Start()
	{
		Game.Instance.GameStarting += GameStartingHandler;

		visiblePosition = gameObject.transform.position;
		hiddenPosition = visiblePosition;
		// The hidden position keeps y and z and only moves x to minus twice the camera's
		// orthographic size.
		hiddenPosition.x = -Camera.main.orthographicSize * 2;

		targetingHighlight = Instantiate(targetingHighlightPrefab) as GameObject;
		targetingHighlight.active = false;

		MainGameUIController.Instance.SelectedCardChangedEvent += UpdateCardSelection;

	}
	
	void GameStartingHandler()
	{
		localPlayer = Game.Instance.LocalPlayer;
		opposingPlayer = Game.Instance.OpposingPlayer;
		localPlayer.CardRemovedFromHandEvent += RemoveCardGo;
		if (Game.Instance.Type == Game.GameType.LOCAL_HOTSEAT)
		{
			opposingPlayer.CardRemovedFromHandEvent += RemoveCardGo;
		}
		Game.Instance.TurnChangedEvent += TurnChangeUpdate;
		MainGameUIController.UIModeChanged += HandleUIModeChanged;
		localPlayer.DrewCardFromDeckEvent += DrewCard;
		if (Game.Instance.Type == Game.GameType.LOCAL_HOTSEAT)
		{
			opposingPlayer.DrewCardFromDeckEvent += DrewCard;
		}
		
		touchArea = gameObject.GetComponent<BoxCollider>();
		
		IfMainGameCard.DragStopped += AnimateCards;
		// Remote and AI games only ever show the local hand; hotseat starts with the hand of the
		// player whose turn it is.
		if (Game.Instance.Type == Game.GameType.REMOTE || Game.Instance.Type == Game.GameType.LOCAL_AI)
		{
			activeGOs = playerGOs(Game.Instance.LocalPlayerID);
		}
		else
		{
			activeGOs = playerGOs(Game.Instance.PlayerIDWithTurn);
		}
 	}
	
	void OnDisable() 
	{
		if (Game.Instance != null)
		{
			Game.Instance.TurnChangedEvent -= TurnChangeUpdate;
			Game.Instance.GameStarting -= GameStartingHandler;
			if (Game.Instance.Type == Game.GameType.LOCAL_HOTSEAT)
			{
				opposingPlayer.CardRemovedFromHandEvent -= RemoveCardGo;
			}
			if (Game.Instance.Type == Game.GameType.LOCAL_HOTSEAT)
			{
				opposingPlayer.DrewCardFromDeckEvent -= DrewCard;
			}
		}
		if (MainGameUIController.Instance != null)
		{
			MainGameUIController.Instance.SelectedCardChangedEvent -= UpdateCardSelection;
		}
		
		if (localPlayer != null)
		{
			localPlayer.CardRemovedFromHandEvent -= RemoveCardGo;
			localPlayer.DrewCardFromDeckEvent -= DrewCard;
		}
		MainGameUIController.UIModeChanged -= HandleUIModeChanged;
		IfMainGameCard.DragStopped -= AnimateCards;
	}
	
	void HandleUIModeChanged(MainGameUIController.UI_MODE newMode, MainGameUIController.UI_MODE oldMode)
	{
		// Don't need to do anything if the two UI modes are the same
		if (newMode == oldMode)
		{
			return;
		}
		// Entering CARD_INSPECT slides the hand out; entering ZOOMED_CARD_VIEW returns before the
		// old mode is checked, so leaving inspect for the zoomed view leaves the hand hidden.
		switch(newMode)
		{
			case MainGameUIController.UI_MODE.CARD_INSPECT:
				iTween.MoveTo(gameObject, hiddenPosition, timeToMoveOffscreen);
				break;
			case MainGameUIController.UI_MODE.ZOOMED_CARD_VIEW:
				return; // Hand should not move when the card is zoomed in (since there's no card there anyway)
		}
		
		// Any other transition out of CARD_INSPECT slides the hand back to where it started.
		switch(oldMode)
		{
			case MainGameUIController.UI_MODE.CARD_INSPECT:
				iTween.MoveTo(gameObject, visiblePosition, timeToMoveOffscreen);
				break;
		}
	}
	
    private void DrewCard(Player.PLAYER_ID playerID, Card card)
	{

 		if (card == null)
		{
			return;
		}
		ArrayList playerGOsCache = playerGOs(playerID);
		playerGOsCache.Add(CreateCardGameObject(card));
		
		// A draw by the player whose hand is not shown only stores the new object (created
		// offscreen) without relaying out.
		if (playerGOsCache == activeGOs)
		{
			StopCoroutine("animateCards");
			StartCoroutine(animateCards());
		}
    }
	
	IEnumerator animateCards()
	{
		// Waiting for the end of the frame lets additions, removals and selection changes from
		// this frame land before positions are computed.
		yield return new WaitForEndOfFrame();
		Vector3 position = Vector3.zero;
		Card selectedCard = MainGameUIController.Instance.SelectedCard();
	
		// Is the last card in the array selected?
		bool lastOneSelected = false;
		if (activeGOs.Count > 0)
		{
			GameObject lastInArray = activeGOs[activeGOs.Count - 1] as GameObject;
			if (lastInArray.GetComponent<IfCard>().Card == selectedCard)
			{
				lastOneSelected = true;
			}

		}
		
		bool isOnTable = false;
		if (selectedCard is Creature) 
		{
			if ((selectedCard as Creature).HostNode != null)
			{
				isOnTable = true;
			}
		}
		
		float spacing;
		if (selectedCard != null && !lastOneSelected && !isOnTable)
		{
			// A selected card that is not last takes a full cardWidth, so the other cards share
			// what is left. Example: width 30 with 5 cards gives (30-15.6)/3 = 4.8, against
			// (30-7.8)/4 = 5.55 with no such selection.
			spacing = (touchArea.size.x - 2*cardWidth)/(activeGOs.Count - 2);
		}
		else 
		{
			spacing = (touchArea.size.x - cardWidth)/(activeGOs.Count - 1);
		}
		// Small hands never spread wider than one card per slot. With one card the divisor is
		// zero, and float division gives infinity, which this clamp reduces to cardWidth when the
		// area is wider than the cards.
		if (spacing > cardWidth) 
		{
			spacing = cardWidth;
		}
		// The first card's centre sits half a card in from the left edge of this object.
		position.x += cardWidth/2;
		position.z = 1;
		
		if (targetingHighlight == null) 
		{
			targetingHighlight = Instantiate(targetingHighlightPrefab) as GameObject;
		}
		targetingHighlight.active = false;
		foreach (GameObject go in activeGOs)
		{

			UIButton button = go.GetComponent<UIButton>();
			Card card = go.GetComponent<IfCard>().Card;
			// A card being dragged is not moved or recoloured, but it still takes its slot in the
			// row.
			if (!button.IsDragging)
			{
				button.isDraggable = true;
				button.CancelFinished();
				if (card == MainGameUIController.Instance.SelectedCard())
				{
					position.y = cardHeight/10;
					// Move towards the camera, but have it be behind the highlight (so the highlight still appears on top of everything else)
					go.transform.localPosition += new Vector3(0, 0, -2f);
					button.isDraggable = true;
					// Add a little highlight to which card is selected
					if (card is Spell)
					{
						if (Customization.CanActivateSpell(card.Game, card.Game.LocalPlayerID, card as Spell))
						{
							targetingHighlight.transform.parent = go.transform;
							targetingHighlight.transform.localPosition = new Vector3(0, 0, -0.05f);
							targetingHighlight.active = true;
						}
					}
				}
    			// Visually indicate cards that are not playable at this time
				if (!Customization.CanHandCardBePlayed(Game.Instance, card, Game.Instance.PlayerIDWithTurn))
				{
					// Playability is checked for the player whose turn it is, so in hotseat the
					// shown hand's cards are dimmed and locked whenever that hand does not belong
					// to the current turn.
					button.gameObject.BroadcastMessage ("SetColor", new Color(0.3f, 0.3f, 0.3f, 1));
					button.IsDraggable = false;
				}
				else 
				{
					button.gameObject.BroadcastMessage ("SetColor", new Color(1,1,1,1));
				}
	
				iTween.MoveTo(go, iTween.Hash("position", position, "time", 0.7f, "islocal", true, "easetype", iTween.EaseType.easeOutQuart));
				
			}
			 
			// Each later card gets a z one lower than the one before, giving the row a fixed
			// stacking order.
			position.z -= 1;
			if (card == MainGameUIController.Instance.SelectedCard())
			{
				// The selected card is followed by a full card width so that nothing overlaps it.
				position.x += cardWidth;
				position.y = 0;
				// Undo the shift towards the camera, made only when the card is not being dragged
				if (!button.IsDragging)
				{
					go.transform.localPosition += new Vector3(0, 0, 2);
				}
				
			}
			else
			{
				position.x += spacing;
			}
		}
		yield return null;
	}
	
	void TurnChangeUpdate(Player.PLAYER_ID playerID)
	{
		MainGameUIController.Instance.DeselectAll();
		if(playerID == Game.Instance.LocalPlayerID)
		{
			AudioManager.Instance.PlaySfx(SFX.TurnStart);
		}
		else 
		{
			AudioManager.Instance.PlaySfx(SFX.TurnEnd);
		}
		
		// Remote and AI games keep the local hand on screen through every turn.
		if (Game.Instance.Type == Game.GameType.REMOTE || Game.Instance.Type == Game.GameType.LOCAL_AI) 
		{
			return;
		}
		if (activeGOs != null)
		{
			foreach(GameObject go in activeGOs)
			{
				go.SetActiveRecursively(false);
			}
		}
		
		// Hotseat shows only the hand of the player whose turn has begun; the previous hand is
		// hidden rather than destroyed.
		activeGOs = playerGOs(playerID);
		foreach(GameObject go in activeGOs)
		{
			go.SetActiveRecursively(true);
		}
		
	}
	
	private GameObject CreateCardGameObject(Card card)
	{
		GameObject go;
		go = CardToPrefab.GetUIButtonInstance(card);
				
		go.transform.parent = gameObject.transform;
		go.transform.localPosition = Vector3.zero;
				
		go.GetComponent<IfCard>().Card = card; 
		// New cards start to the right of the camera view and slide into their slot when
		// animateCards next runs.
		go.transform.localPosition = new Vector3(Camera.main.orthographicSize * 2, 0.0f, -5.0f);
				
		return go;
	}
	
	void AnimateCards()
	{
		StartCoroutine(animateCards());
	}
	
	public void UpdateCardSelection(IfCard card)
	{
		StartCoroutine(animateCards());
	}
	void RemoveCardGo(Player.PLAYER_ID playerID, Card card)
	{
		// The loop runs over a copy so the list can be changed inside it; only the first object
		// holding the card is destroyed.
		foreach (GameObject go in playerGOs(playerID).ToArray())
		{
			IfCard ifCard = go.GetComponent<IfCard>();
			if (ifCard.Card == card)
			{
				Destroy(go);
				playerGOs(playerID).Remove(go);
				break;
			}
		}
		// The active hand is laid out again even when the removed card belonged to the other
		// player's list.
		StartCoroutine(animateCards());
	}
	
	ArrayList playerGOs(Player.PLAYER_ID playerID)
	{
		// Any ID other than P1 maps to the second player's list.
		if (playerID == Player.PLAYER_ID.P1)
		{
			return p1gos;
		}
		else 
		{
			return p2gos;
		}
	}
}
