/*
 * Models a creature card that keeps two sets of stats: persistent ones on the card, and current
 * ones rebuilt from a copy of the persistent stats plus any unexpired time-limited effects.
 * Setting HostNode moves the creature between board nodes, taking its own node effects off the old
 * node and putting them on the new one. Reading active stats first lets a flagged host node
 * refresh its effects. Damage is soaked up by time-limited effects and given back when they
 * expire. Static events report damage, healing and removal from the board.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using GarbeRio.GameEngine;

namespace GarbeRio.GameEngine {
	public class Creature : Card {
		#region Private, public data
		// stats currently on the card itself
		private CreatureVariables persistentData;
		
		// represents the literal current state of stats (persistent +/- active effects)
		// this is the one we want to use for displaying information about the creature
		private CreatureVariables currentData;

		public enum DEPLOYMENT_STYLE { NORMAL, NEXT_TO_FRIENDLIES, ADJACENT_TO_DEPLOYMENT };
		public DEPLOYMENT_STYLE deployment = DEPLOYMENT_STYLE.NORMAL;

		/// <summary>
		/// Node effects this creature carries, each parented to it. They go onto the host node on
		/// placement and come off when it leaves; time-limited effects stay sorted by the
		/// CreatureEffect comparer.
		/// </summary>
		private ArrayList origNodeEffects = new ArrayList();
		private ArrayList timeLimitedEffects = new ArrayList();

		private Node hostNode;
		public Node HostNode {
			get { return hostNode; }
			set {
				// Effects come off the old node and that node is emptied before the move. A
				// destroyed creature ends with no node and gets no effects reapplied.
				RemoveNodeEffects ();
				if (hostNode != null) hostNode.Card = null;

				if (IsDestroyed) {
					hostNode = null;
					return;
				}

				hostNode = value;
				if (hostNode != null) {
					hostNode.Card = this;
					// Flags the node so the next GetActiveStats call refreshes its effects.
					hostNode.NeedsUpdate = true;
				}
				ApplyNodeEffects ();
			}
		}
		private string specialFeatureDescription;

		public bool Exhausted {
			// Reads and writes the current stats, not the persistent ones, so a rebuild in
			// RefreshActiveStats starts again from the persistent value.
			get { return ((CreatureStats) GetActiveStats()).exhausted == true; }
			set { ((CreatureStats) GetActiveStats()).exhausted = value; }
		}

		public int HPLeft {
			get {
				CreatureStats cStats = (CreatureStats) currentData;
				// Uses current stats without refreshing the node. For example, strength 3, stamina
				// 2 and damageTaken 4 give 1.
				return cStats.strength.Value + cStats.stamina.Value - cStats.damageTaken.Value;
			}
		}
		#endregion Private, public data
		
		#region Constructors
		public Creature() {}

		public Creature (
			CreatureVariables iVars,
			ArrayList nodeEffects) {
			// The template is copied and linked back to this creature, so changes here don't reach
			// the caller's stats.
			persistentData = iVars.MakeCopy();
			persistentData.SetCreature(this);
			currentData = persistentData.MakeCopy();

			if (nodeEffects != null) {
				// The parent is set on each passed-in effect before a copy of it is stored.
				foreach (NodeEffect ne in nodeEffects) {
					ne.EffectParent = this;
					origNodeEffects.Add (new NodeEffect (ne));
				}
			}
		}
		public Creature(Creature c) : this(c, null, null, false) {}

		public Creature(Creature c, Node node, Game game, bool AI_copy) : base(c, AI_copy) {
			persistentData = c.persistentData.MakeCopy();
			persistentData.SetCreature(this);
			currentData = c.currentData.MakeCopy();
			deployment = c.deployment;
			specialFeatureDescription = c.specialFeatureDescription;

			foreach (NodeEffect ne in c.origNodeEffects) {
				NodeEffect copy = new NodeEffect (ne);
				copy.EffectParent = this;
				origNodeEffects.Add (copy);
			}

			// Only AI copies take the game, a host node and copies of the time-limited effects. A
			// plain copy has no node and no running effects.
			if (AI_copy) {
				this.game = game;
				HostNode = node;

				foreach (CreatureEffect ce in c.timeLimitedEffects) {
					timeLimitedEffects.Add (new CreatureEffect (ce));
				}
			}
		}
		#endregion Constructors

		#region Delegates
		/// <summary>
		/// Each event starts with an empty handler, so raising it with no subscribers doesn't
		/// throw.
		/// </summary>
		public static event Action <Creature, int> CreatureTookDamage = delegate {};
		public static event Action <Creature, int> CreatureWasHealed = delegate {};
		public static event Action <Creature> CreatureWasRemovedFromBoard = delegate {};
		#endregion Delegates

		#region Creature functions
		/// <summary>
		/// Zero does nothing. Otherwise the event fires once with the total and the trigger fires
		/// once per point, so 3 damage gives one event and three triggers.
		/// </summary>
		public void TookDamage(int points) {
			if (points == 0) return;
			CreatureTookDamage (this, points);
			for (int i = 0; i < points; i++) {
				Trigger (GameConstants.Trigger.TOOK_1PT_OF_DAMAGE);
			}
		}
		public string SpecialFeatureDescription {
			get { return specialFeatureDescription; }
			set { specialFeatureDescription = value; }
		}
		public void WasHealed(int points) {
			if (points == 0) return;
			CreatureWasHealed (this, points);
		}

		public override bool PrepareForAbilityActivation() {
			bool initiateResult = false;
			// Short-circuit order means the base preparation runs only if customization allows it
			// and the creature isn't destroyed.
			if (Customization.CreatureCanActivateAbility(this) &&
				!destroyed &&
				base.PrepareForAbilityActivation()) {
				initiateResult = true;
			}
			return initiateResult;
		}

		public override void NewOwner(Player.PLAYER_ID newOwner) {
			// Returning early keeps a same-owner call from swapping node effect owners back and
			// forth.
			if (owner == newOwner) return;
			
			base.NewOwner(newOwner);

			foreach (NodeEffect ne in origNodeEffects) {
				ne.SwapOwner();
			}
		}
		public CreatureVariables GetActiveStats() {
			if (hostNode != null && hostNode.NeedsUpdate)
				hostNode.RefreshEffects();
			return currentData;
		}
		public void AddTimeLimitedEffect(CreatureEffect ce) {
			if (!Customization.CanCreatureReceiveEffect(currentData) || destroyed) return;
			// The stamp on the turn number starts the effect's lifetime, and the refresh then
			// rebuilds current stats and drops any expired effects.
			ce.turnWhenApplied = Game.TurnNumber;
			timeLimitedEffects.Add(ce);
			timeLimitedEffects.Sort(new CreatureEffect());
			RefreshActiveStats();
		}
		/// <summary>
		/// Effects soak up damage in list order, each up to its strength less what it has soaked up
		/// already. For example, 5 damage with strengths 2 and 4 gives 2 + 3, so absorbed = 5.
		/// </summary>
		public void HaveEffectsAbsorbDamage(int damagePoints, out int absorbed) {
			absorbed = 0;
			foreach (CreatureEffect ce in timeLimitedEffects) {
				if (damagePoints <= 0) break;
				CreatureStats effectStats = (CreatureStats) ce.effect;
				int str = (effectStats.strength == null ? 0 : effectStats.strength.Value) - ce.absorbedDamage;
				int damageToEffect = damagePoints < str ? damagePoints : str;
				damagePoints -= damageToEffect;
				absorbed += damageToEffect;
				// Added up so all the damage can be given back when the effect expires.
				ce.absorbedDamage += damageToEffect;
			}
		}
		public void RefreshActiveStats() {
			// Walks backwards so RemoveAt doesn't skip entries. An effect applied on turn 4 with
			// length 2 expires once TurnNumber reaches 6, and the damage it soaked goes back onto
			// the persistent damageTaken.
			for (int i = timeLimitedEffects.Count - 1; i >= 0; i--)	{
				CreatureEffect tle = (CreatureEffect) timeLimitedEffects[i];
				if (tle.turnWhenApplied + tle.lengthInTurns <= Game.TurnNumber) {
					CreatureStats ps = (CreatureStats) this.persistentData;
					ps.damageTaken -= tle.absorbedDamage;
					timeLimitedEffects.RemoveAt(i);
				}
			}
			// Current stats restart from the persistent ones, then surviving effects are layered
			// on in sorted order.
			currentData = persistentData.MakeCopy();

			foreach (CreatureEffect ce in timeLimitedEffects) {
				if (ce.type == CreatureEffect.TYPE.ADDITIVE) currentData.ApplyAdditive	(ce.effect, false);
				else currentData.ApplyReplacing(ce.effect, false);
			}
		}
		public CreatureVariables GetPersistentStats() {
			return this.persistentData;
		}
		public override void Destroyed() {
			// The guard stops a second destruction from firing triggers again.
			if (destroyed) return;
			base.Destroyed();

			if (game.PreviousUnitDeployed == this)
				game.PreviousUnitDeployed = null;
			
			// Any owner other than P2 counts as a P1 loss.
			GameConstants.Trigger creatureLostType = GameConstants.Trigger.P1_LOST_UNIT;
			if (this.Owner == Player.PLAYER_ID.P2) creatureLostType = GameConstants.Trigger.P2_LOST_UNIT;
			Game.Grid.RelayTriggerToAllCards(creatureLostType);
			Trigger (GameConstants.Trigger.DESTROYED);
			// The node is cleared last, so the triggers above run while the creature is still on
			// it.
			this.HostNode = null;
		}
		public void Removed() {
			HostNode = null;
			if (MainSupport.AllowEvents())
				CreatureWasRemovedFromBoard(this);
		}
		private void ApplyNodeEffects() {
			// Destroyed creatures put no effects onto a node.
			if (hostNode == null || destroyed) return;
			foreach (NodeEffect ne in origNodeEffects) {
				ne.ApplyNodeEffect(hostNode);
			}
		}
		private void RemoveNodeEffects() {
			if (hostNode == null) return;
			foreach (NodeEffect ne in origNodeEffects) {
				ne.RemoveNodeEffect();
			}
		}
		/// <summary>
		/// Changes only current stats, which the next RefreshActiveStats replaces with a fresh
		/// copy.
		/// </summary>
		public void ApplyEffectReplacing(CreatureVariables effect) {
			if (!Customization.CanCreatureReceiveEffect(currentData) || destroyed) return;
			currentData.ApplyReplacing(effect, false);
		}
		public void ApplyEffectAdditive(CreatureVariables effect) {
			if (!Customization.CanCreatureReceiveEffect(currentData) || destroyed) return;
			currentData.ApplyAdditive(effect, false);
		}
		public void ApplyAbilityEffectReplacing(CreatureVariables effect) {
			if (!Customization.CanCreatureReceiveEffect(currentData) || destroyed) return;
			// Ability effects change the persistent stats and flag the host node. hostNode must be
			// set, or the next line throws.
			persistentData.ApplyReplacing(effect, true);
			hostNode.NeedsUpdate = true;
		}
		public void ApplyAbilityEffectAdditive(CreatureVariables effect) {
			if (!Customization.CanCreatureReceiveEffect(currentData) || destroyed) return;
			persistentData.ApplyAdditive(effect, true);
			hostNode.NeedsUpdate = true;
		}
		public void ClearOrigNodeEffects(ArrayList nodeEffects) {
			// Effects come off the current node before the list is emptied, so none are left
			// behind.
			RemoveNodeEffects ();
			origNodeEffects.Clear ();
		}
		public void AddOrigNodeEffect(NodeEffect nodeEffect) {
			nodeEffect.EffectParent = this;
			origNodeEffects.Add(nodeEffect);
		}
		
		public void CheckData() {
			Customization.CheckCreatureStats(this);
		}
		public override string GetAbilityDescriptions() {
			string abstring = string.Empty;
			abstring = base.GetAbilityDescriptions();
			abstring += specialFeatureDescription;
			return abstring;
		}
		public bool CanConquerStrongholdNode(Node node) {
			// True only for a Stronghold that this creature's owner doesn't hold, when canConquer
			// is not false.
			if (node is Stronghold && (int)Customization.NodeOwner(node) != (int)Owner &&
				((CreatureStats)GetActiveStats()).canConquer != false) {
				return true;
			}
			return false;
		}
		#endregion Creature functions

		#region Overrides
		public override int Rating {
			get {
				// For example, estimate 2 and strength 4 over costs 3 + 3 give 1.0, scaled to 100
				// and capped at 99.
				float r = (float)(AI_AbilityEstimate + ((CreatureStats) persistentData).strength.Value)/(float)(ResourceCost + LoyaltyCost);
				r *= 100f;
				return (int) Math.Min(r, 99);
			}
		}

		/// <summary>
		/// run this just before the start of the AI turn... any creature stats will be reviewed and a score generated.
		/// This score will be more elaborate - but similar to - the one generated by Rating.
		/// </summary>
		public int GetCurrentScore() {
			CreatureStats curStats = (CreatureStats)currentData;
			// Weighted sum of current stats and remaining HP, using the AI multipliers.
			return 
			AI_AbilityEstimate * AIConfig.AI_CREATURE_AI_ESTIMATE_MULTIPLIER +
			curStats.strength.Value * AIConfig.AI_CREATURE_STRENGTH_MULTIPLIER +
			curStats.stamina.Value * AIConfig.AI_CREATURE_STAMINA_MULTIPLIER +
			curStats.toughness.Value * AIConfig.AI_CREATURE_TOUGHNESS_MULTIPLIER +
			HPLeft * AIConfig.AI_CREATURE_HP_LEFT_MULTIPLIER;
		}
		public override string ToString() {
			string retString = base.ToString();
			retString += "\n";
			retString += "Deploys: " + deployment.ToString();
			retString += "\n\n";
		
			retString += "Persistent info: \n" + persistentData.ToString();
			retString += "\n";
			retString += "Active info: \n" + GetActiveStats().ToString();
			retString += "\n\n";
			return retString;
		}
		public override object Clone() {
			// Goes through the non-AI copy path, so the clone has no host node and no time-limited
			// effects.
			return new Creature(this);
		}
		#endregion Overrides
	}
}
