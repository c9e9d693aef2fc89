/*
 * Holds one candidate AI action: its type, the acting card, an optional target card or node,
 * resource cost, acting player and a priority. Priority is always kept between 0 and 100. ToString
 * renders the move, using the grid to print the target node's index.
 */
using GarbeRio.GameEngine;

public class AIMove
{
    public const int AI_MOVE_DEFAULT_PRIORITY = 50;
    public const int AI_MOVE_PRIORITY_MAX = 100;
    public const int AI_MOVE_PRIORITY_MIN = 0;

    public NodeGrid grid = null;
    public MoveType moveType;
    public Card card;
    public Card targetCard;
    public Node targetNode;
    public int resourcesRequired;
    public Player.PLAYER_ID playerID = Player.PLAYER_ID.P2;

    private int _priority = AI_MOVE_DEFAULT_PRIORITY;

    public int priority
    {
        get
        {
            return _priority;
        }
        set
        {
            // Clamps into range, so setting 130 stores 100 and setting -5 stores 0.
            _priority = System.Math.Min(System.Math.Max(value, AI_MOVE_PRIORITY_MIN), AI_MOVE_PRIORITY_MAX);
        }
    }

    public bool RequiresResources()
    {
        // ActivateSacrificeAbility, Move and Attack are not treated as costing resources.
        return (moveType == MoveType.Deploy || moveType == MoveType.ActivateAbility || moveType == MoveType.ActivateHeroAbility);
    }

    public enum MoveType
    {
        DoNothing = 0,
        Deploy = 1,
        Move,
        Attack,
        ActivateAbility,
        ActivateSacrificeAbility,
        ActivateHeroAbility,
        AlphaPruned,
        BetaPruned
    }

    public override string ToString()
    {
        // These types print their name alone, so card need not be set for them; every other type
        // reads card, and reads grid whenever targetNode is set.
        if(moveType == MoveType.DoNothing || moveType == MoveType.AlphaPruned || moveType == MoveType.BetaPruned)
        {
            return moveType.ToString();
        }
        return playerID.ToString() + " " + moveType.ToString() + " " + card.Name + "(id" + card.CardClass + "-" + card.CardID + ") "
            + ((targetCard != null) ? " target : " + targetCard.Name + "(id" + targetCard.CardClass + ")" : string.Empty) +
            ((targetNode != null) ? " node: " + grid.GetIndexFromReference(targetNode).ToString() : string.Empty);
    }
}
