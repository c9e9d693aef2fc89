/*
 * Fills a scroll list with one button per stored deck, naming each by its hero card. A tap goes
 * through a delegate chosen by the loaded scene: it opens deck editing in deck management, or
 * starts a ranked quickmatch in deck selection. The quickmatch is a chain of server callbacks:
 * deck sync, then the quickmatch request, then polling for opponents, with a timed fallback to an
 * AI match. currentState is set after each request so that late replies can be dropped once the
 * user cancels. A loader icon shows progress and is removed after a delay, which re-enables the
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using UnityEngine;

public class DeckScrollList : MonoBehaviour {

	/// <summary>
	/// Set once the server accepts the quickmatch request; nothing here clears it.
	/// </summary>
	bool playerSetOnQuickmatchQueue = false;
	public bool PlayerSetOnQuickmatchQueue {
		get{ return playerSetOnQuickmatchQueue; }
	}

	// Quickmatch states
	enum QUICKMATCH_STATE {
		NORMAL = 1,
		DECK_SYNC,
		QUICKMATCH,
		WAIT_FOR_OPPONENT,
		CANCEL_QUICKMATCH,
		READY_TO_START,
		ERROR
	};
	/// <summary>
	/// Each request sets the state right after it is sent, and the replies read it to tell whether
	/// the user cancelled in the meantime.
	/// </summary>
	QUICKMATCH_STATE currentState = QUICKMATCH_STATE.NORMAL;

	public GameObject listItemPrefab = null;
	public GameObject ListEndLinePrefab = null;
	GameObject listEndLine = null;
	public UIScrollList scrollList = null;
	
	DelegateSelectDeck delSelectDeck = null;
	LoaderIcon loader = null;
	/// <summary>
	/// True once the AI fallback has fired, so DelegateQuickMatchCancelled keeps the loader up
	/// while StartedAIMatchReply moves on to the game.
	/// </summary>
	bool readyToStartAgainstAI = false;

	void Start()
	{
		LoadDeckList();
	}

	/// <summary>
	/// Hands the slot to the DeckEditor found in the scene, then asks the tagged global UI
	/// controller to open the editor; both lookups assume those objects exist.
	/// </summary>
	public void DelegateEditDeck(int saveSlot)
	{
		DeckEditor editor = GameObject.FindObjectOfType(typeof(DeckEditor)) as DeckEditor;
		editor.SelectedSymbol = saveSlot;
		GlobalUIController globalUIController = GameObject.FindGameObjectWithTag("GlobalUIController").GetComponent<GlobalUIController>();
		globalUIController.buttonDeckManagerEditDeck();
	}

	public void AddDeckToList(int symbol, string name)
	{
		GameObject item = (GameObject)Instantiate(listItemPrefab, new Vector3(0, 0, -0.1f), Quaternion.identity);
		DeckListItem deckListItem = item.GetComponent<DeckListItem>();
		deckListItem.SetSymbol(symbol);
		deckListItem.SetDeckName(name);
		UIButton button = item.GetComponentInChildren<UIButton>();
		// The button carries the save slot, so ListButtonPressed can tell which deck was tapped
		// without keeping its own map.
		button.data = symbol;
		button.AddValueChangedDelegate(ListButtonPressed);
		this.scrollList.AddItem(item);
	}

	// Loading decks
	public void LoadDecksFromCardStorage(DelegateSelectDeck del)
	{
		List<DeckData> deckList = CardStorage.Instance.GetDeckList();
		foreach (DeckData deck in deckList)
		{
			// A deck whose hero card is not found keeps an empty name.
			string name = string.Empty;
			Card hero = CardStorage.Instance.GetCard(deck.heroId);
			if (hero != null)
			{
				name = hero.Name;
			}
			
			AddDeckToList(deck.saveSlot, name);
		}
		SetDelegateSelectDeck(del);
		
		// The end-line marker is added after every deck, so it follows them in the list.
		listEndLine = (GameObject)Instantiate(ListEndLinePrefab);
		scrollList.AddItem(listEndLine);

	}
	/// <summary>
	/// Only these two scenes load anything. In deck selection, a running single-player game takes
	/// the chosen deck instead of a ranked match.
	/// </summary>
	public void LoadDeckList()
	{
		String name = Application.loadedLevelName;
		if (name == "DeckManagement")
		{
			LoadDecksFromCardStorage(new DelegateSelectDeck(DelegateEditDeck));
		}
		else if (name == "DeckSelection")
		{
			if (SinglePlayerGame.gameStarted)
			{
				LoadDecksFromCardStorage(new DelegateSelectDeck(SinglePlayerGame.PlayDeckSelected));
			}
			else{
				LoadDecksFromCardStorage(new DelegateSelectDeck(PlayDeckSelected));
			}
		}
	}

	public void ReloadDeckList()
	{
		// Cleared first because LoadDeckList appends, including another end line.
		scrollList.ClearList(true);
		LoadDeckList();
	}
	
	public void SetDelegateSelectDeck(DelegateSelectDeck del)
	{
		delSelectDeck = del;
	}
	
	void ListButtonPressed(IUIObject uiObject)
	{
		UIButton button = uiObject as UIButton;
		// Unboxes the slot stored by AddDeckToList.
		int saveSlot = (int)button.data;

		if (delSelectDeck != null)
		{
			delSelectDeck(saveSlot);
		}
		else
		{
			Debug.Log("DeckScrollList: Missing DelegateSelectDeck!");
		}
		
	}

	/// <summary>
	/// Starts the quickmatch chain. It disables the list so no second deck can be tapped, shows a
	/// cancellable loader, and sends the deck to the server, asking it to save the deck when it was
	/// modified locally.
	/// </summary>
	void PlayDeckSelected(int saveSlot)
	{
		Debug.Log("Play deck selected: "+saveSlot);

		// Disable scroll list
		scrollList.controlIsEnabled = false;

		// Create loader
		GameObject loaderObject = (GameObject)Instantiate(Resources.Load("Support/Loader"));
		// Places the loader 5 units past the main camera's z.
		loaderObject.transform.position = new Vector3(0, 0, Camera.mainCamera.transform.position.z + 5.0f);
		loader = loaderObject.GetComponent<LoaderIcon>();
		loader.SetFeedbackText("Contacting server");
		loader.EnableCancelButton(new DelegateLoaderCancel(QuickMatchCancelled));

		FlurryCrossplatform.logEvent("Ranked Match: Deck Selection: Chose Deck");

		// Send sync-deck message
		CardStorage cs = CardStorage.Instance;
		DeckData deck = cs.GetDeck(saveSlot);
		if (deck == null)
		{
			throw new System.Exception("Selected deck is null");
		}
		bool saveDeck = cs.IsDeckModified(saveSlot);

		MessageCreator._SynchroniseDeck(new DelegateDeck(SynchroniseReply), deck, saveDeck);
		currentState = QUICKMATCH_STATE.DECK_SYNC;
	}

	// 1. Synchronise deck Reply
	void SynchroniseReply(string error, DeckData deck)
	{
		// User pressed back button while deck was synchronized
		if (this.currentState == QUICKMATCH_STATE.CANCEL_QUICKMATCH)
		{
			// A cancel during sync means no quickmatch was requested yet, so only the loader needs
			// removing.
			RemoveLoader();
			return;
		}
		
		// Deck synchronized, contacting server
		if (error == null)
		{
			loader.SetFeedbackText("Deck synchronised with database");

			// Save to storage
			CardStorage cs = CardStorage.Instance;
			// The deck returned by the server is stored locally and remembered as the chosen deck
			// before queueing with its deckId.
			cs.SaveSynchronisedDeck(deck);
			SaveManager.SetChosenDeck(deck.saveSlot);

			// Send Quick Match-message
			MessageCreator._QuickMatch(new DelegateWaitForQuickMatch(QuickMatchReply), deck.deckId);
			currentState = QUICKMATCH_STATE.QUICKMATCH;
		}
		// Deck not synchronized, error occurred
		else
		{
			loader.SetFeedbackText("Unable to connect to server");
			RemoveLoader();

			currentState = QUICKMATCH_STATE.NORMAL;
		}
	}

	// 2. Wait for opponent Reply
	void QuickMatchReply(string error, int AIwaitTime)
	{
		// User has pressed back button, waiting for server to response to quickmatch cancellation
		if (this.currentState == QUICKMATCH_STATE.CANCEL_QUICKMATCH)
		{
			// The reply is dropped while a cancel is pending; DelegateQuickMatchCancelled does the
			// cleanup.
			return;
		}
		
		// Quick match succeeded, start polling for opponents
		if (error == null)
		{
			// Polling reports problems through QuickMatchExceptions.
			MessageCreator._StartPoll(QuickMatchExceptions);
			currentState = QUICKMATCH_STATE.WAIT_FOR_OPPONENT;
			loader.SetFeedbackText("Waiting for opponent");
			// AIwaitTime is in seconds: 20 schedules StartAIMatch 20 seconds later unless an
			// exception, a cancel or OpponentFound cancels it first.
			playerSetOnQuickmatchQueue = true;

			// Create AI game if no human opponent has been found, wait for response from server
			base.Invoke("StartAIMatch", AIwaitTime);
		}
		// Error occurred, disable polling
		else
		{
			currentState = QUICKMATCH_STATE.ERROR;
			if (error.Equals(ConnectionManager.ConnectionFailedError))
			{
				loader.SetFeedbackText(ConnectionManager.ConnectionFailedError);
				RemoveLoader();
			}
			else
			{
				loader.SetFeedbackText(error);
				RemoveLoader();
			}
		}
	}

	// Quickmatch exceptions
	public void QuickMatchExceptions(string e)
	{
		Debug.Log("QuickMatchException: "+e);
		// Only this exact message stops polling and removes the loader, but any exception cancels
		// the pending AI fallback.
		if (e.Equals("Same account joined quickmatch queue"))
		{
			loader.SetFeedbackText(e);
			RemoveLoader();
			ConnectionManager._StopPoll();
		}
		
		base.CancelInvoke("StartAIMatch");
		readyToStartAgainstAI = false;
	}

	// 4. Quick match cancelled by user, wait for reply from server
	public void QuickMatchCancelled()
	{
		// User has already pressed back-button and
		// quickmatch cancellation is still processing
		if (currentState == QUICKMATCH_STATE.CANCEL_QUICKMATCH)
			return;

		// The state guard above means repeated back presses send one cancel request.
		loader.SetFeedbackText("Cancelling opponent search");
		// Also stops pending delayed loader removals and delayed state changes.
		base.StopAllCoroutines();
		base.CancelInvoke("StartAIMatch");
		ConnectionManager._StopPoll();
		FlurryCrossplatform.logEvent("Ranked Match: Pressed Back While Waiting for Opponent");
		MessageCreator._CancelQuickMatch(new DelegateResult(DelegateQuickMatchCancelled));
		currentState = QUICKMATCH_STATE.CANCEL_QUICKMATCH;
	}

	// 5. (Delegate for QuickMatchCancelled()) 
	// Received reply from cancelling quickmatch
	public void DelegateQuickMatchCancelled(string error)
	{
		// Received error, wait for opponents again
		if (error != null)
		{
			// On error the player is still queued, so polling resumes; READY_TO_START makes
			// StartedAIMatchReply ignore its reply.
			Debug.Log(error);
			MessageCreator._StartPoll(QuickMatchExceptions);
			currentState = QUICKMATCH_STATE.READY_TO_START;
			return;
		}

		// If not readyToStartAIMatch, remove loader
		if (!readyToStartAgainstAI)
		{
			// When the AI fallback caused this cancel, the loader stays up until the AI match
			// starts.
			RemoveLoader();
		}
	}
	void RemoveLoader()
	{
		// The list is re-enabled at once, but the loader lingers 1.5 seconds so its last feedback
		// text can be read.
		this.scrollList.controlIsEnabled = true;
		StartCoroutine(DelayRemoveLoader());
	}
	IEnumerator DelayRemoveLoader()
	{
		// The loader shown now: a deck tapped meanwhile has a loader of its own, which stays.
		LoaderIcon removed = loader;
		yield return new WaitForSeconds(1.5f);
		if (removed != null && removed.gameObject != null)
		{
			Destroy(removed.gameObject);
		}
		
		// Clears the field only if no newer loader replaced it during the wait.
		if (loader == removed)
			loader = null;
	}

	public void OpponentFound()
	{
		// Waits 2 seconds before the state machine starts the online game.
		StartCoroutine(DelayStateChange(SM_EVENTS.StartOnlineGame));
	}

	IEnumerator DelayStateChange(SM_EVENTS trigger)
	{
		// Cancels the AI fallback so a found opponent does not also trigger an AI match.
		base.CancelInvoke("StartAIMatch");
		yield return new WaitForSeconds(2);

		StateMachine.Trigger(trigger);
	}

	/// <summary>
	/// Runs after AIwaitTime: marks the AI path, leaves the queue, stops polling and asks the
	/// server for the AI match details.
	/// </summary>
	void StartAIMatch()
	{
		FlurryCrossplatform.logEvent("Ranked Match: Match Against Fake Opponent");
		readyToStartAgainstAI = true;
		MessageCreator._CancelQuickMatch(new DelegateResult(DelegateQuickMatchCancelled));
		ConnectionManager._StopPoll();
		MessageCreator._StartedAIMatchMessage(new DelegateStartedAIMatch(StartedAIMatchReply));
	}

	void StartedAIMatchReply(string nick, int rating)
	{
		// If returning from cancel quickmatch
		if (this.currentState == QUICKMATCH_STATE.READY_TO_START)
			return;
		
		// A null nick keeps the current playerNick, but the rating is always overwritten.
		if (nick != null)
			MainSupport.playerNick = nick;
		MainSupport.playerRating = rating;
		StartCoroutine(DelayStateChange(SM_EVENTS.OnlineAIGame));
	}
}
