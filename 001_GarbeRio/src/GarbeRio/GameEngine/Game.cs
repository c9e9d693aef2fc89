using System;
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	/// <summary>
	///		Representation of all the data that composes a game state.
	/// </summary>
	public class Game
	{
		
		/// <summary>
		/// Different types of games and victories that can happen and start.
		/// </summary>
		public enum GameType
		{
			LOCAL_HOTSEAT = 0,
			LOCAL_AI = 1,
			REMOTE = 2,
			SERVER = 3,
		};
		
		public enum VictoryType
		{
			DOMINATION = 0,
			CONQUER = 1,
			FORFEIT = 2,
			TIME_OUT = 3,
			LOST_CONNECTION = 4,
		};
		
		/// <summary>
		/// 	The grid on which this game is played.
		/// </summary>
		protected NodeGrid grid;
		
		/// <summary>
		/// 	The players that are participating in this game.
		/// </summary>
		protected Player[] players = new Player[2];
		
		/// <summary>
		/// 	The ID of the player whose turn it is right now.
		/// </summary>
		protected Player.PLAYER_ID playerWithTurn;
		
		/// <summary>
		/// 	Turn number of this match.
		/// </summary>
		protected int turnNumber;
		
		/// <summary>
		/// 	Has the game ended?
		/// </summary>
		protected bool gameOver;
		
		/// <summary>
		/// 	The ID of the player that has local control in this game.
		/// </summary>
		protected Player.PLAYER_ID localPlayerID;
		
		/// <summary>
		/// 	The data that defines the way the game board is drawn on the field. From the server.
		/// </summary>
		protected string boardLayout;
		
		/// <summary>
		/// 	The game that is currently running.
		/// </summary>
		private static Game _instance;
		
		/// <summary>
		/// 	What is the game type of this game.
		/// </summary>
		protected GameType type;

		/// <summary>
		/// 	The play controller associated with this game.
		/// </summary>
		protected PlayController playController;

		/// <summary>
		/// 	The unit that was deployed previously.
		/// </summary>
		protected Creature previousUnitDeployed;
			
		/// <summary>
		/// 	All the random things have to happen from this one. For AI, this one should be synchronized from the start.
		/// </summary>
		protected Random randomizer;
		
		/// <summary>
		/// Which random seed was used to create randomizer.
		/// </summary>
		protected int randomSeed;
		
		/// <summary>
		/// Is this game strictly for AI purposes?
		/// </summary>
		public bool AI_COPY;
		
		/// <summary>
		/// 	Game has started.
		/// </summary>
		public event Action GameStarting = delegate {};
		
		/// <summary>
		/// 	The turn has changed to the other player.
		/// </summary>
		public event Action<Player.PLAYER_ID> TurnChangedEvent = delegate(Player.PLAYER_ID arg) {};
		
		/// <summary>
		/// 	The game is over, someone won.
		/// </summary>
		public event Action<Player.PLAYER_ID, VictoryType> GameOverEvent = delegate(Player.PLAYER_ID arg1, VictoryType arg2) {};
				
		/// <summary>
		/// Protected constructor that lets the child class to be a bit more careful.
		/// </summary>
		protected Game () {}
		
		/// <summary>
		/// Constuctor for a new game.
		/// </summary>
		/// <param name="p1">
		/// Player 1 data.
		/// </param>
		/// <param name="p2">
		/// Player 2 data.
		/// </param>
		/// <param name="gameType">
		/// How does this game take place.
		/// </param>
		public Game (Player p1, Player p2, GameType gameType)
		{
			// Only SERVER games may exist alongside another instance. Any other type needs Release
			// first.
			if ((_instance != null) && (gameType != GameType.SERVER)) {
				throw new InvalidOperationException ("A game has already been created");
			}
			
			// The board is always 5 by 5.
			this.grid = new NodeGrid(5, 5);
			this.players[0] = p1;
			this.players[1] = p2;
			this.type = gameType;
			
			// The seed is kept so it can be overwritten later, letting a copied game reproduce the
			// same random sequence.
			this.randomSeed = Environment.TickCount;
			this.randomizer = new Random(this.randomSeed);
						
			// A SERVER game also takes over the static instance, replacing any earlier game.
			_instance = this;
		}
		
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>
		/// 	The instance.
		/// </value>
		public static Game Instance 
		{
			get{ return _instance; }
		}
		
		/// <summary>
		/// Initializes the grid with a particular board value.
		/// </summary>
		/// <param name="boardDefinition">
		/// A string short definition of a game board. From the server.
		/// </param>
		public void InitGrid(string boardDefinition)
		{	
			this.boardLayout = boardDefinition;
			NodeGridInitializer.InitFromString(this.grid, boardDefinition);
		}
		
		/// <summary>
		/// Initializes the game.
		/// </summary>
		public void InitGame()
		{
			GameStarting();
			// Turn is set to P2 first so that ChangeTurn flips it to P1. The game therefore opens
			// on P1's turn as turn 1.
			this.playerWithTurn = Player.PLAYER_ID.P2;
			ChangeTurn();
		}
		
		/// <summary>
		/// Gets or sets the play controller.
		/// </summary>
		/// <value>
		/// The play controller.
		/// </value>
		public PlayController PlayController
		{
			get{ return this.playController; }
			set{ this.playController = value; }
		}
		
		/// <summary>
		/// Gets the randomizer.
		/// </summary>
		/// <value>
		/// 	The randomizer.
		/// </value>
		public Random Randomizer
		{
			get { return randomizer; }
		}
		
		public string BoardLayout
		{
			get{return boardLayout;}
		}
		
		public int RandomSeed
		{
			get{return randomSeed; }
			set
			{
				// SERVER games ignore a seed that is set from outside and keep their own
				// tick-based seed.
				if (type != GameType.SERVER) {
					randomSeed = value;
					randomizer = new Random(randomSeed);
				}
			}
		}
		
		public GameType Type
		{
			get{return type;}
		}
		
		public Creature PreviousUnitDeployed
		{
			get{return previousUnitDeployed;}
			set{previousUnitDeployed = value;}
		}
		
		/// <summary>
		/// Releases the instance.
		/// </summary>
		public static void Release()
		{
			if (_instance != null)
			{
				_instance.ReleaseAndClearEvents();
			}
		}
		
		/// <summary>
		/// Releases the instance and its events.
		/// </summary>
		private void ReleaseAndClearEvents()
		{
			// The events are set to null rather than to empty delegates, so raising one afterwards
			// on this object throws.
			_instance = null;
			
			GameStarting = null;
			GameOverEvent = null;
			TurnChangedEvent = null;
		}
		
		/// <summary>
		/// 	A game has ended in the way defined by victoryType or the winner.
		/// </summary>
		/// <param name="winner">
		/// ID of the winner.
		/// </param>
		/// <param name="vt">
		/// How did the game end?
		/// </param>
		public void GameOver(Player.PLAYER_ID winner, VictoryType vt)
		{
			// Only the first call counts. Later winners or victory types are ignored.
			if (gameOver) {
				return;
			}
			
			this.gameOver = true;
			
			GameOverEvent(winner, vt);
		}
		
		/// <summary>
		/// Is the game still goin, or has it ended?
		/// </summary>
		/// <returns>
		/// True if game is over.
		/// </returns>
		public bool IsGameOver()
		{
			return this.gameOver;
		}
		
		/// <summary>
		/// Changes the turn from one player to another. Calls events that start turn ending effects also.
		/// </summary>
		public void ChangeTurn()
		{
			// The game is frozen once over: the turn count and the player with the turn no longer
			// change.
			if (this.gameOver) {
				return;
			}
			
			this.turnNumber++;
			
			playerWithTurn = (playerWithTurn == Player.PLAYER_ID.P1) ? Player.PLAYER_ID.P2 : Player.PLAYER_ID.P1;
			
			// notify all cards on grid that a turn has started
			if (playerWithTurn == Player.PLAYER_ID.P1)
			{
				grid.RelayTriggerToAllCards(GameConstants.Trigger.START_OF_TURN_P1);
				// Both heroes receive the trigger named after the player whose turn is starting,
				// the same one the grid cards get.
				PlayerWithID(playerWithTurn).HeroCard.Trigger(GameConstants.Trigger.START_OF_TURN_P1);
				PlayerWithID(OpponentOfPlayerID(playerWithTurn)).HeroCard.Trigger(GameConstants.Trigger.START_OF_TURN_P1);
			}
			else
			{
				grid.RelayTriggerToAllCards(GameConstants.Trigger.START_OF_TURN_P2);
				PlayerWithID(playerWithTurn).HeroCard.Trigger(GameConstants.Trigger.START_OF_TURN_P2);
				PlayerWithID(OpponentOfPlayerID(playerWithTurn)).HeroCard.Trigger(GameConstants.Trigger.START_OF_TURN_P2);
			}
			
			// This runs after the start-of-turn triggers and before listeners are told the turn
			// changed.
			Customization.NewTurn(this, this.turnNumber);
			
			TurnChangedEvent(playerWithTurn);
			
			if (this.type == GameType.LOCAL_HOTSEAT) {
				// In hotseat play, local control follows the player with the turn.
				LocalPlayerID = this.playerWithTurn;
			}
		}
		
		/// <summary>
		/// 	Gets or sets the game grid.
		/// </summary>
		/// <value>
		/// 	The game grid.
		/// </value>
		public NodeGrid Grid {
			get { return this.grid; }
			set { this.grid = value; }
		}
		
		/// <summary>
		/// Sets the player for a particular ID and overwrites whoever it was before.
		/// </summary>
		/// <param name="player">
		/// Player object to assign.
		/// </param>
		/// <param name="pID">
		/// ID to overwrite for that player.
		/// </param>
		public void SetPlayerForID(Player player, Player.PLAYER_ID pID)
		{
			if (pID == Player.PLAYER_ID.P1) {
				players[0] = player;
			} else if (pID == Player.PLAYER_ID.P2) {
				players[1] = player;
			}
		}
		
		/// <summary>
		/// Gets the players.
		/// </summary>
		/// <value>
		/// Array of all players.
		/// </value>
		public Player[] Players {
			get{ return players; }
		}
		
		/// <summary>
		/// Gets the player ID with turn.
		/// </summary>
		/// <value>
		/// ID of the player whose turn it is right now.
		/// </value>
		public Player.PLAYER_ID PlayerIDWithTurn
		{
			get{ return playerWithTurn; }
		}
		
		/// <summary>
		/// Gets the player not with turn ID.
		/// </summary>
		/// <value>
		/// Opponent's ID of the player whose turn it is right now.
		/// </value>
		public Player.PLAYER_ID PlayerIDNotWithTurn
		{
			get { return OpponentOfPlayerID(PlayerIDWithTurn); }
		}
		
		/// <summary>
		/// Returns the player who is having a phase in the match right now
		/// </summary>
		/// <returns>
		/// 	Player with turn.
		/// </returns>
		public Player PlayerWithTurn()
		{
			if (this.playerWithTurn == Player.PLAYER_ID.P1)
			{
				return this.players[0];
			}
			else
			{
				return this.players[1];
			}
		}
	
		/// <summary>
		/// Gets or sets the ID of the local player.
		/// </summary>
		/// <value>
		/// ID of the local player.
		/// </value>
		public Player.PLAYER_ID LocalPlayerID
		{
			get { return this.localPlayerID; }
			set { this.localPlayerID = value; }
		}
		
		/// <summary>
		/// Gets the local player.
		/// </summary>
		/// <value>
		/// 	The local player.
		/// </value>
		public Player LocalPlayer
		{
			get { return this.PlayerWithID( this.LocalPlayerID ); }
		}
			
		/// <summary>
		/// 	Player object of the player opponent to the local one.
		/// </summary>
		/// <value>
		/// 	The opposing player.
		/// </value>
		public Player OpposingPlayer
		{
			get
			{
				return this.PlayerWithID( OpponentOfPlayerID( this.localPlayerID ) );
			}
		}
		
		/// <summary>
		/// Returns a player by its ID.
		/// </summary>
		/// <param name="id">
		/// ID of the player to find.
		/// </param>
		/// <returns>
		/// Player with corresponding ID
		/// </returns>
		public Player PlayerWithID(Player.PLAYER_ID id)
		{
			// Throws if a player slot is still null. Returns null if no player has the ID.
			foreach (Player p in this.players) {
				if (p.PlayerID == id) {
					return p;
				}
			}
			
			return null;
		}
				
		/// <summary>
		/// Gets the opponent.
		/// </summary>
		/// <returns>
		/// The opponent to the ID of the player you gave in.
		/// </returns>
		/// <param name='pID'>
		/// Player ID.
		/// </param>
		public static Player.PLAYER_ID OpponentOfPlayerID (Player.PLAYER_ID pID)
		{
			// Any ID other than P1 maps to P1.
			if (pID == Player.PLAYER_ID.P1) {
				return Player.PLAYER_ID.P2;
			} else {
				return Player.PLAYER_ID.P1;
			}
		} 
		
		/// <summary>
		/// Gets the turn number.
		/// </summary>
		/// <value>
		/// What turn did the game come to.
		/// </value>
		public int TurnNumber {
			get { return this.turnNumber; }
		}
		
		/// <summary>
		/// 	Calculates the utility value of the current situation in the game
		/// 	from p2 perspective. The higher the number, the more advantage p2 has over p1.
		/// </summary>
		/// <returns>
		/// A number that determines who has an advantage.
		/// </returns>
		public int EvaluationFunction()
		{
			// Positive favours P2 and negative favours P1. If either side has a unit on the enemy
			// stronghold, its 100000 outweighs the other terms.
			int score1 = SumRatingForPlayer(Player.PLAYER_ID.P1);
			int score2 = SumRatingForPlayer(Player.PLAYER_ID.P2);
			return score2 - score1;
		}
		
		/// <summary>
		/// Given a player ID calculates the rating of his or her current situation in the game.
		/// </summary>
		/// <returns>
		/// Rating number.
		/// </returns>
		/// <param name="playerID">
		/// Player ID.
		/// </param>
		public int SumRatingForPlayer(Player.PLAYER_ID playerID)
		{
			List<Creature> unitsFriendly = this.Grid.GetCreaturesForPlayer(playerID);
			int totalScore = 0;
			int totalStrScore = 0;
			
			Player playerFriendly = this.PlayerWithID(playerID);
			Node pFStronghold = playerFriendly.Stronghold;
			Player playerOther = this.PlayerWithID(Game.OpponentOfPlayerID(playerID));
			Node pOStronghold = playerOther.Stronghold;
		
			// is my Stronghold free?
			if (pFStronghold.Card == null)
			{
				// An empty own stronghold earns 3.
				totalScore += 3;	
			}
			
			if (unitsFriendly.Count == 0)
			{
				// Having no units costs 10.
				totalStrScore -= 10;
			}
			else
			{
				foreach (Creature frU in unitsFriendly)
				{
					// Each unit's current score counts triple.
					totalStrScore += frU.GetCurrentScore() * AIConfig.AI_CREATURE_TOTAL_MULTIPLIER;
					
					int dist = this.Grid.GetDistanceBetweenNodes(frU.HostNode, pOStronghold);
					// if one of my units is on the enemy Stronghold, I win without further evaluation
					if (dist == 0)
					{
						// Returns at once; points already summed and the remaining units are
						// ignored.
						return AIConfig.AI_SCORE_FOR_WINNING_MOVE;
					}
					
					// Closeness to the enemy stronghold earns 6 minus the distance. For example,
					// distance 2 gives 4, and any distance above 6 subtracts points.
					totalScore += (AIConfig.AI_DISTANCE_FROM_STRONGHOLD_COEFFICIENT - dist) * 1;
				}
			}
			
			totalScore += totalStrScore;

			int playerNodeScore = Grid.GetNodeGridScoreForPlayer(playerFriendly);
			totalScore += playerNodeScore;
			
			// Assumes the player's stats are a PlayerStats object; otherwise the cast gives null
			// and this line throws.
			int resources = ((playerFriendly.GetPlayerStats() as PlayerStats).resources).Value; 
			// Each resource is worth 4, each point of domination 1 and each hand card 2.
			totalScore += resources * AIConfig.AI_PLAYERSTATS_RESOURCE_MULTIPLIER;
			
			int domination = ((playerFriendly.GetPlayerStats() as PlayerStats).domination).Value; 
			totalScore += domination * AIConfig.AI_PLAYERSTATS_DOMINATION_MULTIPLIER;
			
			totalScore += playerFriendly.HandSize * AIConfig.AI_HANDCARD_COUNT_MULTIPLIER;

			if (Customization.HeroCanActivateAbility(playerFriendly.HeroCard))
			{
				totalScore += AIConfig.AI_HERO_ABILITY_NOT_USED_SCORE;
			}
			
			return totalScore;
		}
	}
}
