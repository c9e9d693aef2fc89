/*
 * Drives the deck editor screen by moving the main camera between three areas: deck selection at y
 * 0, new-deck creation at y -50 and deck editing at y 50. Each move also re-centres the shared
 * background and header and sets the title texts. Editing loads the deck chosen by symbol index
 * into the deck and card-pool editors. Saving or deleting uploads the deck and shows a loader
 * until the upload callback. The callback then reloads the deck list and returns to the main state
 * after two seconds. Exit and trash confirmation menus and a zoomed card share one dark background
 * button.
 */
using UnityEngine;
using System.Collections;

public class DeckEditor : MonoBehaviour {
	private const string titleDeckSelect = "Deck editor";
	private const string smallTitleDeckSelect = "Choose a deck to edit or create new one";
	private const string titleDeckEdit = "";
	private const string smallTitleDeckEdit = "";
	private const string titleNewDeck = "Create a Deck";
	private const string smallTitleNewDeck = "Choose an icon for your deck";
	
	public enum SUB_STATE {
		MAIN,
		CREATE_NEW,
		EDITING,
		DELETE,
		SORT,
		STATS
		};
	
	/// <summary>
	/// Set in Awake and cleared by Release; the static ChangeSubState goes through it, so it needs
	/// a live editor.
	/// </summary>
	public static DeckEditor Instance { get; private set;}
	
	private CardStorage cardStorage;
	
	private LoaderIcon loader;
	
	//editor state components
	public UIStateToggleBtn toggleFaction;
	public UIStateToggleBtn toggleCardType;
	public EditorDeckEdit deckEdit;
	public EditorCardPoolEdit cardPoolEdit;
	private NewDeckCreator deckCreator;
	
	private SpriteText titleText;
	private SpriteText smallTitleText;
	
	/// <summary>
	/// Index of the deck symbol being edited or created; -1 until a symbol is chosen.
	/// </summary>
	private int selectedSymbol = -1;
	private bool exitMenuActive;
	private bool trashMenuActive;
	
	private GameObject exitMenu;
	private Vector3 exitMenuDefaultPosition;
	private GameObject trashMenu;
	private Vector3 trashMenuDefaultPosition;
	
	private GameObject menuBackground, menuHeader;
	
	private BgButton darkBgButton;
	private UIStateToggleBtn buttonBack;
	private UIStateToggleBtn buttonTrash;
	private Transform buttonBackTransform;
	private Transform buttonTrashTransform;
	private float buttonBackDefaultZ;
	private float buttonTrashDefaultZ;
	private PackedSprite selectedSymbolScript;
	private Vector3 headerPos;
	
	private IfZoomedCard zoomedCard = null;
	
	public DeckEditor.SUB_STATE SubState { get; private set;}
	
	public static void Release() {
		Instance = null;
	}
	
	public int SelectedSymbol { 
		set { selectedSymbol = value;  }
		get {return selectedSymbol; }
	}
	
	public bool ExitMenuActive {
		get {return exitMenuActive; }
	}
	
	public bool TrashMenuActive {
		get { return trashMenuActive; }
	}

	private void Awake() {
		Instance = this;
		cardStorage = CardStorage.Instance;
		
		titleText = GameObject.FindGameObjectWithTag("LabelTitle").GetComponent<SpriteText>();
		smallTitleText = GameObject.FindGameObjectWithTag("LabelSubtitle").GetComponent<SpriteText>();
		selectedSymbolScript = GameObject.FindGameObjectWithTag("SelectedDeckSymbol").GetComponent<PackedSprite>();
		menuBackground = GameObject.FindGameObjectWithTag("MenuBackground");
		menuHeader = GameObject.FindGameObjectWithTag("MenuHeader");
		
		exitMenu = transform.FindChild("MenuExit").gameObject;
		exitMenuDefaultPosition = exitMenu.transform.position;
		
		trashMenu = transform.FindChild("MenuTrash").gameObject;
		trashMenuDefaultPosition = trashMenu.transform.position;
				
		darkBgButton = transform.FindChild("DarkBackgroundButton").gameObject.GetComponent<BgButton>();
		darkBgButton.Disable();
		
		// Captured before any camera move, so setBgElements can add each camera y to the header's
		// starting y.
		headerPos = menuHeader.transform.position;
		
		deckCreator = FindObjectOfType(typeof(NewDeckCreator)) as NewDeckCreator;
		deckCreator.Initialize();
		
		buttonBackTransform = transform.FindChild("ButtonBack");
		buttonBackDefaultZ = buttonBackTransform.position.z;
		
		buttonTrashTransform = transform.FindChild("ButtonTrash");
		buttonTrashDefaultZ = buttonTrashTransform.position.z;
		
		buttonBack = buttonBackTransform.gameObject.GetComponent<UIStateToggleBtn>();
		buttonTrash = buttonTrashTransform.gameObject.GetComponent<UIStateToggleBtn>();

		// Must run after the back and trash buttons are looked up, because the hide methods reset
		// their state and z position.
		HideExitMenu();
		HideTrashMenu();
	}
	
