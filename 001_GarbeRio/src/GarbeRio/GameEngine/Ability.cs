/*
 * Describes one card ability: its costs, trigger, usage limits and its effects on creatures,
 * players or nodes. Activate checks that the owner can pay and raises an event when a sacrifice or
 * a chosen target is still missing. Otherwise it gathers targets by targetType and passes them to
 * the matching Activate...Ability method. Each of those methods rechecks the cost, removes a spell
 * from its owner's hand, applies the effect and ends in AfterAbilityActivation. That method
 * charges untriggered abilities, applies any domination gain and consumes the sacrifice.
 * GetTargetPlayer turns targetType into the owner filter that the target gatherers share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarbeRio.GameEngine;

namespace GarbeRio.GameEngine {
    public class Ability: ICloneable {
        /// <summary>
        /// The numbers are explicit, so each name keeps its integer value; single-target types are
        /// picked by the player, while area types are gathered inside Activate.
        /// </summary>
        public enum TARGET {SELF = 1, FRIENDLY_CREATURE = 2, ENEMY_CREATURE = 3, FRIENDLY_NODE = 4, NEUTRAL_NODE = 5,
						ENEMY_NODE = 6, PLAYER = 7, OPPONENT = 8, ENEMIES_NOT_ON_A_LOCATION = 9, ADJACENT_FRIENDLIES=10, ADJACENT_ENEMIES=11,
						SINGLE_ADJACENT_FRIENDLY=12, SINGLE_ADJACENT_ENEMY=13, ALL_FRIENDLIES=14, ALL_ENEMIES=15, ADJACENT_NODES=16,
						ALL_CREATURES=17, PREVIOUS_DEPLOYED_UNIT=18, ANY_CREATURE=19, ANY_NODE=20, ALL_ADJACENT_UNITS=21, SACRIFICE_ADJACENT_UNITS=22, ADJACENT_ENEMY_NODES=23 };

        public Card card;
		public string description;
        public int resourceCost;
        public int dominationCost;
		public int dominationGain;
		public bool exhausts;
        public bool discards;
        /// <summary>
        /// Null marks an ability that is activated by hand; AfterAbilityActivation charges the cost
        /// and raises AbilityActivated only in that case.
        /// </summary>
        public GameConstants.Trigger? trigger;
		public bool oncePerTurn;
		public bool usedThisTurn;
		public bool oncePerGame;
		public bool usedThisGame;
		public bool requiresSacrifice;
		public CreatureEffect cEffect;
        public PlayerEffect pEffect;
        public NodeEffect nEffect;
        /// <summary>
        /// Must be set before Activate when requiresSacrifice is true; AfterAbilityActivation
        /// destroys it and then resets the field to null.
        /// </summary>
        public Card chosenSacrifice;
        public TARGET targetType;

		public bool AI_COPY = false;

        public static event Action<Card, Player.PLAYER_ID> AbilityActivated = delegate {};
        public static event Action<Card> TargetingRequiredEvent;
        public static event Action<Card> SacrificeRequiredEvent;
        
        public Ability(Card owner) {
			this.card = owner;
		}

        public Ability(Ability c):this(c, false) {
        }
		
		/// <summary>
		/// Copies the settings and deep-copies each effect through its copy constructor, but not
		/// card, usedThisTurn, usedThisGame or chosenSacrifice, so the copy starts unused and has
		/// no owning card until one is assigned.
		/// </summary>
		public Ability(Ability c, bool AI_copy) {
			this.AI_COPY = AI_copy;
			this.description = c.description;
			this.resourceCost = c.resourceCost;
			this.dominationCost = c.dominationCost;
			this.exhausts = c.exhausts;
            this.discards = c.discards;
			this.targetType = c.targetType;
			this.trigger = c.trigger;
			this.oncePerTurn = c.oncePerTurn;
			this.oncePerGame = c.oncePerGame;
			this.requiresSacrifice = c.requiresSacrifice;
            this.dominationGain = c.dominationGain;
			if (c.cEffect != null)
				this.cEffect = new CreatureEffect(c.cEffect);
            if (c.pEffect != null)
                this.pEffect = new PlayerEffect(c.pEffect);
            if (c.nEffect != null)
                this.nEffect = new NodeEffect(c.nEffect);
        }
		
		/// <summary>
		/// Returns false when the owner cannot pay, or when a sacrifice or target is still missing,
		/// raising the matching event in those last two cases. chosenSacrifice must be set for a
		/// later call to pass the sacrifice step, and single-target types never pass the targeting
		/// step. A type that matches no branch, such as ENEMIES_NOT_ON_A_LOCATION, returns true
		/// with no effect.
		/// </summary>
		public bool Activate() {
			// first check if the player can pay the resources
			if (!Customization.CanPlayerPay(card.Game, card.Owner, this.resourceCost, this.dominationCost)) {
				return false;
			}

            // second check if a sacrifice is required
            else if (this.requiresSacrifice && chosenSacrifice == null) {
                SacrificeRequiredEvent(this.card);
                return false;
            }
            else if (RequiresTargeting()) {
                    TargetingRequiredEvent(this.card);
                    return false;
            }
			else if (this.targetType == TARGET.ADJACENT_ENEMIES || this.targetType == TARGET.ADJACENT_FRIENDLIES
				|| this.targetType == TARGET.ALL_ADJACENT_UNITS || this.targetType == TARGET.ALL_ENEMIES
				|| this.targetType == TARGET.ALL_FRIENDLIES || this.targetType == TARGET.ALL_CREATURES
				|| this.targetType == TARGET.PREVIOUS_DEPLOYED_UNIT || this.targetType == TARGET.SACRIFICE_ADJACENT_UNITS) {
				if (! ActivateCreatureTargetedAbility()) {
					return false;
				}
			}
            else if (this.targetType == TARGET.ADJACENT_NODES || this.targetType == TARGET.ADJACENT_ENEMY_NODES) {
                if (!ActivateNodeTargetedAbility()) {
                    return false;
                }
            }
			/* used only for the AI, it has nothing to do with the GarbeRio.GameEngine */
			else if (this.targetType == TARGET.SELF) {
				System.Collections.ArrayList targets = new ArrayList ();
				targets.Add(this.card);
				ActivateCreatureAbility(targets);
			}
            else if (this.targetType == TARGET.PLAYER || this.targetType == TARGET.OPPONENT) {
                ActivatePlayerAbility();
            }
            return true;
        }

        /// <summary>
        /// Picks candidate nodes by targetType, then keeps the occupying cards owned by the
        /// GetTargetPlayer result, or every occupant when that result is null. For example,
        /// ADJACENT_ENEMIES next to two enemy cards and one friendly card passes only the two enemy
        /// cards on. The adjacency cases cast card, or chosenSacrifice, to Creature to read its
        /// HostNode.
        /// </summary>
        private bool ActivateCreatureTargetedAbility() {
			Player.PLAYER_ID? target = GetTargetPlayer();

            List<Node> targetNodes = new List<Node>(4);
            // gets target objects
            if (this.targetType == TARGET.ADJACENT_ENEMIES || this.targetType == TARGET.ADJACENT_FRIENDLIES
				|| this.targetType == TARGET.ALL_ADJACENT_UNITS) {
                targetNodes = card.Game.Grid.AdjacentNodesTo((card as Creature).HostNode);
			}
            else if (this.targetType == TARGET.SACRIFICE_ADJACENT_UNITS) {
                targetNodes = card.Game.Grid.AdjacentNodesTo((chosenSacrifice as Creature).HostNode);
            }
			else if (this.targetType == TARGET.ALL_ENEMIES || this.targetType == TARGET.ALL_FRIENDLIES
				|| this.targetType == TARGET.ALL_CREATURES) {
                targetNodes = card.Game.Grid.GetAllNodes();
			}
			else if (this.targetType == TARGET.PREVIOUS_DEPLOYED_UNIT) {
				targetNodes.Add(card.Game.PreviousUnitDeployed.HostNode);
			}

			ArrayList objects = new ArrayList();
            foreach (Node n in targetNodes) {
                if (n.Card != null &&
                    ((n.Card.Owner == target && target != null) || target == null)) {
                    objects.Add(n.Card);
                }
            }

            // activate effect on the target objects
            ActivateCreatureAbility(objects); // the total gain of resources is calculated

			return true;
        }

        /// <summary>
        /// The list is consumed: targets are taken from the front and removed until it is empty, so
        /// the caller's ArrayList is empty afterwards. Every entry is cast to Creature.
        /// </summary>
        public virtual bool ActivateCreatureAbility(ArrayList targetObjects) {
			if (!Customization.CanPlayerPay(card.Game, card.Owner, this.resourceCost, this.dominationCost)) {
				return false;
			}

			// A spell leaves its owner's hand once the cost check passes, before any effect is
			// applied.
			if (card is Spell) {
				card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
			}
			
			Creature currentTarget = null;

			// for spells with target self use an existing card effect and use card effect to its caster
			if (targetType == TARGET.SELF) {
				targetObjects = new ArrayList();
				targetObjects.Add(card);
			}
            
            while (targetObjects.Count > 0) {
                currentTarget = targetObjects[0] as Creature;
                targetObjects.RemoveAt(0);
                // For example, lengthInTurns 2 gives each target its own copy that expires
                // separately, while 0 applies the change now. Timed effects never reach the
                // destroy check below.
                if (cEffect.lengthInTurns > 0) { // if the effect is temporal, make a copy of the effect
                    // because the effect is expired and the CreatureEffect object will be destroyed
                    // we need to make a copy and pass to the Creature it affected
                    currentTarget.AddTimeLimitedEffect(new CreatureEffect(this.cEffect));
                }
                else {
					if (this.cEffect.type == CreatureEffect.TYPE.ADDITIVE) {
						currentTarget.ApplyAbilityEffectAdditive (this.cEffect.effect);
					}
					else {
						currentTarget.ApplyAbilityEffectReplacing (this.cEffect.effect);
					}
                    // When destruction is refused, the target keeps the change just applied and
                    // its node is flagged for refresh.
                    if (cEffect.destroysTarget && Customization.CanCreatureReceiveEffect(currentTarget.GetActiveStats())) {
                        currentTarget.Destroyed();
                    }
                    else {
                        currentTarget.HostNode.NeedsUpdate = true;
                        currentTarget.CheckData();
                    }
                }
            }

            AfterAbilityActivation();
            return true;
        }

        public virtual bool ActivatePlayerAbility() {
			if (!Customization.CanPlayerPay(card.Game, card.Owner, this.resourceCost, this.dominationCost)) {
				return false;
			}

			if (card is Spell) {
				card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
			}

			Player.PLAYER_ID target = card.Owner;
			if (this.targetType == TARGET.OPPONENT) {
				target = Game.OpponentOfPlayerID(card.Owner);
			}
            card.Game.PlayerWithID(target).ApplyPlayerEffect(this.pEffect, card);
            AfterAbilityActivation();
            return true;
        }

        /// <summary>
        /// Starts from the nodes next to the card's host node, drops occupied nodes when the effect
        /// asks for empty ones, then drops nodes that the target player does not control. Removal
        /// runs from the last index down, so RemoveAt never shifts entries that are still to be
        /// checked. For example, ADJACENT_ENEMY_NODES with onlyEmptyNodes set, given one empty
        /// opponent node, one occupied opponent node and one uncontrolled node, keeps only the
        /// first.
        /// </summary>
        private bool ActivateNodeTargetedAbility() {
            Player.PLAYER_ID? target = GetTargetPlayer();

            List<Node> targetNodes = new List<Node>();
            // gets target objects
            if (this.targetType == TARGET.ADJACENT_NODES || this.targetType == TARGET.ADJACENT_ENEMY_NODES) {
                targetNodes = card.Game.Grid.AdjacentNodesTo((card as Creature).HostNode);
            }

            if (nEffect.onlyEmptyNodes) {
                for (int i = targetNodes.Count - 1; i >=0; i--) {
                    if (targetNodes[i].Card != null) {
                        targetNodes.RemoveAt(i);
                    }
                }
            }
            
            for (int i = targetNodes.Count - 1; i >= 0; i--) {
                NodeStats ns = targetNodes[i].GetActiveStats() as NodeStats;
                // With a target player, keeps only nodes controlled by that player. Uncontrolled
                // nodes, where controlledBy is null, are dropped. A null target keeps every node.
                if (target != null && ((int)ns.controlledBy.GetValueOrDefault() != (int)target.Value || ns.controlledBy == null)) {
                    targetNodes.RemoveAt(i);
                }
            }
            
            ActivateNodeAbility(targetNodes); // the total gain of resources is calculated
			return true;
        }

		/// <summary>
		/// Applies the same nEffect instance to each node; an empty list still runs
		/// AfterAbilityActivation.
		/// </summary>
		public virtual bool ActivateNodeAbility(List<Node> targetObjects) {
			if (!Customization.CanPlayerPay(card.Game, card.Owner, this.resourceCost, this.dominationCost)) {
				return false;
			}

			if (card is Spell) {
				card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
			}
			
			foreach(Node n in targetObjects) {
                n.ApplyAbilityEffect(this.nEffect);
			}
            AfterAbilityActivation();
            return true;
		}

        /// <summary>
        /// The cost charge, AbilityActivated and the PRIMARY_ABILITY_USED trigger happen only for
        /// abilities with no trigger, so triggered abilities are not charged here. The event is
        /// skipped when MainSupport.AllowEvents is false.
        /// </summary>
        public void AfterAbilityActivation() {
            if (this.trigger == null) {
                Customization.PlayerUsesCardAbility(this.card);
				if (MainSupport.AllowEvents())
	                AbilityActivated(this.card, this.card.Owner);
				Customization.AbilityActivationCost(this.card.Game, this.card, this.card.Owner);
                card.Trigger(GameConstants.Trigger.PRIMARY_ABILITY_USED);
            }
			if (this.discards) {
				this.card.Destroyed();
			}
            // For example, dominationGain 3 passes 0 and 3 to CreateResourceChange and applies the
            // result to the owner; a gain of 0 or less applies nothing.
            if (this.dominationGain > 0) {
                PlayerEffect gainDomination = Customization.CreateResourceChange(0, this.dominationGain);
                card.Game.PlayerWithID(this.card.Owner).ApplyPlayerEffect(gainDomination, card);
            }
			// Both usage flags are set on every completed activation; nothing in this class clears
			// them, and copies start with them false.
			if (this.usedThisTurn == false) {
				this.usedThisTurn = true;
			}
			if (this.usedThisGame == false) {
				this.usedThisGame = true;
			}
            // The sacrifice is destroyed only after the effect, so SACRIFICE_ADJACENT_UNITS has
            // already read its host node; the field is cleared either way, so the next activation
            // asks again.
            if (requiresSacrifice && chosenSacrifice != null) {
                chosenSacrifice.Destroyed();
            }
            chosenSacrifice = null;
        }

        /// <summary>
        /// Mirrors player-specific triggers between P1 and P2 and passes the swap on to the node
        /// effect; other triggers, and a null trigger, stay unchanged.
        /// </summary>
        public void SwapOwner() {
            // swap the trigger player
            if (this.trigger == GameConstants.Trigger.START_OF_TURN_P1) {
                this.trigger = GameConstants.Trigger.START_OF_TURN_P2;
            }
            else if (this.trigger == GameConstants.Trigger.START_OF_TURN_P2) {
                this.trigger = GameConstants.Trigger.START_OF_TURN_P1;
            }
            else if (this.trigger == GameConstants.Trigger.P1_DEPLOYED_UNIT) {
                this.trigger = GameConstants.Trigger.P2_DEPLOYED_UNIT;
            }
            else if (this.trigger == GameConstants.Trigger.P2_DEPLOYED_UNIT) {
                this.trigger = GameConstants.Trigger.P1_DEPLOYED_UNIT;
            }
            else if (this.trigger == GameConstants.Trigger.P1_LOST_UNIT) {
                this.trigger = GameConstants.Trigger.P2_LOST_UNIT;
            }
            else if (this.trigger == GameConstants.Trigger.P2_LOST_UNIT) {
                this.trigger = GameConstants.Trigger.P1_LOST_UNIT;
            }
            if (nEffect != null) {
                nEffect.SwapOwner();
            }
        }

        /// <summary>
        /// Null means no owner filter: types such as ALL_CREATURES, ALL_ADJACENT_UNITS,
        /// ADJACENT_NODES, SACRIFICE_ADJACENT_UNITS and PREVIOUS_DEPLOYED_UNIT keep the cards and
        /// nodes of both players.
        /// </summary>
        public Player.PLAYER_ID? GetTargetPlayer() {
            Player.PLAYER_ID? target = null;
            if (this.targetType == TARGET.ADJACENT_FRIENDLIES || this.targetType == TARGET.ALL_FRIENDLIES
                || this.targetType == TARGET.PLAYER || this.targetType == TARGET.FRIENDLY_NODE
                || this.targetType == TARGET.FRIENDLY_CREATURE || this.targetType == TARGET.SINGLE_ADJACENT_FRIENDLY) {
                target = card.Owner;
            }
            else if (this.targetType == TARGET.ADJACENT_ENEMIES || this.targetType == TARGET.ALL_ENEMIES
                || this.targetType == TARGET.OPPONENT || this.targetType == TARGET.ENEMY_NODE
                || this.targetType == TARGET.ENEMY_CREATURE || this.targetType == TARGET.ADJACENT_ENEMY_NODES || this.targetType == TARGET.SINGLE_ADJACENT_ENEMY) {
                target = Game.OpponentOfPlayerID(card.Owner);
            }
            return target;
        }

        public bool RequiresTargeting() {
            // list of abilities that require targeting an ability needs to be targeted if it is not null
            return RequiredTargetingType() != TargetingType.None;
        }

        /// <summary>
        /// These are the single-target types that need the player's choice; Activate raises
        /// TargetingRequiredEvent for both Creature and Node results.
        /// </summary>
        public TargetingType RequiredTargetingType() {
            if (this.targetType == TARGET.ANY_CREATURE || this.targetType == TARGET.FRIENDLY_CREATURE
                || this.targetType == TARGET.ENEMY_CREATURE
                || this.targetType == TARGET.SINGLE_ADJACENT_FRIENDLY || this.targetType == TARGET.SINGLE_ADJACENT_ENEMY) {
                return TargetingType.Creature;
            }
            if (this.targetType == TARGET.FRIENDLY_NODE || this.targetType == TARGET.ENEMY_NODE || this.targetType == TARGET.NEUTRAL_NODE || this.targetType == TARGET.ANY_NODE) {
                return TargetingType.Node;
            }
            return TargetingType.None;
        }

        public enum TargetingType {
            None,Creature,Node
        }

        /// <summary>
        /// Maps targetType to a player differently from GetTargetPlayer: here ALL_CREATURES and
        /// ENEMIES_NOT_ON_A_LOCATION give the opponent, while the friendly creature and node types
        /// give null.
        /// </summary>
        public Player.PLAYER_ID? TargetsPlayer() {
            if (this.targetType == TARGET.PLAYER || this.targetType == TARGET.ALL_FRIENDLIES) {
                return card.Owner;
            }
            else if (this.targetType == TARGET.OPPONENT || this.targetType == TARGET.ENEMIES_NOT_ON_A_LOCATION
                || this.targetType == TARGET.ALL_ENEMIES || this.targetType == TARGET.ALL_CREATURES) {
                return Game.OpponentOfPlayerID(card.Owner);
            }
            return null;
        }

        /// <summary>
        /// Goes through the copy constructor with AI_COPY false, so the clone has no card and its
        /// usage flags are cleared.
        /// </summary>
        virtual public object Clone() {
            return new Ability(this);
        }
    }
}
