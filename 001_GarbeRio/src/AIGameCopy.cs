/*
 * Builds an independent copy of a Game for AI lookahead, serving as one node of a search tree. The
 * constructor makes a fresh grid and fresh AIOpponent players from the original, then copies turn,
 * game-over, seed and deployment state. Each copy carries its own move, score, max flag and child
 * list, and StringTree prints the whole subtree recursively. maxPlayer records which side is
 * maximising and SwapMaxPlayer flips it between the two players.
 */
using GarbeRio.GameEngine;
using System.Collections.Generic;

public class AIGameCopy : Game
{
    public List<AIGameCopy> children = new List<AIGameCopy>(8);
    public AIOpponent maxPlayer;
    public AIOpponent AIPlayer;
    public AIMove move;
    public int score;
    public bool max;
    public string message;

    public AIGameCopy(Game originalGame, PlayController copyPlayController, Player.PLAYER_ID maxPlayerID) : base()
    {
        this.AI_COPY = true;
        this.playController = copyPlayController;
        // Construct completely new grid and copy original game grid node by node
        this.grid = new NodeGrid(originalGame.Grid, true);

        // The new grid must exist before its nodes are filled, and the nodes are tied to this copy
        // rather than the original game.
        this.grid.CopyGridNodesFrom(originalGame.Grid, this);

        // Construct new players and copy everything over from the original game
        players = new Player[2];
        Players[0] = new AIOpponent(originalGame.Players[0], this, copyPlayController, true);

        // The second player is also kept in AIPlayer for direct access.
        AIPlayer = new AIOpponent(originalGame.Players[1], this, copyPlayController, true);
        players[1] = AIPlayer;

        playerWithTurn = originalGame.PlayerIDWithTurn;
        turnNumber = originalGame.TurnNumber;
        gameOver = originalGame.IsGameOver();
        localPlayerID = originalGame.LocalPlayerID;
        randomizer = originalGame.Randomizer;
        randomSeed = originalGame.RandomSeed;
        type = originalGame.Type;
        previousUnitDeployed = originalGame.PreviousUnitDeployed;

        // Must run after both players exist, because it reads them from Players.
        SetMaxPlayer(maxPlayerID);
    }

    /// <summary>
    /// P1 selects slot 0; any other ID selects slot 1.
    /// </summary>
    private void SetMaxPlayer(Player.PLAYER_ID maxPlayerID)
    {
        if (maxPlayerID == Player.PLAYER_ID.P1)
        {
            maxPlayer = Players[0] as AIOpponent;
        }
        else
        {
            maxPlayer = Players[1] as AIOpponent;
        }
    }

    /// <summary>
    /// Flips based on the current maxPlayer's ID, so maxPlayer must already be set.
    /// </summary>
    public void SwapMaxPlayer()
    {
        if (maxPlayer.PlayerID == Player.PLAYER_ID.P1)
        {
            maxPlayer = Players[1] as AIOpponent;
        }
        else
        {
            maxPlayer = Players[0] as AIOpponent;
        }
    }

    public void AddChild(AIGameCopy child, AIMove move, int score, bool max, string message)
    {
    }

    public void ClearChildren()
    {
        children.Clear();
    }

    public string StringTree()
    {
        return StringTree(0);
    }

    /// <summary>
    /// Each depth level prepends one "|    " segment, so a node at depth 2 starts with two, and its
    /// children are printed at depth 3.
    /// </summary>
    public string StringTree(int depth)
    {
        string indent = string.Empty;
        for (int i = 0; i < depth; i++)
        {
            indent += "|    ";
        }
        // A line looks like "40 : max: <move> childs:2"; a missing move prints as empty.
        string tree = indent + score + " : " + ((max) ? "max: " : "min : ") + (move != null ? move.ToString() : string.Empty) + " childs:" + children.Count + "\n";
        depth += 1;

        foreach (AIGameCopy childGame in children)
        {
            tree += childGame.StringTree(depth);
        }

        return tree;
    }

    public static void PrintMoveList(List<AIMove> moveList)
    {
        foreach (AIMove move in moveList)
        {
            DebugSupport.Print(move.ToString() + " ");
        }
    }
}
