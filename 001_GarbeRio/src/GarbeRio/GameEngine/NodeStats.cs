using System;

namespace GarbeRio.GameEngine
{
	/// <summary>
	/// This class represents all of the basic stats of a single Node in an instance of LWC Simulator.
	/// </summary>
    public class NodeStats : NodeVariables
    {
        public bool? deployableForP1;

        public bool? deployableForP2;

        public bool? deployableForOwner;

        public bool? canTarget;

        /// <summary>
        /// Whether or not the node is inactive or not.
        /// </summary>
        public bool? inactive;

        /// <summary>
        /// Whether or not the node is out of the game.
        /// </summary>
        public bool? outOfGame;



        /// <summary>
        /// Holds NEUTRAL, P1 or P2. The swap below exchanges P1 and P2 and leaves NEUTRAL
        /// unchanged.
        /// </summary>
        public Node.NodeOwner? controlledBy;

        /// <summary>
        /// The type of the node.
        /// </summary>
        public NODE_TYPE? type;

        /// <summary>
        /// The types of available nodes:<br />
        /// STRONGHOLD = Players cannot deploy to an opponent's stronghold, but can target it.<br />
        /// NORMAL = Players cannot do anything in normal nodes.<br />
        /// DEPLOY = Players can only deploy to this and the stronghold nodes.<br />
        /// RESOURCE = Players can get resources from this card without conquering it.<br />
        /// DOMINATION = Players can get domination from this card without conquering it.<br />
        /// CARDS = Player can draw a card from this card without conquering it.<br />
        /// ATTACK_POWER = All creatures owned by the controlling player get bonusStamina for attacking.<br />
        /// TOUGHNESS = All creatures owned by the controlling player get a bonusToughness in defense against other creatures' abilities.
        /// </summary>
        public enum NODE_TYPE
        {
            STRONGHOLD = 0,
            NORMAL = 1,
            DEPLOY = 2,
            RESOURCE_1 = 3,
            RESOURCE_2 = 4,
            DOMINATION_1 = 5,
            DOMINATION_2 = 6,
            CARDS_1 = 7,
            CARDS_2 = 8,
            ATTACK_POWER_1 = 9,
            ATTACK_POWER_2 = 10,
            TOUGHNESS_1 = 11,
            TOUGHNESS_2 = 12
        };

        public NodeStats() : base(null) {

        }

        public NodeStats(Node owner) : base(owner) {

        }

        /// <summary>
        /// Mirrors the node for the other player's point of view. The per-player deploy flags are
        /// exchanged and control is switched, while deployableForOwner stays as it is.
        /// </summary>
        public override void SwapOwner()
        {
            bool? tempDeployableForP1 = deployableForP1;
            deployableForP1 = deployableForP2;
            deployableForP2 = tempDeployableForP1;
            
            if (controlledBy != null)
                if ((Node.NodeOwner)controlledBy != Node.NodeOwner.NEUTRAL)
                    controlledBy = ((Node.NodeOwner)controlledBy == Node.NodeOwner.P1) ? Node.NodeOwner.P2 : Node.NodeOwner.P1;
        }

        /// <summary>
        /// Make an exact duplicate.
        /// </summary>
        /// <returns></returns>
        public override NodeVariables MakeCopy()
        {
            // The copy gets no node link, because the parameterless constructor passes null, and
            // all eight stats are copied as they are, nulls included.
            return new NodeStats {                
                deployableForP1 = deployableForP1,
                deployableForP2 = deployableForP2,
                deployableForOwner = deployableForOwner,
                canTarget = canTarget,
                inactive = inactive,
                outOfGame = outOfGame,
                controlledBy = controlledBy,
                type = type
            };
        }


        /// <summary>
        /// Makes all of the replacements
        /// </summary>
        /// <param name="newData"></param>
        public override void ApplyReplacing(NodeVariables newData)
        {
            // An exact runtime type match is required. Fields that are null on the applier leave
            // this node's values unchanged.
            if (GetType() != newData.GetType())
            {
                throw new System.InvalidOperationException();
            }


            NodeStats applier = newData as NodeStats;

			if ( applier.deployableForP1 != null )
			{
				this.deployableForP1 = applier.deployableForP1;
			}
			if ( applier.deployableForP2 != null )
			{
				this.deployableForP2 = applier.deployableForP2;
			}
			if ( applier.deployableForOwner != null )
			{
				this.deployableForOwner = applier.deployableForOwner;
			}
			if ( applier.canTarget != null )
			{
				this.canTarget = applier.canTarget;
			}
			if ( applier.inactive != null )
			{
				this.inactive = applier.inactive;
			}
			if ( applier.outOfGame != null )
			{
				this.outOfGame = applier.outOfGame;
			}
			if ( applier.controlledBy != null )
			{
				this.controlledBy = applier.controlledBy;
			}
			if ( applier.type != null )
			{
				this.type = applier.type;
			}
             
        }

        /// <summary>
        /// Makes all additive stat changes.
        /// Not implemented, because node should only change through effects that merely replace.
        /// </summary>
        /// <param name="newData"></param>
        public override void ApplyAdditive(NodeVariables newData)
        {
            
        }        


        /// <summary>
        /// Visible summary of all stats.
        /// WARNING: CURRENTLY DOES NOT SUMMARIZE ALL OF NODE STATS.
        /// </summary>
        /// <returns>The values of every stat that are used in battle.</returns>
        public override string ToString()
        {
            // Type is not printed here.
            string retVal = string.Empty;

            retVal += "deployableForP1: " + deployableForP1 + "\n";
            retVal += "deployableForP2: " + deployableForP2 + "\n";
            retVal += "deployableForOwner: " + deployableForOwner + "\n";

            retVal += "controlled by: " + controlledBy + "\n";
            retVal += "canTarget: " + canTarget + "\n";
            retVal += "inactive: " + inactive + "\n";
            retVal += "outOfGame: " + outOfGame + "\n";

            return retVal;
        }
    }
}
