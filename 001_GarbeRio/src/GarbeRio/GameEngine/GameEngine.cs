using System;
using System.Collections;
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;

namespace GarbeRio.GameEngine {
	//-------------------------------------------------------------------------
	// Acts as an intermediary between the user and the
	// game, using the Game object as the actual model. The core game rules are
	// implemented within the Customization class.
	//-------------------------------------------------------------------------
	public class PlayController {
		/// <summary>
		/// Only this constructor registers the static instance, so the last controller built from a
		/// Game, including a RemotePlayController through base, becomes Instance.
		/// </summary>
		public PlayController (Game aGame) {
			game = aGame;
			instance = this;
		}
		/// <summary>
		/// Leaves game null and does not register as Instance.
		/// </summary>
		public PlayController (bool isAI) {
			AI_COPY = isAI;
		}

		/// <summary>
		/// Shares the same Game and copies the current event delegates. Because delegates are
		/// immutable, a handler added to the copy afterwards is not seen by the original. AI_COPY
		/// is not copied and stays false.
		/// </summary>
		public PlayController (PlayController c) {
			game = c.game;
			FightStartingEvent = c.FightStartingEvent;
			FightOverEvent = c.FightOverEvent;
			PlayerDeployedCreatureToNodeEvent = c.PlayerDeployedCreatureToNodeEvent;
			PlayerForfeitEvent = c.PlayerForfeitEvent;
		}

		//=====================================================================

		public Game game;
		private static PlayController instance;

		public static bool InstanceExists () { return instance != null; }
		public static PlayController Instance {
			get { return instance; }
		}

		public static void Release () {
			instance = null;
		}

		/// <summary>
		/// Every access builds a new copy. It throws if no Game-based controller exists or Release
		/// has cleared it.
		/// </summary>
		public static PlayController LocalInstance {
			get {
				if (instance == null) {
					throw new InvalidOperationException ("PlayController instance not created.");
				} else {
					return new PlayController (instance);
				}
			}
		}

		//=====================================================================

		public bool AI_COPY = false;

		/// <summary>
		/// Starting each event with an empty delegate lets the code raise it without a null check.
		/// </summary>
		public event Action FightStartingEvent = delegate { };
		public event Action FightOverEvent = delegate { };
		public event Action<Player.PLAYER_ID, Node> PlayerDeployedCreatureToNodeEvent = delegate { };
		public event Action<Player.PLAYER_ID> PlayerForfeitEvent = delegate { };

		//=====================================================================

		public bool PlayCard (Player.PLAYER_ID playerID, Card card, Node toNode) {
			// The card's owner must be the player whose turn it is.
			if (card.Owner != playerID || playerID != game.PlayerIDWithTurn) {
				return false;
			}

			if (card is Creature) {
				Creature critter = card as Creature;

				// A creature already on a node is moved; a creature with no host node is deployed
				// from hand.
				if (critter.HostNode != null) {
					return MoveCreature (playerID, critter, toNode);
				} else {
					return DeployCreature (playerID, critter, toNode);
				}
			} else if (card is Spell) {
				// A card that is neither Creature nor Spell returns true with no effect.
				return ActivateAbility (playerID, card);
			}

			return true;
		}

		//=====================================================================

		public virtual bool DeployCreature (Player.PLAYER_ID playerID, Creature critter, Node toNode) {
			if (critter.Owner != playerID || playerID != game.PlayerIDWithTurn) {
				return false;
			}

			// Deployment only goes onto an empty node; an occupied node falls through and returns
			// false.
			if (toNode.Card == null) {
				Customization.DEPLOYABLE_REASON reason;

				if (!Customization.CanDeployToNode (playerID, critter, toNode, out reason)) {
					return false;
				}

				// PlayerDeploysCreature is called twice, first with true and, only if that passes,
				// with false. Only the second call's result gates the state changes below.
				if (!Customization.PlayerDeploysCreature (game, playerID, critter, true)) {
					return false;
				}

				if (Customization.PlayerDeploysCreature (game, playerID, critter, false)) {
					Player player = game.PlayerWithID (playerID);
					// The order of state changes is: remove from hand, set host node, run the
					// Customization hook, fire the DEPLOYED trigger, raise the event, record
					// PreviousUnitDeployed, and relay the P1 or P2 deploy trigger to every card on
					// the grid.
					player.RemoveCardFromHand (critter);

					critter.HostNode = toNode;
					Customization.CreatureDeployedToNode (critter, toNode);
					critter.Trigger (GameConstants.Trigger.DEPLOYED);
					PlayerDeployedCreatureToNodeEvent (playerID, toNode);
					game.PreviousUnitDeployed = critter;
					GameConstants.Trigger relayTrigger = playerID == Player.PLAYER_ID.P1 ? GameConstants.Trigger.P1_DEPLOYED_UNIT : GameConstants.Trigger.P2_DEPLOYED_UNIT;
					game.Grid.RelayTriggerToAllCards (relayTrigger);
					// The creature is exhausted unless reason has the DEPLOYMENT_STYLE or
					// DEPLOYMENT_POINT bit set. For example, a reason with only DEPLOYMENT_POINT
					// set skips exhaustion.
					if ((reason & Customization.DEPLOYABLE_REASON.DEPLOYMENT_STYLE) != Customization.DEPLOYABLE_REASON.DEPLOYMENT_STYLE &&
					    (reason & Customization.DEPLOYABLE_REASON.DEPLOYMENT_POINT) != Customization.DEPLOYABLE_REASON.DEPLOYMENT_POINT) {
						Customization.ExhaustCreature (critter);
					}

					return true;
				}
			}

			return false;
		}

