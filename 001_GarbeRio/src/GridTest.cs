using System.Collections;
using System;
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using UnityEngine;

public class GridTest : MonoBehaviour {

	public MainGameUIController uiController;
	public Vector3 miniCardLocalPosition;
	public MatchIntroView matchIntroView;
	public IfGameOverScreen gameOverScreen;

	private PlayController playController;
	private Player p1;
	private Player p2;
	public Game game;

	public GameObject nodePrefab;
	public GameObject nodeParent;
    public HandTouchManager hand;
    private float buttonWidth; // For placing nodes in ascending order when player is P2
                               // (cannot use UIButton.width because of some bug when nodes
                               // are scaled)

    // Time the unit will fade out after destroyed.
    public float destroyedUnitFadeOutTime = 0.5f;
	
	// All animations are completed before moving on to new actions,
	// which means the following lists "toBeDestroyed" and
    // "delayedMoves" are filled until current
	// animations are done. This is to avoid cards being destroyed
	// while being rearranged or moved across the board.
	private ArrayList toBeDestroyed = new ArrayList();
	
	/// <summary>
	/// A queued move: go is the minicard and parent is the target node GameObject.
	/// </summary>
	struct DelayedMove
	{
		public GameObject go;
		public GameObject parent;
	}
	
	private ArrayList delayedMoves = new ArrayList();
	
	// Let IfNode MonoBehaviours keep track of the grid.
	// Only quadratic grids expected (square numbers between 1 and 100)
	private ArrayList ifNodes = new ArrayList();
	
	// Same for mini card IfCard visual interface MonoBehaviours.
	private ArrayList ifMiniCards = new ArrayList();

    /// <summary>
    /// The gap is negative, so neighbouring nodes overlap; with a width of 2 the step is 2 - 0.35 =
    /// 1.65.
    /// </summary>
    private const float NODE_GAP = -0.35f;

    void Awake()
    {
        Node.CardPlayedOnNodeEvent += CardPlayedOnNodeHandler;
		Card.CardDestroyedEvent += CardDestroyedHandler;
		Creature.CreatureWasRemovedFromBoard += HandleCreatureWasRemovedFromBoard;
		
		// For hot seat, there is only one PlayController, and its constructor takes
		// care of setting up the new game. Hence not using game manager in this
		// case.
		if (Game.Instance == null)
		{
			game  = new Game(p1, p2, Game.GameType.LOCAL_HOTSEAT);
			// Players take the PlayController and the controller takes the game, so the players
			// are created last and registered through SetPlayerForID.
			playController = new PlayController(game);
			p2 = new Player(Player.PLAYER_ID.P2, game, playController);
			game.PlayController = playController;
			p1 = new Player(Player.PLAYER_ID.P1, game, playController);
			game.SetPlayerForID(p1, Player.PLAYER_ID.P1);
			game.SetPlayerForID(p2, Player.PLAYER_ID.P2);
			game.LocalPlayerID = Player.PLAYER_ID.P1;
		}
		else
		{
			playController = PlayController.Instance;
			game = Game.Instance;
			game.PlayController = playController;
			
			// If this is a remote game that already has an opponent,
            // we can start with the server.
			if (Game.Instance.Type == Game.GameType.REMOTE)
			{
				MessageCreator._InitPlayer(InitRemoteGame);
			}
		}
	}

	void Start()
	{
		Game.Instance.TurnChangedEvent += HandleTurnChangedEvent;
		
		// Exact type comparison: a subclass of PlayController does not match, so only the base
		// controller starts a local game here.
		if (playController.GetType() == typeof(PlayController))
		{
			// Invoked by name, so renaming InitLocalGame breaks this without a compile error.
			Invoke("InitLocalGame", 1.0f);
		}
	}
	
	void OnDestroy()
	{
	}
	
	private void HandleTurnChangedEvent(Player.PLAYER_ID playerID)
	{
		// Only drag cards by player with turn
		foreach (GameObject miniCard in ifMiniCards)
		{
			if (miniCard.GetComponent<IfCard>().Card.Owner == game.LocalPlayerID)
			{
				miniCard.GetComponent<UIButton>().isDraggable = true;
			}
			else
			{
				miniCard.GetComponent<UIButton>().isDraggable = false;
			}
		}
	}

