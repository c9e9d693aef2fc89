using System;
using System.Collections;
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	/// <summary>
	/// 	A variation of an effect that is applied to multiple units, areas or players. Individual units are affected by CreatureEffect objects located in a node.
	/// </summary>
	public class NodeEffect : IComparer
	{
		/// <summary>
		/// How many nodes does this effect apple to?
		/// </summary>
		public enum AREA 
		{
			/// <summary>
			/// 	Only one for now.
			/// </summary>
			SINGLE_NODE = 1,
			/// <summary>
			/// 	All nodes that are standing next to the effect creator.
			/// </summary>
			ADJACENT,
			/// <summary>
			/// 	All nodes on the board.
			/// </summary>
			ALL
		};
		
		/// <summary>
		/// Who does this effect apply to?
		/// </summary>
		public enum TARGET
		{
			/// <summary>
			/// 	Only friends of the creator will be affected.
			/// </summary>
			FRIENDLIES = 1,
			/// <summary>
			/// 	Only enemies of the creator will be affected.
			/// </summary>
			ENEMIES,
		};
		
		/// <summary>
		/// Type of effect - is it additive or will it replace existing effects of the same type.
		/// </summary>
		public enum NODE_EFFECT_TYPE
		{
			/// <summary>
			/// 	The additive version of node effect. Common for stat modifications.
			/// </summary>
			ADDITIVE = 1,
			/// <summary>
			/// 	The replacing version of node variables. Common for nulifying effects.
			/// </summary>
			REPLACE,
		}
		
		public NodeEffect(){}
		
		/// <summary>
		/// Copy constructor for a NodeEffect object.
		/// </summary>
		/// <param name='c'>
		/// The NodeEffect object to copy values from.
		/// </param>
		public NodeEffect(NodeEffect c)
		{			
			this.area = c.area;
			// Either payload may be null. Only the ones that are present are duplicated.
			if (c.creatureEffect != null) {
				this.creatureEffect = c.creatureEffect.MakeCopy();
			}
			if (c.nodeEffect != null) {
				this.nodeEffect = c.nodeEffect.MakeCopy();	
			}
			
			this.type = c.type;
			// A null target limit means the effect is not limited to friendlies or enemies.
			this.neLimitedTo = c.neLimitedTo;
			this.ceLimitedTo = c.ceLimitedTo;
			this.limitedToFaction = c.limitedToFaction;
			// The parent card is shared by reference, not copied.
			this.effectParent = c.effectParent;
			this.onlyEmptyNodes = c.onlyEmptyNodes;
		}
		
		/// <summary>
		/// What type is this effect - additive or replacing.
		/// </summary>
		public NODE_EFFECT_TYPE type;
		
		/// <summary>
		/// How many nodes does this effect apply to?
		/// </summary>
		public AREA area;
		
		/// <summary>
		/// Does this effect apply another effect to creatures? If so, what is it?
		/// </summary>
		public CreatureVariables creatureEffect;
		
		/// <summary>
		/// Does this effect apply a node effect? If so, what is it?
		/// </summary>
		public NodeVariables nodeEffect;
		
		/// <summary>
		/// Who is this node effect limited to; used for nodeEffect applied effects.
		/// </summary>
		public TARGET? neLimitedTo;
		
		/// <summary>
		/// Who is this node effect limited to; used for creatureEffect applied effects.
		/// </summary>
		public TARGET? ceLimitedTo;
		
		/// <summary>
		/// Does this node effect apply only to creatures of a certain faction?
		/// </summary>
		public GameConstants.Faction? limitedToFaction;
		
		/// <summary>
		/// Is this node effect limited to empty nodes only?
		/// </summary>
		public bool onlyEmptyNodes;
		
		/// <summary>
		/// Gets or sets the effect parent.
		/// </summary>
		/// <value>
		/// Card that this effect is coming from
		/// </value>
		public Card EffectParent
		{
			get{ 
				return this.effectParent;
			}
			set{
				this.effectParent = value;
			}
		}
		
		/// <summary>
		/// Swaps the "owner" of variables" if appropriate.
		/// </summary>
		public void SwapOwner()
		{
			if (this.creatureEffect != null) {
				this.creatureEffect.SwapOwner();
			}
			
			if (this.nodeEffect != null) {
				this.nodeEffect.SwapOwner();
			}
		}
		
		/// <summary>
		/// Card that this effect is coming from
		/// </summary>
		private Card effectParent;
		
		/// <summary>
		/// 	Fills up the affectedNodes List and adds it to all necessary nodes.
		/// </summary>
		/// <param name='node'>
		/// Node that's the center of the effect. Usually is the hostNode of the effect creator unit.
		/// </param>
		public void ApplyNodeEffect(Node node)
		{
			switch (area)
			{
				case AREA.SINGLE_NODE:
					// SINGLE_NODE adds to the list, which RemoveNodeEffect empties. ADJACENT and
					// ALL replace the list, which drops any nodes that were tracked before.
					affectedNodes.Add(node);
					break;
				case AREA.ADJACENT:
					affectedNodes = node.Grid.AdjacentNodesTo(node);
					break;
				case AREA.ALL:
					affectedNodes = node.Grid.GetAllNodes();
					break;
				default:
					// An AREA value not handled above throws here, before any node gets the
					// effect.
					throw new NotImplementedException();
			}
						
			// Every node in the list is recorded so RemoveNodeEffect can undo exactly these nodes
			// later.
			foreach (Node n in this.affectedNodes) 
			{
				n.AddEffect(this);
			}
		}
		
		/// <summary>
		/// Removes the node effect from the nodes it applies to.
		/// </summary>
		public void RemoveNodeEffect()
		{
			// The list is cleared, so applying the effect again to a single node starts a new one.
			foreach (Node n in this.affectedNodes) 
			{
				n.RemoveEffect(this);
			}
			this.affectedNodes.Clear();
		}
		
		/// <summary>
		/// 	Nodes that are affected by this Node Effect.
		/// </summary>
		private List<Node> affectedNodes = new List<Node>(8);

		
		/// <summary>
		/// Comparer interface, comparing effect types
		/// </summary>
		/// <returns>
		/// Difference of types as int value.
		/// </returns>
		/// <param name='x'>
		/// First untyped object of type NodeEffect.
		/// </param>
		/// <param name='y'>
		/// Second untyped object of type NodeEffect.
		/// </param>
		public int Compare(object x, object y)
		{
			// Sorting puts ADDITIVE effects ahead of REPLACE effects.
			return (int)(x as NodeEffect).type - (int)(y as NodeEffect).type;
		}
	}
}