		//=====================================================================

		public virtual bool MoveCreature (Player.PLAYER_ID playerID, Creature critter, Node toNode) {
			if (critter.Owner != playerID || playerID != game.PlayerIDWithTurn) {
				return false;
			}

			if (!Customization.CanEnterNode (critter, toNode)) {
				return false;
			}

			Creature opponentcritter = toNode.Card;
			// Moving onto one's own creature is refused; an enemy creature on the node starts a
			// fight.
			if (opponentcritter != null && opponentcritter.Owner == playerID) {
				return false;
			}

			if (opponentcritter != null) {
				FightStartingEvent ();
				critter.Trigger (GameConstants.Trigger.ATTACKS);
				opponentcritter.Trigger (GameConstants.Trigger.ATTACKED);
				// ResolveFight takes the defender first and the attacker second.
				Customization.FIGHT_RESULT result = Customization.ResolveFight (opponentcritter, critter);
				critter.CheckData ();
				opponentcritter.CheckData ();
				// Only ATTACKER_WINS breaks out to the move code below, so the attacker takes the
				// node. NOT_OVER, DEFENDER_WINS and any other result return true with the attacker
				// left where it was, and without raising FightOverEvent.
				switch (result) {
				case Customization.FIGHT_RESULT.ATTACKER_WINS:
					critter.Trigger (GameConstants.Trigger.KILLED_ENEMY);
					critter.Trigger (GameConstants.Trigger.FIGHT_OVER);
					break;

				case Customization.FIGHT_RESULT.NOT_OVER:
					critter.Trigger (GameConstants.Trigger.FIGHT_OVER);
					opponentcritter.Trigger (GameConstants.Trigger.FIGHT_OVER);
					Customization.CreatureFinishedAttack (critter);
					return true;

				case Customization.FIGHT_RESULT.DEFENDER_WINS:
					opponentcritter.Trigger (GameConstants.Trigger.KILLED_ENEMY);
					opponentcritter.Trigger (GameConstants.Trigger.FIGHT_OVER);
					return true;

				default:
					// Any other result fires KILLED_ENEMY on both creatures and no FIGHT_OVER
					// triggers.
					critter.Trigger (GameConstants.Trigger.KILLED_ENEMY);
					opponentcritter.Trigger (GameConstants.Trigger.KILLED_ENEMY);
					return true;
				}
			}

			critter.CheckData ();
			critter.HostNode = toNode;
			Customization.CreatureMovedToNode (game, critter, toNode);
			critter.Trigger (GameConstants.Trigger.MOVED);
			FightOverEvent ();
			return true;
		}

		//=====================================================================

		public virtual bool EndTurn (Player.PLAYER_ID playerID) {
			// Only the player holding the turn can end it.
			if (game.PlayerIDWithTurn != playerID) {
				return false;
			}

			game.ChangeTurn ();
			return true;
		}

		//=====================================================================

		public virtual void Forfeit (Player.PLAYER_ID player) {
			// The event fires before the game ends, and the opponent of the forfeiting player is
			// declared the winner.
			PlayerForfeitEvent (player);
			game.GameOver (Game.OpponentOfPlayerID(player), Game.VictoryType.FORFEIT);
		}

		//=====================================================================

