namespace GarbeRio.GameEngine
{
	/// <summary>
	/// Deck that represents cards discarded from a particular player.
	/// </summary>
	public class TrashDeck : Deck
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public TrashDeck() : base()
		{
		}
	}
}
