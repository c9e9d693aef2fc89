using System;
using System.Collections;

namespace GarbeRio.GameEngine
{
	/// <summary>
	/// Fills the grid row by row, five nodes per row, from two-character codes.
	/// </summary>
	public static class NodeGridInitializer
	{
        /// <summary>
        /// Initializes a NodeGrid from a specified string.<br />
        /// Valid node names:<br />
        /// SX = A stronghold node for player X where X can be only 1 or 2.<br />
        /// RX = A resource node with X resources where X can be only 1 or 2.<br />
        /// DX = A deploy node.<br />
        /// CX = A cards node (not supported).<br />
        /// NX = A normal node.<br />
        /// EX = An empty node.<br />
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="boardLayout"></param>
        /// <returns></returns>
		public static bool InitFromString ( NodeGrid grid, string boardLayout )
		{			
			// Reads the layout two characters at a time. A trailing odd character is ignored, and
			// an empty string sets no node but still returns true.
			string boardLayoutRef = string.Copy ( boardLayout );

			int gridX = 0;
			int gridY = 0;

			while (boardLayoutRef.Length >= 2)
			{
				char nodeType = boardLayoutRef[0];
				// The second character must be a digit, or int.Parse throws. Because a single
				// digit is never -1, the checks for -1 below never return false.
				int options = int.Parse(boardLayoutRef[1].ToString());
				boardLayoutRef = boardLayoutRef.Remove(0,2);

                Node newNode = null;

                NodeStats newStats = new NodeStats();

                newStats.canTarget = true;
                newStats.controlledBy = Node.NodeOwner.NEUTRAL;
                newStats.deployableForOwner = false;
                newStats.deployableForP1 = false;
                newStats.deployableForP2 = false;
                newStats.inactive = false;
                newStats.outOfGame = false;

                ArrayList scriptData = new ArrayList();
                // Every node that uses this list starts with this resource-change entry. R and S
                // nodes then add their own entry after it.
                scriptData.Add(Customization.CreateResourceChange(0, 1));
                
                switch (nodeType)
				{
					case 'R':
						// Options —> 1|2 : 1 resource|2 resources
						if (options == -1)
						{
							return false;
						}
						// An R code with any digit other than 1 or 2 still builds a node, but its
						// type stays null.
						if (options == 1)
						{
							newStats.type = NodeStats.NODE_TYPE.RESOURCE_1;
						}
						if (options == 2)
						{
							newStats.type = NodeStats.NODE_TYPE.RESOURCE_2;
						}
                        // The resource amount comes straight from the digit.
                        scriptData.Add(Customization.CreateResourceChange(options, 0));
                        newNode = new Node(newStats, scriptData);
						break;
					case 'C':
                        if (options == -1)
                        {
                            return false;
                        }
						throw new System.NotImplementedException("Card nodes not implemented.");
					
					case 'D':
						newStats.deployableForOwner = true;
						newStats.type = NodeStats.NODE_TYPE.DEPLOY;
                        newNode = new Node(newStats, scriptData);
						break;

					case 'N':
						newStats.type = NodeStats.NODE_TYPE.NORMAL;
                        // Normal and empty nodes get no script data at all.
                        newNode = new Node(newStats, null);
						break;

					case 'S':
						// Options —> 1|2 : Player 1 stronghold | Player 2 stronghold
                        
                        // All stronghold nodes have both an increase of resources and domination,
                        // as this is all that is needed to win a normal game.


                        if (options == 1)
						{
							newStats.controlledBy = Node.NodeOwner.P1;
                            newStats.deployableForP1 = true;
                            
						}
						else if (options == 2)
						{
							newStats.controlledBy = Node.NodeOwner.P2;
                            newStats.deployableForP2 = true;
                            
						}
						else
						{
							// Any stronghold digit other than 1 or 2 throws rather than returning
							// false.
							throw new System.NotSupportedException("Stronghold has no owner");
						}
                        newStats.deployableForOwner = true;
						// Strongholds cannot be targeted, although their type's description says
						// they can.
						newStats.canTarget = false;
						newStats.type = NodeStats.NODE_TYPE.STRONGHOLD;

                        scriptData.Add(Customization.CreateResourceChange(2, 0));

                        newNode = new Stronghold(newStats, scriptData);
						break;

					case 'E':
						newStats.outOfGame = true;																				
                        newNode = new Node(newStats, null);
						break;
				}

                // Unknown letters leave newNode null, and SetNode then throws on it.
                grid.SetNode(gridX, gridY, newNode);
				
				gridX += 1;

				// The grid is five columns wide. For example, the sixth code goes to column 0 of
				// row 1.
				if (gridX >= 5)
				{
					gridY += 1;
					gridX = 0;
				}
			}

			return true;
		}
	}
}
