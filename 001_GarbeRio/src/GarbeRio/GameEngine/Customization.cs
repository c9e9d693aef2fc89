/*
 * Implements the game's rules as static helpers that other code calls and that keep no state of
 * their own. Fights are resolved in quick, normal and slow phases, and the damage is written into
 * each creature's persistent stats. Placement, movement, targeting and ability checks read a
 * card's or node's active stats. Changes such as exhaustion, damage, node control and movement use
 * are written to persistent stats, and the touched node is flagged with NeedsUpdate. The static
 * events are raised as moves, fights and player effects happen, and move and fight events are
 * raised only when MainSupport.AllowEvents() agrees.
 */
using System;
using System.Collections.Generic;
using GarbeRio.GameEngine;
using UnityEngine;

namespace GarbeRio.GameEngine {
public class Customization
{
	/// <summary>
	/// Each value is a separate bit, so CanDeployToNode can OR several reasons into one result,
	/// e.g. DEPLOYMENT_POINT | DEPLOYMENT_EFFECT = 5.
	/// </summary>
	[Flags]
	public enum DEPLOYABLE_REASON
	{	// BITWISE ENUM !!
		NONE				= 0,
		DEPLOYMENT_POINT	= 1,
		DEPLOYMENT_STYLE	= 2,
		DEPLOYMENT_EFFECT	= 4
	}
	
	public enum FIGHT_RESULT
	{
		ATTACKER_WINS,
		DEFENDER_WINS,
		TIE,
		NOT_OVER
	}

	/// <summary>
	/// Holds the damage one creature takes in each fight phase. It is a struct, so it is passed by
	/// value, and ClampNonNegative changes only the variable it is called on.
	/// </summary>
	public struct FightEventHelper
	{
		public int quick, normal, slow;
		
		public int Total {
			get {
				return quick + normal + slow;
			}
		}

		public void ClampNonNegative(){
			if(quick < 0){
				quick = 0;
			}
			if(normal < 0){
				normal = 0;
			}
			if(slow < 0){
				slow = 0;
			}
		}
	}
	
	
	/// <summary>
	/// Each event starts with an empty handler, so raising it with no subscribers does not throw a
	/// NullReferenceException.
	/// </summary>
	public static event Action<Creature, FightEventHelper, Creature, FightEventHelper> FightEvent = (a, b, c, e) => {};
	
	public static event Action<Creature, Node, Node.NodeOwner> UnitMovedToNode = (a, b, c) => {};

	public static event Action<Player> PlayerReceivedEffectEvent = (a) => {};
	public static event Action<Player, PlayerEffect, Node> PlayerReceivedEffectFromNodeEvent = (a, b, c) => {};
	public static event Action<Player, PlayerEffect, Creature> PlayerReceivedEffectFromCreatureEvent = (a, b, c) => {};
	public static event Action<Player, PlayerEffect, Spell> PlayerReceivedEffectFromSpellEvent = (a, b, c) => {};	

	/// <summary>
	/// Runs CheckFightResult twice. The first run gives the raw damage, which ApplyFightEffects
	/// adds to damageTaken. The second run gives the damage after toughness, which is only reported
	/// through FightEvent. Both runs compute the same winner, because the winner is decided before
	/// the toughness swap.
	/// </summary>
	public static FIGHT_RESULT ResolveFight( Creature defender, Creature attacker ) {
		FightEventHelper attackerDamage, defenderDamage;
		CheckFightResult( attacker, defender, out attackerDamage, out defenderDamage, false );

		FightEventHelper attackerDamageForToughness, defenderDamageForToughness;
		FIGHT_RESULT result = CheckFightResult( attacker, defender, out attackerDamageForToughness, out defenderDamageForToughness, true );
		
		ApplyFightEffects( attacker, defender, attackerDamage, defenderDamage );
		
		if ( MainSupport.AllowEvents() ) {
			FightEvent( attacker, attackerDamageForToughness, defender, defenderDamageForToughness );
		}
		
		return result;
		
	}
	
