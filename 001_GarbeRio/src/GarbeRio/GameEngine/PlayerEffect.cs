using System;

namespace GarbeRio.GameEngine
{
	/// <summary>
	/// 	A variation of an effect that is applied to a single player.
	/// </summary>
	public class PlayerEffect
	{
		
		/// <summary>
		/// Type of effect - is it additive or will it replace existing effects of the same type.
		/// </summary>
		public enum TYPE 
		{
			/// <summary>
			/// 	The additive version of player effect. Common for stat modifications.
			/// </summary>
			ADDITIVE = 1,
			/// <summary>
			/// 	The replacing version of player effect. Common for nulifying effects.
			/// </summary>
			REPLACE,
		};
		
		public PlayerEffect(){}
		
		/// <summary>
		/// Copy constructor for a player effect.
		/// </summary>
		/// <param name='c'>
		/// The PlayerEffect object to copy values from.
		/// </param>
		public PlayerEffect(PlayerEffect c)
		{
			// A null pEffect throws here, so a PlayerEffect copied this way must carry player
			// variables.
			pEffect = c.pEffect.MakeCopy();
			drawCards = c.drawCards;
			type = c.type;
			discardCards = c.discardCards;
		}
		
		/// <summary>
		/// What data does this effect contain when being applied to a player?
		/// </summary>
		public PlayerVariables pEffect;
		
		/// <summary>
		/// How many cards does this effect allow for drawing?
		/// </summary>
		public int drawCards;
		
		/// <summary>
		/// What type of effect is this - additive or replacing?
		/// </summary>
		public TYPE type;
		
		/// <summary>
		/// How many cards does this effect make a player discard? This is forced action and not submitted by the player who's target of this effect.
		/// </summary>
		public int discardCards;
		
	}
}
