/*
 * Drives a small creature card on the board, extending the main-game card behaviour. Another card
 * dropped onto it is played to this creature's board node, and its own drag is cancelled when it
 * leaves a vertical band. It floats damage numbers above itself. While enabled, it listens for UI
 * mode changes and shows or removes a child highlight depending on whether it is a valid target
 * for the pending ability or a sacrifice.
 */
using UnityEngine;

using GarbeRio.GameEngine;

/// <summary>
/// 本地界面中的小牌逻辑
/// </summary>
public class IfMiniCard : IfMainGameCard {

    #region public
    public GameObject testEffect;
    public GameObject NumberDisplayPrefab;

    public override void Start()
    {
        base.Start();
        // Records the resting depth; a card dropped onto this one is reset to this z.
        origZ = gameObject.transform.localPosition.z;
    }

    // Added on every enable, since OnDisable removes it and Start runs only once.
    private void OnEnable()
    {
        MainGameUIController.UIModeChanged += UIModeChangedHandler;
    }

    protected override void Init()
    {
        base.Init();
        // Unlike the base, this lets the button animate a cancelled drag back.
        button.UseDefaultCancelDragAnim = true;
    }

    private void OnDisable()
    {
        MainGameUIController.UIModeChanged -= UIModeChangedHandler;
    }

    /** 凡是放手时在它上面基本上都相当于放到牌桌上 */
    public void OnEZDragDrop(EZDragDropParams parms)
    {
        // A drop onto this card counts as a drop onto its board slot; a drop marked handled here
        // is not cancelled, so the dragged card doesn't snap back first.
        if (parms.evt == EZDragDropEvent.Dropped)
        {
            IfCard card = parms.dragObj.gameObject.GetComponent<IfCard>();
            // Ignores drops that carry no IfCard, and drops of this card onto itself.
            if (card != null && card.gameObject != gameObject)
            {
                bool validMove = false;
                // Asks the controller to play to the node this creature occupies; if that fails,
                // the drop stays unhandled.
                validMove = MainGameUIController.Instance.PlayCreatureTo(
                    Creature.HostNode);
                if (validMove)
                {
                    parms.dragObj.DropHandled = true;
                    parms.dragObj.transform.localPosition = new Vector3(0, 0, origZ);
                }
            }
        }
    }

    // EZDragDrop delegate
    public override void EZDragDropDelegate(EZDragDropParams parms)
    {
        if (parms.evt == EZDragDropEvent.Update)
        {
            // A world y outside -7.25 to 15.25 cancels the drag, so y = 16 cancels and y = 0 does
            // not.
            if (transform.position.y < -7.25f || transform.position.y > 15.25f)
            {
                parms.dragObj.CancelDrag();
            }
        }
        else if (parms.evt == EZDragDropEvent.CancelDone)
        {
            // Restores full opacity, which the base handler leaves faded after a cancel.
            iTweenHelper.FadeInGameObject(gameObject, fadeTime, 0, 1, true, false);
        }

        base.EZDragDropDelegate(parms);
    }
    
    /** 战斗中的伤害数字飘浮特效 */
    public void DisplayDamage(int points)
    {
        if (points == 0)
        {
            return;
        }

        // The number is shown negated, so 5 damage reads -5. It starts at zero scale just in front
        // of the card, grows to 1.5 over 2 s while rising 2.5 units, and is destroyed after 3 s.
        GameObject go = Instantiate(NumberDisplayPrefab) as GameObject;
        go.gameObject.transform.parent = gameObject.transform;
        go.gameObject.transform.localScale = Vector3.zero;
        go.gameObject.transform.localPosition = Vector3.back; ;
        go.GetComponent<NumberDisplay>().SetNumber(-points);

        iTween.ScaleTo(go.gameObject, iTween.Hash("scale", new Vector3(1.5f, 1.5f, 1.5f), 
            "time", 2f));
        iTween.MoveBy(go.gameObject, new Vector3(0, 2.5f, 0), 2);

        Destroy(go, 3);
    }

    public Creature Creature
    {
        get
        {
            // Null when the card is not a Creature.
            return Card as Creature;
        }
    }

    /// <summary>
    /// Creature-targeting modes defer to Customization with the pending ability card. Sacrifice
    /// mode accepts only cards owned by the player whose turn it is, and every other mode rejects.
    /// </summary>
    public bool IsValidAbilityTargetForMode(MainGameUIController.UI_MODE mode)
    {
        Card abilityCard = MainGameUIController.Instance.AbilityCard;
        switch (mode)
        {
            case MainGameUIController.UI_MODE.ENEMY_CREATURE_SELECTION:
            case MainGameUIController.UI_MODE.FRIENDLY_CREATURE_SELECTION:
            case MainGameUIController.UI_MODE.ANY_CREATURE_SELECTION:
            case MainGameUIController.UI_MODE.ADJACENT_ENEMY_SELECTION:
            case MainGameUIController.UI_MODE.ADJACENT_FRIENDLY_SELECTION:
                return Customization.ValidateAbilityTarget(Game.Instance, abilityCard.Owner, 
                    abilityCard, Card);

            case MainGameUIController.UI_MODE.SACRIFICE_SELECTION:
                if (Card.Owner == Game.Instance.PlayerIDWithTurn)
                {
                    return true;
                }
                break;

            default:
                return false;
        }

        return false;
    }
    #endregion

    #region protected
    #endregion

    #region  private
    private GameObject highlightInstance;

    private void UIModeChangedHandler(MainGameUIController.UI_MODE newMode, 
        MainGameUIController.UI_MODE oldMode)
    {
        if (IsValidAbilityTargetForMode(newMode))
        {
            setHighlight(true);
        }
        else
        {
            setHighlight(false);
        }
    }

    private void setHighlight(bool on)
    {
        // Creates at most one highlight; turning it on while one exists does nothing.
        if (on && highlightInstance == null)
        {
            GameObject highlight = Instantiate(testEffect) as GameObject;
            highlight.transform.parent = gameObject.transform;
            highlight.transform.localPosition = Vector3.back;
            highlight.name = "Highlight effect";
            highlightInstance = highlight;
        }
        else if (!on)
        {
            if (highlightInstance != null)
            {
                Destroy(highlightInstance);
            }

            // Cleared in either case, so a later call with on set creates a fresh highlight.
            highlightInstance = null;
        }
    }

    private bool selection(GameObject card, bool selected)
    {
        // Scales to 1.2 when selected and back to 1 otherwise, and always returns true.
        if (selected)
        {
            gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        else
        {
            gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        return true;
    }
    private float origZ;
    #endregion
}
