/*
 * Lets a new account pick one of the listed factions and asks the server for that faction's
 * default deck. Start builds a menu card at a position marker for each faction and tags each
 * card's button with the faction's index. A press on a card selects that index, which updates the
 * name, the description and a rotating highlight. The choose button sends the selected hero id and
 * shows a loader that blocks repeat presses. A good reply saves the deck and moves on after two
 * seconds; a failed reply shows an error and removes the loader after two seconds, so the player
 * can choose again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GarbeRio.GameEngine;
using GarbeRio.Extraordinaries.Server;

public class DefaultDeckSelection : MonoBehaviour
{
    public SpriteText factionName;
    public SpriteText factionDescription;

    public PackedSprite buttonEffectPrefab;

    public LoaderIcon loaderPrefab;

    LoaderIcon loader;

    private Transform buttonEffect;

    /// <summary>
    /// This indexes into factions. It stays 0 until a card is pressed and is read when the choice
    /// is sent.
    /// </summary>
    private int selectedDeckIndex = 0;

    private UIButton chooseDeckButton;
    private List<FactionData> factions = new List<FactionData>();

    void Start()
    {
        var chooseDeckButtonT = transform.FindChild("ChooseDeckButton");
        chooseDeckButton = chooseDeckButtonT.GetComponent<UIButton>();
        chooseDeckButton.SetValueChangedDelegate(ChooseDeckButtonPressed);

        factions.Add(new FactionData(13, "Bearclaw Brotherhood", "Shamans of the north, unleashing the forces of arctic nature and the hatred of the dead. Command over human minds and the realms of the spirits will bring all opposition to its knees.",
                                     GameConstants.Faction.MYSTICS));
        factions.Add(new FactionData(62, "Danann Covenant", "Aristocratic witches about to release the vengeful faerie people of old into the 20th century. Under the ancient burial mounds an inhuman army is biding its time.",
                                     GameConstants.Faction.COVENANT));
        factions.Add(new FactionData(47, "Order of Zahir", "Men learned in esoteric lore and trained in scientific rigor in quest for eternal life. Will they succeed in the Great Work of Alchemy and attain total mastery over matter?",
                                     GameConstants.Faction.ALCHEMISTS));
        factions.Add(new FactionData(65, "The Vril Society", "Combining ancient Hyperborean energies of the underworld with brutal modern technology. Their ruthless will to power is fueled by total readiness for self-sacrifice.",
                                     GameConstants.Faction.UBERMEN));

        for (int i = 0, length = factions.Count; i < length; i++)
        {
            var faction = factions[i];
            Card card = CardManager.GetCopyOfCard(faction.HeroId);

            GameObject g = CardToPrefab.GetMiniCardInstanceForMenus(card, true, true);
            g.transform.parent = transform;

            // Marker names start at 1, so faction 0 goes to FactionButtonPos1 and faction 3 goes
            // to FactionButtonPos4.
            Vector3 pos = transform.FindChild("FactionButtonPos" + (i + 1)).position;
            g.transform.position = pos;

            // The highlight is placed at the card's x and y but one unit further along z, so it
            // sits at a different depth from the card.
            faction.Position = new Vector3(pos.x, pos.y, pos.z + 1.0f);

            UIButton b = g.GetComponent<UIButton>();
            // The button carries its faction index, and ButtonPressed casts it back to an int to
            // select that faction.
            b.data = i;

            b.SetValueChangedDelegate(ButtonPressed);
        }

        // Showing the first faction here also creates the highlight, which Update needs before it
        // rotates it.
        SelectFaction(0);
    }

	/// <summary>
	/// The highlight turns 200 degrees per second, scaled by frame time so the speed does not
	/// depend on frame rate.
	/// </summary>
	void Update()
    {
        // Rotate effect object
        buttonEffect.Rotate(Vector3.back * (Time.deltaTime * 200.0f));
	}

    public void SelectFaction(int index)
    {
        selectedDeckIndex = index;
        var faction = factions[index];
        factionName.Text = faction.Name;
        factionDescription.Text = faction.Description;
        
        ActivateButtonEffect(index);
    }

    public void ActivateButtonEffect(int index)
    {
        // The highlight is created on first use and only moved after that, so all faction cards
        // share one highlight.
        if (buttonEffect == null) {
            var eff = (PackedSprite)Instantiate(buttonEffectPrefab);
            buttonEffect = eff.transform;
        }

        buttonEffect.position = factions[index].Position;
    }

    void ButtonPressed(IUIObject iuiObject)
    {
        UIButton button = (UIButton)iuiObject;

        int index = (int)button.data;

        SelectFaction(index);
    }

    void ChooseDeckButtonPressed(IUIObject iuiObject)
    {
        // A press while a choice is being sent (its loader shown) is ignored.
        if (loader != null)
            return;

        int heroId = factions[selectedDeckIndex].HeroId;

        MessageCreator._ChooseDefaultDeck(DefaultDeckDelegate, heroId);

        // The loader's presence is what the check above uses to ignore presses until the reply
        // arrives.
        loader = (LoaderIcon)GameObject.Instantiate(loaderPrefab, new Vector3(0, 0, -10), Quaternion.identity);
        loader.SetFeedbackText("Contacting server");

        FlurryCrossplatform.logEvent("New Account: Chose " + GameConstants.GetNameForFaction(factions[selectedDeckIndex].Faction, true) + " Deck");
    }

    public void DefaultDeckDelegate(string error, DeckData deck, List<CardCountData> cardPool)
    {
        if (error != null) {
            Debug.Log(error);

            loader.SetFeedbackText("Failed to upload data");
            // After the delay the loader is destroyed and set to null, which lets the choose
            // button work again.
            RemoveLoader();

            return;
        }

        //  save the main deck
        SaveManager.SaveDeck(deck);

        // deckPool
        List<DeckData> deckPool = new List<DeckData>();
        deckPool.Add(deck);

        // The card store starts with the returned card pool and a deck list that holds only the
        // new deck.
        CardStorage.Instance.InitializeCards(cardPool, deckPool);

        // The loader is not removed on success, so further presses stay ignored until the state
        // changes.
        ProceedToMainMenu();
    }

    void RemoveLoader()
    {
        StartCoroutine(DelayRemoveLoader());
    }

    IEnumerator DelayRemoveLoader()
    {
        // The two-second wait keeps the failure text readable before the loader disappears.
        yield return new WaitForSeconds(2);

        Destroy(loader.gameObject);
        loader = null;
    }

    void ProceedToMainMenu()
    {
        StartCoroutine(DelayStateChange());
    }

    IEnumerator DelayStateChange()
    {
        yield return new WaitForSeconds(2);

        StateMachine.Trigger(SM_EVENTS.Default);
    }
}
