/*
 * Models one board cell with two sets of stats: persistent stats that ability effects change
 * permanently, and current stats rebuilt from them with the dynamic node effects applied on top.
 * GetActiveStats rebuilds lazily whenever NeedsUpdate is set; adding or removing an effect,
 * placing or removing a creature, and applying an ability effect all set it. A rebuild also
 * refreshes the creature standing on the node and applies the creature part of each effect to it.
 * The node also holds player effects, which ApplyPlayerEffectsForPlayer applies to the player who
 * owns the node, and it reports resource income to the grid.
 */
using System.Collections;
using System.Collections.Generic;
using GameConstants = GarbeRio.GameEngine.GameConstants;

namespace GarbeRio.GameEngine
{
    public class Node
    {
        public bool AI_COPY = false;
        private NodeGrid grid = null;
        /// <summary>
        /// Scratch flag used only by NodeGrid.AreNodesConnected, which resets it on every node
        /// before each search.
        /// </summary>
        public bool visited = false;
        private NodeVariables persistentData = null;
        private NodeVariables currentData = null;
        private Creature creatureCard = null;
        private readonly ArrayList origPlayerEffects = new ArrayList();
        private readonly ArrayList origNodeEffects = new ArrayList();
        /// <summary>
        /// Effects from outside sources that are applied to currentData on each refresh; copies of
        /// the node start with this list empty.
        /// </summary>
        protected ArrayList dynNodeEffects = new ArrayList();
        private bool needsUpdate = true;


        public Node(NodeVariables data, ArrayList playerEffects)
        {
            persistentData = data.MakeCopy();
            currentData = persistentData.MakeCopy();
            if (playerEffects != null)
            {
                foreach (PlayerEffect pe in playerEffects)
                {
                    origPlayerEffects.Add(new PlayerEffect(pe));
                }
            }
        }

        public Node(Node copy) : this(copy, null, false) { }

        /// <summary>
        /// AI copies keep the source's current stats and take the grid from the given game, but
        /// leave the creature empty so NodeGrid.CopyGridNodesFrom can attach a copied creature
        /// later. Other copies share the source's creature object and rebuild current stats from
        /// persistent stats.
        /// </summary>
        public Node(Node copy, Game game, bool AI_copy)
        {
            persistentData = copy.persistentData.MakeCopy();
            if (AI_copy)
            {
                AI_COPY = AI_copy;
                grid = game.Grid;
                currentData = copy.currentData.MakeCopy();
            }
            else
            {
                creatureCard = copy.creatureCard;
                currentData = persistentData.MakeCopy();
            }
            foreach (PlayerEffect pe in copy.origPlayerEffects)
            {
                origPlayerEffects.Add(new PlayerEffect(pe));
            }
            foreach (NodeEffect ne in copy.origNodeEffects)
            {
                origNodeEffects.Add(new NodeEffect(ne));
            }
        }

        public static event System.Action<Card, Node> CardPlayedOnNodeEvent = delegate { };

        public static event System.Action<Card, Node> CardLeftNodeEvent = delegate { };

        // Getters and Setters

        // Reference version
        //
        public NodeVariables GetActiveStats()
        {
            // Rebuilds only when marked dirty, so reading the stats repeatedly is cheap. The
            // returned object is the live instance, so changes the caller makes to it last until
            // the next rebuild.
            if (needsUpdate)
            {
                RefreshEffects();
            }

            return currentData;
        }

        public void ResetActiveStats()
        {
            // Resets to the persistent values but leaves NeedsUpdate unchanged.
            currentData = persistentData.MakeCopy();
        }

        // Copy version
        //
        public NodeVariables GetPersistentStats()
        {
            return persistentData;
        }