	/// <summary>
	/// Each strike is strength plus attackBonus for the attacker, or strength plus defenseBonus for
	/// the defender. The "WithToughness" copies also subtract the target's toughness, and all
	/// values are clamped at 0. A quick strike replaces that side's normal or slow strike. Example:
	/// attacker strength 3, attackBonus 1, no first or last flags, defender toughness 1:
	/// defenderDamage.normal = 4 and the toughness-reduced value is 3.
	/// </summary>
	public static FIGHT_RESULT CheckFightResult( Creature attacker, Creature defender, out FightEventHelper attackerDamage, out FightEventHelper defenderDamage, bool accountForToughness ) {
		CreatureStats defenderStats = defender.GetActiveStats () as CreatureStats;
		CreatureStats attackerStats = attacker.GetActiveStats () as CreatureStats;
		
		bool alreadyHasQuickStrike = false;
		bool otherAlreadyHasQuickStrike = false;
		
		attackerDamage = new FightEventHelper ();
		defenderDamage = new FightEventHelper ();
		
		FightEventHelper attackerDamageWithToughness = new FightEventHelper();
		FightEventHelper defenderDamageWithToughness = new FightEventHelper();


		if (attackerStats.actsFirstWhenAttacking == true) {
			defenderDamage.quick = (attackerStats.strength ?? 0) + (attackerStats.attackBonus ?? 0);
			defenderDamageWithToughness.quick = defenderDamage.quick - (defenderStats.toughness ?? 0);

			alreadyHasQuickStrike = true;
		}

		if (defenderStats.actsFirstWhenDefending == true) {
			attackerDamage.quick = (defenderStats.strength ?? 0) + (defenderStats.defenseBonus ?? 0);
			attackerDamageWithToughness.quick = attackerDamage.quick - (attackerStats.toughness ?? 0);

			otherAlreadyHasQuickStrike = true;
		}

		// Without a quick strike, the actsLast flag decides whether the strike lands in the normal
		// phase or waits for the slow phase.
		if (alreadyHasQuickStrike == false) {
			if (attackerStats.actsLastWhenAttacking == false) {
				defenderDamage.normal = (attackerStats.strength ?? 0) + (attackerStats.attackBonus ?? 0);
				defenderDamageWithToughness.normal = defenderDamage.normal - (defenderStats.toughness ?? 0);
			}
		}
		
		if (otherAlreadyHasQuickStrike == false) {
			if (defenderStats.actsLastWhenDefending == false) {
				attackerDamage.normal = (defenderStats.strength ?? 0) + (defenderStats.defenseBonus ?? 0);
				attackerDamageWithToughness.normal = attackerDamage.normal - (attackerStats.toughness ?? 0);
			}
		}

		if (alreadyHasQuickStrike == false) {
			if (attackerStats.actsLastWhenAttacking == true) {
				defenderDamage.slow = (attackerStats.strength ?? 0) + (attackerStats.attackBonus ?? 0);
				defenderDamageWithToughness.slow = defenderDamage.slow - (defenderStats.toughness ?? 0);
			}
		}

		if (otherAlreadyHasQuickStrike == false) {
			if (defenderStats.actsLastWhenDefending == true) {
				attackerDamage.slow = (defenderStats.strength ?? 0) + (defenderStats.defenseBonus ?? 0);
				attackerDamageWithToughness.slow = attackerDamage.slow - (attackerStats.toughness ?? 0);
			}
		}
		
		// Clamping comes before the winner check, so toughness greater than a strike gives 0
		// damage instead of healing.
		defenderDamage.ClampNonNegative();
		attackerDamage.ClampNonNegative();
		
		attackerDamageWithToughness.ClampNonNegative();
		defenderDamageWithToughness.ClampNonNegative();
		
		// The winner is found from the toughness-reduced damage. As a side effect, the damage for
		// phases after the fight ends is zeroed in all four helpers.
		FIGHT_RESULT result = CheckForFightWinner( attackerStats, defenderStats, ref attackerDamage, ref defenderDamage, ref attackerDamageWithToughness, ref defenderDamageWithToughness );
		
		// Swaps in the toughness-reduced values only after the winner is known, so the result does
		// not depend on this flag.
		if(accountForToughness){
			attackerDamage = attackerDamageWithToughness;
			
			defenderDamage = defenderDamageWithToughness;
		}
		
		return result;
	}
	
