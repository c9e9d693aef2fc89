/// <summary>
/// The states of the state machine, one scene each: a value is the scene's build index and its name
/// the scene's name. Null is no scene.
/// </summary>
public enum STATES
{
	Splash = 0,
	LoadingScreen,
	LoginScreen,
	MainMenu,
	OptionsScreen,
	HelpMenu,
	AccountManagement,
	SinglePlayerLobby,
	Leaderboard,
	ShopScreen,
	MainGame,
	DeckManagement,
	DeckSelection,
	Null = -1
}

/// <summary>
/// Events passed to State.Trigger.
/// </summary>
public enum SM_EVENTS
{
	OnEnter,
	OnExit,
	Default,
	Back,
	Yes,
	No,
	QuickChallenge,
	OnlineGame,
	OfflineGame,
	DeckManager,
	HelpMenu,
	ShopScreen,
	Leaderboards,
	Options,
	AccountManager,
	CreateGame,
	JoinGame,
	ObserveGame,
	CreateNewDeck,
	SymbolSelected,
	EditDeck,
	DeleteDeck,
	AIOpponentSelected,
	StartOnlineGame,
	OnlineAIGame,
	GameOver
}