    private void InitLocalGame()
    {
        string layout = SinglePlayerGame.GetLayout();
        if (layout == null) layout = NodeGrid.GetLayout(6);
        // The grid must exist before createGameObjects reads it, and SetupNodeGOs needs the
        // IfNodes and buttonWidth that createGameObjects fills in.
        game.InitGrid(layout);
        createGameObjects();
        SetupNodeGOs(game.LocalPlayerID);
        game.InitGame();

        if (SinglePlayerGame.gameStarted == false)
        {
            // Choose random AI.
            System.Random rand = new System.Random();
            // Upper bounds are exclusive: id is 0–9 and elo is 1000–1299.
            int id = rand.Next(0, (int)GameConstants.AI_NAMES.NAME_COUNT);
            int elo = rand.Next(1000, 1300);
            string name = ((GameConstants.AI_NAMES)id).ToString();
            matchIntroView.BringIn(game.LocalPlayer.HeroCard.CardClass,
                MainSupport.playerNick, MainSupport.playerRating,
                game.OpposingPlayer.HeroCard.CardClass,
                name, elo);

        }
        else
        {
            SinglePlayerGame spg = SinglePlayerGame.Instance;
            EnemyScenario enemy = spg.chosenEnemy;
            matchIntroView.BringIn(
                game.LocalPlayer.HeroCard.CardClass, MainSupport.playerNick, spg.currentLevel,
                enemy.hero.CardClass, enemy.scenarioType.ToString().Replace('_',' '), enemy.level);
        }
    }
	
