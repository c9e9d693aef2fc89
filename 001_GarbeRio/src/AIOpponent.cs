/*
 * Drives a computer-controlled player for the GarbeRio card game: a background thread searches a
 * tree of copied game states with alpha-beta pruning and leaves the chosen move in readyMoves,
 * which the main thread then applies to the live game. BeginTurn starts the search. The caller
 * polls IsAIMoveReady and then calls MakeMove, which executes one move and may start a new search
 * for the next move in the same turn. The Collect* methods fill availableMoves with every legal
 * candidate for the player they run on, including the player objects inside each game copy.
 * TransformMove maps a move built against one game's objects onto another game's cards and nodes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GarbeRio;
using GarbeRio.GameEngine;
using UnityEngine;

/// <summary>
/// A Player whose moves are chosen by search. The same class also serves as the maximizing player
/// inside each AIGameCopy, so most methods read `game` and `PlayerID` of whichever instance they
/// run on, live or copied.
/// </summary>
public class AIOpponent : GarbeRio.GameEngine.Player
{
    /// <summary>
    /// The background thread running AILoop. It is kept so StartAIthread can refuse to start a
    /// second search while one is alive.
    /// </summary>
    public System.Threading.Thread AIThread;
    /// <summary>
    /// Set when the search thread fails. MakeMoveSimple treats it as a request to end the turn
    /// instead of executing a move.
    /// </summary>
    private bool AIfinishTurn;

    /// <summary>
    /// Candidate moves gathered by the Collect* methods for this instance. It is cleared before
    /// every search, and SimulateMoves reads it on the copy's max player.
    /// </summary>
    List<AIMove> availableMoves = new List<AIMove>(8);
    /// <summary>
    /// The move picked at the search root. AddBestMove keeps at most one entry, and MakeMoveComplex
    /// consumes it from the end.
    /// </summary>
    public List<AIMove> readyMoves = new List<AIMove>(1);
    /// <summary>
    /// False while the search thread runs. It starts true, so a poll made before any search reports
    /// ready.
    /// </summary>
    bool AImoveReady = true;

    /// <summary>
    /// Only the constructor that takes a player id assigns this, so search copies built with the
    /// copy constructor never replace the live opponent here.
    /// </summary>
    public static AIOpponent Instance;

    /// <summary>
    /// The best root score seen in the current search. It is static, so all copies share it, and
    /// CollectMoves resets it to int.MinValue before each search so that the first root result
    /// always wins.
    /// </summary>
    private static int bestScore = int.MinValue;
    /// <summary>
    /// Plies searched from the root. It is static, which makes the depth apply to every instance,
    /// including the copies inside the search. It also gates the DoNothing candidate in
    /// CollectMovesSimple.
    /// </summary>
    private static int AISearchDepth;
    /// <summary>
    /// Wall-clock budget for one search, measured from startTime by isTimeLimitReached.
    /// </summary>
    private static System.TimeSpan TIMELIMIT = AIConfig.AI_TIMELIMIT;
    private static DateTime startTime;

    /// <summary>
    /// Copy constructor used when building game copies. It leaves Instance untouched.
    /// </summary>
    public AIOpponent(GarbeRio.GameEngine.Player player, Game aGame, PlayController playController, bool AI_copy) : base(player, aGame, playController, AI_copy)
    {
    }

    /// <summary>
    /// Constructor for the live opponent. It registers itself as the static Instance.
    /// </summary>
    public AIOpponent(Player.PLAYER_ID id, Game aGame, PlayController playController) : base(id, aGame, playController)
    {
        Instance = this;
    }

    /// <summary>
    /// Stores the search depth in the static AISearchDepth. With the current branches, every level
    /// gives a depth of 1.
    /// </summary>
    public void SetLevel(int level)
    {
        if(level < 10)
        {
            AISearchDepth = 1;
        }
        else 
        {
            AISearchDepth = 1;
        }

        Debug.Log("AI Level set to: " + AISearchDepth);
    }

    /// <summary>
    /// Entry point for the turn. From here the caller must poll IsAIMoveReady before calling
    /// MakeMove.
    /// </summary>
    public void BeginTurn()
    {
        StartAIthread();
    }

    /// <summary>
    /// Prepares the shared state and launches AILoop on a new thread named "AI". It throws if a
    /// previous search thread is still alive, so a second search can never write into
    /// availableMoves or readyMoves at the same time.
    /// </summary>
    private void StartAIthread()
    {
        if(AIThread != null)
        {
            if(AIThread.IsAlive)
            {
                throw new Exception("AI thread is already running!");
            }
        }

        // make sure we're busy while the AI thread is running
        AImoveReady = false;


        // Clearing availableMoves here matters because the Collect* methods only append, so
        // leftovers from the previous search would otherwise be searched again.
        AIfinishTurn = false;
        availableMoves.Clear();

        // disable main game UI while AI thread is collecting moves. this way the user can't messs with AI
        if(MainGameUIController.Instance != null) MainGameUIController.Instance.UnregisterEventHandlers(true);

        // A new Thread object is created for every search, since a finished thread cannot be
        // restarted.
        AIThread = new Thread(AILoop);
        AIThread.Name = "AI";
        AIThread.Start(); 
    }

    /// <summary>
    /// Polled by the caller. It becomes true when AILoop finishes, whether the search succeeded or
    /// threw.
    /// </summary>
    public bool IsAIMoveReady()
    {
        return AImoveReady;
    }

    /// <summary>
    /// Public move step. It always uses the search-based path; the return value is true when the AI
    /// has nothing more to do this turn.
    /// </summary>
    public bool MakeMove()
    {
        return MakeMoveComplex();
    }


    /// <summary>
    /// Applies the move chosen by the last search. It returns true when the turn is finished,
    /// meaning there is no move, execution failed, the move was DoNothing, or the game is over. It
    /// returns false after starting a new search, and in that case the caller must poll
    /// IsAIMoveReady again. Example: readyMoves holds a Deploy that succeeds, so anotherMove is
    /// true, the list becomes empty, and if the game is not over a fresh search starts and false is
    /// returned.
    /// </summary>
    public bool MakeMoveComplex()
    {
        // A null list means there is nothing to play, so the turn is reported as finished.
        if (readyMoves == null)
        {
            return true;
        }

        bool anotherMove = false;

        // When the list is empty, this block is skipped, anotherMove stays false, and the method
        // returns true below.
        if (readyMoves.Count > 0)
        {
            DebugSupport.PrintMoves(readyMoves);

            // get last move
            AIMove last = readyMoves[readyMoves.Count - 1];
            // The chosen move refers to cards and nodes of a game copy, so it is rebound to this
            // live game before PlayController acts on it.
            TransformMove(last);
            if (!ExecuteMove(last, playController))
            {
                return true;
            }

            // Any executed move other than DoNothing leads to another search, so the AI keeps
            // acting within the same turn until it picks DoNothing, a move fails, or no move is
            // found.
            anotherMove = !(last.moveType == AIMove.MoveType.DoNothing);

            readyMoves.RemoveAt(readyMoves.Count - 1);

        }

        // AddBestMove keeps at most one move, so after the removal above the list is normally
        // empty and this branch decides the result.
        if (readyMoves.Count == 0)
        {
            if (anotherMove && !game.IsGameOver())
            {
                StartAIthread();
                return false;
            }
            else
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A priority-based variant: it executes the highest-priority entry of availableMoves instead
    /// of a searched move. Its local anotherMove is true when the turn should end, meaning a failed
    /// search, no candidate, or a failed execution, and that also ends the turn through the
    /// PlayController. After a successful move it starts a new search.
    /// </summary>
    public bool MakeMoveSimple()
    {
        bool anotherMove = false;

        if (MainGameUIController.Instance != null) MainGameUIController.Instance.RegisterEventHandlers(true);

        // Set by AILoop after an exception, so the turn is ended instead of acting on partial
        // results.
        if (AIfinishTurn)
        {

            Debug.Log("- AI: end turn");
            anotherMove = true;   
        }
        else
        {
            // Returns null when no candidate has priority of at least 1, and that ends the turn.
            AIMove best = GetHighestPriorityMove(availableMoves);

            if (best != null)
            {
                anotherMove = !ExecuteMove(best, playController);
            }
            else
            {
                anotherMove = true;
            }
        }

        // Marks the turn as finished and hands the turn to the opposing player through the live
        // PlayController.
        if (anotherMove)
        {
            AIfinishTurn = true;
            playController.EndTurn(game.OpposingPlayer.PlayerID);
        }
        else
        {
            StartAIthread();
        }

        return anotherMove;
    }

    /// <summary>
    /// Executes a move without the failedOnce flag.
    /// </summary>
    private bool ExecuteMove(AIMove move, PlayController pc)
    {
        return ExecuteMove(move, pc ,false);
    }

    /// <summary>
    /// Dispatches a move to the matching PlayController action and returns whether it succeeded.
    /// When pc is null, the instance's own playController is used. DoNothing always succeeds, and
    /// an unrecognised move type returns false.
    /// </summary>
    private bool ExecuteMove(AIMove move, PlayController pc, bool failedOnce)
    {
        PlayController controller = null;
        // During the search, pc is the copy's controller, so simulated moves change only that
        // copy.
        if(pc != null)
        {
            controller = pc;
        }
        else
        {
            controller = playController;
        }

        bool success = false;

        // For ActivateAbility, a target card takes precedence over a target node, and with neither
        // the ability is activated without a target.
        switch (move.moveType)
        {
            case AIMove.MoveType.Deploy:
                success = controller.PlayCard(PlayerID, move.card, move.targetNode);
                break;

            case AIMove.MoveType.Move:
                success = controller.MoveCreature(PlayerID, move.card as Creature, move.targetNode);
                break;

            case AIMove.MoveType.ActivateAbility:
                if (move.targetCard != null)
                {
                    success = controller.ActivateAbilityWithTargetCreature(PlayerID, move.card, move.targetCard as Creature);
                }
                else if (move.targetNode != null)
                {
                    success = controller.ActivateAbilityWithTargetNode(PlayerID, move.card, move.targetNode);
                }
                else
                {
                    success = controller.ActivateAbility(PlayerID, move.card);
                }
                break;

            case AIMove.MoveType.ActivateSacrificeAbility:
                    success = controller.ActivateAbility(PlayerID, move.card);
                break;

            case AIMove.MoveType.ActivateHeroAbility:
                if(move.targetCard != null)
                {
                    success = controller.ActivateAbilityWithTargetCreature(PlayerID, move.card as Hero, move.targetCard as Creature);
                }
                else
                {
                    success = playController.ActivateAbility(PlayerID, move.card as Hero);
                }
                break;

            // DoNothing counts as a successful move, so the search can continue past it and
            // MakeMoveComplex can end the turn on it.
            case AIMove.MoveType.DoNothing:
                success = true;
                break;

            default:
                break;
        }

        return success;
    }

    /// <summary>
    /// Body of the search thread. After a half-second pause it runs CollectMoves. Any exception is
    /// logged, clears the candidates and flags the turn to end. AImoveReady is set in every case,
    /// so the polling caller is never left waiting.
    /// </summary>
    private void AILoop()
    {

        try
        {
            Thread.Sleep(500);

            CollectMoves();
        }
        catch(Exception e)
        {
            // The candidates are discarded because they may be incomplete after a failure part-way
            // through collection.
            UnityEngine.Debug.LogError("--------- AI Exception -------" + e.Message + e.Source);
            availableMoves.Clear();
            AIfinishTurn = true;
        }


        // This runs after both the normal path and the catch block, so a failed search still
        // reports ready.
        AImoveReady = true;
    }

    /// <summary>
    /// Starts one search: it copies the live game with this player as the maximizing side, resets
    /// the clock and the shared best score, and runs SimulateMoves over the full alpha-beta window.
    /// Its only output is what AddBestMove writes into readyMoves.
    /// </summary>
    void CollectMoves()
    {
        // The search works on a copy, so simulated moves never touch the live game that the UI
        // thread is showing.
        AIGameCopy copy = MakeGameCopy(game, playerID);

        // The time limit is measured from here, so the copy made above is not counted against
        // TIMELIMIT.
        startTime = System.DateTime.Now;
        int alpha = int.MinValue;
        int beta = int.MaxValue;

        // Reset for every search, because the static value from the previous search would
        // otherwise block AddBestMove.
        bestScore = alpha;

        SimulateMoves(copy, AISearchDepth, alpha, beta);   
    }

    /// <summary>
    /// Gateway function
    /// </summary>
    /// <param name="gameNode"></param>
    /// <param name="depth"></param>
    /// <param name="alpha"></param>
    /// <param name="beta"></param>
    int SimulateMoves(AIGameCopy gameNode, int depth, int alpha, int beta)
    {
        // Alpha-beta recursion. At depth 0, or when the max player has no candidates, the node is
        // scored by EvaluationFunction. Otherwise every candidate is applied to its own fresh copy
        // and scored twice: once with the same player continuing, if the move is not DoNothing,
        // and once after swapping sides and ending the turn. P2 raises alpha and P1 lowers beta.
        // At the root, P2's moves are offered to AddBestMove.
        if(depth == 0)
        {
            return gameNode.EvaluationFunction();
        }
        else
        {
            // This runs the collectors on the copy's max player, which fills that player's
            // availableMoves from the copy's own state.
            gameNode.maxPlayer.CollectMovesSimple(true);

            int movesCount = gameNode.maxPlayer.availableMoves.Count;

            // No candidates means a leaf, and the search stops here even when depth remains.
            if (movesCount == 0)
            {
                DebugSupport.Print("No available moves for AI at depth " + depth + " ------ ");
                return gameNode.EvaluationFunction();
            }

            // One copy is made per candidate up front, so each move is simulated from the same
            // parent state and no move sees another move's effects.
            AIGameCopy[] copies = new AIGameCopy[movesCount];
            for (int i = 0; i < movesCount; i++)
            {
                copies[i] = MakeGameCopy(gameNode, gameNode.maxPlayer.PlayerID);
            }


            AIMove move = null;

            // P2 is treated as the maximizing side here, and P1 as the minimizing side in the else
            // branch.
            if (gameNode.maxPlayer.PlayerID == Player.PLAYER_ID.P2)
            {
                for (int i = 0; i < movesCount; i++)
                {

                    // The move object belongs to the parent's copy. TransformMove rebinds its
                    // cards, target and node to the child copy before it is executed there.
                    move = gameNode.maxPlayer.availableMoves[i];
                    copies[i].maxPlayer.TransformMove(move);
                    SimulateMove(copies[i], move);


                    // A move other than DoNothing is first followed by more moves from the same
                    // player, one ply deeper, so chains of moves within one turn are scored.
                    if (move.moveType != AIMove.MoveType.DoNothing)
                    {
                        int score = SimulateMoves(copies[i], depth - 1, alpha, beta);

                        if (score > alpha)
                        {
                            alpha = score;
                        }

                        // Forces a garbage collection after the non-DoNothing moves at indices 0,
                        // 2, 4 and so on.
                        if (i % 2 == 0)
                        {
                            GC.Collect();
                        }
                    }

                    // The reply line: the other player becomes the max player in this copy and
                    // P2's turn is ended through the copy's controller before searching one ply
                    // deeper.
                    copies[i].SwapMaxPlayer();

                    copies[i].PlayController.EndTurn(Player.PLAYER_ID.P2);
                    int replyScore = SimulateMoves(copies[i], depth - 1, alpha, beta);

                    // Records the child, its move and its reply score in the parent node along
                    // with a label. The true flag marks the maximizing branch.
                    gameNode.AddChild(copies[i], move, replyScore, true, " : " + replyScore + ">" + alpha);


                    if (replyScore > alpha)
                    {
                        alpha = replyScore;
                    }

                    // Only at the root, meaning the depth passed in from CollectMoves, is the
                    // running alpha offered as the score of this move.
                    if (depth == AISearchDepth)
                    {
                        AddBestMove(move, alpha);
                    }

                    // Standard cutoff: once alpha reaches beta, the remaining candidates cannot
                    // change the result.
                    if (alpha >= beta)
                    {
                        break;
                    }

                    // The time check comes after each candidate, so a search over budget still
                    // returns the best value found so far.
                    if (isTimeLimitReached())
                    {
                        break;
                    }
                }

                return alpha;
            }
            else
            {
                // Minimizing branch for P1. It mirrors the P2 branch but lowers beta and never
                // calls AddBestMove.
                for (int i = 0; i < movesCount; i++)
                {
                    move = gameNode.maxPlayer.availableMoves[i];
                    // The move is stamped with P1's id before it is simulated.
                    move.playerID = Player.PLAYER_ID.P1;

                    copies[i].maxPlayer.TransformMove(move);
                    SimulateMove(copies[i], move);

                    if (move.moveType != AIMove.MoveType.DoNothing)
                    {
                        int score = SimulateMoves(copies[i], depth - 1, alpha, beta);

                        if (score < beta)
                        {
                            beta = score;
                        }
                    }

                    // P1's turn is ended in this copy so the reply is searched from the other
                    // side.
                    copies[i].SwapMaxPlayer();
                    copies[i].PlayController.EndTurn(Player.PLAYER_ID.P1);
                    int replyScore = SimulateMoves(copies[i], depth - 1, alpha, beta);

                    gameNode.AddChild(copies[i], move, replyScore, false, " : " + replyScore + "<" + beta);


                    if (replyScore < beta)
                    {
                        beta = replyScore;     
                    }


                    // Cutoff for the minimizing side, taken once beta drops to alpha or below.
                    if (beta <= alpha)
                    {
                        break;
                    }

                    if (isTimeLimitReached())
                    {
                        break;
                    }
                }

                return beta;
            }
        }
    }

    /// <summary>
    /// Keeps only the single best root move. The comparison is strict, so on equal scores the
    /// earlier move stays. Example: root scores 5, 5, 7 keep the first move, then replace it with
    /// the third.
    /// </summary>
    void AddBestMove(AIMove move, int score)
    {
        if(score > bestScore)
        {
            readyMoves.Clear();
            readyMoves.Add(move);
            bestScore = score;
        }
    }

    /// <summary>
    /// True once the time elapsed since CollectMoves set startTime exceeds TIMELIMIT.
    /// </summary>
    bool isTimeLimitReached()
    {
        if(DateTime.Now - startTime > TIMELIMIT)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Executes the move on the copy through the copy's own PlayController, which is linked back to
    /// that copy by MakeGameCopy.
    /// </summary>
    static void SimulateMove(AIGameCopy game, AIMove move)
    {
        game.maxPlayer.ExecuteMove(move, game.PlayController);
    }

    /// <summary>
    /// Use this for AI
    /// </summary>
    void CollectMovesSimple()
    {
        // Collects candidates without hero abilities or the DoNothing option.
        CollectMovesSimple(false);
    }

    /// <summary>
    /// Use this AI
    /// </summary>
    void CollectMovesSimple(bool AI)
    {
        // The order of collection decides the order of availableMoves and so the order of the
        // search. That affects pruning, and with the strict comparison in AddBestMove, which of
        // several equal-scoring moves is kept: board creatures come first, then hand cards, then
        // the hero.
        if(AI)
        {
            CollectCreatureMoveAttackAndAbilitiesMoves();
            CollectHandCardMoves();
            CollectHeroAbilityMoves();

            // DoNothing is offered only when more than one ply is searched.
            if (AISearchDepth > 1)
            {
                AddMove(AIMove.MoveType.DoNothing, null, null, null, null);
                Debug.Log("Added DoNothing move");
            }
        }
        else
        {
            CollectCreatureMoveAttackAndAbilitiesMoves();
            CollectHandCardMoves();
        }
    }

    /// <summary>
    /// Only spells and creatures in hand produce candidates. A hero card in hand throws, and on the
    /// search thread AILoop catches that and ends the turn.
    /// </summary>
    void CollectHandCardMoves()
    {
        foreach (Card card in HandCards.cards)
        {
            if (card is Spell)
            {
                CollectHandSpellMoves(card as Spell);
            }
            else if (card is Creature)
            {
                CollectDeployMoves(card as Creature);
            }
            else if(card is Hero)
            {
                throw new Exception("AI has hero card in hand - check decks for errors. card id = " + card.CardClass);
            }
        }
    }

    /// <summary>
    /// Adds a Deploy candidate for every empty node the card may be deployed to, but only after the
    /// player-level deploy check passes.
    /// </summary>
    void CollectDeployMoves(Creature card)
    {
        // The final true argument is passed to the deploy check, separate from the per-node check
        // below.
        bool prereqMet = Customization.PlayerDeploysCreature(game, PlayerID, card, true);

        if (!prereqMet)
        {
            return;
        }

        List<Node> nodes = game.Grid.GetAllNodes();

        foreach (Node node in nodes)
        {

            bool deployable = Customization.CanDeployToNode(PlayerID, card, node);

            // A node is skipped if it already holds a card, even when the deploy rule would allow
            // it.
            if (deployable && node.Card == null)
            {
                AddMove(AIMove.MoveType.Deploy, card, null, node, game.Grid);
            }
        }
    }

    /// <summary>
    /// Gates a spell in hand through cost, activation rules and the AI check, then adds candidates
    /// according to the targeting the ability needs: one per valid creature, one per valid node,
    /// one per friendly creature to sacrifice, or a single untargeted move.
    /// </summary>
    void CollectHandSpellMoves(Spell card)
    {
        // A spell without an ability produces no candidates.
        if (card.Ability == null) return;

        bool canPay = Customization.CanPlayerPay(game, card.Owner, card.Ability.resourceCost, card.Ability.dominationCost);

        if (!canPay)
        {
            return;
        }

        bool prereqMet = Customization.CanActivateSpell(game, PlayerID, card);

        if (!prereqMet || !AICheckShouldUseSpell(card))
        {
            return;
        }

        // The targeting type is checked before requiresSacrifice. A sacrificing ability that
        // targets creatures still becomes a sacrifice move, because AddAbilityMove converts it.
        if (card.Ability.RequiredTargetingType() == Ability.TargetingType.Creature)
        {
            List<Creature> targets = FindAbilityCreatureTargets(card);
            foreach (Creature target in targets)
            {
                if (Customization.ValidateAbilityTarget(game, PlayerID, card, target))
                {
                    AddAbilityMove(AIMove.MoveType.ActivateAbility, card, target);
                }
            }
        }
        else if (card.Ability.RequiredTargetingType() == Ability.TargetingType.Node)
        {
            List<Node> targets = FindAbilityNodeTargets(card);
            foreach (Node target in targets)
            {
                if (Customization.ValidateAbilityTarget(game, PlayerID, card, target))
                {
                    AddAbilityMove(AIMove.MoveType.ActivateAbility, card, null, target, game.Grid);
                }
            }
        }
        else if (card.Ability.requiresSacrifice)
        {
            // Every friendly creature is a possible sacrifice, each checked with
            // ValidateAbilityTarget.
            List<Creature> sacrificees = FindFriendlyCreatureTargets();

            foreach (Creature target in sacrificees)
            {
                if (Customization.ValidateAbilityTarget(game, PlayerID, card, target))
                {
                    AddAbilityMove(AIMove.MoveType.ActivateSacrificeAbility, card, target);
                }
            }
        }
        else
        {
            // With no targeting or sacrifice, one untargeted activation is added.
            AddAbilityMove(AIMove.MoveType.ActivateAbility, card);
        }
    }

    /// <summary>
    /// For each of this player's creatures on the grid, movement candidates are added before
    /// ability candidates.
    /// </summary>
    void CollectCreatureMoveAttackAndAbilitiesMoves()
    {
        List<Creature> creatures = game.Grid.GetCreaturesForPlayer(PlayerID);

        foreach (Creature card in creatures)
        {
            CollectMovesForCreature(card);
            CollectAbilityMovesForCreature(card);
        }
    }

    /// <summary>
    /// Adds a Move candidate for each adjacent node the creature may enter. No filtering or ranking
    /// happens here, since AICheckShouldMove accepts every node.
    /// </summary>
    void CollectMovesForCreature(Creature card)
    {
        // Exhausted creatures produce no movement candidates.
        if (((card.GetActiveStats() as CreatureStats).exhausted == true)) return;

        List<Node> adjacentNodes = game.Grid.AdjacentNodesTo(card.HostNode);

        foreach (Node node in adjacentNodes)
        {
            bool movable = Customization.CanEnterNode(card, node);

            if (movable && AICheckShouldMove(card, node))
            {
                AddMove(AIMove.MoveType.Move, card, null, node, game.Grid);
            }
        }
    }

    /// <summary>
    /// Rule-based move choice in three stages. First, a conquerable stronghold among possibleNodes
    /// is taken at maximum priority. Second, the first node held by the local player gets an attack
    /// move prioritised by the predicted fight result. Otherwise possibleNodes is reordered toward
    /// a goal. Returns true when a move was chosen or the creature should stay, and false when only
    /// the ordering changed.
    /// </summary>
    bool ChooseMovementTarget (Creature card, List<Node> possibleNodes)
    {
        bool randomMode = false;
        bool allowGoingBack = false;

        // Strongholds take precedence over everything else: the first one the creature can conquer
        // and enter wins immediately.
        foreach (Node node in possibleNodes)
        {
            if(node is Stronghold)
            {
                Stronghold sh = node as Stronghold;

                if (card.CanConquerStrongholdNode(sh) && Customization.CanEnterNode(card, sh))
                {
                    AIMove move = AddMove(AIMove.MoveType.Move, card, null, sh, game.Grid);
                    move.priority = AIMove.AI_MOVE_PRIORITY_MAX;
                    return true;
                }
            }
        }

        // Only the first occupied node owned by the local player is considered. The method returns
        // after that node whatever the predicted result.
        foreach (Node node in possibleNodes)
        {
            if (node.Card != null && node.Card.Owner == game.LocalPlayerID)
            {
                Creature enemyCard = node.Card;

                Customization.FightEventHelper h1;
                Customization.FightEventHelper h2;

                // The fight is only predicted here, with the final true argument, and the helper
                // outputs are not used.
                Customization.FIGHT_RESULT result = Customization.CheckFightResult(card, enemyCard, out h1, out h2, true);

                AIMove move = AddMove(AIMove.MoveType.Move, card, null, node, game.Grid);

                // Higher priorities win in GetHighestPriorityMove: a win ranks 80, an unfinished
                // fight or a tie 75, and a loss 30. Any other result keeps whatever priority
                // AIMove starts with.
                if(result == Customization.FIGHT_RESULT.ATTACKER_WINS)
                {
                    move.priority = 80;
                }
                else if(result == Customization.FIGHT_RESULT.NOT_OVER)
                {
                    move.priority = 75;
                }
                else if (result == Customization.FIGHT_RESULT.TIE)
                {
                    move.priority = 75;
                }
                else if (result == Customization.FIGHT_RESULT.DEFENDER_WINS)
                {
                    move.priority = 30;
                }


                return true;
            }
        }

        //Pick next node
        if ((card.GetActiveStats() as CreatureStats).canConquer == false)
        {
            // A creature that cannot conquer heads for the nearest enemy creature instead.
            List<Creature> creaturesThatCanBeConquered = FindEnemyCreatureTargets();

            List<Node> conquerTargets = new List<Node>();
            foreach (Creature creature in creaturesThatCanBeConquered)
            {
                conquerTargets.Add(creature.HostNode);
            }

            //sort nodes by closeness
            SortMovementOptions(card, conquerTargets, card.HostNode, true);

            // With no enemy creatures there is no goal, and possibleNodes is left in its original
            // order.
            if (conquerTargets.Count == 0)
            {
                return false;
            }

            //sort original possible nodes
            SortMovementOptions(card, possibleNodes, conquerTargets[0], allowGoingBack);
        }
        else if(card.Ability != null && card.Ability.pEffect != null && (card.Ability.pEffect.pEffect as PlayerStats).resources != null && (card.Ability.pEffect.pEffect as PlayerStats).resources > 0)
        {
            //resource was nodes: resource nodes are 2 steps towards / away from opponent SH. if free spot, take it. If other direction

            List<Node> preferedTargets = new List<Node>(4);

            // Creatures whose ability grants resources head for four fixed nodes near this
            // player's Stronghold.
            int startIndexX = 0;
            int startIndexY = 0;

            // Finds the grid column and row of this player's Stronghold. The row decides which
            // side of the grid the player is on.
            game.Grid.GetIndexFromReference(Stronghold, out startIndexX, out startIndexY);

            // From row 0, the targets are two rows up at two columns either side, and one row up
            // at one column either side. Example: a stronghold at (3, 0) gives (1, 2), (5, 2), (2,
            // 1) and (4, 1). From the other side, rows 3 and 4 are used instead.
            if (startIndexY == 0)
            {
                preferedTargets.Add(game.Grid.GetNode(startIndexX - 2, 2));
                preferedTargets.Add(game.Grid.GetNode(startIndexX + 2, 2));

                preferedTargets.Add(game.Grid.GetNode(startIndexX - 1, 1));
                preferedTargets.Add(game.Grid.GetNode(startIndexX + 1, 1));

            }
            else
            {
                preferedTargets.Add(game.Grid.GetNode(startIndexX - 2, 3));
                preferedTargets.Add(game.Grid.GetNode(startIndexX + 2, 3));

                preferedTargets.Add(game.Grid.GetNode(startIndexX - 1, 4));
                preferedTargets.Add(game.Grid.GetNode(startIndexX + 1, 4));
            }

           
            // Iterates backwards so RemoveAt does not shift entries that are still to be checked.
            for (int i = preferedTargets.Count - 1; i >= 0; i--)
            {
                if(preferedTargets[i].Card == card)
                {
                    possibleNodes.Clear();
                    return true;
                }

                // Nodes held by the opposing player are dropped as goals. Nodes held by other
                // friendly cards stay.
                if (preferedTargets[i].Card != null && preferedTargets[i].Card.Owner == game.OpposingPlayer.PlayerID)
                {
                    preferedTargets.RemoveAt(i);
                }
            }

            //sort nodes by closeness
            SortMovementOptions(card, preferedTargets, card.HostNode, true);

            // When every preferred node is taken by the enemy, this returns true with
            // possibleNodes unchanged.
            if (preferedTargets.Count == 0)
            {
                return true;      
            }

            //sort original possible nodes
            SortMovementOptions(card, possibleNodes, preferedTargets[0], allowGoingBack);
        }
        else if((card.GetActiveStats() as CreatureStats).strength > 2 || randomMode == true)
        {
            //pick user SH if strong
            SortMovementOptions(card, possibleNodes, game.LocalPlayer.Stronghold, allowGoingBack);
        }
        else
        {
            // A weak creature, with strength 2 or less, heads for the nearest RESOURCE_1 or
            // RESOURCE_2 node that this player does not control.
            List<Node> resourceNodesToTake = game.Grid.GetAllNodesWithCondition(n =>
             {
                 NodeStats ns = n.GetActiveStats() as NodeStats;

                     if (
                         ((ns.type == NodeStats.NODE_TYPE.RESOURCE_1 || ns.type == NodeStats.NODE_TYPE.RESOURCE_2) && ns.controlledBy != (Node.NodeOwner)PlayerID)
                     )
                 {
                     return true;
                 }


                 return false;
             }
                );

            // Starting at 99, only distances below 99 can be chosen. The strict comparison keeps
            // the first node found among equally near ones.
            Node chosenNode = null;
            int chosenDistance = 99;

            foreach (Node node in resourceNodesToTake)
            {
                int distance = game.Grid.GetDistanceBetweenNodes(node, card.HostNode);

                if (distance < chosenDistance)
                {
                    chosenNode = node;
                    chosenDistance = distance;
                }
            }

            // With no resource node left to take, the local player's Stronghold becomes the goal.
            if(chosenNode == null)
            {
                randomMode = true;
                chosenNode = game.LocalPlayer.Stronghold;
            }

            //sort original possible nodes
            SortMovementOptions(card, possibleNodes, chosenNode, allowGoingBack);
        }

        // Reached after any reordering stage, so false means possibleNodes was only sorted and no
        // move was added.
        return false;
    }

    /// <summary>
    /// Reorders possibleNodes in place by ascending distance to target. Unless allowGoingBack is
    /// set, nodes farther from target than the creature already is are removed. Example: the
    /// creature is 3 away from target, so a neighbour at 4 is removed, while neighbours at 2 and 3
    /// stay, in that order.
    /// </summary>
    void SortMovementOptions(Creature card, List<Node> possibleNodes, Node target, bool allowGoingBack)
    {
        // The creature's current distance to target is the cut-off for the removal below.
        int dist = game.Grid.GetDistanceBetweenNodes(card.HostNode, target);

        List<KeyValuePair<int, Node>> candidates = new List<KeyValuePair<int, Node>>(4);


        // Walks the list backwards, so removing an entry does not skip the next one.
        for (int i = possibleNodes.Count - 1; i >= 0; i--)
        {
            Node node = possibleNodes[i];
            int d = game.Grid.GetDistanceBetweenNodes(node, target);

            // A node at exactly the current distance is kept, since only strictly farther nodes
            // are removed.
            if (d > dist && allowGoingBack == false)
            {
                possibleNodes.RemoveAt(i);
            }
            else
            {
                KeyValuePair<int, Node> wrapper = new KeyValuePair<int, Node>(d, node);

                bool inserted = false;
                // Insertion sort: the new entry goes before the first entry with a strictly larger
                // distance. Because the input is walked backwards, equal distances end up in
                // reverse input order. Example: [A:2, B:1, C:2] becomes [B, C, A].
                for (int e = 0; e < candidates.Count; e++)
                {
                    KeyValuePair<int, Node> candidate = candidates[e];

                    if (wrapper.Key < candidate.Key)
                    {
                        candidates.Insert(e, wrapper);
                        inserted = true;
                        break;
                    }
                }

                if (!inserted)
                    candidates.Add(wrapper);
            }
        }

        // The list is rebuilt from the sorted candidates, so the caller's list object now holds
        // the new order.
        possibleNodes.Clear();

        foreach (KeyValuePair<int, Node> pair in candidates)
        {
            possibleNodes.Add(pair.Value);
        }
    }

    /// <summary>
    /// Adds ability candidates for a creature on the board. Unlike spells, there is no cost or
    /// sacrifice branch here; a sacrificing ability is still converted by AddAbilityMove.
    /// </summary>
    void CollectAbilityMovesForCreature(Card card)
    {
        // Creatures without an ability, or whose ability cannot be activated now, add nothing.
        if (card.Ability == null || !Customization.CanActivateAbility(game, PlayerID, card) || !AICheckShouldUseCreatureAbility(card as Creature))
        {
            return;
        }

        // Creature-targeted abilities add one move per valid creature, node-targeted ones add one
        // per valid node, and all others add a single untargeted move.
        if (card.Ability.RequiredTargetingType() == Ability.TargetingType.Creature)
        {
            List<Creature> targets = FindAbilityCreatureTargets(card);
            foreach (Creature target in targets)
            {
                if (Customization.ValidateAbilityTarget(game, PlayerID, card, target))
                {
                    AddAbilityMove(AIMove.MoveType.ActivateAbility, card, target);
                }
            }
        }
        else if (card.Ability.RequiredTargetingType() == Ability.TargetingType.Node)
        {
            List<Node> targets = FindAbilityNodeTargets(card);
            foreach (Node target in targets)
            {
                if (Customization.ValidateAbilityTarget(game, PlayerID, card, target))
                {
                    AddAbilityMove(AIMove.MoveType.ActivateAbility, card, null, target, game.Grid);
                }
            }
        }
        else
        {
            AddAbilityMove(AIMove.MoveType.ActivateAbility, card);
        }
    }

    /// <summary>
    /// Adds candidates for this player's hero ability. Only the hero is checked here, not hand or
    /// board cards.
    /// </summary>
    void CollectHeroAbilityMoves()
    {
        // heroCard is dereferenced without a check, so this runs only for players that have a
        // hero.
        Ability ability = heroCard.Ability;

        int resourceCost = ability.resourceCost;
        int dominationCost = ability.dominationCost;

        // The activation and cost checks cover every branch below.
        if (Customization.HeroCanActivateAbility(heroCard) && Customization.CanPlayerPay(game, PlayerID, resourceCost, dominationCost))
        {
            if (ability.RequiredTargetingType() == Ability.TargetingType.Creature)
            {
                List<Creature> targets = FindAbilityCreatureTargets(heroCard);
                foreach (Creature target in targets)
                {
                    // The activation check is repeated for each target along with target
                    // validation.
                    if (Customization.ValidateAbilityTarget(game, PlayerID, heroCard, target) && Customization.HeroCanActivateAbility(heroCard))
                    {
                        AddAbilityMove(AIMove.MoveType.ActivateHeroAbility, heroCard, target);
                    }
                }
            }
            else if (ability.requiresSacrifice)
            {
                List<Creature> sacrificees = FindFriendlyCreatureTargets();
                foreach (Creature target in sacrificees)
                {
                    if (Customization.ValidateAbilityTarget(game, PlayerID, heroCard, target))
                    {
                        AddAbilityMove(AIMove.MoveType.ActivateSacrificeAbility, heroCard, target);
                    }
                }
            }
            else
            {
                // Any other targeting type produces one move without a target.
                AddAbilityMove(AIMove.MoveType.ActivateHeroAbility, heroCard);
            }
        }
    }

    /// <summary>
    /// Picks the creature list for a targeted ability. Card classes 7, 53, 49, 74 and 78 are
    /// matched by number before the ability's targetType is consulted.
    /// </summary>
    List<Creature> FindAbilityCreatureTargets(Card card)
    {
        // Classes 7 and 53 use the HP-based filters below, and classes 49, 74 and 78 target every
        // enemy creature.
        if (card.CardClass == 7)
        {
            return FindTargetsForFeralShaman();
        }
        else if (card.CardClass == 53)
        {
            return FindTargetsForTrephination();
        }
        else if (card.CardClass == 49 || card.CardClass == 74 || card.CardClass == 78)
        {
            return FindEnemyCreatureTargets();
        }

        // Both SACRIFICE_ADJACENT_UNITS and FRIENDLY_CREATURE return every friendly creature, not
        // just adjacent ones.
        switch (card.Ability.targetType)
        {
            case Ability.TARGET.SINGLE_ADJACENT_ENEMY:
                return FindAdjacentCreatureTarget(card as Creature, false);
            case Ability.TARGET.SINGLE_ADJACENT_FRIENDLY:
                return FindAdjacentCreatureTarget(card as Creature, true);
            case Ability.TARGET.SACRIFICE_ADJACENT_UNITS:
                return FindFriendlyCreatureTargets();
            case Ability.TARGET.FRIENDLY_CREATURE:
                return FindFriendlyCreatureTargets();
            case Ability.TARGET.ENEMY_CREATURE:
                return FindEnemyCreatureTargets();
            case Ability.TARGET.ANY_CREATURE:
                return FindAnyCreatureTargets();
            // An unhandled target type is reported through DebugSupport.TNE and yields an empty
            // list, so no moves are added for it.
            default:
                DebugSupport.TNE("Creature targeting method " + card.Ability.targetType + " not implemented for card " + card.Name);
                break;
        }

        return new List<Creature>(0);
    }

    /// <summary>
    /// Picks the node list for a node-targeted ability. Class 32 uses its own filter, ANY_NODE
    /// returns the whole grid, and anything else is reported and yields an empty list.
    /// </summary>
    List<Node> FindAbilityNodeTargets(Card card)
    {
        if (card.CardClass == 32)
        {
            return FindTargetsForSidth();
        }

        switch (card.Ability.targetType)
        {
            case Ability.TARGET.ANY_NODE:
                return FindAnyNode();
            default:
                DebugSupport.TNE("Node targeting method " + card.Ability.targetType + " not implemented for card " + card.Name);
                break;
        }

        return new List<Node>(0);
    }

    /// <summary>
    /// AI:
    /// trephination: target: enemy -> hp must reach 0, friendly -> hp must reach one
    /// </summary>
    List<Creature> FindTargetsForTrephination()
    {
        // Friendly creatures qualify with more than 1 HP left and enemies with exactly 1. Example:
        // a friendly creature at 2 HP qualifies, while an enemy at 2 HP does not.
        return game.Grid.GetAllCreaturesWithCondition(delegate(Creature creature)
        {
            if (creature.Owner == PlayerID)
            {
                return creature.HPLeft > 1;
            }
            else
            {
                return creature.HPLeft  == 1;
            }
        });
    }

    /// <summary>
    /// AI: 
    /// Feral shaman: enemy cards, hp must reach 0
    /// </summary>
    List<Creature> FindTargetsForFeralShaman()
    {
        // Only enemy creatures with exactly 1 HP left qualify, and friendly creatures never do.
        return game.Grid.GetAllCreaturesWithCondition(delegate(Creature creature) 
            {
                if(creature.Owner != PlayerID)
                {
                    return creature.HPLeft == 1;
                }
                else
                {
                    return false;
                }

            });
    }
        
    List<Node> FindTargetsForSidth()
    {
        return game.Grid.GetAllNodesWithCondition(delegate(Node node)
            {
                // Matches non-stronghold nodes that aren't controlled by this player and whose
                // type isn't NORMAL.
                if(!(node is Stronghold))
                {
                    NodeStats ns = node.GetActiveStats() as NodeStats;
                    // The cast converts PlayerID to Node.NodeOwner by underlying value.
                    bool controlledByPlayer = ns.controlledBy == (Node.NodeOwner)PlayerID;
                    bool notNormal = ns.type != NodeStats.NODE_TYPE.NORMAL;

                    if(!controlledByPlayer && notNormal)
                    {
                        return true;
                    }
                }

                return false;

            });
    }

    /// <summary>
    /// Collects the creatures on nodes next to the card's host node, either this player's own
    /// (friendly) or any other owner's. Empty nodes are skipped.
    /// </summary>
    List<Creature> FindAdjacentCreatureTarget(Creature card, bool friendly)
    {
        List<Node> adjacentNodes = game.Grid.AdjacentNodesTo(card.HostNode);
        List<Creature> adjacentCreatures = new List<Creature>(4);
        foreach (Node node in adjacentNodes)
        {
            if (node.Card != null)
            {
                if (friendly && node.Card.Owner == PlayerID)
                {
                    adjacentCreatures.Add(node.Card);
                }
                else if (!friendly && node.Card.Owner != PlayerID) 
                {
                    adjacentCreatures.Add(node.Card);
                }
            }
        }

        return adjacentCreatures;
    }

    List<Node> FindAnyNode()
    {
        return game.Grid.GetAllNodes();
    }

    List<Creature> FindAnyCreatureTargets()
    {
        return game.Grid.GetAllCreatures();
    }

    List<Creature> FindEnemyCreatureTargets()
    {
        // Returns every creature of this player's opponent, as given by Game.OpponentOfPlayerID.
        return game.Grid.GetCreaturesForPlayer(Game.OpponentOfPlayerID(PlayerID));
    }

    List<Creature> FindFriendlyCreatureTargets()
    {
        return game.Grid.GetCreaturesForPlayer(PlayerID);
    }

    /// <summary>
    /// Moves whose RequiresResources is false.
    /// </summary>
    List<AIMove> FindAllFreeMoves(List<AIMove> moves)
    {
        return FindAllResourceRelatedMoves(moves, false);
    }

    List<AIMove> FindAllResourceMoves(List<AIMove> moves)
    {
        return FindAllResourceRelatedMoves(moves, true);
    }

    /// <summary>
    /// Splits moves by RequiresResources: every move lands in exactly one of the two lists returned
    /// by the wrappers above. A new list is returned and the input is left unchanged.
    /// </summary>
    List<AIMove> FindAllResourceRelatedMoves(List<AIMove> moves, bool resourcesNeeded)
    {
        List<AIMove> output = new List<AIMove>(8);

        foreach (AIMove move in moves)
        {
            bool wantsResource = move.RequiresResources();

            if (wantsResource && resourcesNeeded)
            {
                output.Add(move);
            }
            else if (!wantsResource && !resourcesNeeded)
            {
                output.Add(move);
            }
        }

        return output;
    }

    #region AI: should use

    /// <summary>
    /// Accepts every candidate, so all enterable nodes become Move candidates, and the same applies
    /// to the two checks below.
    /// </summary>
    bool AICheckShouldMove(Creature card, Node targetNode)
    {
        return true;
    }

    bool AICheckShouldUseCreatureAbility(Creature card)
    {
        return true;
    }

    bool AICheckShouldUseSpell(Spell card)
    {
        return true;
    }

    #endregion

    #region AI: move priority

    /// <summary>
    /// Sets move.priority: spells and heroes get priorities from their card class, a creature
    /// ability of class 36 gets the minimum, and everything else gets the default.
    /// </summary>
    void SetPriorityForMove(AIMove move)
    {
        int priority = AIMove.AI_MOVE_DEFAULT_PRIORITY;

        if(move.card is Spell)
        {
            priority = GetSpellPriority(move.card as Spell);
        }
        else if(move.card is Hero)
        {
            priority = GetHeroMovePriority(move.card as Hero);
        }
        else if(move.card is Creature && move.moveType == AIMove.MoveType.ActivateAbility && move.card.CardClass == 36)
        {
            priority = AIMove.AI_MOVE_PRIORITY_MIN;
        }

        move.priority = priority;
    }

    #region hero move priority

    /// <summary>
    /// Class 13 gets a fixed 45, and class 47 gets a priority from AIExtensions based on drawing 2
    /// cards, the current hand size and the cards left in the deck.
    /// </summary>
    int GetHeroMovePriority(Hero hero)
    {
        switch (hero.CardClass)
        {
            case 13:
                return 45;
            case 47:
                return AIExtensions.GetPriorityForCardDrawing(2, HandSize, deck.cards.Count);
            default:
                return AIMove.AI_MOVE_DEFAULT_PRIORITY;
        }
    }

    #endregion

    #region spell move priority

    /// <summary>
    /// Class 26 gets a card-drawing priority for 3 cards, class 52 gets the minimum priority, and
    /// all other spells get the default.
    /// </summary>
    int GetSpellPriority(Spell spell)
    {
        switch (spell.CardClass)
        {
            case 26:
                return AIExtensions.GetPriorityForCardDrawing(3, HandSize, deck.cards.Count);
            case 52:
                return AIMove.AI_MOVE_PRIORITY_MIN;
            default:
                return AIMove.AI_MOVE_DEFAULT_PRIORITY;
        }
    }

    #endregion

    /// <summary>
    /// Returns the move with the highest priority. It returns null for a null or empty list, or
    /// when every priority is below 1.
    /// </summary>
    AIMove GetHighestPriorityMove(List<AIMove> moveList)
    {
        if (moveList == null)
        {
            return null;
        }

        int best = 1;
        AIMove move = null;

        foreach (AIMove next in moveList)
        {
            // The >= comparison makes the last of several equal priorities win. Example:
            // priorities [30, 80, 80] return the third move.
            if (next.priority >= best)
            {
                best = next.priority;
                move = next;
            }
        }

        return move;
    }
     
    #endregion

    #region AI: GameCopy

    /// <summary>
    /// Builds a searchable copy of a game with its own PlayController. maxPlayerID names the side
    /// that starts as the maximizing player.
    /// </summary>
    AIGameCopy MakeGameCopy(GarbeRio.GameEngine.Game game, PLAYER_ID maxPlayerID)
    {
        PlayController copyPC = new PlayController(true);
        AIGameCopy copy = new AIGameCopy(game, copyPC, maxPlayerID);
        // The back-link makes moves executed through copyPC act on the copy rather than on the
        // original game.
        copyPC.game = copy;

        return copy;
    }

    #endregion

    #region Transformation: ai game copy uses copies of cards, must switch the references

    /// <summary>
    /// Rebinds a move built against another game, such as a search copy, to this instance's game.
    /// It swaps the hero for HeroCard, the grid for game.Grid, the card for the hand or board card
    /// with the same CardID, the target for the matching creature, and the node for the node at the
    /// same grid index. A reference with no match keeps its old object.
    /// </summary>
    void TransformMove(AIMove move)
    {
        // Any hero card becomes this player's own hero, regardless of its CardID.
        if (move.card as Hero != null)
        {
            move.card = HeroCard;
        }

        move.grid = game.Grid;

        // The friendly and enemy lists are read once, before any reference changes, and reused for
        // every lookup below.
        List<Creature> friendlyCreatures = FindFriendlyCreatureTargets();
        List<Creature> enemyCreatures = FindEnemyCreatureTargets();

        // Deploy and spell moves first look for the card among the hand cards.
        if (move.moveType == AIMove.MoveType.Deploy || move.moveType == AIMove.MoveType.ActivateAbility || move.moveType == AIMove.MoveType.ActivateSacrificeAbility)
        {
            if(HandCards.cards != null)
            {
                Card handCardForTransform = null;
                foreach (Card card in HandCards.cards)
                {
                    if (card.CardID == move.card.CardID )
                    {
                        handCardForTransform = card;
                        break;
                    }
                }

                if(handCardForTransform != null)
                {
                    move.card = handCardForTransform;
                }
            }
        }

        // ActivateAbility is looked up on the board as well, so a board creature with the same
        // CardID replaces a match found in the hand.
        if (move.moveType == AIMove.MoveType.Move || move.moveType == AIMove.MoveType.ActivateAbility)
        {
            if(friendlyCreatures != null)
            {
                foreach (Creature card in friendlyCreatures)
                {
                    if (card.CardID == move.card.CardID)
                    {
                        move.card = card;
                        break;
                    }
                }
            }
        }

        // Enemies are searched before friends, so a friendly match with the same CardID takes
        // precedence.
        if (move.targetCard != null)
        {
            foreach (Creature card in enemyCreatures)
            {
                if (card.CardID == move.targetCard.CardID)
                {
                    move.targetCard = card;
                    break;
                }
            }

            // TransformMove reads move.card.Ability below, so move.card must not be null when a
            // target card is set.
            foreach (Creature card in friendlyCreatures)
            {
                if (card.CardID == move.targetCard.CardID)
                {
                    move.targetCard = card;
                    break;
                }
            }

            // Sacrifice abilities also get chosenSacrifice reset to the rebound target.
            // AddAbilityMove overwrote the shared field for every candidate, so without this the
            // last collected candidate would be sacrificed.
            if(move.card.Ability != null && move.card.Ability.requiresSacrifice) 
            {
                foreach (Creature card in friendlyCreatures)
                {
                    if (card.CardID == move.targetCard.CardID)
                    {
                        move.card.Ability.chosenSacrifice = card;
                        break;
                    }
                }
            }
        }

        // Nodes are matched by position: the index in the move's old grid is looked up in this
        // game's grid.
        if (move.targetNode != null)
        {
            KeyValuePair<int, int> index = move.targetNode.Grid.GetIndexFromReference(move.targetNode);
            move.targetNode = game.Grid.GetNode(index.Key, index.Value);
        }
    }

    #endregion

    #region AI: move helpers

    /// <summary>
    /// Creates a candidate and appends it to availableMoves. The move is returned so callers such
    /// as ChooseMovementTarget can set its priority.
    /// </summary>
    AIMove AddMove(AIMove.MoveType moveType, Card card, Card targetCard, Node targetNode, NodeGrid grid)
    {
        AIMove move = new AIMove
        {
            moveType = moveType,
            card = card,
            targetCard = targetCard,
            targetNode = targetNode,
            grid = grid
        };

        // Candidates accumulate until StartAIthread clears the list.
        availableMoves.Add(move);
        return move;
    }

    AIMove AddMove(AIMove.MoveType moveType, Card card)
    {
        return AddMove(moveType, card, null, null, null);
    }

    AIMove AddMove(AIMove.MoveType moveType, Card card, Card targetCard)
    {
        return AddMove(moveType, card, targetCard, null, null);
    }

    AIMove AddAbilityMove(AIMove.MoveType moveType, Card card)
    {

         return AddAbilityMove(moveType, card, null, null, null);
    }

    AIMove AddAbilityMove(AIMove.MoveType moveType, Card card, Card targetCard)
    {
        return AddAbilityMove(moveType, card, targetCard, null, null);
    }

    AIMove AddAbilityMove(AIMove.MoveType moveType, Card card, Node node, NodeGrid grid)
    {
        return AddAbilityMove(moveType, card, null, node, grid);
    }

    /// <summary>
    /// Adds an ability candidate. For abilities that require a sacrifice, the move type is forced
    /// to ActivateSacrificeAbility.
    /// </summary>
    AIMove AddAbilityMove(AIMove.MoveType moveType, Card card, Card targetCard, Node node, NodeGrid grid)
    {
        if (card.Ability.requiresSacrifice )
        {

            // chosenSacrifice is stored on the card's ability object, so each candidate overwrites
            // it. TransformMove sets it again from the move's target before execution.
            card.Ability.chosenSacrifice = targetCard;

            moveType = AIMove.MoveType.ActivateSacrificeAbility;
        }

        return AddMove(moveType, card, targetCard, node, grid);
    }

    #endregion
}
