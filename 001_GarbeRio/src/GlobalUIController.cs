/*
 * Handles UI button presses. Every handler except the exit-game one plays the shared select sound.
 * Most handlers then send an event to the global StateMachine, call into the DeckEditor singleton
 * or a scene manager, or start the login or offline flow. Screen changes are not made here: a
 * handler sends an event such as Default, Back or DeckManager and leaves the transition to the
 * state machine. Several handlers also record an analytics event. The handlers that look up
 * MainMenuManager, SinglePlayerManager or the LoginMenu object need that object loaded in the
 * scene.
 */
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using System;
using UnityEngine;

public class GlobalUIController : MonoBehaviour
{
	/// <summary>
	/// Public and static, so it can be called without an instance; every handler here except the
	/// exit-game one goes through it.
	/// </summary>
	public static void playSoundEffect()
	{
		AudioManager._PlaySfx(SFX.SelectUnit);
	}

	private void buttonPressedForward()
	{
		Debug.Log("buttonPressedForward");
		playSoundEffect();
		// Forward maps to the Default event, which is also the event used to advance after offline
		// setup and after login.
		StateMachine.Trigger(SM_EVENTS.Default);
	}

	private void buttonPressedBack()
	{
		Debug.Log("buttonPressedBack");
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.Back);
	}

	private void buttonPressedYes()
	{
		Debug.Log("buttonPressedYes");
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.Yes);
	}

	private void buttonPressedNo()
	{
		Debug.Log("buttonPressedNo");
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.No);
	}

	private void buttonMainMenuLogin()
	{
		Debug.Log("buttonMainMenuLogin");
		playSoundEffect();
		// The session is reset before Back is sent, so the state Back leads to starts without the
		// previous connection session.
		ConnectionManager.ResetSession();
		StateMachine.Trigger(SM_EVENTS.Back);
	}

	private void buttonMainMenuExitGame()
	{
		Debug.Log("buttonMainMenuExitGame");
		// No sound is played here, and Application.Quit only takes effect in a built player, not
		// in the editor.
		Application.Quit();
	}

	private void buttonMainMenuQuickChallenge()
	{
		Debug.Log("buttonMainMenuQuickChallenge");
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.QuickChallenge);
		// Here the analytics event is logged after the Trigger call returns, while most other
		// handlers log it before.
		FlurryCrossplatform.logEvent("Main Menu: Press Ranked Match");
	}

	private void buttonMainMenuOnline()
	{
		Debug.Log("buttonMainMenuOnline");
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.OnlineGame);
	}

	private void buttonMainMenuOffline()
	{
		Debug.Log("buttonMainMenuOffline");
		playSoundEffect();
		FlurryCrossplatform.logEvent("Main Menu: Press Single Player");
		StateMachine.Trigger(SM_EVENTS.OfflineGame);
	}

	private void buttonMainMenuDeckManager()
	{
		Debug.Log("buttonMainMenuDeckManager");
		playSoundEffect();
		FlurryCrossplatform.logEvent("Main Menu: Press Deck Editor");
		StateMachine.Trigger(SM_EVENTS.DeckManager);
	}

	private void buttonMainMenuHelpMenu()
	{
		Debug.Log("buttonMainMenuHelpMenu");
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.HelpMenu);
	}

	private void buttonMainMenuShop()
	{
		Debug.Log("buttonMainMenuShop");
		playSoundEffect();
		FlurryCrossplatform.logEvent("Main Menu: Press Cabals Shop");
		StateMachine.Trigger(SM_EVENTS.ShopScreen);
	}

	private void buttonMainMenuCreateGame()
	{
		Debug.Log("buttonGameLobbyCreateGame");
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.CreateGame);
	}

	private void buttonMainMenuJoinGame()
	{
		Debug.Log("buttonGameLobbyJoinGame");
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.JoinGame);
	}

	private void buttonMainMenuObserveGame()
	{
		Debug.Log("buttonGameLobbyObserveGame");
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.ObserveGame);
	}

	private void buttonMainMenuLeaderboards()
	{
		Debug.Log("buttonGameLobbyLeaderboards");
		playSoundEffect();
		FlurryCrossplatform.logEvent("Main Menu: Press Leaderboard");
		StateMachine.Trigger(SM_EVENTS.Leaderboards);
	}

	private void buttonMainMenuCardStore()
	{
		Debug.Log("buttonDeckManagerCardStore");
		playSoundEffect();
	}

	private void buttonMainMenuAccountManagement()
	{
		Debug.Log("buttonMainMenuAccountManagement");
		playSoundEffect();
	}

	private void buttonMainMenuStatistics()
	{
		Debug.Log("buttonMainMenuStatistics");
		playSoundEffect();
	}

	private void buttonMainMenuTutorial()
	{
		Debug.Log("buttonMainMenuTutorial");
		playSoundEffect();
		FlurryCrossplatform.logEvent("Main Menu: Press Tutorial");
		// Tutorial sends the same HelpMenu event as the help button; only the analytics event
		// tells the two apart.
		StateMachine.Trigger(SM_EVENTS.HelpMenu);
	}

	private void buttonMainMenuOptions()
	{
		Debug.Log("buttonMainMenuOptions");
		playSoundEffect();
		FlurryCrossplatform.logEvent("Main Menu; Press Options");
		StateMachine.Trigger(SM_EVENTS.Options);
	}

	private void buttonMainMenuPlay()
	{
		Debug.Log("buttonMainMenuPlay");
		playSoundEffect();
		// FindObjectOfType returns null when no MainMenuManager is loaded, so this needs the main
		// menu scene. The Play submenu is shown in place, with no state machine event.
		MainMenuManager manager = FindObjectOfType(typeof(MainMenuManager)) as MainMenuManager;
		manager.ShowPlayMenu();
		FlurryCrossplatform.logEvent("Main Menu: Press Play");
	}

	private void buttonMainMenuPlayBack()
	{
		Debug.Log("buttonMainMenuPlayBack");
		playSoundEffect();
		MainMenuManager manager = FindObjectOfType(typeof(MainMenuManager)) as MainMenuManager;
		manager.ShowMainMenu();
	}

	private void buttonMainMenuPractice()
	{
		Debug.Log("buttonMainMenuPractice");
		playSoundEffect();
		GridTest.StartOfflineGame(false);
	}

	private void buttonLoginLogin()
	{
		playSoundEffect();
		// Needs a GameObject named exactly LoginMenu that carries both a LoginMenu and a
		// LoginHandler component. Login runs through server callbacks, so nothing changes state
		// here.
		LoginMenu loginMenu = GameObject.Find("LoginMenu").GetComponent<LoginMenu>();
		LoginHandler handler = loginMenu.GetComponent<LoginHandler>();
		handler.Login(loginMenu.AccountName(), loginMenu.Password(), loginMenu.RememberMe());
	}

	private void buttonLoginPlayOffline()
	{
		playSoundEffect();
		// Init runs before offlineGame is set, in the same order LoginHandler uses with false for
		// online play. Offline card data is loaded before Default advances the state machine.
		SinglePlayerGame.Init();
		SinglePlayerGame.offlineGame = true;
		CardStorage.Instance.LoadCardsForOfflineMode();
		FlurryCrossplatform.logEvent("Login: Play Offline");
		StateMachine.Trigger(SM_EVENTS.Default);
	}

	private void buttonDeckManagerManage()
	{
		Debug.Log("buttonDeckManagerManage");
		playSoundEffect();
	}

	private void buttonDeckManagerCreateDeck()
	{
		Debug.Log("buttonDeckManagerCreateDeck");
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.CreateNewDeck);
	}

	private void buttonDeckManagerSymbolSelected()
	{
		Debug.Log("buttonDeckManagerSymbolSelected");
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.SymbolSelected);
	}

	public void buttonDeckManagerEditDeck()
	{
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.EditDeck);
	}

	private void buttonDeckManagerDelete()
	{
		Debug.Log("buttonDeckManagerDelete");
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.DeleteDeck);
	}

	private void buttonDeckManagerCardpoolScrollLeft()
	{
		playSoundEffect();
		// The card pool and the deck scroll independently: the pool handlers move cardPoolEdit and
		// the deck handlers move deckEdit, and none of them sends a state machine event.
		DeckEditor.Instance.cardPoolEdit.MoveLeft();
	}

	private void buttonDeckManagerCardpoolScrollRight()
	{
		playSoundEffect();
		DeckEditor.Instance.cardPoolEdit.MoveRight();
	}

	private void buttonDeckManagerDeckScrollLeft()
	{
		playSoundEffect();
		DeckEditor.Instance.deckEdit.MoveLeft();
	}

	private void buttonDeckManagerDeckScrollRight()
	{
		playSoundEffect();
		DeckEditor.Instance.deckEdit.MoveRight();
	}

	private void buttonDeckManagerSort()
	{
		Debug.Log("buttonDeckManagerSort");
		playSoundEffect();
		// Sort, stats and done only switch DeckEditor's sub-state and send no state machine event.
		DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.SORT);
	}

	private void buttonDeckManagerStats()
	{
		Debug.Log("buttonDeckManagerStats");
		playSoundEffect();
		DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.STATS);
	}

	private void buttonDeckManagerEditDone()
	{
		Debug.Log("buttonDeckManagerEditDone");
		playSoundEffect();
		DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.MAIN);
	}

	private void buttonDeckManagerChangeFactionFilter()
	{
		playSoundEffect();
		// Each press steps to the next filter; there is no way to pick a filter directly from
		// here.
		DeckEditor.Instance.cardPoolEdit.ChangeToNextFactionFilter();
	}

	private void buttonDeckManagerChangeCardTypeFilter()
	{
		playSoundEffect();
		DeckEditor.Instance.cardPoolEdit.ChangeToNextCardTypeFilter();
	}

	private void buttonDeckManagerExitMenu()
	{
		playSoundEffect();
		DeckEditor.Instance.ExitMenu();
	}

	private void buttonDeckManagerExit()
	{
		// Delegates to the generic back handler, so it plays the sound and sends Back. The
		// exit-menu and exit-and-save handlers instead go through DeckEditor.
		buttonPressedBack();
	}

	private void buttonDeckManagerExitAndSave()
	{
		playSoundEffect();
		DeckEditor.Instance.ExitAndSave();
	}

	private void buttonDeckManagerTrashMenu()
	{
		playSoundEffect();
		DeckEditor.Instance.TrashMenu();
	}

	private void buttonDeckManagerClearDeck()
	{
		playSoundEffect();
		DeckEditor deckEditor = DeckEditor.Instance;
		// The deck is cleared first and then the trash menu is hidden, both on the same DeckEditor
		// instance.
		deckEditor.deckEdit.ClearDeck();
		deckEditor.HideTrashMenu();
	}

	private void buttonDeckManagerDeleteDeck()
	{
		playSoundEffect();
		DeckEditor.Instance.DeleteDeck();
	}

	private void buttonDeckManagerHideConfirmMenus()
	{
		playSoundEffect();
		DeckEditor.Instance.HideConfirmMenus();
	}

	private void buttonSPLobbyInfo()
	{
		Debug.Log("buttonSPLobby Info");
		playSoundEffect();
		SinglePlayerManager manager = FindObjectOfType(typeof(SinglePlayerManager)) as SinglePlayerManager;
		// Requires a SinglePlayerManager in the loaded scene. The popup is opened directly rather
		// than through a state machine event.
		manager.OpenScenarioInfoPopup();
	}
}
