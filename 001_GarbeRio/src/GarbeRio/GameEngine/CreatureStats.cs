using System;
using GarbeRio.GameEngine;
using System.Reflection;

namespace GarbeRio.GameEngine
{
	/// <summary>
        /// This class represents all of the basic stats of a single Creature
        /// in an instance of a game of LWC Simulator.
        /// </summary>
        public class CreatureStats : CreatureVariables
        {
            

            #region Stats
            
            /// <summary>
            /// The number of movement points a creature has
            /// to spend during the Move part of its Owner's turn.
            /// </summary>
            public int? movementPoints;

            /// <summary>
            /// The amount of movement points a creature has used.
            /// </summary>
            public int? movementPointsUsed;

            /// <summary>
			/// The strength stat of the creature.
            /// Default is 1.
            /// </summary>
            public int? strength;

            /// <summary>
            /// The amount of damage the creature has taken.
            /// Default is 0.
            /// </summary>
            public int? damageTaken;

            /// <summary>
            /// The amount of attack points to give to the creature when it
            /// attacks a creature that is not facing or not on a minor node.
            /// </summary>
            public int? stamina;

            /// <summary>
            /// The amount of damage the creature ignores whenever it takes damage.
            /// </summary>
            public int? toughness;

            /// <summary>
            /// The amount of attack to give a creature when it attacks a creature
            /// that is facing its owner and not on a minor node.  
            /// Default is 0.
            /// </summary>
            public int? attackBonus;

            /// <summary>
            /// The amount of defense to give a creature when it is attacked by a
            /// creature that is facing its owner, and not on a minor node.
            /// </summary>
            public int? defenseBonus;

            /// <summary>
            /// Whether or not the creature has attacked during its turn.
            /// </summary>
            public bool? exhausted;

            /// <summary>
            /// Whether or not this creature is allowed to win a node battle.
            /// </summary>
            public bool? canConquer;

            /// <summary>
            /// Whether or not this creature is allowed to attack.
            /// </summary>
            public bool? canAttack;

            /// <summary>
            /// Whether or not this creature is allowed to use an ability
            /// </summary>
            public bool? canUseAbility;

            /// <summary>
            /// Whether or not this creature wins any battles it participates in,
            /// even if it does normally lose a battle.
            /// </summary>
            public bool? alwaysDestroys;

            /// <summary>
            /// Whether or not this creature acts first, before the defender,
            /// when it attacks.
            /// </summary>
            public bool? actsFirstWhenAttacking;

            /// <summary>
            /// Whether or not this creature acts last when it is attacking.
            /// </summary>
            public bool? actsLastWhenAttacking;

            /// <summary>
            /// Whether or not this creature acts first when it is defending.
            /// </summary>
            public bool? actsFirstWhenDefending;

            /// <summary>
            /// Whether or not this creature acts last when it is defending.
            /// </summary>
            public bool? actsLastWhenDefending;

            /// <summary>
            /// Whether or not this creature can move if it is injured.
            /// </summary>
            public bool? canMoveWhileDamaged;

            /// <summary>
            /// Whether or not to apply a location bonus/penalty when
            /// the creature is attacking or being attacked on a Minor Node.
            /// </summary>
            public bool? locationBonus;

            /// <summary>
			/// Whether or not this creature can be targeted by an ability.
            /// </summary>
            public bool? canBeTargeted;

            /// <summary>
			/// Whether or not this creature can be targeted by an ability or effect.
            /// </summary>
            public bool? canReceiveEffects;

            #endregion

            /// <summary>
            /// Standard constructor. Initializes default stat values.
            /// </summary>
            public CreatureStats()
                : base(null)
            {
                
            }

            /// <summary>
            /// Standard constructor. Initializes default stat values.
            /// </summary>
            /// <param name="owner">Creature that these stats belong to.</param>
            public CreatureStats(Creature owner)
                : base(owner)
            {
                
            }

            /// <summary>
            /// Inverts friendly and foe values.
            /// Does nothing in this class.
            /// </summary>
            public override void SwapOwner()
            {
            }
            

            /// <summary>
            /// Copy constructor.
            /// </summary>
            /// <returns></returns>
            public override CreatureVariables MakeCopy()
            {
                // Starts from a parameterless instance, so every stat is null until the replacing
                // pass below copies the non-null values across.
                CreatureStats copy = new CreatureStats();

                // The creature link is set before copying, but the pass below uses realEffect
                // false, so the creature is never told of damage while the copy is built.
                copy.SetCreature(creature);

                // Only non-null stats of this object are copied; a null stat stays null in the
                // copy.
                copy.ApplyReplacing(this, false);
                
                return copy;
            }

