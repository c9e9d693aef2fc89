namespace GarbeRio.GameEngine {

	/// <summary>
	/// Sound effect keys of AudioManager; None plays nothing.
	/// </summary>
	public enum SFX
	{
		None,
		ButtonPressed,
		SelectCard,
		SelectUnit,
		DeselectUnit,
		ZoomOnCard,
		PlayUnitCard,
		PlayActionCard,
		UseAbility,
		MoveUnit,
		BattleBegin,
		Strike,
		DestroyUnit,
		ConquerEmpty,
		ConquerLocation,
		GainDominance,
		GainResources,
		TurnStart,
		TurnEnd,
		Timer,
		WinningCoda
	}

	/// <summary>
	/// Music track keys of AudioManager; None is silence.
	/// </summary>
	public enum Music
	{
		None,
		Theme,
		DeckEditor,
		InGame
	}
}
