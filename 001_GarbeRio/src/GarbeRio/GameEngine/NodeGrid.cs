/*
 * Holds the board as a fixed width by height array of nodes and answers questions over it:
 * neighbours, Manhattan distance, connectivity by breadth-first search, creature lookups and
 * counts, and resource totals. Most lookups go through GetIndexFromReference, which finds a node's
 * column and row by scanning the array. Filtering by Customization.IsNodeInGame is done in
 * GetAllNodes and AdjacentNodesTo, while the creature queries scan every cell. A static table of
 * layout strings is shared by all grids and must be set through SetLayouts before it is read.
 * Copying a grid for the AI takes two steps: the copy constructor sizes an empty array, and
 * CopyGridNodesFrom fills it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameConstants = GarbeRio.GameEngine.GameConstants;

namespace GarbeRio.GameEngine
{
    public class NodeGrid
    {
        public bool AI_COPY = false;
        /// <summary>
        /// Indexed as [column, row]; every cell is expected to hold a node once the board is built,
        /// since most methods here read each cell without a null check.
        /// </summary>
        private Node[,] grid;
        private int width;
        private int height;
        /// <summary>
        /// Shared by all grids and null until SetLayouts runs; the getters throw until then.
        /// </summary>
        private static Dictionary<int, string> layouts = null;

        private NodeGrid()
        {
        }

        public NodeGrid(int aWidth, int aHeight)
        {
            width = aWidth;
            height = aHeight;
            grid = new Node[width, height];
        }

        /// <summary>
        /// Makes an array of the same size with every cell empty; CopyGridNodesFrom must run before
        /// the grid is used.
        /// </summary>
        public NodeGrid(NodeGrid copy, bool AI_copy)
        {
            AI_COPY = AI_copy;
            width = copy.width;
            height = copy.height;
            grid = new Node[width, height];
        }

        /// <summary>
        /// Runs in two passes. The first pass copies every node, keeping the Stronghold subclass
        /// where it appears. The second pass copies creatures, because each creature copy needs the
        /// new node it will stand on. Nodes copied for the AI start without a creature, so the
        /// second pass is what fills them.
        /// </summary>
        public void CopyGridNodesFrom(NodeGrid copy, Game copyGame)
        {
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (copy.grid[i, j] is Stronghold)
                    {
                        grid[i, j] = new Stronghold(copy.grid[i, j] as Stronghold, copyGame, true);
                    }
                    else
                    {
                        grid[i, j] = new Node(copy.grid[i, j], copyGame, true);
                    }
                }
            }

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Creature creature = copy.grid[i, j].Card;
                    if (creature != null)
                    {
                        grid[i, j].Card = new Creature(creature, grid[i, j], copyGame, true);
                    }
                }
            }
        }

        public static void SetLayouts(Dictionary<int, string> aLayouts)
        {
            // Stores its own copy of the dictionary, so later changes to the caller's dictionary
            // do not reach the grid.
            layouts = new Dictionary<int, string>(aLayouts);
        }

        public static int GetLayoutCount()
        {
            if (layouts == null)
            {
                throw new Exception("No Layouts");
            }
            return layouts.Count;
        }

        public static string GetLayout(int id)
        {
            if (layouts == null)
            {
                throw new Exception("No Layouts");
            }
            // Throws KeyNotFoundException for an unknown id.
            return layouts[id];
        }

        public static string GetRandomLayout()
        {
            if (layouts == null || layouts.Count < 1)
            {
                throw new Exception("No layouts");
            }
            // A new Random is made on each call, and the index is drawn from 0 up to Count - 1
            // over a snapshot of the values.
            Random r = new Random();
            string[] valArray = new string[layouts.Count];
            layouts.Values.CopyTo(valArray, 0);
            int randomIndex = r.Next(0, layouts.Count);
            return valArray[randomIndex];
        }

        public Node[,] Nodes
        {
            get {
                return grid;
            }
        }

        /// <summary>
        /// Skips cells that Customization says are out of the game; the list is returned in array
        /// order.
        /// </summary>
        public List<Node> GetAllNodes()
        {
            List<Node> nodes = new List<Node>(25);
            foreach (Node cn in grid)
            {
                if (Customization.IsNodeInGame(cn))
                {
                    nodes.Add(cn);
                }
            }
            return nodes;
        }

        public List<Node> GetAllNodesWithCondition(Predicate<Node> condition)
        {
            List<Node> nodes = new List<Node>(8);
            foreach (Node cn in GetAllNodes())
            {
                if (condition(cn))
                {
                    nodes.Add(cn);
                }
            }
            return nodes;
        }

        /// <summary>
        /// Manhattan distance with no regard for blocked or out-of-game cells. For example, nodes
        /// at (1,2) and (3,0) give |1-3| + |2-0| = 4. A node not on this grid gives index (-1,-1).
        /// </summary>
        public int GetDistanceBetweenNodes(Node n1, Node n2)
        {
            KeyValuePair<int, int> index1 = GetIndexFromReference(n1);
            KeyValuePair<int, int> index2 = GetIndexFromReference(n2);
            int x = index1.Key - index2.Key;
            int y = index1.Value - index2.Value;

            x = System.Math.Abs(x);
            y = System.Math.Abs(y);

            return x + y;
        }

        /// <summary>
        /// Breadth-first search that uses each node's visited flag, so two searches on the same
        /// grid cannot run at once. The target counts as reached as soon as it is a neighbour, even
        /// if it fails the isPassable check. Passability is always asked with n1's owner, so the
        /// path is judged from the start node's side.
        /// </summary>
        public bool AreNodesConnected(Node n1, Node n2, Func<Node, Node.NodeOwner, bool> isPassable)
        {
            if (n1 == n2)
            {
                return true;
            }
            foreach (Node cn in grid)
            {
                cn.visited = false;
            }
            ArrayList bfsQueue = new ArrayList();
            bfsQueue.Add(n1);
            while (bfsQueue.Count > 0)
            {
                Node n = bfsQueue[0] as Node;
                // A node is marked when it is taken off the queue rather than when it is added, so
                // one node can be queued more than once; the search still ends because processed
                // nodes are not added again.
                n.visited = true;

                List<Node> neighbors = AdjacentNodesTo(n);
                foreach (Node neighbor in neighbors)
                {
                    if (neighbor == n2)
                    {
                        return true;
                    }
                    else if (!neighbor.visited && isPassable(neighbor, Customization.NodeOwner(n1)))
                    {
                        bfsQueue.Add(neighbor);
                    }
                }

                bfsQueue.RemoveAt(0);
            }
            return false;
        }

        /// <summary>
        /// Returns the first creature in column-major order with that id, or null.
        /// </summary>
        public Card GetCardWithID(int id)
        {
            foreach (Node node in grid)
            {
                if (node.Card != null && node.Card.CardID == id)
                {
                    return node.Card;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives at most four orthogonal neighbours, in the order left, right, up, down, and leaves
        /// out cells beyond the edges or out of the game.
        /// </summary>
        public List<Node> AdjacentNodesTo(Node node)
        {
            List<Node> adjNodes = new List<Node>(4);
            KeyValuePair<int, int> index = GetIndexFromReference(node);

            int x = index.Key;
            int y = index.Value;
            if (x - 1 >= 0 && Customization.IsNodeInGame(grid[x - 1, y]))
            {
                adjNodes.Add(grid[x - 1, y]);
            }
            if (x + 1 < width && Customization.IsNodeInGame(grid[x + 1, y]))
            {
                adjNodes.Add(grid[x + 1, y]);
            }
            if (y - 1 >= 0 && Customization.IsNodeInGame(grid[x, y - 1]))
            {
                adjNodes.Add(grid[x, y - 1]);
            }
            if (y + 1 < height && Customization.IsNodeInGame(grid[x, y + 1]))
            {
                adjNodes.Add(grid[x, y + 1]);
            }

            return adjNodes;
        }

        /// <summary>
        /// Also points the node back at this grid, which node code that reads Grid depends on.
        /// </summary>
        public void SetNode(int column, int row, Node node)
        {
            node.Grid = this;
            grid[column, row] = node;
        }

        public Node GetNode(int column, int row)
        {
            return grid[column, row];
        }

        public int NumberOfCardsForPlayer(Player.PLAYER_ID playerID)
        {
            return NumberOfCardsWithCondition(card => card.Owner == playerID);
        }

        public int NumberOfCardsOfFaction(GameConstants.Faction faction, Player.PLAYER_ID owner)
        {
            return NumberOfCardsWithCondition(card => card.Owner == owner && card.Faction == faction);
        }

        /// <summary>
        /// Scans every cell, out-of-game ones included, and counts only creatures standing on
        /// nodes.
        /// </summary>
        public int NumberOfCardsWithCondition(Predicate<Card> condition)
        {
            int count = 0;
            foreach (Node node in grid)
            {
                if (node.Card != null && condition(node.Card))
                {
                    count++;
                }
            }
            return count;
        }

        public List<Creature> GetAllCreaturesWithCondition(Predicate<Creature> condition)
        {
            List<Creature> creatures = new List<Creature>(8);
            foreach (Node node in grid)
            {
                if (node.Card != null && condition(node.Card))
                {
                    creatures.Add(node.Card);
                }
            }
            return creatures;
        }

        public List<Creature> GetAllCreatures()
        {
            List<Creature> creatures = new List<Creature>(16);
            foreach (Node node in grid)
            {
                if (node.Card != null)
                {
                    creatures.Add(node.Card);
                }
            }
            return creatures;
        }

        public List<Creature> GetCreaturesForPlayer(Player.PLAYER_ID playerID)
        {
            List<Creature> creatures = new List<Creature>(25);
            foreach (Node node in grid)
            {
                if (node.Card != null)
                {
                    if (node.Card.Owner == playerID)
                    {
                        creatures.Add(node.Card);
                    }
                }
            }
            return creatures;
        }

        /// <summary>
        /// Passes the trigger to each creature in column-major order; destroyed cards ignore
        /// everything except DESTROYED.
        /// </summary>
        public void RelayTriggerToAllCards(GameConstants.Trigger trigger)
        {
            foreach (Node node in grid)
            {
                if (node.Card != null)
                {
                    node.Card.Trigger(trigger);
                }
            }
        }

        public KeyValuePair<int, int> GetIndexFromReference(Node node)
        {
            int x, y;
            GetIndexFromReference(node, out x, out y);
            return new KeyValuePair<int, int>(x, y);
        }

        /// <summary>
        /// Linear scan over the whole array that returns on the first match; Node does not override
        /// Equals, so a match means the same object. Both outputs stay -1 when the node is not
        /// found.
        /// </summary>
        public void GetIndexFromReference(Node node, out int x, out int y)
        {
            x = -1; 
            y = -1;
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (grid[i, j].Equals(node))
                    {
                        x = i;
                        y = j;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Three points per resource. For example, a player controlling one RESOURCE_1 node and two
        /// RESOURCE_2 nodes gets (1 + 2 + 2) * 3 = 15.
        /// </summary>
        public int GetNodeGridScoreForPlayer(Player player)
        {
            var nodes = GetAllNodes();
            return GetResourcesForPlayer(player.PlayerID, nodes) * 3;
        }

        public int GetResourcesForPlayer(Player.PLAYER_ID playerID)
        {
            return GetResourcesForPlayer(playerID, null);
        }

        /// <summary>
        /// A null list means every in-game node.
        /// </summary>
        public int GetResourcesForPlayer(Player.PLAYER_ID playerID, List<Node> nodes)
        {
            if (nodes == null)
            {
                nodes = GetAllNodes();
            }
            int resources = 0;
            foreach (Node node in nodes)
            {
                resources += node.GetResourceForPlayer(playerID);
            }
            return resources;
        }

        /// <summary>
        /// Prints rows top to bottom, giving each cell a card name cut to at most 5 characters, or
        /// a marker for P1-deployable, P2-deployable, out-of-game or plain. The deployable checks
        /// come before outOfGame, so those flags win.
        /// </summary>
        public override string ToString()
        {
            string text = string.Empty;
            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    if (grid[i, j].Card != null)
                    {
                        string cardName = grid[i, j].Card.Name;
                        text += cardName.Substring(0, Math.Min(5, cardName.Length)) + "  ";
                    }
                    else if (((grid[i, j].GetActiveStats() as NodeStats).deployableForP1) == true)
                    {
                        text += "\t\t" + 1 + "\t\t";
                    }
                    else if (((grid[i, j].GetActiveStats() as NodeStats).deployableForP2) == true)
                    {
                        text += "\t\t" + 2 + "\t\t";
                    }
                    else if (((grid[i, j].GetActiveStats() as NodeStats).outOfGame) == true)
                    {
                        text += "\t\t" + "_" + "\t\t";
                    }
                    else
                    {
                        text += "\t\t" + 0 + "\t\t";
                    }
                }
                text += "\n";
            }

            return text;
        }
    }
}