	/// <summary>
	/// Health is strength + stamina - damageTaken. The toughness-reduced damage is taken away phase
	/// by phase, and the result is checked after each phase. Example: defender health 4 takes a
	/// quick strike of 5 and reaches -1, so the result is ATTACKER_WINS. Both sides' normal and
	/// slow damage are then zeroed, so the defender never strikes back.
	/// </summary>
	private static FIGHT_RESULT CheckForFightWinner( CreatureStats attacker, CreatureStats defender, ref FightEventHelper attackerDamage, ref FightEventHelper defenderDamage, ref FightEventHelper attackerDamageWT, ref FightEventHelper defenderDamageWT ) {
		FIGHT_RESULT result;

		int attackerHealth = (attacker.strength ?? 0) + (attacker.stamina ?? 0) - (attacker.damageTaken ?? 0);
		int defenderHealth = (defender.strength ?? 0) + (defender.stamina ?? 0) - (defender.damageTaken ?? 0);
		
		attackerHealth -= attackerDamageWT.quick;
		defenderHealth -= defenderDamageWT.quick;

		result = HealthsToFightResult( attackerHealth, defenderHealth );
		
		// A fight decided in the quick phase zeroes every later phase. The same is done to the raw
		// damage, so ApplyFightEffects does not apply strikes that never happened.
		if( result != FIGHT_RESULT.NOT_OVER ){
			attackerDamageWT.normal = 0;
			defenderDamageWT.normal = 0;
			attackerDamageWT.slow = 0;
			defenderDamageWT.slow = 0;
			
			attackerDamage.normal = 0;
			defenderDamage.normal = 0;
			attackerDamage.slow = 0;
			defenderDamage.slow = 0;
		}
		
		attackerHealth -= attackerDamageWT.normal;
		defenderHealth -= defenderDamageWT.normal;
		
		result = HealthsToFightResult( attackerHealth, defenderHealth );
		
		if( result != FIGHT_RESULT.NOT_OVER ){
			attackerDamageWT.slow = 0;
			defenderDamageWT.slow = 0;
			
			attackerDamage.slow = 0;
			defenderDamage.slow = 0;
		}
		
		attackerHealth -= attackerDamageWT.slow;
		defenderHealth -= defenderDamageWT.slow;
		
		// alwaysDestroys ignores the health that is left. If both sides have it, both healths are
		// 0 and the result is TIE.
		if (attacker.alwaysDestroys == true) {
			defenderHealth = 0;
		}
		if (defender.alwaysDestroys == true) {
			attackerHealth = 0;
		}
		
		result = HealthsToFightResult( attackerHealth, defenderHealth );
		
		return result;
	}
	
	/// <summary>
	/// Health at or below zero counts as defeated. Both defeated gives TIE, and neither gives
	/// NOT_OVER.
	/// </summary>
	private static FIGHT_RESULT HealthsToFightResult( int attackerHealth, int defenderHealth ) {
		FIGHT_RESULT result;
		if( attackerHealth <= 0 && defenderHealth <= 0 ){
			result = FIGHT_RESULT.TIE;
		}
		else if( attackerHealth <= 0 ){
			result = FIGHT_RESULT.DEFENDER_WINS;
		}
		else if( defenderHealth <= 0 ){
			result = FIGHT_RESULT.ATTACKER_WINS;
		}
		else {
			result = FIGHT_RESULT.NOT_OVER;
		}
		
		return result;
	}

	
	/// <summary>
	/// Adds each side's total damage to damageTaken in persistent stats through ApplyAdditive.
	/// alwaysDestroys then destroys the other creature directly, whatever its health.
	/// </summary>
	public static void ApplyFightEffects( Creature attacker, Creature defender, FightEventHelper attackerDamage, FightEventHelper defenderDamage ) {
		CreatureStats defenderPersistentStats = defender.GetPersistentStats () as CreatureStats;
		CreatureStats attackerPersistentStats = attacker.GetPersistentStats () as CreatureStats;

		CreatureStats vars = new CreatureStats();
		vars.damageTaken = attackerDamage.Total;
		attackerPersistentStats.ApplyAdditive( vars, true );

		// The same stats object is reused: only damageTaken is overwritten between the two
		// ApplyAdditive calls.
		vars.damageTaken = defenderDamage.Total;
		defenderPersistentStats.ApplyAdditive( vars, true );
		
		attacker.HostNode.NeedsUpdate = true;
		defender.HostNode.NeedsUpdate = true;
		
		if ((attacker.GetActiveStats () as CreatureStats).alwaysDestroys == true) {
			defender.Destroyed();
		}
		if ((defender.GetActiveStats () as CreatureStats).alwaysDestroys == true) {
			attacker.Destroyed();
		}
	}

	public static void CheckPlayerStatsForVictory( Game game, Player player ) {
		PlayerStats playerStats = player.GetPlayerStats () as PlayerStats;
		
		// A null domination value never wins. Reaching the constant, or going past it, ends the
		// game.
		if( playerStats.domination != null && playerStats.domination >= GameConstants.DOMINATION_POINTS_TO_WIN ){
			game.GameOver( player.PlayerID, Game.VictoryType.DOMINATION );
		}
	}
	
	// check and destroy if necessary
	public static void CheckCreatureStats( Creature critter ) {
		CreatureStats critterStats = critter.GetActiveStats () as CreatureStats;
		
		if (critterStats != null) {
			// If strength or stamina is null, the lifted sum is null and the comparison is false,
			// so the creature is not destroyed.
			if (critterStats.damageTaken != null && (critterStats.strength + critterStats.stamina) <= critterStats.damageTaken) {
				critter.Destroyed ();
			}
		}
	}
	
	public static bool IsNodeInGame( Node node ) {
		NodeStats nodeStats = node.GetActiveStats () as NodeStats;
		
		// A node counts as in the game unless outOfGame is exactly true, so null counts as in the
		// game.
		return ( nodeStats.outOfGame != true );
	}
	
	public static bool IsPermanentDeploymentLocation( Node node ) {
		NodeStats nodeStats = node.GetPersistentStats () as NodeStats;
		
		return nodeStats.deployableForOwner == true;
	}
	