	private void Start() {
		// Set directly without calling changeSubState, so ExitEditMode is not run on editors that
		// were never initialised.
		SubState = SUB_STATE.MAIN;
		
		enterDeckSelect();
	}
	
	private void enterEditMode() {
		Camera.mainCamera.transform.position = new Vector3(0, 50, -50);
		setBgElements("", "");
		
		selectedSymbolScript.PlayAnim("Symbols", selectedSymbol);
		selectedSymbolScript.PauseAnim();
		
		GarbeRio.Extraordinaries.Server.DeckData deck = cardStorage.GetOrCreateDeck(selectedSymbol);
		
		bool isHeroType = false;
		
		GarbeRio.GameEngine.GameConstants.Faction filteredFaction = GarbeRio.GameEngine.GameConstants.Faction.ALCHEMISTS;
		CardStorage.CardType filteredType = CardStorage.CardType.Creature;
		
		// A negative heroId means the deck has no hero yet, so the pool shows only hero cards.
		// Otherwise the pool shows creature cards of the hero's faction: a hero of faction X gives
		// filter (X, Creature).
		if(deck.heroId < 0) {
			isHeroType = true;
			filteredType = CardStorage.CardType.Hero;
			HideFilterButtons();
		} else {
			GarbeRio.GameEngine.Card heroCard = cardStorage.GetCard(deck.heroId);
			filteredFaction = heroCard.Faction;
			ShowFilterButtons();
			
			//AnalyticsTracking Deck Editor: Edit Deck 
			FlurryCrossplatform.logEvent("Deck Editor: Edit Deck");
		}		
		
		deckEdit.Initialize(deck);
		cardPoolEdit.Initialize(isHeroType, filteredFaction, filteredType, cardStorage.GetCardPool(), deck.cards);
	}
	
	private void enterDeckSelect() {
		Camera.mainCamera.transform.position = new Vector3(0, 0, -50);
		setBgElements(titleDeckSelect, smallTitleDeckSelect);
	}
	
	private void enterNewDeckCreation() {
		Camera.mainCamera.transform.position = new Vector3(0, -50, -50);
		setBgElements(titleNewDeck, smallTitleNewDeck);
		
		//AnalyticsTracking Deck Editor: Create New Deck 
		FlurryCrossplatform.logEvent("Deck Editor: Create New Deck");
	}
	
	/// <summary>
	/// Keeps the background's own z but moves it to the camera's x and y. The header goes to the
	/// camera x and to its original y plus the camera y, so for the edit camera at y 50 it sits 50
	/// above its starting height.
	/// </summary>
	private void setBgElements(string titleString, string smallTitleString) {
		Vector3 bgPosOriginal = menuBackground.transform.position;
		Vector3 camPosOriginal = Camera.mainCamera.transform.position;
		menuBackground.transform.position = new Vector3(camPosOriginal.x, camPosOriginal.y, bgPosOriginal.z); 
		
		menuHeader.transform.position = new Vector3(camPosOriginal.x, headerPos.y + camPosOriginal.y, headerPos.z);
		
		titleText.Text = titleString;
		smallTitleText.Text = smallTitleString;
		
		Camera.mainCamera.GetComponent<iPadCameraAdjust>().Readjust();
	}
	
	public static void ChangeSubState(DeckEditor.SUB_STATE newSubState) {
		Instance.changeSubState(newSubState);
	}
	
	/// <summary>
	/// The enter methods run before SubState is updated, so during them SubState still holds the
	/// previous state. DELETE, SORT and STATS change nothing but the recorded state.
	/// </summary>
	private void changeSubState(SUB_STATE newSubState) {
		switch(newSubState) {
		case SUB_STATE.MAIN:
			ExitEditMode();
			enterDeckSelect();
			break;
		case SUB_STATE.CREATE_NEW:
			enterNewDeckCreation();
			break;
		case SUB_STATE.EDITING:
			enterEditMode();
			break;
		case SUB_STATE.DELETE:
			break;
		case SUB_STATE.SORT:
			break;
		case SUB_STATE.STATS:
			break;
		}
		
		SubState = newSubState;
	}
	