		public virtual bool ActivateAbility (Player.PLAYER_ID playerID, Card card) {
			if (card.Owner != playerID || playerID != game.PlayerIDWithTurn) {
				return false;
			}

			// Rule checks run before PrepareForAbilityActivation, so preparation happens only for
			// an activation that is allowed.
			if (!Customization.CanActivateAbility (game, playerID, card)) {
				return false;
			}

			if (!card.PrepareForAbilityActivation ()) {
				return false;
			}

			return card.Ability.Activate ();
		}

		//---------------------------------------------------------------------

		public virtual bool ActivateAbilityWithTargetNode (Player.PLAYER_ID playerID, Card card, Node target) {
			if (card.Owner != playerID || playerID != game.PlayerIDWithTurn) {
				return false;
			}

			if (!Customization.CanActivateAbility (game, playerID, card)) {
				return false;
			}

			if (!Customization.ValidateAbilityTarget (game, playerID, card, target)) {
				return false;
			}

			// The single target is wrapped in a one-item list because ActivateNodeAbility takes a
			// collection. The creature variant uses an ArrayList the same way.
			List<Node> nodes = new List<Node> ();
			nodes.Add (target);

			if (!card.PrepareForAbilityActivation ()) {
				return false;
			}

			return card.Ability.ActivateNodeAbility (nodes);
		}

		//---------------------------------------------------------------------

		public virtual bool ActivateAbilityWithTargetCreature (Player.PLAYER_ID playerID, Card card, Creature target) {
			if (card.Owner != playerID || playerID != game.PlayerIDWithTurn) {
				return false;
			}

			if (!Customization.CanActivateAbility (game, playerID, card)) {
				return false;
			}

			if (!Customization.ValidateAbilityTarget (game, playerID, card, target)) {
				return false;
			}

			ArrayList creatures = new ArrayList ();
			creatures.Add (target);

			if (!card.PrepareForAbilityActivation ()) {
				return false;
			}

			return card.Ability.ActivateCreatureAbility (creatures);
		}

		//=====================================================================

		public virtual bool DrawCards (Player.PLAYER_ID playerID, int howMany) {
			// Draws one card per step. A howMany of zero or less draws nothing, and the method
			// returns true either way.
			for (int i = 0; i < howMany; i++) {
				game.PlayerWithID (playerID).MoveCardFromDeckToHand ();
			}
			return true;
		}

		//---------------------------------------------------------------------

		public virtual bool DiscardCards (Player.PLAYER_ID playerID, int howMany) {
			game.PlayerWithID (playerID).DiscardFromHand (howMany);
			return true;
		}

		//=====================================================================
	}
	
	//-------------------------------------------------------------------------
	// Networked version of the PlayController.
	//-------------------------------------------------------------------------

	public class RemotePlayController : PlayController {
		public RemotePlayController (Game game) : base (game) {}

		//=====================================================================

		public override bool DeployCreature (Player.PLAYER_ID playerID, Creature critter, Node toNode) {
			// Deploying is refused while a hand refresh is pending or awaiting its reply.
			if (CardUpdateInProgress) {
				return false;
			}

			bool deployed = base.DeployCreature (playerID, critter, toNode);
			if (!deployed) {
				return false;
			}

			// The node's grid index pair is sent to the server as Key and Value.
			KeyValuePair<int, int> val = toNode.Grid.GetIndexFromReference (toNode);
			// The server's reply goes to ServerRejectedOperation, where null means accepted.
			MessageCreator._DeployCreature (new DelegateResult (ServerRejectedOperation), critter.CardID, critter.CardClass, val.Key, val.Value);
			return true;
		}

		//---------------------------------------------------------------------

		public override bool MoveCreature (Player.PLAYER_ID playerID, Creature critter, Node toNode) {
			// Unlike deploys and abilities, moves are not blocked by CardUpdateInProgress.
			bool moved = base.MoveCreature (playerID, critter, toNode);
			if (!moved) {
				return false;
			}

			KeyValuePair<int, int> val = toNode.Grid.GetIndexFromReference (toNode);
			MessageCreator._MoveCreature (new DelegateResult (ServerRejectedOperation), critter.CardID, val.Key, val.Value);
			return true;
		}

		//---------------------------------------------------------------------

		public override bool EndTurn (Player.PLAYER_ID playerID) {
			bool ended = base.EndTurn (playerID);
			if (!ended) {
				return false;
			}
			
			// After the end-turn message is sent, polling starts.
			MessageCreator._EndTurn(new DelegateResult(ServerRejectedOperation));
			MessageCreator._StartPoll();
			return true;
		}

		//---------------------------------------------------------------------

