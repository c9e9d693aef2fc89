namespace GarbeRio.GameEngine
{
	/// <summary>
	/// 	Variables that a player class uses to store its stats.
	/// </summary>
	public abstract class PlayerVariables
	{
		/// <summary>
		/// Player that contains these variables.
		/// </summary>
		protected Player player;
		
		/// <summary>
		/// This is used instead of copy constructor.
		/// </summary>
		/// <returns>
		/// New copy of the variables.
		/// </returns>
		public abstract PlayerVariables MakeCopy();
		
		/// <summary>
		/// Applies variables in a replacing way, that is, standalone or replacing certain effects.
		/// </summary>
		/// <param name="newData">
		/// Variables that are coming from an ability or card.
		/// </param>
		public abstract void ApplyReplacing(PlayerVariables newData);
		
		/// <summary>
		/// Applies variables in an additive way, stacking an ammount to existing.
		/// </summary>
		/// <returns>
		/// True if it didn't fail a restriction in the process.
		/// </returns>
		/// <param name="newData">
		/// Variables that are coming from an ability or card.
		/// </param>
		/// <param name='test'>
		/// Only test the variables, don't apply the effect.
		/// </param>
		public abstract bool ApplyAdditive(PlayerVariables newData, bool test);
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="aOwner">
		/// A owner.
		/// </param>
		public PlayerVariables(Player aOwner)
		{
			// The owner is bound once here. Subclasses reach it through the protected field.
			this.player = aOwner;
		}
	}
}