	/// <summary>
	/// Closes both confirm menus, resets both buttons to state 0 and clears both editors before the
	/// screen returns to deck selection.
	/// </summary>
	private void ExitEditMode() {
		HideExitMenu();
		HideTrashMenu();
		
		buttonBack.SetToggleState(0);
		buttonBack.SetState(0);
		
		buttonTrash.SetToggleState(0);
		buttonTrash.SetState(0);
		
		cardPoolEdit.Clean();
		deckEdit.Clean();
	}
	
	/// <summary>
	/// Looks up both objects by tag on every call, so they must be tagged in the scene.
	/// </summary>
	public void ReloadDeckList() {
		GameObject deckScrollList = GameObject.FindGameObjectWithTag("DeckScrollList");
		deckScrollList.GetComponent<DeckScrollList>().ReloadDeckList();
		
		GameObject deckCreatorObject = GameObject.FindGameObjectWithTag("NewDeckCreator");
		deckCreatorObject.GetComponent<NewDeckCreator>().SetAllSymbolsAvailability();
	}
	
	
	/// <summary>
	/// When SaveDeck reports no change, nothing happens and the editor stays open. When the upload
	/// cannot start, the editor returns straight to MAIN. Otherwise the state change waits for
	/// DelegateDeckUploaded.
	/// </summary>
	public void ExitAndSave() {
		bool changed = deckEdit.SaveDeck();
		
		if(changed) {
			bool started = cardStorage.UploadDeck(DelegateDeckUploaded, selectedSymbol);
			
			if(started) {
				SetLoader();
				loader.SetFeedbackText("Contacting server");
			} else {
				changeSubState(SUB_STATE.MAIN);
			}
		}
	}
	
	public void DeleteDeck() {
		bool changed = deckEdit.DeleteDeck();
		
		// The upload is attempted only if the deletion changed something. Both an unchanged deck
		// and an upload that does not start lead straight to MAIN.
		if(changed && cardStorage.UploadDeck(DelegateDeckUploaded, selectedSymbol)) {
			SetLoader();
			loader.SetFeedbackText("Contacting server");
		}
		else {
			changeSubState(SUB_STATE.MAIN);
		}
	}
	
	/// <summary>
	/// Creates the loader once and places it 2 units in front of the camera along z. Later calls
	/// reuse it until DelayRemoveLoader destroys it.
	/// </summary>
	private void SetLoader() {
		if(loader == null) {
			GameObject loaderObject = (GameObject)Instantiate(Resources.Load("Support/Loader"));
			
			loaderObject.transform.position = Camera.mainCamera.transform.position + new Vector3(0,0,2);
			loader = loaderObject.GetComponent<LoaderIcon>();
		}
	}
	
	/// <summary>
	/// A non-null error means the upload failed, and symbol availability is then recomputed. In
	/// both cases the deck list reloads at once, and after two seconds the loader is removed and
	/// the state returns to MAIN.
	/// </summary>
	private void DelegateDeckUploaded(string error) {
		if(error != null) {
			Debug.Log("Upload failed: " + error);
			loader.SetFeedbackText("Connection failed");
			deckCreator.SetAllSymbolsAvailability();
		} else {
			loader.SetFeedbackText("Upload complete");
		}
		
		StartCoroutine(DelayRemoveLoader());
		ReloadDeckList();
	}
	
	private void DeleteDeckFromServer() {
		SetLoader();
			loader.SetFeedbackText("Contacting server");
	}
	
	private void DelegateDeleteDeck(string error) {
		
	}

	
	private IEnumerator DelayRemoveLoader() {
		yield return new WaitForSeconds(2);
		Destroy(loader.gameObject);
		loader = null;
		changeSubState(SUB_STATE.MAIN);
	}

