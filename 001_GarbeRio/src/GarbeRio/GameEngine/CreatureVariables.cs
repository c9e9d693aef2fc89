namespace GarbeRio.GameEngine
{
	/// <summary>
	/// 	Variables that a creature's stats are comprised of.
	/// </summary>
	public abstract class CreatureVariables
	{
		
		/// <summary>
		/// Creature that owns these variables
		/// </summary>
		protected Creature creature;

		/// <summary>
		/// This is used instead of copy constructor.
		/// </summary>
		/// <returns>
		/// New copy of the variables.
		/// </returns>
		public abstract CreatureVariables MakeCopy();
		
		/// <summary>
		/// Applies variables in a replacing way, that is, standalone or replacing certain effects.
		/// </summary>
		/// <param name="newData">
		/// Variables that are coming from an ability or card.
		/// </param>
		/// <param name='realEffect'>
		/// Can it affect strength, stamina, flight, etc?
		/// </param>
		public abstract void ApplyReplacing(CreatureVariables newData, bool realEffect);
		
		/// <summary>
		/// Applies variables in an additive way, stacking an ammount to existing.
		/// </summary>
		/// <param name="newData">
		/// Variables that are coming from an ability or card.
		/// </param>
		/// <param name='realEffect'>
		/// Can it affect strength, stamina, flight, etc?
		/// </param>
		public abstract void ApplyAdditive(CreatureVariables newData, bool realEffect);
		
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
		public CreatureVariables (Creature aOwner)
		{
			// This can be changed later through SetCreature.
			this.creature = aOwner;
		}
		
		/// <summary>
		/// Sets the creature.
		/// </summary>
		/// <param name='c'>
		/// Creature that owns these variables.
		/// </param>
		public void SetCreature(Creature c)
		{
			// Lets variables copied with MakeCopy be bound again to the creature that holds the
			// copy.
			this.creature = c;
		}
	}
}