        public Creature Card
        {
            get {
                return creatureCard;
            }

            // The event is raised before the field is set, so CardLeftNodeEvent still receives the
            // creature that is leaving. The stats are marked dirty only when events are allowed.
            set {
                if (MainSupport.AllowEvents())
                {
                    if (value != null)
                    {
                        CardPlayedOnNodeEvent(value, this);
                        NeedsUpdate = true;
                    }
                    else
                    {
                        CardLeftNodeEvent(creatureCard, this);
                        NeedsUpdate = true;
                    }
                }
                creatureCard = value;
            }
        }

        public NodeGrid Grid
        {
            get {
                return grid;
            }
            set {
                grid = value;
            }
        }

        public void AddEffect(NodeEffect effect)
        {
            dynNodeEffects.Add(effect);
            NeedsUpdate = true;
        }

        public void RemoveEffect(NodeEffect effect)
        {
            dynNodeEffects.Remove(effect);
            NeedsUpdate = true;
        }

        /// <summary>
        /// Order matters: current stats are rebuilt first, then the creature's stats are refreshed,
        /// so that applying the effects stacks onto clean values rather than onto last round's
        /// results. Sorting with the NodeEffect comparer fixes the order of application, which
        /// decides which REPLACE effect wins.
        /// </summary>
        public void RefreshEffects()
        {
            currentData = persistentData.MakeCopy();
            if (creatureCard != null)
            {
                creatureCard.RefreshActiveStats();
            }

            dynNodeEffects.Sort(new NodeEffect());

            foreach (NodeEffect ne in dynNodeEffects)
            {
                ApplyEffect(ne);
            }
            NeedsUpdate = false;
        }

        public bool NeedsUpdate
        {
            get {
                return needsUpdate;
            }
            set {
                needsUpdate = value;
            }
        }

        protected virtual void ApplyEffect(NodeEffect ne)
        {
            // An effect limited to empty nodes is skipped completely, creature part included,
            // while a card stands here.
            if (ne.onlyEmptyNodes && Card != null)
            {
                return;
            }
            if (ne.type == NodeEffect.NODE_EFFECT_TYPE.ADDITIVE)
            {
                if (ne.nodeEffect != null)
                {
                    // The node part applies when the effect is unrestricted, or when the owner of
                    // the effect's source is on the same side as the node's persistent owner (for
                    // FRIENDLIES) or on a different side (for ENEMIES); the enum values are
                    // compared as integers.
                    if ((ne.neLimitedTo == NodeEffect.TARGET.FRIENDLIES && (int)ne.EffectParent.Owner == (int)Customization.NodePersistentOwner(this)) ||
                        (ne.neLimitedTo == NodeEffect.TARGET.ENEMIES && (int)ne.EffectParent.Owner != (int)Customization.NodePersistentOwner(this))
                        || ne.neLimitedTo == null)
                    {
                        currentData.ApplyAdditive(ne.nodeEffect);
                    }
                }
                if (ne.creatureEffect != null && creatureCard != null)
                {
                    // The creature part is filtered the same way, but against the creature's owner
                    // rather than the node's.
                    if ((ne.ceLimitedTo == NodeEffect.TARGET.FRIENDLIES && creatureCard.Owner == ne.EffectParent.Owner) ||
                        (ne.ceLimitedTo == NodeEffect.TARGET.ENEMIES && creatureCard.Owner != ne.EffectParent.Owner)
                        || ne.ceLimitedTo == null)
                    {
                        creatureCard.ApplyEffectAdditive(ne.creatureEffect);
                    }
                }
            }
            else if (ne.type == NodeEffect.NODE_EFFECT_TYPE.REPLACE)
            {
                if (ne.nodeEffect != null)
                {
                    if ((ne.neLimitedTo == NodeEffect.TARGET.FRIENDLIES && (int)ne.EffectParent.Owner == (int)Customization.NodePersistentOwner(this)) ||
                        (ne.neLimitedTo == NodeEffect.TARGET.ENEMIES && (int)ne.EffectParent.Owner != (int)Customization.NodePersistentOwner(this))
                        || ne.neLimitedTo == null)
                    {
                        currentData.ApplyReplacing(ne.nodeEffect);
                    }
                }
                if (ne.creatureEffect != null && creatureCard != null)
                {
                    if ((ne.ceLimitedTo == NodeEffect.TARGET.FRIENDLIES && creatureCard.Owner == ne.EffectParent.Owner) ||
                        (ne.ceLimitedTo == NodeEffect.TARGET.ENEMIES && creatureCard.Owner != ne.EffectParent.Owner)
                        || ne.ceLimitedTo == null)
                    {
                        creatureCard.ApplyEffectReplacing(ne.creatureEffect);
                    }
                }
            }
            else {
                throw new System.NotImplementedException("Unknown effect type.");
            }
        }

