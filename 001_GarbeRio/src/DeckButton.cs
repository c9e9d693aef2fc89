using UnityEngine;

using GarbeRio.GameEngine;

/// <summary>
/// A deck button was pressed; the argument is the save slot it carries.
/// </summary>
public delegate void DelegateSelectDeck(int saveSlot);

public class DeckButton : DeckSymbolBase {

    private UIButton buttonScript;
    private DelegateSelectDeck delSelectDeck;

    protected override void Awake() {
		// Enable and Disable later flip the symbol between 0.1 below and 0.1 above the button's z.
		symbolPosition = gameObject.transform.position - new Vector3(0,0,0.1f);

        // button script
        buttonScript = GetComponent<UIButton>();
        buttonScript.AddValueChangedDelegate(ButtonPressed);

		// start generating symbol
        base.Awake();

        // set default symbol
		Initialize(17, 1, null);
	}

    public void Initialize(int deckSymbol, int saveSlot, DelegateSelectDeck del) {
        SetSymbol(deckSymbol);
        buttonScript.data = saveSlot;
        delSelectDeck = del;
    }

    public void Enable() {
        symbolSprite.transform.position = (gameObject.transform.position - new Vector3(0, 0, 0.1f));
        buttonScript.controlIsEnabled = true;
    }

    public void Disable() {
        symbolSprite.transform.position = (gameObject.transform.position + new Vector3(0, 0, 0.1f));
        buttonScript.controlIsEnabled = false;
    }

    public void ButtonPressed(IUIObject obj) {
        UIButton b = obj as UIButton;
        // data holds the save slot set in Initialize.
        int saveSlot = (int) b.data;

        if (delSelectDeck != null) {
            // call delegate in NewDeckCreator
            delSelectDeck(saveSlot);
        } else {
            Debug.Log("DeckSymbolButton - missing delegate!");
        }
    }

}