            /// <summary>
            /// Overridden ApplyReplacing that also has dynamic properties when damageTaken is applied.
            /// </summary>
            /// <param name="newData">Data being applied on top.</param>
            /// <param name="realEffect">Whether the creature is notified of damage or healing.</param>
            public override void ApplyReplacing(CreatureVariables newData, bool realEffect)
            {
                // An exact runtime type match is required, so a subclass of CreatureStats passed
                // in here is rejected as well.
                if (GetType() != newData.GetType())
                {
                    throw new System.InvalidOperationException("Wrong type of EffectVariables applied to Creature.");
                }

                CreatureStats applier = newData as CreatureStats;

                

                // Replacing damageTaken sets an absolute value, so the change is worked out as a
                // difference. For example, 1 before and 3 after gives a difference of 2, which is
                // reported as damage.
                int damageBefore, damageDiff;

                // Each stat is replaced only when the applier holds a value, so a null field in an
                // effect means "leave unchanged".
                if (applier.movementPoints != null)
                {
                    this.movementPoints = applier.movementPoints;
                }

                
                if (applier.movementPointsUsed != null)
                {
                    this.movementPointsUsed = applier.movementPointsUsed;
                }

                
                if (applier.strength != null)
                {
                    this.strength = applier.strength;
                }
                
                
                if (applier.damageTaken != null) {                    
                    // A null current damage counts as 0, so the first replacement from an unset
                    // value reports the whole new amount.
                    damageBefore = damageTaken ?? 0;
                    damageTaken = applier.damageTaken;
                    damageDiff = (damageTaken ?? 0) - damageBefore;
                    // The creature is notified only for real effects with an owner, so copies and
                    // previews stay silent.
                    if (creature != null && realEffect) {
                        if (damageDiff > 0) {
                            creature.TookDamage(damageDiff);
                        }
                        if (damageDiff < 0) {
                            // The value passed here is negative, for example -2 when damage drops
                            // from 3 to 1.
                            creature.WasHealed(damageDiff);
                        }
                    }
                }

                
                if (applier.stamina != null)
                {
                    this.stamina = applier.stamina;
                }

                
                if (applier.toughness != null)
                {
                    this.toughness = applier.toughness;
                }

                
                if (applier.attackBonus != null)
                {
                    this.attackBonus = applier.attackBonus;
                }

                
                if (applier.defenseBonus != null)
                {
                    this.defenseBonus = applier.defenseBonus;
                }

                
                if (applier.exhausted != null)
                {
                    this.exhausted = applier.exhausted;
                }
                

                if (applier.canConquer != null)
                {
                    this.canConquer = applier.canConquer;
                }


                if (applier.canAttack != null)
                {
                    this.canAttack = applier.canAttack;
                }

                
                if (applier.canUseAbility != null)
                {
                    this.canUseAbility = applier.canUseAbility;
                }

                
                if (applier.alwaysDestroys != null)
                {
                    this.alwaysDestroys = applier.alwaysDestroys;
                }

                
                if (applier.actsFirstWhenAttacking != null)
                {
                    this.actsFirstWhenAttacking = applier.actsFirstWhenAttacking;
                }

                
                if (applier.actsLastWhenAttacking != null)
                {
                    this.actsLastWhenAttacking = applier.actsLastWhenAttacking;
                }

                
                if (applier.actsFirstWhenDefending != null)
                {
                    this.actsFirstWhenDefending = applier.actsFirstWhenDefending;
                }

                
                if (applier.actsLastWhenDefending != null)
                {
                    this.actsLastWhenDefending = applier.actsLastWhenDefending;
                }

                
                if (applier.canMoveWhileDamaged != null)
                {
                    this.canMoveWhileDamaged = applier.canMoveWhileDamaged;
                }

                
                if (applier.locationBonus != null)
                {
                    this.locationBonus = applier.locationBonus;
                }

                
                if (applier.canBeTargeted != null)
                {
                    this.canBeTargeted = applier.canBeTargeted;
                }


                if (applier.canReceiveEffects != null)
                {
                    this.canReceiveEffects = applier.canReceiveEffects;
                }

            }

