using System;

namespace GarbeRio.GameEngine
{
	/// <summary>
	/// 	A special type of card that can only be played by a player as their phase, and never on the game grid.
	/// </summary>
	public class Spell : Card
	{		
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public Spell() : base()
		{	 
		}
		
		/// <summary>
		/// Copy constructor for a Spell object.
		/// </summary>
		/// <param name='copy'>
		/// Card to be copied.
		/// </param>
		public Spell(Spell copy) : base(copy)
		{
			// The copied ability starts from the spell's base resource cost; any loyalty surcharge
			// from an earlier activation is dropped.
			Ability.resourceCost = this.ResourceCost;
		}		
		
		/// <summary>
		/// Prepares to execute card ability. Spells add their loyalty cost to the resource cost of the ability.
		/// </summary>
		/// <returns>
		/// False if ability can't be activated.
		/// </returns>
		public override bool PrepareForAbilityActivation ()
		{
			// The cost is worked out again on every activation, because the loyalty cost depends
			// on the current game and owner. For example, 3 base plus 2 loyalty gives an ability
			// cost of 5.
			int newResourceCost = this.ResourceCost + 
					Customization.CalculateLoyaltyCost(this.Game, this, this.Owner);
			this.Ability.resourceCost = newResourceCost;
			// Playing a spell always discards it once the ability goes through.
			this.Ability.discards = true;
			return base.PrepareForAbilityActivation ();
		}
		
		/// <summary>
		/// 	Score which reflects the resource to utility ratio - a custom version of the card rating.
		/// </summary>
		/// <value>
		/// The rating.
		/// </value>
		public override int Rating
		{
			get
			{
				// Utility per total cost times 100, capped at 99. For example, an estimate of 4
				// over a cost of 3+2 gives 80. A total cost of zero gives infinity or NaN before
				// the cast.
				return (int)Math.Min( ((float)AI_AbilityEstimate / (float)(ResourceCost + LoyaltyCost)) * 100f, 99f);
			}
		}
		
		/// <summary>
		/// Duplicates a card.
		/// </summary>
		/// <returns>
		/// The clone.
		/// </returns>
		public override object Clone()
		{
			return new Spell(this);
		}
		
	}
	
}
