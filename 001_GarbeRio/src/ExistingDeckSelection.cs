/*
 * Fills the scene object named deckList with deck-symbol entries loaded from Resources when the
 * scene starts.
 */
using UnityEngine;

using GarbeRio.GameEngine;

public class ExistingDeckSelection : MonoBehaviour {
	private UIScrollList deckList;
	
	void Awake() {
		deckList = GameObject.Find("deckList").GetComponent<UIScrollList>();
	}

	void Start() {
        Initialize(null);
	}

    public void Initialize(Deck[] deck)
    {
        GameObject deckButtonPrefab = Resources.Load("Support/DeckSymbol", typeof(GameObject)) as GameObject;
        GameObject go = Instantiate(deckButtonPrefab) as GameObject;
        go.AddComponent<UIListItemContainer>();
        // Fifteen entries are added, each from the single object go.
        for (int i = 0; i < 15; i++)
        {
            deckList.AddItem(go);
        }
    }
    public void Deinitialize()
    {
    }
}