	/// <summary>
	/// Only one card can be zoomed at a time. The dark background button calls ZoomOutCard by
	/// method name when clicked. The guard clears again once the destroyed card compares equal to
	/// null under Unity's object comparison.
	/// </summary>
	public void ZoomInCard(GarbeRio.GameEngine.Card card) {
		if(zoomedCard != null)
			return;
		
		GameObject zoomedCardObject = CardToPrefab.GetZoomedCard(card); 
		
		Vector3 position = Camera.mainCamera.transform.position + new Vector3(0,0,6);
		zoomedCardObject.transform.position = position;
	
		darkBgButton.Enable(this, "ZoomOutCard");
		
		IfZoomedCard ifZoomedScript = zoomedCardObject.GetComponent<IfZoomedCard>();
		zoomedCard = ifZoomedScript;
		
		ifZoomedScript.FadeIn(0.3f);
	}
	
	public void ZoomOutCard() {
		if(zoomedCard != null) {
			// The fade-out calls ZoomOutFinished on this object by name when done, so that method
			// must keep its name and stay public.
			zoomedCard.fadeOutCompleteHandlerScript = this;
			zoomedCard.fadeOutCompleteMethodName = "ZoomOutFinished";
			zoomedCard.FadeOut(0.3f);
		}
	}
	
	public void ZoomOutFinished() {
		if(zoomedCard != null)
			Destroy(zoomedCard.gameObject);
		
		darkBgButton.Disable();
		
		// Frees assets loaded for the zoomed card now that its object is destroyed.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Toggles the exit confirmation. With no unsaved changes to the deck it leaves straight to
	/// MAIN without asking.
	/// </summary>
	public void ExitMenu() {
		if(exitMenuActive) {
			HideExitMenu();
		} else {
			if(deckEdit.IsDeckChanged()) {
				ShowExitMenu();
			} else {
				changeSubState(SUB_STATE.MAIN);
			}
		}
	}
	
	public void HideConfirmMenus() {
		HideExitMenu();
		HideTrashMenu();
	}
	
	public void ShowExitMenu() {
		// Pulls the back button to z -41, near the camera at z -50, and slides the menu to x -9.2.
		// HideExitMenu restores both the saved z and the saved position.
		buttonBackTransform.position = new Vector3(buttonBackTransform.position.x, buttonBackTransform.position.y, -41);
		exitMenuActive = true;
		darkBgButton.Enable();
		exitMenu.SetActiveRecursively(true);
		Vector3 position = exitMenuDefaultPosition;
		position.x = -9.2f;
		exitMenu.transform.position = position;
	}
	
	public void HideExitMenu() {
		buttonBackTransform.position = new Vector3(buttonBackTransform.position.x, buttonBackTransform.position.y, buttonBackDefaultZ);
		exitMenuActive = false;
		darkBgButton.Disable();
		exitMenu.SetActiveRecursively(false);
		exitMenu.transform.position = exitMenuDefaultPosition;
		buttonBack.SetState(0);
		buttonBack.SetToggleState(0);
	}
	
	// Trash Menu Button
	public void TrashMenu() {
		if(trashMenuActive) {
			HideTrashMenu();
		} else {
			ShowTrashMenu();
		}
	}
	
	public void ShowTrashMenu() {
		// Same pattern as the exit menu, but for the trash button, with the menu slid to the
		// opposite side at x 9.2.
		buttonTrashTransform.position = new Vector3(buttonTrashTransform.position.x, buttonTrashTransform.position.y, -41);
		trashMenuActive = true;
		darkBgButton.Enable();
		trashMenu.SetActiveRecursively(true);
		Vector3 position = trashMenuDefaultPosition;
		position.x = 9.2f;
		trashMenu.transform.position = position;
	}
	
	/// <summary>
	/// Disables the shared dark background even if the exit menu or a zoomed card is still showing.
	/// </summary>
	public void HideTrashMenu() {
		buttonTrashTransform.position = new Vector3(buttonTrashTransform.position.x, buttonTrashTransform.position.y, buttonTrashDefaultZ);
		trashMenuActive = false;
		
		darkBgButton.Disable();
		trashMenu.SetActiveRecursively(false);
		trashMenu.transform.position = trashMenuDefaultPosition;
		buttonTrash.SetState(0);
		buttonTrash.SetToggleState(0);
	}
	
	// Toggle filter buttons	
	public void ShowFilterButtons() {
	}

	public void HideFilterButtons() {
	}
	
	/// <summary>
	/// Stores the chosen symbol before switching to EDITING, because enterEditMode loads or creates
	/// the deck for that index.
	/// </summary>
	public void SymbolForNewDeckSelected(int symbolIndex) {
		selectedSymbol = symbolIndex;
		ChangeSubState(SUB_STATE.EDITING);
	}
}
