using System;

namespace GarbeRio.GameEngine
{
	/// <summary>
	/// This class represents all of the basic stats of a single Player in an instance of an LWC game.
	/// </summary>
	public class PlayerStats : PlayerVariables
	{
        /// <summary>
        /// The individual player's resources.
        /// </summary>
		public int? resources;

        /// <summary>
        /// The individual player's domination count.
        /// </summary>
		public int? domination;

        /// <summary>
        /// Default constructor.  All Create* functions are based on this.
        /// </summary>
        public PlayerStats() : base(null) {
            
        }

        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="owner">The player that owns these stats.</param>
		public PlayerStats( Player owner ) : base( owner )
		{
					
		}

        /// <summary>
        /// Initialize a Player object with values.
        /// </summary>
        /// <param name="aResources">Initial resource count.</param>
        /// <param name="aDomination">Initial domination count.</param>
        /// <param name="owner">The player that owns these stats.</param>
		public PlayerStats( int aResources, int aDomination, Player owner ) : base( owner )
		{
			// These are nullable stats. This constructor is the only one shown that gives them
			// values instead of null.
			resources = aResources;
			domination = aDomination;
		}

        /// <summary>
        /// Initialize a Player object with values.
        /// </summary>
        /// <param name="aResources">Initial resource count.</param>
        /// <param name="aDomination">Initial domination count.</param>
		public PlayerStats( int aResources, int aDomination ) : this( aResources, aDomination, null )
		{			
		}

        /// <summary>
        /// Makes a copy for an AI Player, owned by the given player.
        /// </summary>
        /// <param name="player"></param>
        /// <returns></returns>
        public PlayerStats MakeAICopy(Player player)
        {
            PlayerStats copy;
            // MakeCopy builds a copy with no owner, so the player is attached here afterwards.
            copy = MakeCopy() as PlayerStats;
            copy.player = player;
            
            return copy;
        }


        /// <summary>
        /// Makes an exact duplicate copy of the stat values.
        /// </summary>
        /// <returns></returns>
        public override PlayerVariables MakeCopy()
        {
           
            PlayerStats copy = new PlayerStats();

            // Copies only the non-null stats, and the copy has no owner until one is set.
            copy.ApplyReplacing(this);

            return copy;
        }

		/// <summary>
		/// Applies replacements to all stats, regardless of keys.<br />
		/// NOTE: LWCSim does not use a non- single key generic player type.
		/// </summary>
		/// <param name="newData"></param>
        public override void ApplyReplacing( PlayerVariables newData )
		{
			if ( GetType() != newData.GetType() )
			{
                throw new System.InvalidOperationException("Wrong type of EffectVariables applied to Player.");
			}

			PlayerStats applier = newData as PlayerStats;

			if ( applier.resources != null )
			{
				this.resources = applier.resources;
			}
			if (applier.domination != null)
			{
				this.domination = applier.domination;
			}
		}


        /// <summary>
        /// Makes all additions and subtractions to PlayerStas.
        /// </summary>
        /// <param name="newData"></param>
        /// <param name="test"></param>
		public override bool ApplyAdditive( PlayerVariables newData, bool test )
		{			
			if ( GetType() != newData.GetType() )
			{
				throw new System.InvalidOperationException();
			}

			PlayerStats applier = newData as PlayerStats;

			// In test mode nothing changes. The method only reports whether the change would leave
			// resources or domination at or above zero. A null current value compares as not
			// negative, so it passes.
			if ( test )
			{            
				if (applier.resources != null)
				{
                     if (resources + applier.resources < 0)
                    {
                        return false;
                    }
				}
			}
			

			if ( test )
			{
				if ( applier.domination != null )
				{
					 if (domination + applier.domination < 0)
					{
						return false;
					}
				}
			}

			if ( test )
				return true;

			
			// When applied for real, a change that goes below zero is clamped to 0 instead of
			// being refused, so callers that need to refuse it must run the test first.
			if ( applier.resources != null )
			{
				this.resources += applier.resources;
				if ( resources < 0 )
				{
					resources = 0;
				}
			}
			if ( applier.domination != null )
			{
				this.domination += applier.domination;
				if ( domination < 0 )
				{
					domination = 0;
				}
			}

			return true;
		}

		/// <summary>
		/// Prints the number of resources<br />
		/// Prints the number of domination.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string aMessage = string.Empty;
			aMessage += "resources: " + resources + "\n";
			aMessage += "domination: " + domination + "\n";
			return aMessage;
		}
	}
}
