namespace GarbeRio.GameEngine
{
	/// <summary>
	/// 	Deck that doesn't yet have its hero card chosen or its hero card abilities set. 
	/// 	This is the Deck that is constructed by players outside of a game itself and the hero is searched by ID from the historical library at the beginning.
	/// </summary>
	public class PlayDeck : Deck
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public PlayDeck() : base()
		{
		}
	}
}