	public static bool CanDeployToNode( Player.PLAYER_ID player, Creature critter, Node toNode ) {
		DEPLOYABLE_REASON reason;
		
		return CanDeployToNode( player, critter, toNode, out reason );
	}
	
	/// <summary>
	/// Reasons build up across the checks below. An occupied node still returns false, but reason
	/// keeps any flags already set.
	/// </summary>
	public static bool CanDeployToNode( Player.PLAYER_ID player, Creature critter, Node toNode, out DEPLOYABLE_REASON reason ) {
		bool deployable = false;
		
		reason = DEPLOYABLE_REASON.NONE;
		
		NodeStats tempNodeStats = toNode.GetActiveStats () as NodeStats;
		
		if( player == Player.PLAYER_ID.P1 && tempNodeStats.deployableForP1 == true ) {
			deployable = true;
			reason = reason | DEPLOYABLE_REASON.DEPLOYMENT_EFFECT;
		}
		else if( player == Player.PLAYER_ID.P2 && tempNodeStats.deployableForP2 == true ) {
			deployable = true;
			reason = reason | DEPLOYABLE_REASON.DEPLOYMENT_EFFECT;
		}
		
		// Player and owner are compared through their int values, so this relies on the two enums
		// lining up numerically.
		if( tempNodeStats.deployableForOwner == true && (int)player == (int)NodeOwner(toNode) ) {
			deployable = true;
			reason = reason | DEPLOYABLE_REASON.DEPLOYMENT_POINT;
		}
		
		// Creatures with this deployment style may also be placed next to any node the player owns
		// that is a deployment point.
		if( critter.deployment == Creature.DEPLOYMENT_STYLE.ADJACENT_TO_DEPLOYMENT ) {
			List<Node> adjacentNodes = toNode.Grid.AdjacentNodesTo( toNode );
			
			foreach( Node node in adjacentNodes ) {
				NodeStats nsOfNode = node.GetActiveStats () as NodeStats;
				
				if( nsOfNode.deployableForOwner == true && (int)player == (int)NodeOwner(node) ) {
					deployable = true;
					reason = reason | DEPLOYABLE_REASON.DEPLOYMENT_STYLE;
				}
			}
		}
		
		// Runs last, so an occupied node is refused whatever reasons were found.
		if (toNode.Card != null) {
			deployable = false;
		}
		
		return deployable;
	}
	
	public static Node.NodeOwner NodeOwner( Node node ) {
		NodeStats nodeStats = ( node.GetActiveStats () as NodeStats );
		
		// Reads the active stats, so temporary effects count. A node with no controller is
		// reported as NEUTRAL.
		return nodeStats.controlledBy ?? Node.NodeOwner.NEUTRAL;
	}
	
	public static Node.NodeOwner NodePersistentOwner( Node node ) {
		NodeStats nodeStats = ( node.GetPersistentStats () as NodeStats );
		
		// Same as NodeOwner but reads the persistent stats, ignoring temporary effects.
		return nodeStats.controlledBy ?? Node.NodeOwner.NEUTRAL;
	}
	
	
	public static bool IsNodePassableForPlayer( Node n, Player.PLAYER_ID? playerID ) {
		NodeStats nodeStats = ( n.GetActiveStats () as NodeStats );
		
		Node.NodeOwner? controlledBy = nodeStats.controlledBy;
		
		// Passable only when the node has a controller and that controller's int value equals the
		// player's. Uncontrolled nodes are not passable.
		return( controlledBy != null?(int)controlledBy == (int)playerID : false);
	}
	