		public override void Forfeit (Player.PLAYER_ID player) {
			// The forfeit is applied locally before the message is sent.
			base.Forfeit (player);

			MessageCreator._Forfeit (new DelegateResult (ServerRejectedOperation));
		}

		//---------------------------------------------------------------------

		public override bool ActivateAbility (Player.PLAYER_ID player, Card card) {
			if (CardUpdateInProgress) {
				return false;
			}

			// The sacrifice's card id is captured before the base activation runs, and is 0 when
			// there is no chosen sacrifice.
			int sacrificeID = 0;
			if (card.Ability.chosenSacrifice != null) {
				sacrificeID = card.Ability.chosenSacrifice.CardID;
			}
			
			bool activated = base.ActivateAbility (player, card);
			if (!activated) {
				return false;
			}
			MessageCreator._ActivateAbility (new DelegateResult (ServerRejectedOperation), card.CardID, card.CardClass, sacrificeID);
			return true;
		}

		//---------------------------------------------------------------------

		public override bool ActivateAbilityWithTargetNode (Player.PLAYER_ID playerID, Card card, Node target) {
			if (CardUpdateInProgress) {
				return false;
			}

			int sacrificeID = 0;
			if (card.Ability.chosenSacrifice != null) {
				sacrificeID = card.Ability.chosenSacrifice.CardID;
			}
			
			bool activated = base.ActivateAbilityWithTargetNode (playerID, card, target);
			if (!activated) {
				return false;
			}

			KeyValuePair<int, int> val = target.Grid.GetIndexFromReference (target);
			MessageCreator._ActivateAbilityTargetNode (new DelegateResult (ServerRejectedOperation), card.CardID, card.CardClass, val.Key, val.Value, sacrificeID);
			return true;
		}

		//---------------------------------------------------------------------

		public override bool ActivateAbilityWithTargetCreature (Player.PLAYER_ID playerID, Card card, Creature target) {
			if (CardUpdateInProgress) {
				return false;
			}

			int sacrificeID = 0;
			if (card.Ability.chosenSacrifice != null) {
				sacrificeID = card.Ability.chosenSacrifice.CardID;
			}
			
			bool activated = base.ActivateAbilityWithTargetCreature (playerID, card, target);
			if (!activated) {
				return false;
			}
			MessageCreator._ActivateAbilityTargetCreature (new DelegateResult (ServerRejectedOperation), card.CardID, card.CardClass, target.CardID, sacrificeID);
			return true;
		}

		//---------------------------------------------------------------------

		public override bool DrawCards (Player.PLAYER_ID playerID, int howMany) {
			// With an empty deck nothing happens. An opponent's draw is applied locally, while a
			// local player's draw only marks the hand for a server refresh.
			Player player = game.PlayerWithID (playerID);

			if (player.DeckSize < 1) {
				return true;
			}

			if (playerID != game.LocalPlayerID) {
				base.DrawCards (playerID, howMany);
				return true;
			}
			shouldUpdateCards = true;
			return true;
		}
		
		public override bool DiscardCards (Player.PLAYER_ID playerID, int howMany) {
			// Works like DrawCards but has no deck-size check.
			if (playerID != game.LocalPlayerID) {
				base.DiscardCards (playerID, howMany);
				return true;
			}
			shouldUpdateCards = true;
			return true;
		}

	
		//---------------------------------------------------------------------
		
		bool shouldUpdateCards = false;
		bool cardsRequested = false;
		
		/// <summary>
		/// Nothing is requested until this is called, and nothing more while a request is out. The
		/// flag clears when the request is sent; CardUpdateInProgress stays true until the reply
		/// arrives.
		/// </summary>
		public void UpdateCards () {
			if (shouldUpdateCards && !cardsRequested) {
			
				MessageCreator._CurrentHand (new DelegateCards (ReceivedCardsFromServer));
				shouldUpdateCards = false;
				cardsRequested = true;
			}
		}
		
		//---------------------------------------------------------------------

		public bool CardUpdateInProgress {
			// True from the first local draw or discard until the server's reply arrives.
			get { return shouldUpdateCards || cardsRequested; }
		}
		
		//---------------------------------------------------------------------