            /// <summary>
            /// Adds the applier's values onto this one and then clamps the results. A null stat on
            /// this side stays null after the addition, because adding to a null int? gives null.
            /// </summary>
            public override void ApplyAdditive(CreatureVariables newData, bool realEffect)
            {
                if (GetType() != newData.GetType())
                {
                    throw new System.InvalidOperationException();
                }

                CreatureStats applier = newData as CreatureStats;

                // Additive damage is reduced by toughness, but only when it is positive. For
                // example, 2 damage with toughness 1 adds 1, and 1 damage with toughness 1 adds 0.
                // Negative amounts, which heal, pass through unchanged.
                int damageToTake, damageTakenByEffect;

                if (applier.movementPointsUsed != null)
                {
                    this.movementPointsUsed += applier.movementPointsUsed;
                }
                if (applier.movementPoints != null) {
                    this.movementPoints += applier.movementPoints;
                }

                if (applier.strength != null) {
                    this.strength += applier.strength;
                }

                if (applier.damageTaken != null) {
                    damageToTake = applier.damageTaken ?? 0;
                    if (damageToTake > 0) {
                        damageToTake -= toughness ?? 0;
                        if (damageToTake < 0) {
                            damageToTake = 0;
                        }
                    }
                    this.damageTaken += damageToTake;
                    if (creature != null && realEffect) {
                        if (damageToTake > 0) {
                            damageTakenByEffect = 0;
                            // Effects are offered the damage first. The amount they report back is
                            // not used below, so TookDamage still receives the full amount after
                            // toughness.
                            creature.HaveEffectsAbsorbDamage(damageToTake, out damageTakenByEffect);
                            creature.TookDamage(damageToTake);
                        }
                    }
                }

                if (applier.stamina != null) {
                    this.stamina += applier.stamina;
                }

                if (applier.toughness != null) {
                    this.toughness += applier.toughness;
                }

                // Unlike the other numeric stats, attackBonus and defenseBonus are replaced here
                // rather than added.
                if (applier.attackBonus != null) {
                    this.attackBonus = applier.attackBonus;
                }

                if (applier.defenseBonus != null) {
                    this.defenseBonus = applier.defenseBonus;
                }

                // Clamping runs after every addition, so stats that went below zero become 0.
                // Toughness is kept between 0 and 1.
                MaintainLimits();

            }            

            /// <summary>
            /// Protects against too large or too small of values for stats.
            /// </summary>
            private void MaintainLimits() {

                if (damageTaken != null) {
                    if (damageTaken < 0) { damageTaken = 0; };
                }

                if (movementPoints != null) {
                    if (movementPoints < 0) { movementPoints = 0; };
                }

                if (movementPointsUsed != null) {
                    if (movementPointsUsed < 0) { movementPointsUsed = 0; };
                }

                if (strength != null) {
                    if (strength < 0) { strength = 0; };
                }

                if (stamina != null) {
                    if (stamina < 0) { stamina = 0; };
                }

                if (toughness != null) {
                    if (toughness < 0) { toughness = 0; };
                    // Toughness never exceeds 1 after an additive change, so damage reduction is
                    // at most 1 per hit.
                    if (toughness > 1) { toughness = 1; };
                }

                if (damageTaken != null) {
                    if (damageTaken < 0) { damageTaken = 0; };
                }
            }

            /// <summary>
            /// Sets all stat values to their default.
            /// </summary>
            public void Defaults()
            {
                // Fills every stat with a value. The parameterless constructors leave all stats
                // null until this is called.
                movementPoints = 1;
                movementPointsUsed = 0;
                strength = 1;
                damageTaken = 0;
                stamina = 0;
                toughness = 0;
                attackBonus = 0;
                defenseBonus = 0;
                exhausted = false;
                canConquer = true;
                canAttack = true;
                canUseAbility = true;
                alwaysDestroys = false;
                actsFirstWhenAttacking = false;
                actsLastWhenAttacking = false;
                actsFirstWhenDefending = false;
                actsLastWhenDefending = false;
                canMoveWhileDamaged = true;
                locationBonus = false;
                canBeTargeted = true;
                canReceiveEffects = true;
            }

            /// <summary>
            /// Visible summary of all stats.
            /// </summary>
            /// <returns>The values of every stat that are used in battle.</returns>
            public override string ToString()
            {
                string retVal = string.Empty;

                // Reflection lists every public field, inherited ones included, so new stats show
                // up here without extra code.
                FieldInfo[] subDerivedFields = this.GetType().GetFields();
                foreach (FieldInfo field in subDerivedFields)
                {
                    retVal += field.Name + ": " + field.GetValue(this) + "\n";
                }

                return retVal;
            }

           

        }
}
