/*
 * Builds a scroll list with an end-line item and one button per tutorial topic. Tapping a topic
 * opens a large popup showing that topic's image. Prev and next buttons move curIndex through the
 * topics while the popup is open and swap the active image. UpdatePopupItems shows the navigation
 * only while a popup is open and disables the button at either end. curIndex is -1 when no popup
 * is open, and oldIndex keeps the previous value so button states change only on transitions.
 * tutorialImages needs an entry for every topic index.
 */
using UnityEngine;

public class HelpScrollList : MonoBehaviour {

	/// <summary>
	/// The position of each title is its index, used for button data, tutorialImages and the page
	/// number.
	/// </summary>
	public readonly static string[] tutorialTopics = new string[] { 
		"* OVERVIEW *", 
		"* GAME BOARD *",
		"* GAME BOARD EXAMPLE *",
		"* GOAL *",
		"* DECK *",
		"* CARD COST *",
		"* LOYALTY COST *",
		"* PLAYING UNITS *",
		"* PLAYING ACTIONS *",
		"* USING ABILITIES *",
		"* START OF TURN *",
		"* LOCATIONS *",
		"* COMBAT *",
		"* COMBAT ABILITIES *",
		"* ADVANCED *"
		};

	/// <summary>
	/// Indices 0 to 10 map to text; any other index returns null.
	/// </summary>
	public static string GetTutorialText(int index)
	{
		switch(index) {
			case 0: return "Conquer your opponent's stronghold\nor\ngain 60 domination points";
			case 1: return "Decks consist of at least 30 cards and no more than 3 copies of any single card.\n\nEach deck is built around a hero, which decides the cabals that you can use.";
			case 2: return "All heroes have a special ability that can be activated once per game.\n\nHeroes also reduce the cost of cards from their own cabal.";
			case 3: return "To play a card, you have to pay resources equal to its base cost plus loyalty cost.\n\nLoyalty costs are reduced for each unit you already control of the same cabal.";
			case 4: return "Tiles are conquered with units. In addition to generating domination points, special locations either generate resources or allow the deployment of units.";
			case 5: return "Each turn you get resources, domination points and a card.\n\nYou can play cards, move units and use abilities in any order.";
			case 6: return "Moving, attacking and some special abilities exhaust the unit, making it unavailable until your next turn. Units are played on your stronghold or on a conquered deployment location.";
			case 7: return "Units have a power rating that indicates both how much damage they deal and can survive. A red number indicates damage and a green number indicates Stamina, which is additional damage resistance.";	
			case 8: return "Units in combat attack each other simultaneously, unless Fast Attack or Slow Attack abilities are involved. Toughness ability blocks off one point of damage each time the unit is hit.";
			case 9: return "Activating hero and unit abilities usually has a resource cost to play. They may also exhaust the unit.";
			case 10: return "Action cards are played once and then discarded. They may have effects on units, players or the game board.";
			default: return null;		
		}
	}

	public GameObject[] tutorialImages = null;	

	public GameObject listItemPrefab = null;
	public GameObject ListEndLinePrefab = null;
	public GameObject popupItems = null;

	public UIButton prevButton = null;
	public UIButton nextButton = null;
	public SpriteText pageNumber = null;

	public UIScrollList scrollList = null;
	GameObject listEndLine = null;

	SimplePopup popup = null;

	/// <summary>
	/// -1 means no popup is open.
	/// </summary>
	int curIndex = -1;
	int oldIndex = -1;

	void Start()
	{
		InitList();
		UpdatePopupItems();
		// Deactivates the first tutorial image's parent along with everything under it.
		tutorialImages[0].transform.parent.gameObject.SetActiveRecursively(false);
	}

	public void InitList()
	{
		int i = 0;
		// The end line is added before the topics.
		listEndLine = (GameObject)Instantiate(ListEndLinePrefab);
		scrollList.AddItem(listEndLine);
		
		for (int n = 0; n < tutorialTopics.Length; n++)
		{
			// i advances by ref, so the calls label topics 0, 1, … 14 in turn.
			AddItemToList(ref i);
		}
	}

	public void AddItemToList(ref int index)
	{
		GameObject item = (GameObject)Instantiate(listItemPrefab, new Vector3(0, 0, -0.1f), Quaternion.identity);
		DeckListItem deckListItem = item.GetComponent<DeckListItem>();
		deckListItem.SetDeckName(tutorialTopics[index]);
		UIButton button = item.GetComponentInChildren<UIButton>();
		button.data = index;
		button.AddValueChangedDelegate(ListButtonPressed);
		this.scrollList.AddItem(item);
		index++;
	}

	void ListButtonPressed(IUIObject uiObject)
	{
		// Taps are ignored while a popup is open.
		if (popup != null)
			return;
		
		UIButton button = uiObject as UIButton;
		curIndex = (int)button.data;
		// The popup opens with empty text; the title and image show the topic.
		OpenHelpPopup(tutorialTopics[curIndex], string.Empty);
		UpdatePopupItems();
	}

	void OpenHelpPopup(string title, string text)
	{
		tutorialImages[curIndex].SetActiveRecursively(true);	
		
		popup = SimplePopup._PopupLarge();
		// The width and the line spacing are both set around Initialize.
		popup.Message.maxWidth = 22f;
		popup.Initialize(popupResponse, title, text, 
			true, new Vector3(0, 0, -5), false, false, true, true);
		popup.Message.SetLineSpacing(0.8f);
	}
	void popupResponse(bool response)
	{
		tutorialImages[curIndex].SetActiveRecursively(false);
		
		// Resetting to -1 makes UpdatePopupItems hide the navigation items.
		curIndex = -1;
		popup = null;
		UpdatePopupItems();
		// Runs after the image is hidden, so its assets can be freed.
		Resources.UnloadUnusedAssets();
	}

	void nextTutorialPressed()
	{
		tutorialImages[curIndex].SetActiveRecursively(false);		
		// Relies on nextButton being disabled on the last topic to keep curIndex in range.
		curIndex++;
		UpdateTutorialPopup();
	}
	void prevTutorialPressed()
	{
		tutorialImages[curIndex].SetActiveRecursively(false);
		// Relies on prevButton being disabled on topic 0 to keep curIndex from dropping below
		// zero.
		curIndex--;
		UpdateTutorialPopup();
	}

	void UpdateTutorialPopup()
	{
		popup.Message.Text = string.Empty;
		popup.Title.Text = tutorialTopics[curIndex];
		tutorialImages[curIndex].SetActiveRecursively(true);
		UpdatePopupItems();
		FlurryCrossplatform.logEvent("Tutorial: Read Tutorial "+(curIndex+1));
	}
	
	/// <summary>
	/// Example with 15 topics: moving from 0 to 1 hits the third branch and re-enables both
	/// buttons, and moving from 13 to 14 disables next. The counter then shows "2/15" or "15/15".
	/// </summary>
	void UpdatePopupItems()
	{
		if (curIndex == -1)
		{
			popupItems.SetActiveRecursively(false);
		}
		else if (oldIndex == -1)
		{
			popupItems.SetActiveRecursively(true);
		}

		if (curIndex == 0)
		{
			prevButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else if (curIndex == tutorialTopics.Length - 1)
		{
			nextButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else if (oldIndex == 0 || oldIndex == tutorialTopics.Length-1)
		{
			prevButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			nextButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}

		pageNumber.Text = (curIndex + 1) + "/" + tutorialTopics.Length;
		// Stored so the next call can tell first opening and end-of-range transitions apart.
		oldIndex = curIndex;
	}

}