	public IfMiniCard GetMiniCardWithID(int cardID)
	{
		// Returns null when no minicard has the ID; exceptions such as a missing component are
		// logged, and null is returned.
		try
		{
			foreach (GameObject miniCard in ifMiniCards)
			{
				IfMiniCard card = miniCard.GetComponent<IfMiniCard>();
				if (card.Card.CardID == cardID) return card;
			}
			
			// In case current action sequence has not ended.
			foreach (GameObject go in toBeDestroyed)
			{
				IfMiniCard card = go.GetComponent<IfMiniCard>();
				if (card.Card.CardID == cardID) return card;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Minicard not found");
			Debug.LogError(e.Message + "\n" + e.StackTrace);
		}
		return null;
		
	}


    ///////////////////////////////////////////////////////////////////
    // This is for online play -- this is received as as message from
    // the server when the opponent has joined the match and the game
    // begins.
    private void InitRemoteGame(
        string error, Player.PLAYER_ID playerID, int gridType, int randomSeed,
        string ownName, int ownRating, int ownHeroClass, int ownDeckSize,
        string opponentName, int opponentRating, int opponentHeroClass, int opponentDeckSize,
        int rankChangeIfWin, int rankChangeIfLose, string boardLayout)

    {
        // A null error means the server sent valid match data.
        if (error == null)
        {
            Debug.Log("Received player init message. Starting as player: " + playerID);

            RemotePlayer remotePlayer = new RemotePlayer(playerID, game, playController, ownDeckSize);
            game.SetPlayerForID(remotePlayer, playerID);
            game.LocalPlayerID = playerID;
            remotePlayer.SetHeroCardWithClass(ownHeroClass);

            Player.PLAYER_ID opponentPlayer = Game.OpponentOfPlayerID(playerID);
            RemotePlayer opposingRemotePlayer = new RemotePlayer(opponentPlayer, game, playController, opponentDeckSize);
            
			game.SetPlayerForID(opposingRemotePlayer, opponentPlayer);
            opposingRemotePlayer.SetHeroCardWithClass(opponentHeroClass);
            // The seed and both players are set before InitGrid and InitGame.
            game.RandomSeed = randomSeed;

            // Set intro screen match info from server
            matchIntroView.BringIn(ownHeroClass, ownName, ownRating,
                opponentHeroClass, opponentName, opponentRating);

            gameOverScreen.VictoryRatingChange = rankChangeIfWin;
            gameOverScreen.DefeatRatingChange = rankChangeIfLose;
            
            game.InitGrid(boardLayout);
            createGameObjects();
            SetupNodeGOs(playerID);

            game.InitGame();
            
            // If it is the opponent's turn, stay in polling mode (otherwise stop)
            if (game.PlayerIDWithTurn == game.LocalPlayerID)
            {
                ConnectionManager._StopPoll();
            }
        }
        else
        {
            Debug.LogError(error);
        }
    }

    //////////////////////////////////////////////////////////////////
    // For local multiplayer or offline AI game.
    public static void StartOfflineGame(bool onlineAI)
    {
        // -1 means no slot: the last deck chosen is played.
        StartOfflineGame(onlineAI, -1);
    }

    public static void StartOfflineGame(bool onlineAI, int deckSlot)
    {
        Game game = new Game(null, null, Game.GameType.LOCAL_AI);

        PlayController controller = new PlayController(game);
        Player.PLAYER_ID playerId = Player.PLAYER_ID.P1;
        Player.PLAYER_ID opponentId = Game.OpponentOfPlayerID(playerId);

        Player player = new Player(playerId, game, controller);
        AIOpponent opponent = new AIOpponent(opponentId, game, controller);
        // Default level, overridden by the scenario level in a single-player scenario.
        opponent.SetLevel(15);

        if (deckSlot < 0)
        {
            deckSlot = SaveManager.GetLastChosenDeck();
        }
        if (deckSlot < 0) throw new Exception("No deck chosen");

        DeckData deckData = CardStorage.Instance.GetDeck(deckSlot);
        player.SetHeroCardWithClass(deckData.heroId);
        ArrayList deck = new ArrayList();
        foreach (CardCountData cardData in deckData.cards)
        {
            // One CardInfo per copy, so a count of 3 adds three entries.
            for (int i = 0; i < cardData.count; i++)
            {
                Deck.CardInfo card = new Deck.CardInfo(cardData.cardClass);
                deck.Add(card);
            }
        }
        player.InitDeck(deck);

        if (SinglePlayerGame.gameStarted)
        {
            EnemyScenario enemy = SinglePlayerGame.Instance.chosenEnemy;

            int cardClass = enemy.hero.CardClass;
            int rating = enemy.starRating;
            ArrayList enemyDeck = CardManager.GetSingleplayerAIDeck(cardClass,rating);

            opponent.SetLevel(enemy.level);
            opponent.SetHeroCardWithClass(cardClass);
            opponent.InitDeck(enemyDeck);
        }

        game.SetPlayerForID(player, playerId);
        game.SetPlayerForID(opponent, opponentId);
        game.LocalPlayerID = playerId;

        StateMachine.ChangeState(STATES.MainGame);
    }


    //////////////////////////////////////////////////////////////////
	

	void OnDisable()
	{
		// These events are static, so the handlers must be removed or the destroyed component
		// stays subscribed.
		Node.CardPlayedOnNodeEvent -= CardPlayedOnNodeHandler;
        Creature.CreatureWasRemovedFromBoard -= HandleCreatureWasRemovedFromBoard;
        Card.CardDestroyedEvent -= CardDestroyedHandler;
		// Game.Instance may already be gone while the scene is torn down.
		if (Game.Instance != null)
		{
			Game.Instance.TurnChangedEvent -= HandleTurnChangedEvent;
		}
	}
	
	
	// Creates hardcoded grid for testing.
	private void initGrid()
	{
		// Test board stat modification...
		ArrayList effect1 = new ArrayList ();
		PlayerEffect pe1 = new PlayerEffect ();
		pe1.type = PlayerEffect.TYPE.ADDITIVE;
		pe1.pEffect = new PlayerStats (1, 1);
		effect1.Add (pe1);
		
		ArrayList effect2 = new ArrayList ();
		PlayerEffect pe2 = new PlayerEffect ();
		pe2.type = PlayerEffect.TYPE.ADDITIVE;
		pe2.pEffect = new PlayerStats (2, 1);
		effect2.Add (pe2);
		
		ArrayList effect3 = new ArrayList ();
		PlayerEffect pe3 = new PlayerEffect ();
		pe3.type = PlayerEffect.TYPE.ADDITIVE;
		pe3.pEffect = new PlayerStats (0, 1);
		effect3.Add (pe3);
		
		
		NodeStats data = new NodeStats ();
		data.deployableForP1 = true;
		data.canTarget = false;
		data.controlledBy = Node.NodeOwner.P1;
		data.deployableForOwner = true;
		
		
		ArrayList playerEffects = new ArrayList (effect2);
		data.type = NodeStats.NODE_TYPE.STRONGHOLD;
		Stronghold stronghold1 = new Stronghold (data, playerEffects);
		// The same NodeStats with the owner swapped gives the opposing stronghold.
		data.SwapOwner ();
		Stronghold stronghold2 = new Stronghold (data, playerEffects);
		
		NodeStats deployNodeData = new NodeStats ();
		deployNodeData.deployableForOwner = true;
		deployNodeData.controlledBy = Node.NodeOwner.NEUTRAL;
		deployNodeData.canTarget = true;
		deployNodeData.type = NodeStats.NODE_TYPE.DEPLOY;
		
		NodeGrid grid = game.Grid;
		NodeStats nodeData = new NodeStats ();
		nodeData.type = NodeStats.NODE_TYPE.NORMAL;
		nodeData.controlledBy = Node.NodeOwner.NEUTRAL;
		Node normalNode = new Node (nodeData, null);
		
		nodeData.type = NodeStats.NODE_TYPE.RESOURCE_1;
		Node resource1Node = new Node (nodeData, effect1);
		nodeData.type = NodeStats.NODE_TYPE.RESOURCE_2;
		Node resource2Node = new Node (nodeData, effect2);
		Node deployNormalNode = new Node (deployNodeData, effect3);
		nodeData.outOfGame = true;
		Node emptyNode = new Node (nodeData, null);
		
		// Each cell gets its own Node made from a template; each stronghold is used once and is
		// placed directly.
		grid.SetNode(0, 0, new Node(emptyNode));
		grid.SetNode(1, 0, new Node(normalNode));
		grid.SetNode(2, 0, stronghold2);
		grid.SetNode(3, 0, new Node(normalNode));
		grid.SetNode(4, 0, new Node(emptyNode));
		
		grid.SetNode(0, 1, new Node(normalNode));
		grid.SetNode(1, 1, new Node(resource1Node));
		grid.SetNode(2, 1, new Node(normalNode));
		grid.SetNode(3, 1, new Node(resource1Node));
		grid.SetNode(4, 1, new Node(normalNode));
		
		grid.SetNode(0, 2, new Node(resource2Node));
		grid.SetNode(1, 2, new Node(normalNode));
		grid.SetNode(2, 2, new Node(normalNode));
		grid.SetNode(3, 2, new Node(normalNode));
		grid.SetNode(4, 2, new Node(deployNormalNode));
		
		grid.SetNode(0, 3, new Node(normalNode));
		grid.SetNode(1, 3, new Node(resource1Node));
		grid.SetNode(2, 3, new Node(normalNode));
		grid.SetNode(3, 3, new Node(resource1Node));
		grid.SetNode(4, 3, new Node(normalNode));
		
		grid.SetNode(0, 4, new Node(emptyNode));
		grid.SetNode(1, 4, new Node(normalNode));
		grid.SetNode(2, 4, stronghold1);
		grid.SetNode(3, 4, new Node(normalNode));
		grid.SetNode(4, 4, new Node(emptyNode));
	}
	
	// Creates GameObject instances, corresponding exactly to
	// the instances created from the Game Core in the Grid at (0,0)
	private void createGameObjects()
	{
		Vector3 pos = new Vector3(0,0,0);
		GameObject nodeGO;
		UIButton button = null;
		for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				// i is the row (y) and j the column (x); rows are laid out downwards from the
				// origin.
				Node node = game.Grid.GetNode(j, i);
				nodeGO = Instantiate(nodePrefab, pos, Quaternion.identity) as GameObject;
				nodeGO.transform.parent = nodeParent.transform;
				nodeGO.transform.localPosition = pos;
				button = nodeGO.GetComponent<UIButton>();
				IfNode ifNode = nodeGO.GetComponent<IfNode>();
				
				NodeStats nodeStats = node.GetPersistentStats() as NodeStats;
				
				ifNode.SetNode(node);
				ifNodes.Add(ifNode);
				
				// Deactivate empty nodes
				pos.x += button.width + NODE_GAP;
				// pos.x has already advanced, so an out-of-game node still leaves an empty slot in
				// the layout.
				if (nodeStats.outOfGame == true)
				{
					Destroy(nodeGO);
					ifNodes.Remove(ifNode);
				}
			}
			pos.y -= button.height + NODE_GAP;
			pos.x = 0;
            // buttonWidth is kept for SetupNodeGOs, which runs after this and needs the node size.
            buttonWidth = button.width;
		}
	}

    private void SetupNodeGOs(Player.PLAYER_ID localPlayer)
    {
        // Always player 1 in the beginning, do nothing
        if (localPlayer == Player.PLAYER_ID.P1)
        {
            return;
        }

        Vector3 pos = new Vector3(0, 0, 0);
        // For P2 the grid is walked from (4,4) back to (0,0) while positions still grow from the
        // origin, turning the board half a turn. Out-of-game nodes match no IfNode but still
        // advance pos.
        for (int y = 4; y >= 0; y--)
        {
            for (int x = 4; x >= 0; x--)
            {
                Node node = game.Grid.GetNode(x, y);
                foreach (IfNode ifNode in ifNodes)
                {
                    // Matched by reference to the same Node object from game.Grid.
                    if(ifNode.node == node)
                    {
                        ifNode.gameObject.transform.localPosition = pos;
                    }
                }

                pos.x += buttonWidth + NODE_GAP;
            }
            // Rows also step by buttonWidth.
            pos.y -= buttonWidth + NODE_GAP;
            pos.x = 0;
        }
    }

	// Coming from here when the Action Flow reaches this state.
	private void CardPlayedOnNodeHandler(Card card, Node node)
	{
		bool newCard = false;
		
		GameObject minicard = null;
		
		// If minicard already exists.... (It shouldn't here).
		foreach (GameObject go in ifMiniCards)
		{
			if (go.GetComponent<IfCard>().Card.CardID == card.CardID)
			{
				minicard = go;
			}
		}
		// A minicard that already exists means the unit is moving between nodes and gets animated;
		// a new one is placed instantly.
		if (!minicard)
		{
			minicard = CardToPrefab.GetMiniCardInstance(card, true, true, true, false);
			ifMiniCards.Add(minicard);
			newCard = true;
		}
		
		GameObject nodeGO = null;
		foreach (IfNode ifNode in ifNodes)
		{
			if (ifNode.node == node)
			{
				nodeGO = ifNode.gameObject;
			}
		}
		
		// While a fight is animating, the move is queued and ExecuteDelayed runs it later; queued
		// moves always animate through MoveCreatureToNode, even for new cards.
		if (MainGameUIController.Instance.OngoingFight)
		{
			DelayedMove dmove = new DelayedMove();
			dmove.go = minicard;
			dmove.parent = nodeGO;
			delayedMoves.Add(dmove);
		}
		else
		{
			if (newCard)
			{
				minicard.transform.parent = nodeGO.transform;
				minicard.transform.localPosition = miniCardLocalPosition;
				AudioManager.Instance.PlaySfx(SFX.PlayUnitCard);
			}
			else
			{
				StartCoroutine(MoveCreatureToNode(minicard, nodeGO));
			}
		}
	}

	private void CardDestroyedHandler(Card card)
	{
		foreach (GameObject minicard in ifMiniCards)
		{
			IfCard ifCard = minicard.GetComponent<IfCard>();
			if (ifCard.Card == card)
			{
				if (MainGameUIController.Instance.OngoingFight)
				{
					// The minicard leaves ifMiniCards at once but stays in toBeDestroyed, which
					// GetMiniCardWithID still searches until ExecuteDelayed runs.
					toBeDestroyed.Add(minicard);
					
					// Prevent dragging and minicard from card controller
					AutoSpriteControlBase asb = minicard.GetComponent<AutoSpriteControlBase>();
					
					if (asb != null)
					{
						asb.CancelDrag();
					}
					asb.IsDraggable = false;
				}
				else
				{
					iTweenHelper.FadeOutGameObject(minicard, destroyedUnitFadeOutTime, 0);
					// The destroy delay equals the fade time, so the object stays alive until the
					// fade has finished.
					Destroy(minicard, destroyedUnitFadeOutTime);
					AudioManager.Instance.PlaySfx(SFX.DestroyUnit);

					// Prevent dragging and minicard from card controller
					AutoSpriteControlBase asb = minicard.GetComponent<AutoSpriteControlBase>();
					
					if (asb != null)
					{
						asb.CancelDrag();
					}
					asb.IsDraggable = false;
				}
				ifMiniCards.Remove(minicard);
				// The break is required because removing from ifMiniCards inside its own foreach
				// would make the next iteration throw InvalidOperationException; at most one
				// minicard matches a card.
				break;
			}
		}
	}
	
	private void HandleCreatureWasRemovedFromBoard (Creature critter)
	{
        IfMiniCard miniCard = GetMiniCardWithID(critter.CardID);

        // Removal from the board fades the unit out without the destroy sound.
        ifMiniCards.Remove(miniCard.gameObject);
        iTweenHelper.FadeOutGameObject(miniCard.gameObject, destroyedUnitFadeOutTime, 0);
        Destroy(miniCard.gameObject, destroyedUnitFadeOutTime);


        // Prevent dragging and minicard from card controller
        AutoSpriteControlBase asb = miniCard.GetComponent<AutoSpriteControlBase>();
        if (asb != null)
        {
            asb.CancelDrag();
        }
        asb.IsDraggable = false;

        Debug.Log("Card removed from board (not destroyed).");
    }
	
	// Called from animation, when all animation have been finsihed.
	// Just letting this finish on its own for now... But if there will be problems with
	// destroyed units affectign rearrangements later, it can be called from the came update chain.
	public void ExecuteDelayed()
	{
		// Destructions run before the queued moves, and both lists are cleared only after their
		// loops, since an ArrayList cannot change during foreach.
		foreach (GameObject go in toBeDestroyed)
		{
			AudioManager.Instance.PlaySfx(SFX.DestroyUnit);
			iTweenHelper.FadeOutGameObject(go, destroyedUnitFadeOutTime, 0);
			Destroy (go, destroyedUnitFadeOutTime);
			
			// Prevent dragging and minicard from card controller
			AutoSpriteControlBase asb = go.GetComponent<AutoSpriteControlBase>();
			
			if (asb != null)
			{
				asb.CancelDrag();
			}
			asb.IsDraggable = false;
		}
		toBeDestroyed.Clear();
		
		foreach (DelayedMove dmove in delayedMoves)
		{
			StartCoroutine(MoveCreatureToNode(dmove.go, dmove.parent));
		}
		delayedMoves.Clear();
	}
	

	IEnumerator MoveCreatureToNode(GameObject critter, GameObject node)
	{
		// ANIMATE MOVEMENT...
		AudioManager.Instance.PlaySfx(SFX.MoveUnit);
		// Reparent before the tween: "islocal" makes miniCardLocalPosition relative to the new
		// node.
		critter.transform.parent = node.transform;
		
		AutoSpriteControlBase spriteBase = critter.GetComponent<AutoSpriteControlBase>();
		// Dragging is disabled for the length of the move.
		spriteBase.IsDraggable = false;
		
		iTween.MoveTo (critter, iTween.Hash ("position", miniCardLocalPosition, "islocal", true, "time", .5f, "easetype", iTween.EaseType.easeOutSine));
		
		// The wait is 0.1 s longer than the 0.5 s tween, so dragging comes back only after the
		// unit has arrived.
		yield return new WaitForSeconds (.6f);
		
		spriteBase.IsDraggable = true;
	}
}
