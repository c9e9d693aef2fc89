/*
 * Runs the menu's two button panels, "Main" and "Play". Start looks up each button by child path,
 * enables or greys buttons by the offline flag, and opens Play directly when returning from
 * certain screens. ShowPlayMenu and ShowMainMenu switch panels and track which one is showing for
 * IsShowingSubMenu.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class MainMenuManager : MonoBehaviour 
{
	//MainMenu
	private UIButton playButton;
	private UIButton optionsButton;
	private UIButton deckManagerButton;
	private UIButton leaderboardButton;
	private UIButton shopButton;
	private UIButton loginButton;

	//Play Menu
	private UIButton rankedMatchButton;
	private UIButton tutorialButton;
	private UIButton singlePlayerButton;
	private UIButton playBackButton;

	private bool offlineMode;
	private bool showingPlayMenu = false;

	//Admin
	public UIPanelManager panelManager;

	private void Start () 
	{
		Debug.Log ("Start");
		// The offline flag is read once here, so later changes are not reflected until Start runs
		// again.
		offlineMode = SinglePlayerGame.offlineGame;

		//--------------------- FOR MAIN MENU

		//ButtonContainer
		optionsButton = transform.FindChild ("Main/OptionsButton").GetComponent<UIButton> ();
		deckManagerButton = transform.FindChild ("Main/DeckManagerButton").GetComponent<UIButton> ();
		leaderboardButton = transform.FindChild ("Main/LeaderboardButton").GetComponent<UIButton> ();
		shopButton = transform.FindChild ("Main/ShopButton").GetComponent<UIButton> ();
		loginButton = transform.FindChild ("Main/LoginButton").GetComponent<UIButton> ();
		playButton = transform.FindChild ("Main/PlayButton").GetComponent<UIButton> ();
		
		rankedMatchButton = transform.FindChild ("Play/OnlineMatchButton").GetComponent<UIButton> ();
		singlePlayerButton = transform.FindChild ("Play/SinglePlayerButton").GetComponent<UIButton> ();
		tutorialButton = transform.FindChild ("Play/TutorialButton").GetComponent<UIButton> ();
		playBackButton = transform.FindChild ("Play/PlayBackButton").GetComponent<UIButton> ();

		// Offline, play, back and options are enabled; deck manager, leaderboard, ranked match and
		// shop are greyed; the login label reads "Login". Online, only the shop is set here, and
		// the other buttons keep their scene state.
		if (offlineMode) 
		{			
			SetMenuItemState (playButton, true);
			SetMenuItemState (playBackButton, true);
			SetMenuItemState (optionsButton, true);
			
			SetMenuItemState (deckManagerButton, false);
			SetMenuItemState (leaderboardButton, false);
			SetMenuItemState (rankedMatchButton, false);
			SetMenuItemState (shopButton, false);
			loginButton.gameObject.GetComponentInChildren<SpriteText>().Text = "Login";
		}
		else 
		{
			SetMenuItemState (shopButton, true);
		}
		// These three buttons are enabled in both modes.
		SetMenuItemState (loginButton, true);
		SetMenuItemState (singlePlayerButton, true);
		SetMenuItemState (tutorialButton, true);

		// Returning from help, the main game, the single-player lobby or deck selection reopens
		// the Play panel, not Main.
		if (StateMachine.previousState == STATES.HelpMenu
		    || StateMachine.previousState == STATES.MainGame
		    || StateMachine.previousState == STATES.SinglePlayerLobby
		    || StateMachine.previousState == STATES.DeckSelection)
		{
			ShowPlayMenu();
		}

		// The exit button is destroyed on every Start, whatever the mode.
		GameObject go = transform.FindChild ("Main/ExitGameButton").gameObject;
		Destroy (go);
	}
	
	/// <summary>
	/// Static so any caller can switch a button's state. A button without a SpriteText child
	/// changes only its control state.
	/// </summary>
	public static void SetMenuItemState(UIButton item, bool enabled)
	{
		// set the item to the enabled or disabled state
		item.SetControlState(enabled ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
		
		// change the item's text to white or grey
		var text = item.gameObject.GetComponentInChildren<SpriteText>();
		if (text != null)
		{
			text.SetColor(enabled ? Color.white : Color.gray);
		}
	}

	public void ShowPlayMenu()
	{
		// The Play panel appears without a transition, and the flag is set to match.
		panelManager.BringInImmediate ("Play");
		showingPlayMenu = true;
	}

	public void ShowMainMenu()
	{
		// The current panel is dismissed first, then Main slides in with its transition.
		panelManager.Dismiss (UIPanelManager.MENU_DIRECTION.Auto);
		panelManager.BringIn ("Main");
		showingPlayMenu = false;
	}

	/// <summary>
	/// True from ShowPlayMenu, including the call in Start, until ShowMainMenu is called.
	/// </summary>
	public bool IsShowingSubMenu
	{
		get{ return showingPlayMenu; }
	}
}
