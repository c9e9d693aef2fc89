/*
 * A node whose own stats cannot be changed: effects reach only the creature standing on it, and
 * ability effects are ignored.
 */
using System.Collections;
using GameConstants = GarbeRio.GameEngine.GameConstants;

namespace GarbeRio.GameEngine
{
    public class Stronghold : Node
    {
        public Stronghold(NodeVariables data, ArrayList playerEffects) : base(data, playerEffects)
        {
        }

        public Stronghold(Stronghold copy) : base(copy)
        {
        }

        public Stronghold(Stronghold copy, Game game, bool AI_copy) : base(copy, game, AI_copy)
        {
        }

        protected override void ApplyEffect(NodeEffect ne)
        {
            // The effect is copied and only its node part removed, so the shared effect object
            // stays whole for other nodes.
            NodeEffect newNodeEffect = new NodeEffect(ne);
            newNodeEffect.nodeEffect = null;
            base.ApplyEffect(newNodeEffect);
        }

        public override void ApplyAbilityEffect(NodeEffect ne)
        {
            return;
        }
    }
}
