namespace GarbeRio.GameEngine
{
	/// <summary>
	/// 	Result of Deck.checkRestrictions.
	/// </summary>
	public enum DECK_ERROR
	{
		NONE,
		NOT_ENOUGH_CARDS,
		TOO_MANY_CARDS,
	};
}