		void ReceivedCardsFromServer (string error, CardData[] receivedCardData) {
			// Cleared first, so the error branch also allows a new request.
			cardsRequested = false;
			if (error == null) {
				// update local player's hand
				Player player = game.LocalPlayer;
				// Works on a clone of the hand. Each received id that matches a hand card removes
				// that card from the clone; ids with no match become new cards. For example, with
				// a hand of {3,5,8} and server ids {5,8,9}, card 9 is added and card 3 goes to the
				// graveyard.
				ArrayList handCards = player.HandCards.cards.Clone () as ArrayList;
				ArrayList addCards = new ArrayList ();
				
				foreach (CardData data in receivedCardData) {
					bool ignore = false;
					foreach (Card c in handCards) {
						if (data.id == c.CardID) {
							ignore = true;
							handCards.Remove (c);
							break;
						}
					}
					
					if (!ignore) {
						Deck.CardInfo newCardInfo;
						
						newCardInfo.CardID = data.id;
						newCardInfo.CardClass = data.cardClass;

						addCards.Add (newCardInfo);
					}
				}
				
				// remove leftover cards from local copy to graveyard
				foreach (Card c in handCards) {
					player.RemoveCardFromHand (c);
					player.AddToGraveyard (c);
				}

				// add received cards to deck and draw them
				player.AddCardsToDeck (addCards);
				base.DrawCards (player.PlayerID, addCards.Count);
			} else {
				// A failed hand request throws instead of retrying.
				throw new Exception ("Error receiving cards from server.");
			}
		}

		//=====================================================================
		
		public void ServerRejectedOperation (string message) {
			// Any non-null message means the server refused an action the client already applied.
			if (message != null) {
				throw new InvalidOperationException ("Client and server desynchronized: " + message);
			}
		}
	}
	
	//-------------------------------------------------------------------------
	// Destroys the target creature and gives its owner resources equal to
	// the creature's resource cost.
	//-------------------------------------------------------------------------

	public class Ability_DestroyForResources : Ability {
		public Ability_DestroyForResources (Card owner) : base(owner) {
			// The target is destroyed even in a stronghold, with a REPLACE effect that uses blank
			// stats.
			cEffect = new CreatureEffect ();
			cEffect.destroysTarget = true;
			cEffect.okIfInStronghold = true;
			cEffect.type = CreatureEffect.TYPE.REPLACE;
			cEffect.effect = new CreatureStats ();
		}

		public Ability_DestroyForResources (Ability_DestroyForResources c) : base (c) {}

		public override bool ActivateCreatureAbility (ArrayList targetObjects) {
			// Exactly one target is required; any other count returns false.
			if (targetObjects.Count != 1) {
				return false;
			}

			Creature target = targetObjects [0] as Creature;

			bool activated = base.ActivateCreatureAbility (targetObjects);

			if (activated) {
				// On success, the target's ResourceCost is given as resources to the target's
				// owner, not the caster, and the effect is kept in pEffect. For example, a cost-3
				// creature yields CreateResourceChange(3, 0).
				PlayerEffect effect = Customization.CreateResourceChange (target.ResourceCost, 0);
				this.pEffect = effect;
				card.Game.PlayerWithID (target.Owner).ApplyPlayerEffect (effect, card, false);
			}

			return activated;
		}

		public override object Clone () {
			// Cloning goes through the copy constructor.
			return new Ability_DestroyForResources (this);
		}
	}

	//-------------------------------------------------------------------------
	// Hardcoded abilities that require complex logic (if I had a script language,
	// these could be made in them instead of hardcoded to C#).
	//-------------------------------------------------------------------------
	
	public static class HardcodedAbilities {
		public enum idHardcodedAbility {
			None = 0,
			ResourcesToPower,
			Trephination,
			StealResources,
			RaidingParty,
			SacrificeGainResources,
			ReturnToOwnersHand,
			DestroyForResources,
		}

		public static Ability GetAbilityWithID (idHardcodedAbility id) {
			// Each id builds a new ability attached to a fresh Spell, while None and any unlisted
			// id return null.
			switch (id) {
				case idHardcodedAbility.ResourcesToPower:
					return new Ability_ResourcesToPower (new Spell ());

				case idHardcodedAbility.Trephination:
					return new Ability_Trephination (new Spell ());

				case idHardcodedAbility.StealResources:
					return new Ability_StealResources (new Spell ());

				case idHardcodedAbility.RaidingParty:
					return new Ability_RaidingParty (new Spell ());
					
				case idHardcodedAbility.SacrificeGainResources:
					return new Ability_SacrificeGetResources (new Spell ());

				case idHardcodedAbility.ReturnToOwnersHand:
					return new Ability_ReturnToOwnersHand (new Spell ());

				case idHardcodedAbility.DestroyForResources:
					return new Ability_DestroyForResources (new Spell ());

				default:
					return null;
			}
		}
	}
}
