/*
 * Shows a deck's symbol, through DeckSymbolBase, and its name on a list entry.
 */
using UnityEngine;

using GarbeRio.GameEngine;

public class DeckListButton : DeckSymbolBase {

    public SpriteText deckNameSpriteText;
    private UIListButton listButton;

    protected override void Awake() {
        // Placed 0.1 toward negative z from the button, before base.Awake runs.
        symbolPosition = gameObject.transform.position - new Vector3(0, 0, 0.1f);
        base.Awake();
    }

    public void SetDeckName(string name) {
        deckNameSpriteText.Text = name;
    }
}
