namespace GarbeRio.GameEngine
{
	/// <summary>
	/// 	Variables that a node class uses to store its stats, plus others.
	/// </summary>	
	public abstract class NodeVariables
	{
		/// <summary>
		/// This is used instead of copy constructor.
		/// </summary>
		/// <returns>
		/// New copy of the variables.
		/// </returns>
		public abstract NodeVariables MakeCopy();

		/// <summary>
		/// Node this has been assigned to
		/// </summary>
		protected Node node;
		
		/// <summary>
		/// Applies variables in a replacing way, that is, standalone or replacing certain effects.
		/// </summary>
		/// <param name="newData">
		/// Variables (our arguments) are coming from.
		/// </param>
		public abstract void ApplyReplacing(NodeVariables newData);
		
		/// <summary>
		/// Applies variables in an additive way, stacking an ammount to existing.
		/// </summary>
		/// <param name="newData">
		/// Variables (our arguments) are coming from.
		/// </param>
		public abstract void ApplyAdditive(NodeVariables newData);
		
		/// <summary>
		/// Swaps the "owner" of variables" if appropriate.
		/// </summary>
		public abstract void SwapOwner();
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="aOwner">
		/// A owner.
		/// </param>
		public NodeVariables (Node aOwner)
		{
			// The node is fixed at construction. NodeVariables has no setter for it.
			this.node = aOwner;
		}
	}
}
