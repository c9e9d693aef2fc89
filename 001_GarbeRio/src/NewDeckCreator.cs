/*
 * Builds a grid of deck buttons, three columns by six rows, one per save slot, laid out between
 * three scene marker objects. Each button is enabled or disabled by whether CardStorage reports
 * its slot available. Each button gets its grid index as both its symbol and its save slot, and
 * presses are forwarded to DeckEditor.SymbolForNewDeckSelected. Awake must run before Initialize,
 * which fills symbolArray only once; SetAllSymbolsAvailability expects the array to be filled.
 */
using UnityEngine;

public class NewDeckCreator : MonoBehaviour {
	
	public GameObject DeckButtonPrefab;
	int columns = 3;
	int rows = 6;
	
	private GameObject[] symbolArray;
	
	private DeckEditor deckEditor;
	
	Vector3 posHelper1, posHelper2, posHelper3;
	
	void Awake() {
		posHelper1 = GameObject.Find("PositionHelper1").transform.position;
		posHelper2 = GameObject.Find("PositionHelper2").transform.position;
		posHelper3 = GameObject.Find("PositionHelper3").transform.position;
		
		symbolArray = new GameObject[columns*rows];
		deckEditor = FindObjectOfType(typeof(DeckEditor)) as DeckEditor;
	}
	
	public void Initialize() {	
		if(symbolArray[0] != null) {
			return; // create button listing only once
		}
		
		// Helper1 is the top-left cell, Helper2 gives the last column's x and Helper3 the last
		// row's y; for example, x from 0 to 4 gives a column width of 2.
		float columnWidth = (posHelper2.x - posHelper1.x) / (columns-1);
		float rowHeight = (posHelper1.y - posHelper3.y) / (rows-1);
		
		for(int r = 0; r < rows; r++) {
			for(int c = 0; c < columns; c++)
			{
				Vector3 pos = new Vector3(posHelper1.x + columnWidth * c, posHelper1.y - rowHeight * r, posHelper1.z);
				
				// deck button instantiate
				GameObject go = Instantiate(DeckButtonPrefab, pos, Quaternion.identity) as GameObject;
				go.transform.parent = transform;
				
				// button initialize
				int index = r * columns + c;
				DeckButton db = go.GetComponent<DeckButton>();
				db.Initialize(index, index, ButtonPressed);
                symbolArray[index] = go;

				SetSymbolAvailability(db, index);
			}
		}
	}

    // sets given button available or not by cardstorage information
    public void SetSymbolAvailability(DeckButton deckButton, int index) {

        if (CardStorage.Instance.IsSaveSlotAvailable(index)) {
            deckButton.Enable();
        } else {
            deckButton.Disable();
        }
    }

    // sets all deck buttons availability
    public void SetAllSymbolsAvailability() {
        for (int i = 0, count = symbolArray.Length; i < count; i++) {
            GameObject go = symbolArray[i];
            DeckButton deckButton = go.GetComponent<DeckButton>();
            SetSymbolAvailability(deckButton, i);
        }
    }

	public void ButtonPressed(int saveSlot) {
		deckEditor.SymbolForNewDeckSelected(saveSlot);
	}
}