	/// <summary>
	/// The checks run in order and the first failure returns false. The target must be exactly one
	/// step from the creature's current node.
	/// </summary>
	public static bool CanEnterNode( Creature critter, Node node ) {
		if (critter == null ) { return false; }
		
		CreatureStats critterStats = critter.GetActiveStats () as CreatureStats;
		
		int distanceFromCreatureToTargetNode;
		
		NodeStats nodeStats = node.GetActiveStats () as NodeStats;

		if(nodeStats.inactive == true) {
			return false;
		}		
		
		// Example: movementPoints 2 and movementPointsUsed 1 leave 1, so the move is allowed. If
		// either value is null, the lifted difference is null and this check does not block.
		if ((critterStats.movementPoints - critterStats.movementPointsUsed) < 1) {
			return false;
		}
		
		if (critterStats.exhausted == true) {
			return false;
		}
		
		if( critterStats.canMoveWhileDamaged == false ) {
			if( critterStats.damageTaken != null && critterStats.damageTaken > 0 ) {
				return false;
			}
		}
		
		if (node.Card != null && node.Card.Owner == critter.Owner) {
			return false;
		}
		
		if (critter.HostNode == null) {
			return false;
		}
		
		distanceFromCreatureToTargetNode = critter.HostNode.Grid.GetDistanceBetweenNodes (critter.HostNode, node);

		if (distanceFromCreatureToTargetNode != 1) {
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Conquering creatures take control of the node in persistent stats as soon as they are
	/// deployed.
	/// </summary>
	public static void CreatureDeployedToNode( Creature critter, Node node ) {
		CreatureStats critterStats = critter.GetActiveStats () as CreatureStats;
		
		if(critterStats.canConquer == true) {
			NodeStats nodeStats = node.GetPersistentStats () as NodeStats;

			nodeStats.controlledBy = (Node.NodeOwner?)critter.Owner;
		}

		node.NeedsUpdate = true;
	}
	
	/// <summary>
	/// The node's controller is read before this move changes it. That earlier value decides the
	/// CONQUERED trigger and is sent with UnitMovedToNode.
	/// </summary>
	public static void CreatureMovedToNode( Game game, Creature critter, Node node ) {
		if (critter.IsDestroyed) {
			return;
		}
		
		CreatureStats activeCritterStats = critter.GetActiveStats() as CreatureStats;
		
		Node.NodeOwner nodeController = NodeOwner( node );
		
		if ( MainSupport.AllowEvents() ) {
			UnitMovedToNode( critter, node, nodeController );
		}
		
		// A conquering creature entering a stronghold it does not control, or one with no
		// controller, ends the game. The early return skips the movement bookkeeping below.
		if( node is Stronghold ) {
			NodeStats nodeStats = node.GetPersistentStats() as NodeStats;
			Node.NodeOwner? nodeOwner = nodeStats.controlledBy;
			
			if( (int?)nodeOwner != (int)critter.Owner || nodeOwner == null ) {
				if( activeCritterStats.canConquer == true ) {
					game.GameOver( critter.Owner, Game.VictoryType.CONQUER );
					return;
				}
			}
		}
		
		// Fires whenever the earlier controller differs from the creature's owner, and that
		// includes neutral nodes.
		if( (int)critter.Owner != (int)nodeController ) {
			critter.Trigger( GameConstants.Trigger.CONQUERED );
		}
		
		if( activeCritterStats.canConquer == true ) {
			NodeStats nodeStats = node.GetPersistentStats() as NodeStats;
			
			nodeStats.controlledBy = (Node.NodeOwner?)critter.Owner;
		}
		
		CreatureStats persistentCritterStats = critter.GetPersistentStats() as CreatureStats;
		
		// The count grows only once it has a value; a null count stays null.
		if( persistentCritterStats.movementPointsUsed != null ) {
			persistentCritterStats.movementPointsUsed = persistentCritterStats.movementPointsUsed + 1;
		}
		
		node.NeedsUpdate = true;
		
		// Active stats are read again after the increment instead of reusing the read from the
		// start of the method, so the exhaustion check uses a fresh read.
		CreatureStats activeStatsAfterMove = critter.GetActiveStats () as CreatureStats;
		
		if( activeStatsAfterMove.movementPointsUsed != null && activeStatsAfterMove.movementPoints != null ) {
			if( activeStatsAfterMove.movementPointsUsed >= activeStatsAfterMove.movementPoints ) {
				persistentCritterStats.exhausted = true;
			}
		}

		node.NeedsUpdate = true;
	}
	
	/// <summary>
	/// Unlike ExhaustCreature, this also flags the creature's node for an update.
	/// </summary>
	public static void CreatureFinishedAttack( Creature critter ) {
		CreatureStats persistentCritterStats = critter.GetPersistentStats() as CreatureStats;
		persistentCritterStats.exhausted = true;
		
		critter.HostNode.NeedsUpdate = true;
	}
	
	public static void ExhaustCreature( Creature critter ) {
		CreatureStats persistentCritterStats = critter.GetPersistentStats() as CreatureStats;
		persistentCritterStats.exhausted = true;
	}
	
	/// <summary>
	/// Only the creatures and the hero of the player whose turn it is are refreshed. Every node's
	/// player effects then apply to that player.
	/// </summary>
	public static void NewTurn( Game game, int turnNumber ) {
		// Every node is visited. Only cards owned by the player whose turn it is are refreshed,
		// but every node then applies its player effects.
		Player playerWithTurn = game.PlayerWithTurn();
		Node n;
		Node[,] nodes = game.Grid.Nodes;
		int i, nodesX = nodes.GetLength(0), j, nodesY = nodes.GetLength(1);

		
		for( i = 0; i < nodesX; i++ ) {
			for( j = 0; j < nodesY; j++ ){ 
				n = nodes[i, j];
				
				if( n.Card != null && n.Card.Owner == playerWithTurn.PlayerID ) {
					CreatureStats persCritterStats = n.Card.GetPersistentStats () as CreatureStats;
					
					persCritterStats.exhausted = false;
					persCritterStats.movementPointsUsed = 0;
					
					if( n.Card.Ability != null ) {
						n.Card.Ability.usedThisTurn = false;
					}
					
					n.NeedsUpdate = true;
				}
				
				n.ApplyPlayerEffectsForPlayer( game, playerWithTurn );
					
				if( !(n is Stronghold) && n.Card != null ) {
					CreatureStats critterStats = n.Card.GetActiveStats () as CreatureStats;
					
					// A creature with locationBonus on a node that is not a stronghold makes the
					// node's player effects apply a second time this turn.
					if( critterStats.locationBonus == true ) {
						n.ApplyPlayerEffectsForPlayer( game, playerWithTurn );
					}
				}
				
				n.NeedsUpdate = true;
			}
		}
		
		if( playerWithTurn.HeroCard.Ability != null ) {
			playerWithTurn.HeroCard.Ability.usedThisTurn = false;
		}
		
		// Turn 1 draws 7. Turn 2 draws 1 here and 7 below, so 8 in all, and also gains 1 resource.
		// Later turns draw 1.
		if( turnNumber != 1 ) {
			game.PlayController.DrawCards( playerWithTurn.PlayerID, 1 );
		}
		
		if( turnNumber == 1 ) {
			game.PlayController.DrawCards( playerWithTurn.PlayerID, 7 );
		}
		
		if( turnNumber == 2 ) {
			game.PlayController.DrawCards( playerWithTurn.PlayerID, 7 );
			
			playerWithTurn.ApplyPlayerEffect( CreateResourceChange( 1, 0 ), playerWithTurn );
		}
	}
	
	public static void PlayerEffectApplied( Game game, Player.PLAYER_ID playerID, PlayerEffect pe, System.Object causedBy ) {
		// Game copies made for the AI raise no events.
		if (game.AI_COPY == true) {
			return;
		}

		Player player = game.PlayerWithID( playerID );
		
		// The event is chosen by the cause's type. A cause of any other type, or null, raises
		// nothing.
		if( causedBy is Node ) {
			PlayerReceivedEffectFromNodeEvent( player, pe, causedBy as Node );
		}
		else if( causedBy is Creature ) {
			PlayerReceivedEffectFromCreatureEvent( player, pe, causedBy as Creature );
		}
		else if( causedBy is Spell ) {
			PlayerReceivedEffectFromSpellEvent( player, pe, causedBy as Spell );
		}
		else if( causedBy is Player || causedBy is Hero ) {
			PlayerReceivedEffectEvent( player );
		}
	}
	
	/// <summary>
	/// Creatures are checked through a trial deployment that pays nothing. Spells go through
	/// CanActivateSpell, which changes the spell ability's resourceCost. Any other card type is
	/// unplayable. The card's own Owner is used, not the player argument.
	/// </summary>
	public static bool CanHandCardBePlayed( Game game, Card card, Player.PLAYER_ID player ) {
		bool playable = false;
		
		if( card as Creature != null ) {
			playable = Customization.PlayerDeploysCreature( game, card.Owner, card as Creature, true );
		}
		else if( card as Spell != null ) {
			playable = Customization.CanActivateSpell( game, card.Owner, card as Spell );
		}
		
		return playable;
	}
	
	public static int CardTotalResourceCost( Game game, Card card, Player.PLAYER_ID player ) {
		return card.ResourceCost + CalculateLoyaltyCost( game, card, player );
	}
	
	/// <summary>
	/// Each card of the same faction that the player has on the grid, plus a hero of that faction,
	/// cuts the loyalty cost by 1, down to 0. Example: LoyaltyCost 3, two such cards and a matching
	/// hero gives 3 - 3 = 0. With no game, the base loyalty cost is returned.
	/// </summary>
	public static int CalculateLoyaltyCost( Game game, Card card, Player.PLAYER_ID player ) {
		if( game == null ) {
			return card.LoyaltyCost;
		}
		
		int nodesWithCardAndFaction = game.Grid.NumberOfCardsOfFaction( card.Faction, player );
		
		if( game.PlayerWithID( player ).HeroCard.Faction == card.Faction) {
			nodesWithCardAndFaction++;
		}
		
		int costAfterLoyalty = card.LoyaltyCost;
		
		costAfterLoyalty -= nodesWithCardAndFaction;
		
		if( costAfterLoyalty < 0 ) { costAfterLoyalty = 0; }
		
		return costAfterLoyalty;
	}
	
	/// <summary>
	/// The total cost is turned into a negative additive resource effect. ApplyPlayerEffect then
	/// either only checks it or also applies it, depending on onlyCheckIfCanDeploy.
	/// </summary>
	public static bool PlayerDeploysCreature( Game game, Player.PLAYER_ID player, Creature critter, bool onlyCheckIfCanDeploy ) {
		if( critter == null ) {
			throw new Exception("Critter is null");
		}
		
		if( game == null ) {
			throw new Exception("Game is null");
		}
		
		int cost = critter.ResourceCost;
		
		int costAfterLoyalty = CalculateLoyaltyCost( game, critter, player );
		
		cost += costAfterLoyalty;
		
		PlayerEffect pEffect = new PlayerEffect();
		pEffect.type = PlayerEffect.TYPE.ADDITIVE;
		pEffect.pEffect = new PlayerStats( -cost, 0 );
		
		bool applied = game.PlayerWithID( player ).ApplyPlayerEffect( pEffect, critter, onlyCheckIfCanDeploy );
		
		return applied;
	}
	
	/// <summary>
	/// Only an explicit true allows targeting; null counts as false.
	/// </summary>
	public static bool CanCreatureBeTargeted( CreatureVariables critterVars ) {
		CreatureStats critterStats = critterVars as CreatureStats;
		
		if( critterStats.canBeTargeted == true ) {
			return true;
		}
		
		return false;
	}
	
	public static bool CanCreatureReceiveEffect( CreatureVariables critterVars ) {
		CreatureStats critterStats = critterVars as CreatureStats;
		
		if( critterStats.canReceiveEffects == true ) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Only abilities that exhaust have an effect, and only on creatures that are not destroyed.
	/// Heroes and spells are left unchanged.
	/// </summary>
	public static void PlayerUsesCardAbility( Card card ) {
		if( card.Ability.exhausts ) {
			if( card is Creature ) {
				if( !card.IsDestroyed ){
					CreatureStats persCritterStats = ( card as Creature ).GetPersistentStats() as CreatureStats;
					persCritterStats.exhausted = true;
					
					( card as Creature ).HostNode.NeedsUpdate = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Costs are turned into negative amounts and run as a check only, with no causing card, so
	/// nothing is paid.
	/// </summary>
	public static bool CanPlayerPay( Game game, Player.PLAYER_ID playerID, int resources, int domination ) {
		PlayerEffect resourceChange = CreateResourceChange( -resources, -domination );
		return game.PlayerWithID( playerID ).ApplyPlayerEffect( resourceChange, null, true );
	}
	
	/// <summary>
	/// A null canUseAbility does not block. Exhaustion matters only for abilities marked exhausts.
	/// </summary>
	public static bool CreatureCanActivateAbility( Creature critter ) {
		CreatureStats critterStats = critter.GetActiveStats () as CreatureStats;
		
		if( critterStats.canUseAbility == false ) {
			return false;
		}
		
		if( critter.Ability.exhausts ) {
			CreatureStats critStats = critter.GetActiveStats () as CreatureStats;
			
			if( critStats.exhausted == true ) {
				return false;
			}
		}
		
		if( critter.Ability.oncePerGame == true ) {
			if( critter.Ability.usedThisGame == true ) {
				return false;
			}
		}
		
		if( critter.Ability.oncePerTurn == true ) {
			if( critter.Ability.usedThisTurn == true ) {
				return false;
			}
		}
		
		return true;
	}
	
	public static bool HeroCanActivateAbility( Hero hero ) {
		if( hero.Ability.oncePerGame == true ) {
			if( hero.Ability.usedThisGame == true ) {
				return false;
			}
		}
		
		if( hero.Ability.oncePerTurn == true ) {
			if( hero.Ability.usedThisTurn == true ) {
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns true only when the player owns the card, can pay the ability cost, and meets any
	/// sacrifice need. A hero or creature must also pass its own usage check.
	/// </summary>
	public static bool CanActivateAbility( Game game, Player.PLAYER_ID playerID, Card card ) {
		if( card.Ability == null ) {
			return false;
		}
		
		if( card.Owner != playerID ) {
			return false;
		}
		
		bool canPay = CanPlayerPay( game, card.Owner, card.Ability.resourceCost, card.Ability.dominationCost);
		
		bool satisfiesReqs = true;
		
		if( card.Ability.requiresSacrifice ) {
			// A sacrifice needs at least one other card on the grid with the same owner. The card
			// itself is left out by CardID.
			int cardsOnPlayerLand = game.Grid.NumberOfCardsWithCondition( (Card nodeCard) => { return (nodeCard.Owner == card.Owner && !(nodeCard.CardID == card.CardID));});
			if( cardsOnPlayerLand < 1 ) {
				satisfiesReqs = false;
			}
		}
		
		bool activatable = false;
		
		// activatable holds the negated usage check, so the final !activatable is true when the
		// hero or creature check passes. Other card types leave it false, so they pass this step.
		if( card as Hero != null ) {
			activatable = !Customization.HeroCanActivateAbility( card as Hero );
		}
		else if( card as Creature != null ) {
			activatable = !Customization.CreatureCanActivateAbility( card as Creature );
		}
		
		return ( canPay && !activatable && satisfiesReqs );
	}
	
	/// <summary>
	/// The spell's base cost plus loyalty cost is written into its ability before the check. After
	/// this call, the ability's resourceCost holds the total.
	/// </summary>
	public static bool CanActivateSpell( Game game, Player.PLAYER_ID playerID, Spell spell ) {
		int totalResourceCost = spell.ResourceCost + CalculateLoyaltyCost( game, spell, spell.Owner );

		spell.Ability.resourceCost = totalResourceCost;

		return CanActivateAbility( game, playerID, spell );
	}
	
	/// <summary>
	/// Runs without the check-only flag, so the cost is taken if the player can afford it. The
	/// result says whether it succeeded.
	/// </summary>
	public static bool AbilityActivationCost( Game game, Card card, Player.PLAYER_ID playerID ) {
		PlayerEffect resourceChange = CreateResourceChange( -card.Ability.resourceCost, -card.Ability.dominationCost );
		
		return game.PlayerWithID( playerID ).ApplyPlayerEffect( resourceChange, card );
	}
	
	public static PlayerEffect CreateResourceChange( int resources, int domination ) {
		return new PlayerEffect {
			type = PlayerEffect.TYPE.ADDITIVE,
			pEffect = new PlayerStats( resources, domination )
		};
	}
	
	/// <summary>
	/// The target is cast to both Creature and Node, and only the matching stats are read.
	/// targetPlayer comes from the ability and names whose cards or nodes may be chosen.
	/// </summary>
	public static bool ValidateAbilityTarget( Game game, Player.PLAYER_ID playerID, Card card, System.Object target ) {
		Player.PLAYER_ID? targetPlayer = card.Ability.GetTargetPlayer();
		
		Creature tempCreature = target as Creature;
		CreatureStats critterStats = null;
		
		Node tempNode = target as Node;
		NodeStats nodeStats = null;
		
		int distExceptFirstNode = 0;
		
		if (tempCreature != null) {
			critterStats = tempCreature.GetActiveStats() as CreatureStats;
		}
		else if (tempNode != null) {
			nodeStats = tempNode.GetActiveStats() as NodeStats;
		}
		
		switch ( card.Ability.targetType ) {
		case Ability.TARGET.SINGLE_ADJACENT_FRIENDLY:
		case Ability.TARGET.SINGLE_ADJACENT_ENEMY:
			if (critterStats.canBeTargeted == false) {
				return false;
			}

			// The distance is measured from the acting creature's own node, so these target types
			// expect the card to be a creature on the grid. Only a distance of exactly 1 passes.
			distExceptFirstNode = game.Grid.GetDistanceBetweenNodes( (card as Creature).HostNode, tempCreature.HostNode );

			if (distExceptFirstNode != 1) {
				return false;
			}
			
			if (tempCreature.Owner != targetPlayer || targetPlayer == null) {
				return false;
			}
			
			return true;
		case Ability.TARGET.FRIENDLY_NODE:
		case Ability.TARGET.NEUTRAL_NODE:
		case Ability.TARGET.ENEMY_NODE:
			if( tempNode == null ) {
				return false;
			}
			
			if( tempNode is Stronghold ) {
				return false;
			}
			
			if( card.Ability.nEffect.onlyEmptyNodes && tempNode.Card != null ) {
				return false;
			}
			
			// Node control is compared with the target player through int values.
			if( (int)NodeOwner( tempNode ) != (int)targetPlayer ) {
				return false;
			}
			
			return true;
		// Like the owned-node cases but with no owner check.
		case Ability.TARGET.ANY_NODE:
			if( tempNode == null ) {
				return false;
			}
			
			if( tempNode is Stronghold ) {
				return false;
			}
			
			if( card.Ability.nEffect.onlyEmptyNodes && tempNode.Card != null ) {
				return false;
			}
			
			return true;
		case Ability.TARGET.FRIENDLY_CREATURE:
		case Ability.TARGET.ENEMY_CREATURE:
		case Ability.TARGET.ANY_CREATURE:
			if( tempCreature.HostNode is Stronghold && !card.Ability.cEffect.okIfInStronghold ) {
				return false;
			}
			
			// A null strength skips the minimum-strength check.
			if( critterStats.strength != null && card.Ability.cEffect.minimumStrength > critterStats.strength ) {
				return false;
			}
			
			if(critterStats.canBeTargeted == false) {
				return false;
			}
			
			// With no target player, a creature of any owner is accepted.
			if( targetPlayer != null ) {
				if( tempCreature.Owner != targetPlayer || targetPlayer == null ) {
					return false;
				}
			}
			
			return true;
		// Target types not listed here always pass.
		default: return true;
		}
	}
}

}
