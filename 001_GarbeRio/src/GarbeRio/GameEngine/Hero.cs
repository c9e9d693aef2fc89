namespace GarbeRio.GameEngine
{
	/// <summary>
	/// 	A special type of card that is a player's champion.
	/// </summary>
	public class Hero : Card
	{
				
		/// <summary>
		/// Default constructor.
		/// </summary>
		public Hero() : base()
		{
		}
		
		/// <summary>
		/// Copy constructor for a Hero object.
		/// </summary>
		/// <param name='copy'>
		/// Card to be copied.
		/// </param>
		/// <param name='AI_copy'>
		/// Whether or not card is being copied for the AI.
		/// </param>
		public Hero(Hero copy, bool AI_copy) : base(copy, AI_copy)
		{			
		}		
		
		/// <summary>
		/// Copy constructor for a Hero object.
		/// </summary>
		/// <param name='copy'>
		/// Card to be copied.
		/// </param>
		public Hero(Hero copy) : base(copy, false)
		{
		}		
		
		/// <summary>
		/// 	Gets the hero's rating. This is necessary because most of the time
		/// 	we calculate heroes' value by treating them as hand cards, not as heroes.
		/// 	It is always 50 or above.
		/// </summary>
		/// <value>
		/// The rating.
		/// </value>
		public override int Rating
		{
			get
			{
				// Heroes are rated at a fixed 50, no matter their ability estimate, so a hero
				// always outranks a spell, whose rating is capped at 99 but is usually lower.
				return 50;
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
			// The clone is a plain copy with the AI flag false, even if this hero was itself an AI
			// copy.
			return new Hero(this);
		}

		
	}
	
}