        /// <summary>
        /// Changes persistent stats directly with no owner filter, so the change survives every
        /// later rebuild; the dirty flag makes the next read pick it up.
        /// </summary>
        public virtual void ApplyAbilityEffect(NodeEffect ne)
        {
            // Apply to persistent
            if (ne.type == NodeEffect.NODE_EFFECT_TYPE.ADDITIVE)
            {
                persistentData.ApplyAdditive(ne.nodeEffect);
            }
            else if (ne.type == NodeEffect.NODE_EFFECT_TYPE.REPLACE)
            {
                persistentData.ApplyReplacing(ne.nodeEffect);
            }
            NeedsUpdate = true;
        }

        public void ApplyPlayerEffectsForPlayer(Game game, Player player)
        {
            Node.NodeOwner? nodeOwner = Customization.NodeOwner(this);
            // Only the node's owner gets its player effects; a neutral node matches no player, so
            // its effects never run here.
            if ((Node.NodeOwner?)player.PlayerID != nodeOwner)
            {
                return;
            }
            if (origPlayerEffects.Count == 0)
            {
                return;
            }
            foreach (PlayerEffect pe in origPlayerEffects)
            {
                Player.PLAYER_ID playerID;
                // An effect with a positive drawCards only draws cards for the node owner; its
                // pEffect is ignored in that case.
                if (pe.drawCards > 0)
                {
                    playerID = (Player.PLAYER_ID)nodeOwner;
                    game.PlayController.DrawCards(playerID, pe.drawCards);
                }
                else if (pe.pEffect != null)
                {
                    player.ApplyPlayerEffect(pe, this, false);
                }
            }
        }

        /// <summary>
        /// Pays 1 or 2 only to the player who currently controls the node, going by the active
        /// stats. For example, a RESOURCE_2 node controlled by P1 gives P1 2 and P2 0; other node
        /// types, or stats that are not NodeStats, give 0.
        /// </summary>
        public int GetResourceForPlayer(Player.PLAYER_ID PlayerID)
        {
            NodeStats ns = GetActiveStats() as NodeStats;
            if (ns == null || ns.controlledBy != (Node.NodeOwner?)PlayerID)
            {
                return 0;
            }

            if (ns.type == NodeStats.NODE_TYPE.RESOURCE_1)
            {
                return 1;
            }
            if (ns.type == NodeStats.NODE_TYPE.RESOURCE_2)
            {
                return 2;
            }
            return 0;
        }

        public override string ToString()
        {
            string text = string.Empty;

            if (Card != null)
            {
                text += Card.Name + "\n";
            }
            text += "Persistent info: \n" + persistentData.ToString();
            text += "\n\n";
            text += "Active info: \n" + GetActiveStats().ToString();
            text += "\n\n";
            text += "Number of active effects: " + dynNodeEffects.Count;
            text += "\n";
            return text;
        }

        /// <summary>
        /// The integer values match those used when a player id is cast to NodeOwner in the
        /// comparisons above.
        /// </summary>
        public enum NodeOwner
        {
            P1 = 1,
            P2 = 2,
            NEUTRAL = 3
        }
    }
}
