using System;
using System.Collections;

namespace GarbeRio.GameEngine
{
	/// <summary>
	/// 	A variation of an effect that is applied to a single unit (creature).
	/// </summary>
	public class CreatureEffect : IComparer
	{
		/// <summary>
		/// Type of effect - is it additive or will it replace existing effects of the same type.
		/// </summary>
		public enum TYPE
		{	
			/// <summary>
			/// 	The additive version of unit effect. Common for stat modifications.
			/// </summary>
			ADDITIVE = 1,
			/// <summary>
			/// 	The replacing version of node variables. Common for nulifying effects.
			/// </summary>
			REPLACE = 2,
		};
		
		/// <summary>
		/// A bare effect has a null effect field until one is assigned.
		/// </summary>
		public CreatureEffect(){}
		
		/// <summary>
		/// Copy constructor for a CreatureEffect object.
		/// </summary>
		/// <param name='c'>
		/// The CreatureEffect object to copy data from.
		/// </param>
		public CreatureEffect(CreatureEffect c)
		{
			type = c.type;
			// The variables are duplicated, so changing the copy's stats leaves the source effect
			// alone. A null effect would throw here.
			effect = c.effect.MakeCopy();			
			turnWhenApplied = c.turnWhenApplied;
			lengthInTurns = c.lengthInTurns;
			absorbedDamage = c.absorbedDamage;
			destroysTarget = c.destroysTarget;
			okIfInStronghold = c.okIfInStronghold;
			minimumStrength = c.minimumStrength;
		}
		
		/// <summary>
		/// Comparer Interface that is used to sort effects in a collection.
		/// </summary>
		/// <returns>
		/// Difference between card effect types
		/// </returns>
		/// <param name='x'>
		/// Card Effect one.
		/// </param>
		/// <param name='y'>
		/// Card effect two.
		/// </param>
		public int Compare(object x, object y)
		{
			// Sorting with this comparer puts ADDITIVE (1) effects before REPLACE (2), so
			// replacing effects are applied last. Casting a null or a different type throws.
			return (int)(x as CreatureEffect).type - (int)(y as CreatureEffect).type;
		}
		
		/// <summary>
		/// What is the added value that needs to be assigned to unit stats?
		/// </summary>
		public CreatureVariables effect;
	
		/// <summary>
		/// What type is this creature effect?
		/// </summary>
		public TYPE type;
		
		/// <summary>
		/// Can this effect destroy target units?
		/// </summary>
		public bool destroysTarget;
		
		/// <summary>
		/// Can this effect be applied to the unit even if the unit is in the stronghold?
		/// </summary>
		public bool okIfInStronghold;
		
		/// <summary>
		/// What's the minimum "strength" of the unit receiving this effect must be for the effect to take place?
		/// </summary>
		public int minimumStrength;
		
		/// <summary>
		/// During which turn was this effect first applied?
		/// </summary>
		public int turnWhenApplied;
		
		/// <summary>
		/// How many turns will this effect last?
		/// </summary>
		public int lengthInTurns;
		
		/// <summary>
		/// Counter holding how much damage has this effect absorbed?
		/// </summary>
		public int absorbedDamage;
		
	}
}
