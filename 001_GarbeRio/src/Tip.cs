/*
 * Shows a dismissable tooltip that points at a board position and explains the game element chosen
 * by TIP_ID. _CreateTip instantiates the Tip prefab and stores the id and target. Start, which
 * Unity runs later, positions the tip, fills its text, stretches the background to fit, then
 * subscribes to pointer input. Any press destroys the tip, and OnDisable unsubscribes the handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tip : MonoBehaviour
{
    public enum TIP_ID
    {
        DOMINATION_PLAYER,

        DOMINATION_OPPONENT,

        STRONGHOLD_PLAYER,

        STRONGHOLD_OPPONENT,

        RESOURCE_LOCATION,

        DEPLOYMENT_LOCATION,

        RESOURCES_PLAYER,

        RESOURCES_OPPONENT,

        DECK_PLAYER,

        DECK_OPPONENT,

        DISCARD_PLAYER,

        DISCARD_OPPONENT,

        TURN_MARKER,
    }

    /// <summary>
    /// These two colours must stay declared above the strings, because static initializers run in
    /// text order and the strings read them; moved below, the strings would be built from default
    /// colour values.
    /// </summary>
    static Color defaultColor = Color.white;
    /// <summary>
    /// The channels work out to about 0.565, 0.831 and 0.890, with alpha 1.
    /// </summary>
    static Color highlightColor = new Color(144.0f / 255.0f, 212.0f / 255.0f, 227.0f / 255.0f);

    /// <summary>
    /// Each highlighted term sits between highlightColor's and defaultColor's string forms, which
    /// mark where the shown colour switches and then switches back.
    /// </summary>
    static string dominationPlayer = "Collect 60 " + highlightColor.ToString() + "Domination"
            + defaultColor.ToString() + " to win. Gain 1 " + highlightColor.ToString() + "Domination"
            + defaultColor.ToString() + " at the beginning of each turn for " + highlightColor.ToString()
            + "stronghold" + defaultColor.ToString() + " and each " + highlightColor.ToString()
            + "location" + defaultColor.ToString() + " you control.";

    static string dominationOpponent = "Opponent " + highlightColor.ToString() + "Domination"
        + defaultColor.ToString() + ". If the opponent reaches 60, you lose.";

    static string strongholdPlayer = "If your opponent conquers your " + highlightColor.ToString() + "stronghold"
        + defaultColor.ToString() + ", you lose the game.";

    static string strongholdOpponent = "Conquer the opponent's " + highlightColor.ToString() + "stronghold"
        + defaultColor.ToString() + " to win the game.";

    static string resourceLocation = "Conquer a " + highlightColor.ToString() + "resource location"
        + defaultColor.ToString() + " to gain extra resources at the start of each turn.";

    static string deploymentLocation = "Conquer a " + highlightColor.ToString() + "deployment location"
        + defaultColor.ToString() + " to be able to play units there.";

    static string resourcesPlayer = "Use " + highlightColor.ToString() + "resources" + defaultColor.ToString()
        + " to play cards. Gain " + highlightColor.ToString() + "resources" + defaultColor.ToString()
        + " at the beginning of each turn from your " + highlightColor.ToString() + "stronghold"
        + defaultColor.ToString() + " and " + highlightColor.ToString() + "resource locations"
        + defaultColor.ToString() + ".";

    static string resourcesOpponent = "Opponent " + highlightColor.ToString() + "resources" + defaultColor.ToString()
        + ". Used to pay for the cards played.";

    static string deckPlayer = "Your " + highlightColor.ToString() + "deck" + defaultColor.ToString()
        + ". Shows the number of cards left in it.";

    static string deckOpponent = "Opponent " + highlightColor.ToString() + "deck" + defaultColor.ToString()
        + ". Shows the number of cards left in it.";

    static string discardPlayer = "Your " + highlightColor.ToString() + "discard pile" + defaultColor.ToString()
        + ". Shows the number of cards discarded. Press and hold to view the latest discarded card.";

    static string discardOpponent = "Opponent " + highlightColor.ToString() + "discard pile" + defaultColor.ToString()
        + ". Shows the number of cards discarded. Press and hold to view the latest discarded card.";

    /// <summary>
    /// This is the only tip with no colour markers.
    /// </summary>
    static string turnMarker = "Turn marker. Shows the player whose turn it is.";

    public PackedSprite bgTop;
    public PackedSprite bgMiddle;
    public PackedSprite bgBottom;
    public SimpleSprite bgArrow;

    public SpriteText tipText;
    static List<string> highlightWords = null;

    /// <summary>
    /// Both fields are written by _CreateTip right after Instantiate and read in Start, which runs
    /// later, so they are set in time.
    /// </summary>
    private Vector3 pointingTo;
    private TIP_ID tip;

    public static Tip _CreateTip(TIP_ID id, Vector3 pointingTo)
    {
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Support/Tip"), Vector3.zero, Quaternion.identity);
        // The prefab is created at the origin and then moved to z = -19; SetPosition later keeps
        // this z.
        go.transform.position = go.transform.position + new Vector3(0, 0, -19);
        Tip tip = go.GetComponent<Tip>();

        tip.tip = id;
        tip.pointingTo = pointingTo;

        return tip;
    }

    void Start()
    {
        SetPosition(pointingTo);
        SetText(tip);

        // Registered here and removed in OnDisable, which also runs when Dismiss destroys the
        // object.
        UIManager.instance.AddMouseTouchPtrListener(PointerInfoDelegate);
    }
    
    void OnDisable()
    {
        UIManager.instance.RemoveMouseTouchPtrListener(PointerInfoDelegate);
    }

    // Dismisses tip on press
    void PointerInfoDelegate(POINTER_INFO ptr)
    {
        // Any press anywhere dismisses the tip, since the position of the press is not checked.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            Dismiss();
        }
    }

    void SetPosition(Vector3 pointingTo)
    {
        // The tip body is pulled toward x = 0 while the arrow keeps the exact target x; for a
        // target at (10, 5) the body sits at (3.8, 3) and the arrow at x = 10.
        this.gameObject.transform.position = new Vector3((pointingTo.x * 0.38f), pointingTo.y - 2, transform.position.z);
        bgArrow.transform.position = new Vector3(pointingTo.x, bgArrow.transform.position.y, bgArrow.transform.position.z);
    }

    void SetText(TIP_ID id)
    {
        string text = GetTextFromID(id);

        tipText.Text = text;

        SetHeight();
    }

    void SetHeight()
    {
        // Measured from the text's top-left and bottom-right corners, so SetText must assign Text
        // before this runs.
        float textHeight = tipText.TopLeft.y - tipText.BottomRight.y;

        bgMiddle.Setup(bgMiddle.width, textHeight);
        // Anchoring at the upper centre keeps the middle piece's top edge fixed, so resizing
        // stretches it downward.
        bgMiddle.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_CENTER);

        // The bottom piece goes below the top piece and the stretched middle; with a bgTop height
        // of 1 and a text height of 3, it lands at local y = -4.
        float bottomY = -(textHeight + bgTop.height);

        bgBottom.transform.localPosition = new Vector3(0, bottomY, bgBottom.transform.localPosition.z);
    }

    public void Dismiss()
    {
        if (this.gameObject != null)
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    string GetTextFromID(TIP_ID id)
    {
        // The default colour string is returned only for an id outside the enum, since every
        // TIP_ID value has a case.
        string text = defaultColor.ToString();

        switch(id)
        {
            case TIP_ID.STRONGHOLD_PLAYER:
                
                text = strongholdPlayer;

                break;

            case TIP_ID.STRONGHOLD_OPPONENT:

                text = strongholdOpponent;

                break;

            case TIP_ID.DOMINATION_PLAYER:

                text = dominationPlayer;

                break;

            case TIP_ID.DOMINATION_OPPONENT:

                text = dominationOpponent;

                break;

            case TIP_ID.RESOURCE_LOCATION:

                text = resourceLocation;

                break;

            case TIP_ID.DEPLOYMENT_LOCATION:

                text = deploymentLocation;

                break;

            case TIP_ID.RESOURCES_PLAYER:

                text = resourcesPlayer;

                break;

            case TIP_ID.RESOURCES_OPPONENT:

                text = resourcesOpponent;

                break;

            case TIP_ID.DECK_PLAYER:

                text = deckPlayer;

                break;

            case TIP_ID.DECK_OPPONENT:

                text = deckOpponent;

                break;

            case TIP_ID.DISCARD_PLAYER:

                text = discardPlayer;

                break;

            case TIP_ID.DISCARD_OPPONENT:

                text = discardOpponent;

                break;

            case TIP_ID.TURN_MARKER:

                text = turnMarker;

                break;

        }

        return text;
    }
}
