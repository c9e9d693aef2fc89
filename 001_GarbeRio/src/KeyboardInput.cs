/*
 * Turns each release of Escape into one back action, checked in priority order. First it leaves
 * the deck editor's editing sub-state, then resets the login screen when a default-deck selection
 * is open, then closes a main menu submenu. After that it cancels every open popup, or else every
 * loader, or else dismisses zoomed card views. If none of these takes the key, the state machine
 * gets a Back event.
 */
using UnityEngine;

public class KeyboardInput : MonoBehaviour
{
	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
		
			// All three lookups run on every release, even when a state check below returns first.
			LoaderIcon[] loaders = (LoaderIcon[])FindObjectsOfType(typeof(LoaderIcon));
			ZoomedCardView[] zooms = (ZoomedCardView[])FindObjectsOfType(typeof(ZoomedCardView)); 
			SimplePopup[] popups = (SimplePopup[])FindObjectsOfType(typeof(SimplePopup));
			bool success = false;
			
			if (StateMachine.currentState == STATES.DeckManagement &&
				DeckEditor.Instance.SubState == DeckEditor.SUB_STATE.EDITING)
			{
				DeckEditor.Instance.ExitMenu();
				return;
			}
			else if (StateMachine.currentState == STATES.LoginScreen)
			{
				// On the login screen without a default-deck selection, and in the main menu
				// without a submenu, control falls through to the popup checks.
				if (FindObjectOfType(typeof(DefaultDeckSelection)) != null)
				{
					ConnectionManager.ResetSession();
					StateMachine.ChangeState(STATES.LoginScreen);
					return;
				}
			}
			else if (StateMachine.currentState == STATES.MainMenu)
			{
				MainMenuManager manager = (MainMenuManager)FindObjectOfType(typeof(MainMenuManager));
				if (manager != null && manager.IsShowingSubMenu)
				{
				    manager.ShowMainMenu();
				    return;
				}
			}

			// Popups come before loaders and loaders before zoomed views, and only one group is
			// handled per press.
			if (popups.Length > 0)
			{
			    
			    if (popups.Length > 1)
					Debug.LogWarning("More than 1 popup in scene");
			    
			    foreach (SimplePopup popup in popups)
			    {
					popup.CancelAndClose();
					success = true;
				}	  
			    
			}
			else if (loaders.Length > 0)
			{
				if (loaders.Length > 1)
					Debug.LogWarning("More than 1 loader in scene");
				
				foreach (LoaderIcon loader in loaders)
				{
					loader.TriggerCancel();
					// success is set even when TriggerCancel does nothing because the loader's
					// cancel button is hidden, so a loader takes the key and Back is not sent.
					success = true;
				}
			}
			else if (zooms.Length > 0)
			{
			    foreach (ZoomedCardView zoom in zooms)
			    {
					if (zooms.Length > 1)
					    Debug.LogWarning("More than 1 zoomed card view in scene");
					
					// A view showing neither a card nor a product does not count. If every found
					// view is empty, Back is still sent below.
					if (zoom.DisplayedCard != null || zoom.DisplayedProduct != null)
					{
					    zoom.Dismiss();
					    success = true;
					}
				}
			}

			if (!success)
				StateMachine.Trigger(SM_EVENTS.Back);
		}
	}

}
